using UnityEngine;

/// <summary>
/// Tutorial pop-up that starts reacting after waitBeforeReadyTime and fades with White entering and
/// leaving.
/// </summary>
public class TriggerPopUp : MonoBehaviour {
	private enum State { initial, ready, show, hide };
	private LevelManager levelManager;
	public float waitBeforeReadyTime = 2.0f; 
	
	// Aparece só na versión de móbil, para sitiar indicacións de táctil.
	public bool forMobileVersion = true; 
	
	// e só na versión para PC, para facer descripcions de teclas co rato.
	public bool forPCVersion = false; 
	
	private State state;
	private State nextState;
	private bool show;
	private bool hide;
	private float timer = 0.0f;
	
	// Use this for initialization
	void Start () {
		GameObject lm = GameObject.FindWithTag("LevelManager");
		if (lm != null) {
			levelManager = lm.GetComponent<LevelManager>();
		}
		state = State.initial;
		nextState = State.initial;
		if (!forMobileVersion) {
			// Destroyed unless flagged for the mobile build; forPCVersion is not read here.
			Object.Destroy(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (state == State.initial) {
			// The timer stops just before the limit; with a wait of 2 seconds it switches to ready
			// on the frame that would pass 2.
			if (timer + Time.deltaTime > waitBeforeReadyTime) {
				nextState = State.ready;
			} else {
				timer += Time.deltaTime;
			}
		} else if (state == State.ready) {
			if (show) {
				nextState = State.show;
				show = false;
			} else if (hide) {
				nextState = State.hide;
				hide = false;
			}
		} else if (state == State.show) {
			if (hide) {
				nextState = State.hide;
				hide = false;
			}
		} else if (state == State.hide) {
			if (show) {
				nextState = State.show;
				show = false;
			}
		}
		
		if (state != nextState) {
			if (nextState == State.show) {
				// Showing plays FadeOUT and hiding plays FadeIN, as these clips are named.
				animation.CrossFade("FadeOUT");
			}
			else if (nextState == State.hide) {
				animation.CrossFade("FadeIN");
			}
			state = nextState;
		}	
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.name == "White") {
			show = true;
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (other.name == "White") {
			hide = true;
		}
	}
}
