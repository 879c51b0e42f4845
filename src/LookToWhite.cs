using UnityEngine;

public class LookToWhite : MonoBehaviour
{
	private Transform white;

	// Use this for initialization
	void Start ()
	{
		GameObject _white = GameObject.FindWithTag ("White");
		if (_white != null) {
			white = _white.transform;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (white == null)
			return;
		// A mainTextureScale of -1 on x mirrors the texture, so the object turns to face White.
		if (transform.position.x < white.position.x) {
			renderer.material.mainTextureScale = new Vector3 (1, 1);
		} else {
			renderer.material.mainTextureScale = new Vector3 (-1, 1);
		}
	}
}
