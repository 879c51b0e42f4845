using UnityEngine;

/// <summary>
/// Sits on each page and reports its own animation end to the parent MenuHowtoplay.
/// </summary>
public class MenuHowtoplayStep : MonoBehaviour {
	private bool animEnd;
	
	// Use this for initialization
	void Start () {
		animEnd = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (animEnd) {
			SendMessageUpwards("OnAnimStepEnd", transform);
			animEnd = false;
		}
	}
	
	public void OnAnimEnd() {
		animEnd = true;
	}
}
