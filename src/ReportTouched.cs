using UnityEngine;

public class ReportTouched : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Relays OnTouched upward as OnTouched2; a missing receiver logs an error.
	/// </summary>
	public void OnTouched(){
		gameObject.SendMessageUpwards("OnTouched2");
	}
}
