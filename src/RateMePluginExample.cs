/*
 * A small demo that subscribes to the static RateMe button events in Start and removes them in
 * OnDestroy. It shows a GUI button that opens a rating prompt. Each handler only logs which button
 * was pressed.
 */
using UnityEngine;
using System;

public class RateMePluginExample : MonoBehaviour
{
	static string APP_ID = "com.example.app";

	// Use this for initialization
	void Start ()
	{
		// Hook up to the RateMe button listener events
		RateMeListener.OnRateClickedEvent += OnRateClicked;
		// The remind delay of 30 seconds is set right after the handlers are connected.
		RateMeListener.OnRemindMeClickedEvent += OnRemindMeClicked;
		RateMeListener.OnCancelClickedEvent += OnCancelClicked;
		// Set the remind me time to 30 seconds
		RateMe.setRemindMeDelay(new TimeSpan(0, 0, 30));
	}

	void OnDestroy ()
	{
		// Removing the handlers stops the static events from keeping references to this destroyed
		// component.
		RateMeListener.OnRateClickedEvent -= OnRateClicked;
		RateMeListener.OnRemindMeClickedEvent -= OnRemindMeClicked;
		RateMeListener.OnCancelClickedEvent -= OnCancelClicked;
	}

	void OnGUI ()
	{
		// OnGUI can run several times per frame, and the button returns true only on the click
		// itself.
		if (GUI.Button(new Rect(10, 10, 200, 200), "Ask the user to rate")) {
			RateMe.askToRate(APP_ID, "Rate this app!", 
		                 	"If you enjoy it, rate it!", 
						 	"Rate", "Remind Me Later", "Don't ask again");
		}
	}

	void OnRateClicked ()
	{
		Debug.Log("RateMePluginExample - Rate button clicked");
	}

	void OnRemindMeClicked ()
	{
		Debug.Log("RateMePluginExample - RemindMe button clicked");
	}

	void OnCancelClicked ()
	{
		Debug.Log("RateMePluginExample - Cancel button clicked");
	}
}
