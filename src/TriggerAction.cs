/*
 * Performs a configured batch of level actions when an object named White enters its trigger or
 * when DoAction is called. After an optional delay, the coroutine closes and opens doors, toggles
 * objects, plays a sound or music, blinks a fader, ends the level and freezes the White-tagged
 * object. It then starts any chained action, which applies its own delay.
 */
using UnityEngine;
using System.Collections;

public class TriggerAction : MonoBehaviour {
	public Transform[] closeDoors;
	public Transform[] openDoors;
	public Transform[] disable;
	public Transform[] enable;
	public string playSound;
	public float musicOffset;
	public int playMusic = -1; // > 0 playMusic 0 stopMusic -1 nothing
	public bool once;
	private bool done = false;
	public Transform fader;
	public bool blink = false;
	public bool endLevel = false;
	public bool freezeWhite = false;
	public float delay = 0;
	private float timer = 0;
	public TriggerAction chainedAction;
	private LevelManager levelManager;
	
	// Use this for initialization
	void Start () {
		levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.name == "White") {
			DoAction();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (delay > 0 && timer < delay) {
			timer += Time.deltaTime;
		}
	}
	
	public void DoAction() {
		// done is set on every call, but it blocks repeats only when once is true.
		if (once && done) return;
		done = true;
		StartCoroutine(DoActionCoroutine());
	}
	
	IEnumerator DoActionCoroutine() {
		if (delay > 0) {
			yield return new WaitForSeconds(delay); 
		}
		
		foreach (Transform puerta in closeDoors) {
			// All listed doors are closed before any are opened, and each is sent Close with
			// default SendMessage options, which expect a receiver.
			puerta.gameObject.SendMessage("Close");
		}
		
		foreach (Transform puerta in openDoors) {
			puerta.gameObject.SendMessage("Open");
		}
		
		foreach (Transform t in disable) {
			t.gameObject.SetActiveRecursively(false);
		}
		
		foreach (Transform t in enable) {
			t.gameObject.SetActiveRecursively(true);
		}
		
		if (!Utils2.IsEmpty(playSound)) {
			levelManager.GetSoundManager().SendMessage("Play", playSound);
		}
		
		if (playMusic >= 0) {
			if (playMusic == 0) {
				levelManager.GetSoundManager().SendMessage("StopMusic");
			} else {
				GameObject soundManager = levelManager.GetSoundManager();
				// The offset is sent first because PlayMusic consumes and clears it.
				soundManager.SendMessage("SetPlayMusicOffset", musicOffset);
				soundManager.SendMessage("PlayMusic", playMusic);
			}
		}
		
		if (blink && fader != null) {
			fader.animation.Play("fader-blink");
		}
		
		if (endLevel) {
			levelManager.OnLevelCompleted();
		}
		
		if (freezeWhite) {
			GameObject white = GameObject.FindWithTag("White");
			white.SendMessage("Freeze");
		}
		
		if (chainedAction != null) {
			chainedAction.DoAction();
		}
	}
}
