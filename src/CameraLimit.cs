using UnityEngine;

/// <summary>
/// Holds only flags; this file reads none of them.
/// </summary>
public class CameraLimit : MonoBehaviour {
	
	public bool top;
    public bool bottom;
	public bool left;
	public bool right;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
