// A plain stand-in for the engine's drawing, sound, camera and GUI pieces: they keep values and
// show what the scripts asked for; nothing is drawn or heard (shared/ENGINE.md).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// This stub creates textures with no size, whereas Unity's Texture2D has no parameterless
	/// constructor and needs a width and a height.
	/// </summary>
	public class Texture2D : Object { }
	public sealed class Font : Object { }

	public class GUIStyle
	{
		public Font font;
	}

	public class Material
	{
		public Texture2D mainTexture;
		public Color color = Color.white;
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();
		public Material() { }
		internal Material(Material m)
		{
			mainTexture = m.mainTexture; color = m.color;
			offsets = new Dictionary<string, Vector2>(m.offsets); scales = new Dictionary<string, Vector2>(m.scales);
		}
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public Vector2 GetTextureOffset(string property) { Vector2 v; return offsets.TryGetValue(property, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string property, Vector2 offset) { offsets[property] = offset; }
		public Vector2 GetTextureScale(string property) { Vector2 v; return scales.TryGetValue(property, out v) ? v : new Vector2(1, 1); }
		public void SetTextureScale(string property, Vector2 scale) { scales[property] = scale; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		/// <summary>
		/// This checks only enabled and active; in Unity, isVisible is true only while some camera
		/// renders the object.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class TextMesh : Component { public string text; }
	public class GUIText : Behaviour { public string text; }

	public sealed class AudioClip : Object
	{
		public float length;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float time;
		[EngineState] float playedAt = float.NegativeInfinity;
		public void Play() { playedAt = Time.time; Debug.Log("AudioSource.Play " + (clip ? clip.name : "none") + " on " + name); }
		public void Stop() { playedAt = float.NegativeInfinity; }
		public bool isPlaying { get { return clip && Time.time - playedAt < clip.length; } }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { Debug.Log("AudioSource.PlayClipAtPoint " + clip.name); }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1;
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float nearClipPlane = 0.3f;
		public Color backgroundColor;
		[EngineState] float? fixedAspect;
		public float aspect { get { return fixedAspect ?? (float)Screen.width / Screen.height; } set { fixedAspect = value; } }

		public static Camera main
		{
			get
			{
				return Engine.objects.Where(o => o.live && o.tag == "MainCamera")
					.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
			}
		}
		public static Camera mainCamera { get { return main; } }

		/// <summary>
		/// This maps points as if the camera were orthographic and unrotated; Unity uses the
		/// camera's actual projection, perspective by default, and its full transform.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (orthographicSize * aspect) * Screen.width / 2 + Screen.width / 2f,
				(p.y - c.y) / orthographicSize * Screen.height / 2 + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) / (Screen.width / 2f) * orthographicSize * aspect,
				c.y + (p.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize, c.z + p.z);
		}
	}

	public static class GUI
	{
		public struct Drawn { public Rect rect; public string text; public Texture2D texture; }
		/// <summary>What Label and DrawTexture drew in the last frame, for the host to read.</summary>
		public static readonly List<Drawn> drawn = new List<Drawn>();
		public static int depth;
		public static void Label(Rect rect, string text, GUIStyle style) { drawn.Add(new Drawn { rect = rect, text = text }); }
		public static void DrawTexture(Rect rect, Texture2D texture) { drawn.Add(new Drawn { rect = rect, texture = texture }); }
		public static bool Button(Rect rect, string text) { return Engine.guiClick.HasValue && rect.Contains(Engine.guiClick.Value); }
	}
}
