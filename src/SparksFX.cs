using UnityEngine;

/// <summary>
/// Plays the hit-spark sound once, on the first Update, and destroys itself when its animation
/// reports the end.
/// </summary>
public class SparksFX : MonoBehaviour {
	private LevelManager levelManager;
	public bool noSound = false;
	private bool started = false;

	// Use this for initialization
	void Start () {
		levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!started && !noSound) {
			levelManager.GetSoundManager().SendMessage("Play", "hitSparks");
			started = true;
		}
	}
	
	private void OnEndAnim() {
		UnityEngine.Object.Destroy(gameObject);
	}
}
