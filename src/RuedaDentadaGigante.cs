/*
 * Makes this object track the white transform along a single axis every frame, optionally waiting
 * until an object tagged White triggers it and halting once stopped is set.
 */
using UnityEngine;

public class RuedaDentadaGigante : MonoBehaviour {
	public Transform white;
	
	public enum Tipo { horizontal, vertical };
	public Tipo tipo;
	private bool triggered = false;
	public bool waitForTrigger = false;
	private bool stopped = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (waitForTrigger && !triggered) return;
		if (stopped) return;
		
		// Horizontal keeps its own x and z and copies white's y; vertical copies white's x
		// instead.
		if (tipo == Tipo.horizontal) {
			Vector3 pos = transform.position;
			Vector3 whitePos = white.position;
			transform.position = new Vector3(pos.x, whitePos.y, pos.z);
			
		} else if (tipo == Tipo.vertical) {
			Vector3 pos = transform.position;
			Vector3 whitePos = white.position;
			transform.position = new Vector3(whitePos.x, pos.y, pos.z);
		}
	}
	
	void OnTriggerEnter2(Collider other) {
		if (other.gameObject.tag == "White") {
			triggered = true;
		}
	}
	
	void Stop() {
		stopped = true;
	}
}
