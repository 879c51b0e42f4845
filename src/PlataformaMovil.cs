/*
 * Moves a platform back and forth along x or y between two marker positions at speed units per
 * second, optionally waiting until an object tagged White touches it. It first jumps to a point a
 * phase fraction of the way from p1 to p2, then heads toward p2; on each turn it snaps exactly
 * onto the end it reached.
 */
using UnityEngine;

public class PlataformaMovil : MonoBehaviour
{
	private enum State {
		initial,
		goingTo1,
		goingTo2,
		waitForTouch,
	};
	private State state;
	private State nextState;
	public Transform point1;
	public Transform point2;
	public float speed = 1.0f;
	/// <summary>
	/// This is the fraction of the distance from p1 to p2 used for the start position; for example,
	/// 0.5 with p1.x 0 and p2.x 10 puts the platform at x 5.
	/// </summary>
	public float phase;
	public enum PlatformType {
		horizontal, // horizontal
		vertical, // vertical
	};
	public PlatformType type;
	private Vector3 p1;
	private Vector3 p2;
	public bool waitForTouch;
	private bool touched;

	// Use this for initialization
	void Start ()
	{
		state = State.initial;
		if (!waitForTouch) {
			nextState = State.goingTo2;
		} else {
			nextState = State.waitForTouch;
		}
		p1 = point1.transform.position;
		p2 = point2.transform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (state == State.waitForTouch && touched) {
			nextState = State.goingTo2;
		} else if (state == State.goingTo2) {
			Vector3 actualPos = transform.position;
			float increment = speed * Time.deltaTime;
			if (type == PlatformType.horizontal) {
				// Motion toward p2 is always positive along the axis, so p2 must lie right of or
				// above p1 for the turn to happen. The frame that would pass p2 does not move the
				// platform and only switches direction.
				if (actualPos.x + increment > p2.x) {
					nextState = State.goingTo1;
				} else {
					transform.position = new Vector3(actualPos.x + increment, actualPos.y, actualPos.z);
				}
			} else {
				if (actualPos.y + increment > p2.y) {
					nextState = State.goingTo1;
				} else {
					transform.position = new Vector3(actualPos.x, actualPos.y + increment, actualPos.z);
				}
			}
		} else if (state == State.goingTo1) {
			Vector3 actualPos = transform.position;
			float increment = speed * Time.deltaTime;
			if (type == PlatformType.horizontal) {
				if (actualPos.x - increment < p1.x) {
					nextState = State.goingTo2;
				} else {
					transform.position = new Vector3(actualPos.x - increment, actualPos.y, actualPos.z);
				}
			} else {
				if (actualPos.y - increment < p1.y) {
					nextState = State.goingTo2;
				} else {
					transform.position = new Vector3(actualPos.x, actualPos.y - increment, actualPos.z);
				}
			}
		}
		if (state != nextState) {
			if (state == State.initial) {
				Vector3 lerpResult = p1 + (p2 - p1) * phase;
				Vector3 actualPos = transform.position;
				if (type == PlatformType.horizontal) {
					transform.position = new Vector3(lerpResult.x, actualPos.y, actualPos.z);
				} else {
					transform.position = new Vector3(actualPos.x, lerpResult.y, actualPos.z);
				}
			} else if (state == State.waitForTouch) {
			}
			// Snaps onto the end just reached: turning toward p2 puts the platform on p1, and
			// turning toward p1 puts it on p2. Leaving initial or waitForTouch never snaps, so the
			// phase position is kept.
			if (state != State.initial && state != State.waitForTouch && nextState == State.goingTo2) {
				Vector3 actualPos = transform.position;
				if (type == PlatformType.horizontal) {
					transform.position = new Vector3(p1.x, actualPos.y, actualPos.z);
				} else {
					transform.position = new Vector3(actualPos.x, p1.y, actualPos.z);
				}
			} else if (state != State.initial && state != State.waitForTouch && nextState == State.goingTo1) {
				Vector3 actualPos = transform.position;
				if (type == PlatformType.horizontal) {
					transform.position = new Vector3(p2.x, actualPos.y, actualPos.z);
				} else {
					transform.position = new Vector3(actualPos.x, p2.y, actualPos.z);
				}
			}
			
			state = nextState;
		}
		// touched lasts one frame, so a trigger callback is seen only by the next Update.
		touched = false;
	}

	void OnTriggerEnter2(Collider c)
	{
		if (c.gameObject.tag == "White") {
			touched = true;
		}
	}
}
