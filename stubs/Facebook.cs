// A plain stand-in for the share and sign-in plug-in (FacebookAndroid, FacebookManager): no
// service stands behind it. It keeps one session in memory, logs each post and dialog, answers
// through the plug-in's events, and fails graph requests and dialogs without a session; the host
// may refuse a sign-in or the publish permission as the player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum FacebookSessionDefaultAudience { Friends }

public static class FacebookManager
{
	public static event Action sessionOpenedEvent, preLoginSucceededEvent, dialogCompletedEvent, dialogDidNotCompleteEvent, reauthorizationSucceededEvent;
	public static event Action<string> loginFailedEvent, dialogCompletedWithUrlEvent, dialogFailedEvent, graphRequestFailedEvent, restRequestFailedEvent, reauthorizationFailedEvent;
	public static event Action<object> graphRequestCompletedEvent, restRequestCompletedEvent;
	public static event Action<bool> facebookComposerCompletedEvent;

	internal static void SessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
	internal static void LoginFailed(string e) { if (loginFailedEvent != null) loginFailedEvent(e); }
	internal static void ReauthorizationFailed(string e) { if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(e); }
	internal static void ReauthorizationSucceeded() { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
	internal static void GraphRequestCompleted(object o) { if (graphRequestCompletedEvent != null) graphRequestCompletedEvent(o); }
	internal static void GraphRequestFailed(string e) { if (graphRequestFailedEvent != null) graphRequestFailedEvent(e); }
	internal static void DialogCompletedWithUrl(string url) { if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url); }
	internal static void DialogFailed(string e) { if (dialogFailedEvent != null) dialogFailedEvent(e); }
}

public static class FacebookAndroid
{
	static List<string> permissions;
	/// <summary>The host's friends, as id and name, that me/friends answers with.</summary>
	public static readonly List<KeyValuePair<string, string>> friends = new List<KeyValuePair<string, string>>();
	/// <summary>The host, standing in for the player, refuses to sign in or to grant publishing.</summary>
	public static bool refuseLogin, refusePublish;

	public static void init() { Debug.Log("FacebookAndroid.init"); }

	public static void login()
	{
		if (refuseLogin) { FacebookManager.LoginFailed("refused"); return; }
		permissions = new List<string> { "read_stream" };
		Debug.Log("FacebookAndroid.login");
		// Here sign-in succeeds at once with read_stream as the only permission, and nothing is
		// shown; Facebook's own sign-in asks the player in a login dialog.
		FacebookManager.SessionOpened();
	}

	public static void reauthorizeWithPublishPermissions(string[] publish, FacebookSessionDefaultAudience audience)
	{
		if (refusePublish) { FacebookManager.ReauthorizationFailed("refused"); return; }
		permissions.AddRange(publish);
		Debug.Log("FacebookAndroid.reauthorize " + string.Join(",", publish));
		FacebookManager.ReauthorizationSucceeded();
	}

	public static void logout() { permissions = null; Debug.Log("FacebookAndroid.logout"); }
	public static bool isSessionValid() { return permissions != null; }
	public static List<object> getSessionPermissions() { return permissions.Cast<object>().ToList(); }

	static string Fields(Dictionary<string, string> args)
	{
		return string.Join(" ", args.Select(a => a.Key + "=" + a.Value));
	}

	public static void graphRequest(string path, string method, Dictionary<string, string> args)
	{
		if (!isSessionValid()) { FacebookManager.GraphRequestFailed("no session"); return; }
		if (method == "GET" && path == "me/friends")
		{
			ArrayList data = new ArrayList();
			foreach (var f in friends) data.Add(new Hashtable { { "id", f.Key }, { "name", f.Value } });
			FacebookManager.GraphRequestCompleted(new Hashtable { { "data", data } });
		}
		else if (method == "POST" && path.EndsWith("/feed"))
		{
			Debug.Log("FacebookAndroid.post " + path + " " + Fields(args));
			FacebookManager.GraphRequestCompleted(new Hashtable { { "id", path } });
		}
		else FacebookManager.GraphRequestFailed("unknown request " + method + " " + path);
	}

	public static void showDialog(string dialog, Dictionary<string, string> args)
	{
		if (!isSessionValid()) { FacebookManager.DialogFailed("no session"); return; }
		Debug.Log("FacebookAndroid.dialog " + dialog + " " + Fields(args));
		FacebookManager.DialogCompletedWithUrl("fbconnect://success?" + dialog);
	}
}
