/*
 * Turns a touch drag on this object, or a held look-down request, into moveValue, a world-space
 * offset read by MainCamera. Every state change resets moveValue to zero.
 */
using UnityEngine;

public class MoveCamera : MonoBehaviour
{
	private enum State
	{
		idle,
		movingTouch,
		movingDown,
	};

	private State state;
	private State nextState;
	private int touchId;
	private Vector3 touchOrigin;
	public Vector3 moveValue;
	private bool lookDown;
	public float lookDownSpeed = 1;
	public float lookDownLimit = 4;

	// Use this for initialization
	void Start ()
	{
		state = State.idle;
		nextState = State.idle;
		moveValue = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (state == State.idle) {
			foreach (Touch t in Input.touches) {
				RaycastHit hit;
				Vector3 rayOrigin = Camera.main.ScreenToWorldPoint (t.position);
				// The ray runs along +z from the touch's world point, so only this object's
				// collider on that layer starts a drag; if several touches begin here, the last
				// one wins.
				LayerMask mask = 1 << Constants.LayerMoveCamera;
				if (t.phase == TouchPhase.Began && Physics.Raycast (rayOrigin, Vector3.forward, out hit, Mathf.Infinity, mask) && hit.transform == transform) {
					touchId = t.fingerId;
					nextState = State.movingTouch;
					touchOrigin = t.position;
				}
			}
			// This is checked after the touch loop, so look-down overrides a drag begun in the
			// same frame.
			if (lookDown) {
				nextState = State.movingDown;
			}
		} else if (state == State.movingTouch) {
			foreach (Touch t in Input.touches) {
				if (t.fingerId == touchId) {
					if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended) {
						nextState = State.idle;
					} else if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary) {
						Vector3 move = Camera.main.ScreenToWorldPoint (t.position);
						Vector3 origin = Camera.main.ScreenToWorldPoint (touchOrigin);
						moveValue = move - origin;
					}
				}
			}
		} else if (state == State.movingDown) {
			if (lookDown) {
				// Grows straight down at lookDownSpeed per second, capped at lookDownLimit; with 1
				// and 4 it reaches 4 units after 4 seconds.
				moveValue += Vector3.down * lookDownSpeed * Time.deltaTime;
				if (moveValue.magnitude > lookDownLimit) {
					moveValue = Vector3.down * lookDownLimit;
				}
			}
			else {
				nextState = State.idle;
			}
		}
		if (state != nextState) {
			if (nextState == State.movingTouch) {
				moveValue = Vector3.zero;
			}
			if (nextState == State.movingDown) {
				moveValue = Vector3.zero;
			} else if (nextState == State.idle) {
				moveValue = Vector3.zero;
			}
			state = nextState;
		}
		// This is cleared every frame, so OnLookDown must be called each frame to keep looking
		// down.
		lookDown = false;
	}

	public void OnLookDown ()
	{
		lookDown = true;
	}
}
