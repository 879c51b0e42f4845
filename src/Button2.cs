/*
 * Reports a click on this collider to its parent objects as OnButton2Down with the button's id. If
 * a scene object named "Musica" exists, it is also asked to play the menu sound at soundIndex.
 */
using UnityEngine;

public class Button2 : MonoBehaviour {

	public ButtonId id;
	public int soundIndex;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void OnMouseDown(){
		gameObject.SendMessageUpwards("OnButton2Down", id, SendMessageOptions.DontRequireReceiver);
		
		GameObject g = GameObject.Find("Musica");
		if (g != null){
			g.SendMessage("PlayMenuButton", soundIndex, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// The values are sent upward as the payload of OnButton2Down.
	/// </summary>
	public enum ButtonId {
		Next,
		NewGame,
		Continue,
		Howtoplay,
		Previous,
		Back,
		letsGo
	}
}
