using UnityEngine;

/// <summary>
/// One node in a linked chain of waypoints; a null next ends the chain.
/// </summary>
public class Waypoint : MonoBehaviour {
	public Waypoint next;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
