/*
 * Runs a message through a fixed sequence of animations: in, hold, out, and then end. Each step
 * waits for OnAnimEnd2 to set animEnd, and reaching end reports OnAnimEnd to the parents.
 */
using UnityEngine;

public class Mensaje : MonoBehaviour {

	public string animIn;
	public string animOut;
	public string animHold;
	public bool animEnd = false;
	public bool autostart = false;
	enum State {
		initial,
		animIn,
		animOut,
		animHold,
		end
	}
	State state;
	/// <summary>
	/// The animation for a state plays once, on the frame when state changes to differ from
	/// nextState.
	/// </summary>
	State nextState;
	
	// Use this for initialization
	void Start () {
		animEnd = false;
		state = State.initial;
		if(autostart) {
			nextState = State.animIn;
		} else {
			nextState = State.initial;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(state == State.animIn) {
			// Clearing animEnd stops one end notice from also advancing the next stage.
			if(animEnd) {
				nextState = State.animHold;
				animEnd = false;
			}
		} else if(state == State.animHold) {
			if(animEnd) {
				nextState = State.animOut;
				animEnd = false;
			}
		} else if(state == State.animOut) {
			if(animEnd) {
				nextState = State.end;
				animEnd = false;
			}
		}
		
		if(state != nextState) {
			if(nextState == State.animIn) {
				Utils2.Play(animation, animIn);
			} else if(nextState == State.animHold) {
				Utils2.Play(animation, animHold);
			} else if(nextState == State.animOut) {
				Utils2.Play(animation, animOut);
			} else if(nextState == State.end) {
				SendMessageUpwards("OnAnimEnd", transform);
			}
			state = nextState;
		}
	}
	
	public void OnAnimEnd2() {
		animEnd = true;
	}

	public void OnMessageIn() {
		// Resetting state to initial makes the animIn transition fire even if the message had
		// already run. Clearing animEnd drops any stale notice.
		state = State.initial;
		nextState = State.animIn;
		animEnd = false;
	}
	
	public void OnMessageInit() {
		// Shows the first frame of the in animation, frozen.
		Utils2.RewindAndStop(animation, animIn);
	}

}
