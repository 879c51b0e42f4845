// A plain stand-in for the engine's downloads: WWW reads a file:// URL or fetches an http:// URL
// on this machine, done two frames after it starts; an asset bundle is a text file naming
// one asset per line; Caching remembers what was downloaded in the run (shared/ENGINE.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
	public sealed class WWW
	{
		readonly int startFrame;
		readonly AssetBundle bundle;
		readonly string failure;

		WWW(string url, int version)
		{
			startFrame = Engine.frameCount;
			try
			{
				string text;
				if (url.StartsWith("file://")) text = File.ReadAllText(url.Substring("file://".Length));
				else using (HttpClient client = new HttpClient()) text = client.GetStringAsync(url).GetAwaiter().GetResult();
				bundle = new AssetBundle(text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
				Caching.cached.Add(url + "#" + version);
			}
			catch (Exception e) { failure = e.Message; }
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, version); }
		public bool isDone { get { return Engine.frameCount > startFrame + 1; } }
		public float progress { get { return isDone ? 1 : 0; } }
		public string error { get { return isDone ? failure : null; } }
		public AssetBundle assetBundle { get { return isDone ? bundle : null; } }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}

	public sealed class AssetBundle : Object
	{
		readonly HashSet<string> names;
		internal AssetBundle(IEnumerable<string> lines) { names = new HashSet<string>(lines.Select(Last)); }
		static string Last(string path) { return path.Substring(path.LastIndexOf('/') + 1); }

		public Object Load(string name)
		{
			if (destroyed || !names.Contains(Last(name))) return null;
			return Engine.assets.Where(a => Last(a.Key) == Last(name)).Select(a => a.Value).FirstOrDefault();
		}
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public static class Caching
	{
		internal static readonly HashSet<string> cached = new HashSet<string>();
		public static bool IsVersionCached(string url, int version) { return cached.Contains(url + "#" + version); }
		public static bool CleanCache() { cached.Clear(); return true; }
	}
}
