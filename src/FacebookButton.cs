using UnityEngine;

public class FacebookButton : MonoBehaviour {

	public Transform reportTo;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnMouseDown() {
		Debug.Log("Facebook button mouse down");
		// The press goes to the explicit target when one is set. Otherwise it is sent up through
		// this object and its parents.
		if (this.reportTo != null) {
			reportTo.gameObject.SendMessage("OnFacebookButtonPressed", this.transform);
		}
		else {
			gameObject.SendMessageUpwards("OnFacebookButtonPressed", this.transform);
		}
	}
}
