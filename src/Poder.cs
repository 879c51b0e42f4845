using UnityEngine;

public class Poder : MonoBehaviour
{
	public Sprite sprite;
	public Enums.Power power = Enums.Power.Speed;
	private LevelManager levelManager;

	// Use this for initialization
	void Start ()
	{
		// Cambiar la animación según el poder que sea.
		if (power == Enums.Power.Fire) {
			sprite.animation.Play ("poder-disparo");
		} else if (power == Enums.Power.Jump) {
			sprite.animation.Play ("poder-salto");
		} else if (power == Enums.Power.Speed) {
			sprite.animation.Play ("poder-velocidad");
		}
		levelManager = GameObject.FindWithTag ("LevelManager").GetComponent<LevelManager> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Any collider entering the trigger gets OnPower, and no receiver is required; the sound is
	/// named after the power, e.g. "Speed".
	/// </summary>
	void OnTriggerEnter (Collider other)
	{
		// Avisar a white que está tomando el poder
		other.gameObject.SendMessage ("OnPower", power, SendMessageOptions.DontRequireReceiver);
		levelManager.GetSoundManager ().SendMessage ("Play", power.ToString ());
	}
}
