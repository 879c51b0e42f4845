using UnityEngine;

public class TouchableLogo : MonoBehaviour {
	
	public string url = "http://briveren.com";

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Needs a collider on this object to receive the tap.
	/// </summary>
	void OnMouseDown()
	{
		Application.OpenURL(url);
	}
}
