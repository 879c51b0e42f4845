using UnityEngine;

public class ReportPressed : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Passes a click up the hierarchy as OnPressed; a missing receiver logs an error.
	/// </summary>
	public void OnMouseDown(){
		gameObject.SendMessageUpwards("OnPressed");
	}
}
