// A plain stand-in for the analytics plug-in (LocalyticsAndroid): no service stands behind it; it
// logs each session start and end and each event with its attributes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LocalyticsAndroid
{
	public static void startSession(string key) { Debug.Log("Localytics session start " + key); }
	public static void endSession() { Debug.Log("Localytics session end"); }
	public static void tagEvent(string name) { Debug.Log("Localytics event " + name); }
	public static void tagEventWithAttributes(string name, Dictionary<string, string> attributes)
	{
		Debug.Log("Localytics event " + name + " " + string.Join(" ", attributes.Select(a => a.Key + "=" + a.Value)));
	}
}
