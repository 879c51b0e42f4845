/*
 * Once an object tagged White sets triggered, Update either destroys every listed object or sends
 * each one the message named by param, a single time.
 */
using UnityEngine;

public class TriggerObjectAction : MonoBehaviour {
	public enum Action { destroy, sendMessage };
	public Action action;
	public string param;
	public Transform[] objs;
	private bool triggered = false;
	private bool done = false;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (!done && triggered) {
			foreach (Transform o in objs) {
				if (action == Action.destroy) {
					Destroy(o.gameObject);	
				} else if (action == Action.sendMessage) {
					o.gameObject.SendMessage(param, null, SendMessageOptions.DontRequireReceiver);
				}
				
			}
			done = true;	
		}
		// Cleared each frame, so triggered only covers contact since the last Update; done keeps
		// the action from repeating.
		triggered = false;
	}
	
	void OnTriggerEnter2(Collider other) {
		if (other.gameObject.tag == "White") {
			triggered = true;
		}
	}
}
