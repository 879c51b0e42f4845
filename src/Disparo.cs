/*
 * A projectile moving horizontally at speed in its facing direction for lifeTime seconds. It hits
 * whatever it overlaps and then ends. On ending it may spawn a spark effect where the last target
 * stood and destroys itself. Update applies the state set in nextState.
 */
using UnityEngine;

public class Disparo : MonoBehaviour
{
	// States
	enum State
	{
		initial,
		fly,
		end
	}
	State state, nextState;

	// FX
	public GameObject sparksFX;
	GameObject sparksInst;
	/// <summary>
	/// Position of the most recently overlapped collider, used to place the sparks.
	/// </summary>
	Vector3 sparksPosition;
	bool doSparks;
	
	// Info
	public Enums.Facing facing 	= Enums.Facing.RIGHT;
	public float speed 			= 1;

	// Life time
	public float lifeTime 		= 1;
	float lifeTimer;

	// Sprites
	public Sprite sprite;
	
	
	// Use this for initialization
	void Start ()
	{
		state = State.initial;
		// Requesting fly at once means the first Update plays the flight animation and loads
		// lifeTimer.
		nextState = State.fly;
		doSparks = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch (state)
		{
			case State.fly:
			// The shot ends on the frame the remaining time would reach zero. For example,
			// lifeTime 1 at 0.02 s per frame lasts about 50 frames.
			if (lifeTimer - Time.deltaTime <= 0)
			{
				nextState = State.end;
			}
			else
			{
				lifeTimer -= Time.deltaTime;
			}
			break;
		}


		// Change state
		if (state != nextState)
		{
			switch (nextState)
			{
				case State.fly:
				if (sprite)
				{
					sprite.animation.Play("disparo-vuela");
				}
				lifeTimer = lifeTime;
				break;
				case State.end:
				// Sparks!!
				if (doSparks && sparksFX && !sparksInst)
				{
					Vector3 position = sparksPosition;
					
					if (facing == Enums.Facing.RIGHT)
						position -= new Vector3(0.35f, -0.2f, 0);
					else
						position += new Vector3(0.35f, -0.2f, 0);
					
					position.z = -1;
					sparksInst = Instantiate(sparksFX, position, 
					                         sparksFX.transform.rotation) 
								as GameObject;
					sparksInst.GetComponent<Sprite>().facing = facing;
					doSparks = false;
				}
				
				
				// Destroy rocket
				Destroy (gameObject);
				
				// Returns right after Destroy so the object is not moved again this frame.
				return; // get out!
			}
			
			state = nextState;
		}


		transform.position += (facing == Enums.Facing.LEFT ? -1 : 1)
			* new Vector3(speed * Time.deltaTime, 0, 0);

		if (sprite)
		{
			sprite.SetFacing(facing);
		}
	}
	
	void OnTriggerStay(Collider other)
	{
		if (state == State.fly)
		{
			sparksPosition = other.transform.position;

			// Hit someone
			Structs.AttackHit hit = new Structs.AttackHit();
			hit.facing = facing;
			
			// SendMessage reaches only the touched object, not its parents, and repeats every stay
			// frame while flying.
			other.gameObject.SendMessage("OnAttackHit",
			                             hit,
			                             SendMessageOptions.DontRequireReceiver);

			// Not in margins
			if (other.gameObject.layer != Constants.LayerSwitches) 
			{
				nextState = State.end;
				doSparks = true;
			}
		}
	}

	public void SpriteEndAnim(Sprite _sprite)
	{
	
	}
}
