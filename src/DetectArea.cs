using UnityEngine;

public class DetectArea : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnTriggerStay(Collider other)
	{
		if (other.gameObject.layer == Constants.LayerPlayer)
		{
			// Sends the player's transform to this object's parents, such as the spider's
			// OnPlayerDetected.
			gameObject.SendMessageUpwards("OnPlayerDetected",
			                              other.transform,
			                              SendMessageOptions.DontRequireReceiver);
		}
	} 
}
