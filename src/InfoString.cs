/*
 * Rewrites the attached GUIText every frame with the version, the scene name and the main camera's
 * x, y and z position.
 */
using UnityEngine;

public class InfoString : MonoBehaviour {

	private GUIText guiText;
	
	// Use this for initialization
	void Start () {
		guiText = GetComponent<GUIText>();
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos = Camera.main.transform.position;
		guiText.text = "" + Constants.VersionString + " | " + Application.loadedLevelName;
		// The {0:00.00} format pads to two integer digits and two decimals; for example, 3.5
		// becomes "03.50".
		guiText.text += " | " + string.Format("{0:00.00}", pos.x);
		guiText.text += " , " + string.Format("{0:00.00}", pos.y);
		guiText.text += " , " + string.Format("{0:00.00}", pos.z);
	}
	
}
