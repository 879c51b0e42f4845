/*
 * Logs each trigger callback on this collider and forwards it to the parents under the same name
 * with a "2" suffix, passing the other collider.
 */
using UnityEngine;

public class ReportTrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Unity calls OnTriggerStay on each physics step while the colliders overlap, so it logs and
	/// sends repeatedly.
	/// </summary>
	public void OnTriggerStay(Collider other){
		Debug.Log("Trigger stay");
		gameObject.SendMessageUpwards("OnTriggerStay2", other, SendMessageOptions.DontRequireReceiver);
	}
	public void OnTriggerEnter(Collider other){
		Debug.Log("Trigger enter");
		gameObject.SendMessageUpwards("OnTriggerEnter2", other, SendMessageOptions.DontRequireReceiver);
	}
	public void OnTriggerExit(Collider other){
		Debug.Log("Trigger exit");
		gameObject.SendMessageUpwards("OnTriggerExit2", other, SendMessageOptions.DontRequireReceiver);
	}
	
}
