// A plain stand-in for the engine's Animation: named states added by the host, each advancing by
// deltaTime x speed, sending its events as it passes them and stopping at its end; the default clip
// plays by itself when the object starts (shared/ENGINE.md).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public sealed class AnimationClip : Object
	{
		/// <summary>
		/// length can be set here so the host can give blank clips a duration; in Unity,
		/// AnimationClip.length is read-only and comes from the clip's curves.
		/// </summary>
		public float length;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent e) { events.Add(e); }
	}

	public sealed class AnimationState
	{
		public AnimationClip clip;
		public float speed = 1;
		public float time;
		public string name;
		internal bool playing;
		public float length { get { return clip.length; } }
	}

	public sealed class Animation : Behaviour
	{
		[EngineState] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[EngineState] bool started;
		public AnimationClip clip;

		/// <summary>Plays the default clip, once, when the object first starts.</summary>
		internal void AutoPlay()
		{
			if (started) return;
			started = true;
			if (clip) Play(clip.name);
		}

		internal void CopyStates(Animation from)
		{
			foreach (var p in from.states)
				states[p.Key] = new AnimationState { clip = p.Value.clip, name = p.Key, speed = p.Value.speed, time = p.Value.time, playing = p.Value.playing };
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState { clip = clip, name = newName };
		}

		public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }
		public bool isPlaying { get { return states.Values.Any(s => s.playing); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in states.Values) o.playing = false;
			s.playing = true;
			return true;
		}
		/// <summary>
		/// This switches at once, unlike Unity's CrossFade, which blends from the current state
		/// over 0.3 seconds by default.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0; }
		public void Stop() { foreach (AnimationState s in states.Values) { s.playing = false; s.time = 0; } }

		internal void Advance(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in states.Values.Where(s => s.playing).ToList())
			{
				float from = s.time, to = from + dt * s.speed;
				bool ended = to >= s.length && s.speed > 0 || to <= 0 && s.speed < 0;
				to = System.Math.Max(0, System.Math.Min(s.length, to));
				s.time = to;
				foreach (AnimationEvent e in s.clip.events.ToList())
					if (from < e.time && e.time <= to || to <= e.time && e.time < from)
						gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
				if (ended && s.playing)
				{
					s.playing = false;
					if (s.speed > 0) s.time = 0;
				}
			}
		}
	}
}
