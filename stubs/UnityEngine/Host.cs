// A plain stand-in for the engine's player loop: the host builds scenes and assets and runs
// frames with Engine.Step; Time, Input, Screen, Application, PlayerPrefs, Resources and Debug
// are the values and calls the scripts read (shared/ENGINE.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string pendingLevel;
		internal static int frameCount;

		/// <summary>Keys held this frame and keys that went down this frame.</summary>
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		/// <summary>A mouse press or release this frame, sent to the collider under the mouse.</summary>
		public static bool mousePressed, mouseReleased;
		/// <summary>A click this frame at this GUI point (y down), for GUI.Button.</summary>
		public static Vector2? guiClick;
		public static readonly List<Touch> touches = new List<Touch>();
		/// <summary>Every line written through Debug in this run.</summary>
		public static readonly List<string> log = new List<string>();

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterAsset(string path, Object asset)
		{
			assets[path] = asset;
			if (asset is GameObject) ((GameObject)asset).prefab = true;
		}
		public static void MarkPrefab(GameObject go) { go.prefab = true; }
		public static void Seed(int seed) { Random.rng = new System.Random(seed); }

		/// <summary>Clears the scene, kept objects, prefabs, assets, scenes, time, input and prefs.</summary>
		public static void Reset()
		{
			foreach (GameObject o in objects.Concat(assets.Values.OfType<GameObject>()).SelectMany(o => o.transform.Tree()).ToList())
			{
				o.destroyed = true;
				foreach (Component c in o.components) c.destroyed = true;
			}
			objects.Clear(); destroyQueue.Clear(); assets.Clear(); scenes.Clear(); pendingLevel = null;
			keysHeld.Clear(); keysDown.Clear(); touches.Clear(); log.Clear(); GUI.drawn.Clear();
			mousePressed = mouseReleased = false; guiClick = null; mousePosition = Vector3.zero;
			Time.time = Time.deltaTime = 0; Time.timeScale = 1; frameCount = 0;
			Screen.width = 1024; Screen.height = 768;
			Application.loadedLevelName = ""; PlayerPrefs.DeleteAll(); Caching.CleanCache();
			AudioListener.volume = 1; Seed(0); Physics.Reset();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return objects.ToList().Where(o => o.live)
				.SelectMany(o => o.components.OfType<MonoBehaviour>().ToList())
				.Where(b => !b.destroyed && b.enabled && b.gameObject.live);
		}

		static List<Animation> Animations()
		{
			return objects.ToList().Where(o => o.live).SelectMany(o => o.components.OfType<Animation>()).ToList();
		}

		static void Call(MonoBehaviour b, string method)
		{
			if (b.destroyed || !b.gameObject.live) return;
			for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null) continue;
				try
				{
					object r = m.Invoke(b, null);
					if (r is IEnumerator) b.StartCoroutine((IEnumerator)r);
				}
				catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
				return;
			}
		}

		/// <summary>One frame of the given length in seconds.</summary>
		public static void Step(float seconds)
		{
			frameCount++;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			if (mousePressed || mouseReleased)
			{
				Collider hit = Physics.UnderScreenPoint(mousePosition);
				if (hit && mousePressed) hit.gameObject.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
				if (hit && mouseReleased) hit.gameObject.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
			}
			foreach (Animation a in Animations()) a.AutoPlay();
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started).ToList()) { b.started = true; Call(b, "Start"); }
			// FixedUpdate runs exactly once per Step, whatever the frame length, unlike Unity,
			// which runs it on a fixed timestep, zero or several times a frame.
			foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList()) Call(b, "FixedUpdate");
			Physics.SendTriggers();
			foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList()) Call(b, "Update");
			foreach (MonoBehaviour b in Behaviours().ToList())
				foreach (Coroutine c in b.coroutines.ToList())
				{
					if (!b.gameObject.live) break;
					c.MoveNext();
					if (c.done) b.coroutines.Remove(c);
				}
			foreach (Animation a in Animations()) a.Advance(Time.deltaTime);
			GUI.drawn.Clear();
			foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList()) Call(b, "OnGUI");
			foreach (GameObject o in objects.Where(o => o.inScene && !o.activeInHierarchy))
				foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>()) b.coroutines.Clear();
			RunDestroys();
			keysDown.Clear(); mousePressed = mouseReleased = false; guiClick = null;
			if (pendingLevel != null) LoadPending();
		}

		static void RunDestroys()
		{
			foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				if (!d.Key) continue;
				if (d.Key is GameObject) DestroyTree((GameObject)d.Key);
				else DestroyComponent((Component)d.Key);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour) Call((MonoBehaviour)c, "OnDestroy");
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		static void DestroyTree(GameObject root)
		{
			List<GameObject> tree = root.transform.Tree().ToList();
			foreach (GameObject o in tree)
				foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
					if (b.started) Call(b, "OnDestroy");
			if (root.transform.parent != null) root.transform.parent.children.Remove(root.transform);
			foreach (GameObject o in tree)
			{
				o.destroyed = true;
				foreach (Component c in o.components) c.destroyed = true;
				objects.Remove(o);
			}
		}

		static void LoadPending()
		{
			string level = pendingLevel;
			pendingLevel = null;
			Action build;
			if (!scenes.TryGetValue(level, out build))
			{
				Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject o in objects.Where(o => o.inScene && o.transform.parent == null && !o.keep).ToList())
				DestroyTree(o);
			destroyQueue.RemoveAll(d => !d.Key);
			Application.loadedLevelName = level;
			build();
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public enum KeyCode { None, A, K, P, S, Space, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return Engine.keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
		public static Touch[] touches { get { return Engine.touches.ToArray(); } }
		public static int touchCount { get { return Engine.touches.Count; } }
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed values the host may overwrite, unlike Unity, where they report the real
		/// screen or window size and can't be assigned.
		/// </summary>
		public static int width = 1024, height = 768;
		public static bool showCursor = true;
	}

	public static class Application
	{
		public static string loadedLevelName = "";
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		/// <summary>
		/// Quit, OpenURL, ExternalEval and CaptureScreenshot only log a line here, unlike Unity,
		/// which quits the player, opens the page, runs the script in the web page and writes the
		/// image file.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		public static void ExternalEval(string script) { Debug.Log("Application.ExternalEval " + script); }
		public static void CaptureScreenshot(string file) { Debug.Log("Application.CaptureScreenshot " + file); }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Only integers are held, and only in memory until Engine.Reset, unlike Unity, which
		/// stores prefs on disk across runs and also holds floats and strings.
		/// </summary>
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { ints[key] = value; }
		public static void DeleteAll() { ints.Clear(); }
	}

	public static class Resources
	{
		/// <summary>
		/// Returns only what the host registered under this exact path, not assets under Resources
		/// folders as Unity loads them; a missing path gives null in both.
		/// </summary>
		public static Object Load(string path) { Object o; return Engine.assets.TryGetValue(path, out o) ? o : null; }
	}

	public static class Debug
	{
		static void Write(string line) { Engine.log.Add(line); Console.WriteLine(line); }
		public static void Log(object message) { Write(Convert.ToString(message)); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
	}
}
