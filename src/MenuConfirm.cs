/*
 * Drives a yes/no confirmation box. A Yes or No press is forwarded upward as OnConfirm with true
 * or false, and the child "Fader" collider is on only between menu start and menu end.
 */
using UnityEngine;

public class MenuConfirm : MonoBehaviour {
	
	bool animEnd;
	public bool pauseMode = false;
	public float faderAlpha = 0.7f;
	
	// Use this for initialization
	void Start () {
		animEnd = false;
		// In pause mode, the fader is made partly transparent at faderAlpha, leaving its RGB
		// unchanged.
		if (pauseMode){
			Transform fader = transform.Find("Fader");
			if(fader) {
				Color c = fader.renderer.material.color;
				fader.renderer.material.color = new Color(c.r, c.g, c.b, faderAlpha);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (animEnd){
			SendMessageUpwards("OnAnimEnd", transform);
			animEnd = false;
		}
	}
	
	public void OnButtonDown(ButtonId id) {
		// Ids other than Yes and No are ignored.
		if(id == ButtonId.Yes) {
			SendMessageUpwards("OnConfirm", true);
		} else if(id == ButtonId.No) {
			SendMessageUpwards("OnConfirm", false);
		}
	}
	
	public void OnAnimEnd(){
		animEnd = true;
	}
	
	/// <summary>
	/// These three methods assume a child named "Fader" with a collider exists.
	/// </summary>
	public void OnMenuInit(){
		Transform trans = transform.Find("Fader");
		trans.collider.enabled = false;
	}
	
	public void OnMenuStart(){
		Transform trans = transform.Find("Fader");
		trans.collider.enabled = true;
	}
	
	public void OnMenuEnd(){
		Transform trans = transform.Find("Fader");
		trans.collider.enabled = false;
	}
}
