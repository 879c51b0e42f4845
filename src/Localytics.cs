/*
 * Keeps one LocalyticsAndroid session open across scene loads. The first instance starts it with
 * key in Start and ends it in its own OnDestroy, while later copies destroy themselves without
 * touching the session. TagEvent passes attributes only when they are non-null.
 */
using UnityEngine;
using System.Collections.Generic;

public class Localytics : MonoBehaviour {
	public string key;
	public static Localytics instance;
		// Use this for initialization
	void Start () {
		if (instance != null) {
			Destroy(this.gameObject);
			return;
		}

		instance = this;
		Debug.Log("Localytics start");
		LocalyticsAndroid.startSession (key); 
		DontDestroyOnLoad(this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy () {

		if (instance != this) {
			return;
		}
		Debug.Log("Localytics destroy");
		LocalyticsAndroid.endSession ();
	}
	
	public void TagEventSimple(string name) {
		TagEvent (name, null);
	}
	
	public void TagEvent(string name, Dictionary<string, string> attributes = null) {
		
		Debug.Log("Tag Event " + name);
		if (attributes == null) {
			LocalyticsAndroid.tagEvent(name);
		}
		else {
			LocalyticsAndroid.tagEventWithAttributes(name, attributes);
		}
		
	}
}
