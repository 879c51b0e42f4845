// A plain stand-in for the system's rate dialog plug-in (RateMe, RateMeListener): nothing is
// shown; askToRate logs the dialog, and the host, standing in for the system, answers it through
// RateMeListener's answer methods, which raise the listener's events.
using System;
using UnityEngine;

public static class RateMe
{
	public static void askToRate(string appId, string title, string message, string rate, string remindMe, string cancel)
	{
		Debug.Log("RateMe.askToRate " + appId + " | " + title + " | " + message + " | " + rate + " | " + remindMe + " | " + cancel);
	}
	public static void resetState() { Debug.Log("RateMe.resetState"); }
	public static void setRemindMeDelay(TimeSpan delay) { Debug.Log("RateMe.setRemindMeDelay " + delay); }
}

public static class RateMeListener
{
	public static event Action OnRateClickedEvent, OnRemindMeClickedEvent, OnCancelClickedEvent;
	public static void Rate() { if (OnRateClickedEvent != null) OnRateClickedEvent(); }
	public static void RemindMe() { if (OnRemindMeClickedEvent != null) OnRemindMeClickedEvent(); }
	public static void Cancel() { if (OnCancelClickedEvent != null) OnCancelClickedEvent(); }
}
