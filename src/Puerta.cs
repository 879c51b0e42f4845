/*
 * Shows or hides a door by switching its colliders and playing its vanish animation forward or
 * backward. Open and Close only record a request, which Update applies on the next frame through
 * DoOpen or DoClose; when the cheat flags are set, Update keeps every collider off each frame.
 */
using UnityEngine;

public class Puerta : MonoBehaviour {
	public enum InitialState { closed, opened };
	
	private enum State { opened, closed };
	private State state;
	private State nextState;
	
	public InitialState initialState;
	public Transform oneWayPlatform;
	public Transform[] extraColliders;
	
	// Use this for initialization
	void Start () {
		// Start applies the initial state at once, with state and nextState equal, so Update does
		// nothing until a request arrives.
		if (initialState == InitialState.closed) {
			state = State.closed;
			nextState = State.closed;
			DoClose();
		} else {
			state = State.opened;
			nextState = State.opened;
			DoOpen();
		}

		if (Flags.enableCheats && Flags.traverseDoors) {
			collider.enabled = false;
			if (oneWayPlatform != null) {
				oneWayPlatform.collider.enabled = false;				
			}
		}
	}
	
	// Update is called once per frame
	void Update () {		
		if (state != nextState) {
			if (nextState == State.opened) {
				DoOpen();
			} else if (nextState == State.closed) {
				DoClose();
			}
			state = nextState;
		}
		
		if (Flags.enableCheats && Flags.traverseDoors) {
			collider.enabled = false;
			foreach (Transform coll in extraColliders) {
				coll.collider.enabled = false;
			}
			if (oneWayPlatform != null) {
				oneWayPlatform.collider.enabled = false;				
			}
		}
	}
	
	public void Open() {
		// Requests are compared with the applied state, not the pending one: from closed, Open
		// then Close in one frame leaves nextState opened, since Close still sees state closed.
		if (state == State.closed) {
			nextState = State.opened;
		}
	}
	
	public void Close() {
		if (state == State.opened) {
			nextState = State.closed;
		}
	}
	
	public void DoOpen() {
		collider.enabled = false;
		Utils2.ForwardAndStop(animation, "puerta-desaparece");
		if (oneWayPlatform != null) {
			oneWayPlatform.collider.enabled = false;
		}
		foreach (Transform coll in extraColliders) {
			coll.collider.enabled = false;
		}
	}
	
	public void DoClose() {
		collider.enabled = true;
		foreach (Transform coll in extraColliders) {
			coll.collider.enabled = true;
		}
		Utils2.RewindAndStop(animation, "puerta-desaparece");
		// With a one-way platform the door blocks only through the platform's collider, so its own
		// and extra colliders, just enabled above, are turned off again.
		if (oneWayPlatform != null) {
			collider.enabled = false;
			foreach (Transform coll in extraColliders) {
				coll.collider.enabled = false;
			}			
			oneWayPlatform.collider.enabled = true;
		}
	}
}
