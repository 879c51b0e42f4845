/*
 * Turns an animation-end notice into an OnAnimEnd message sent upward on the next Update. It also
 * shows or hides an object named "Loading" during fades.
 */
using UnityEngine;

public class Fader : MonoBehaviour {
	
	bool animEnd;
	
	// Use this for initialization
	void Start () {
		animEnd = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (animEnd){
			// The flag is cleared after sending, so each OnAnimEnd call produces one message.
			SendMessageUpwards("OnAnimEnd", transform, SendMessageOptions.DontRequireReceiver);
			animEnd = false;
		}
	}
	
	public void OnAnimEnd(){
		animEnd = true;
        GameObject.Find("Loading").renderer.enabled = false;
	}

	public void OnFadeOut(){
		renderer.enabled = true;
        Debug.Log("ON FADE OUT!!!");
		GameObject.Find("Loading").renderer.enabled = true;
        GameObject.Find("Loading").animation.Play("loadingFade-Out");
	}
	
	public void OnEndFadeIn(){
		renderer.enabled = false;
	}
}
