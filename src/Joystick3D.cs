using UnityEngine;

/// <summary>
/// On-screen stick: a touch that begins on its collider sets inputValue to the finger's offset
/// from the centre over radius, at most length 1, until that finger lifts.
/// </summary>
public class Joystick3D : MonoBehaviour {

	public float radius = 1;
	public Vector2 inputValue;
	private int touchId = -1;

	// Update is called once per frame
	void Update () {
		foreach (Touch t in Input.touches) {
			Vector3 point = Camera.main.ScreenToWorldPoint (t.position);
			if (touchId < 0 && t.phase == TouchPhase.Began) {
				RaycastHit hit;
				if (Physics.Raycast (point, Vector3.forward, out hit) && hit.transform == transform) {
					touchId = t.fingerId;
				}
			}
			if (t.fingerId == touchId) {
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
					touchId = -1;
					inputValue = Vector2.zero;
				} else {
					Vector2 offset = (Vector2)(point - transform.position) / radius;
					inputValue = offset.magnitude > 1 ? offset / offset.magnitude : offset;
				}
			}
		}
		if (touchId >= 0 && System.Array.TrueForAll (Input.touches, t => t.fingerId != touchId)) {
			touchId = -1;
			inputValue = Vector2.zero;
		}
	}
}
