/*
 * A jumping enemy that stands for a while, then hops a series of jumps, reversing direction at the
 * start of each series, and jumps straight at the player while chasing. Update runs a state
 * machine: Stand leads to Jump, each landing passes through Rejump, and the series ends back in
 * Stand. Freefall handles leaving the ground, and Hitted leads to End. OnAttackHit writes
 * nextState directly, OnPlayerDetected starts the chase timer, and SpriteEndAnim raises a
 * one-frame flag that lets Hitted finish. Sounds are requested from the level manager's sound
 * manager by message.
 */
using UnityEngine;

public class EnemigoSaltador : MonoBehaviour {

	private Enums.Facing facing;
	private Enums.Facing nextFacing;
	public Sprite sprite;
	private State state;
	private State nextState;
	[Range(0.0f, 10.0f)]
	public float standTime = 3.0f;
	private float timer;
	[Range(0, 10)]
	public int jumps = 3;
	[Range(0.0f, 20.0f)]
	public float jumpSpeed = 10.0f;
	[Range(0.0f, 20.0f)]
	public float moveSpeed = 5.0f;
	private int jumpsLeft;
	private float speedX;
	private float speedY;
	private CharacterController controller;
	private float jumpTime;
	/// <summary>
	/// Raised by SpriteEndAnim and cleared at the end of each visible Update, so it only counts if
	/// it arrives while Hitted is active.
	/// </summary>
	private bool spriteEndAnim;

	[Range(0f, 20f)]
	public float hittedSpeedX = -2f;
	[Range(0f, 20f)]
	public float hittedSpeedY = 5f;
	private Enums.Facing hitFacing;
	[Range(0, 10)]
	public int hits = 3;
	private int hitsLeft;
	private bool died;
	
	public AttackArea attackArea;

	private bool isChasing;
	[Range(0f, 20f)]
	public float chaseSpeed = 10f;
	private Enums.Facing chaseDirection;
	[Range(0f, 20f)]
	public float forgetTime;
	private float forgetTimer;

	private LevelManager levelManager;
	
	private enum State {
		
		Start,
		Stand,
		Jump,
		Rejump,
		Freefall,
		Hitted,
		End
		
	};
	
	// Use this for initialization
	void Start () {
		
		levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
		
		facing = Enums.Facing.RIGHT;
		nextFacing = Enums.Facing.RIGHT;

		state = State.Start;
		nextState = State.Stand;

		controller = transform.GetComponent<CharacterController>();
		
		spriteEndAnim = false;

		hitsLeft = hits;

		died = false;

		isChasing = false;

		attackArea.collider.enabled = true;


	}
	
	// Update is called once per frame
	void Update () {

		// Off-screen the enemy is frozen, and the chase timer does not count down.
		if(!sprite.renderer.isVisible) {

			return;

		}

		// PERSEGUIDO
		if(isChasing) {
			
			//contemplación
			if(forgetTimer - Time.deltaTime <= 0f) {

				isChasing = false;

			}

			else {

				forgetTimer -= Time.deltaTime;

			}

		}

		// GESTION DE ESTADOS
		if(state == State.Stand) {

			//freefall
			if(!controller.isGrounded) {
				
				// Losing the ground takes priority over both the chase and the timed jump.
				nextState = State.Freefall;
				
			}
			
			//chase
			else if(isChasing) {

				// While chasing, the enemy jumps at once without waiting for the timer, and
				// jumpsLeft is not reloaded, so the count left from earlier applies.
				nextState = State.Jump;
				
				levelManager.GetSoundManager().SendMessage("Play", "enemyJump");

			}
			//salto random que coge el estado parado
			else if(timer - Time.deltaTime < 0f) {

				// With jumps 3 the series runs Jump, Rejump (3 to 2), Jump, Rejump (2 to 1), Jump,
				// then Rejump returns to Stand: three jumps in all.
				jumpsLeft = jumps;
				nextState = State.Jump;
				
				levelManager.GetSoundManager().SendMessage("Play", "enemyJump");
				
			}

			else {

				timer -= Time.deltaTime;

			}

		}

		else if(state == State.Jump) {

			speedY += Constants.Gravity * Time.deltaTime;
			
			jumpTime += Time.deltaTime;

			//salto perfecto saco chequeo del suelo
			if(controller.isGrounded && jumpTime > Constants.NoGroundCheckTime) {
				
				// The NoGroundCheckTime guard ignores ground contact just after takeoff, so the
				// jump is not cut short on its first frames.
				nextState = State.Rejump;
				
				levelManager.GetSoundManager().SendMessage("Play", "enemyJump");
				
			}

		}

		else if(state == State.Rejump) {

			// Rejump lasts one frame; re-entering Jump resets the vertical speed without turning,
			// so the whole series goes one way.
			if(jumpsLeft - 1 <= 0) {

				nextState = State.Stand;
				
			}

			else {

				jumpsLeft -= 1;
				nextState = State.Jump;

			}

		}

		else if(state == State.Freefall) {

			speedY += Constants.Gravity * Time.deltaTime;
			
			if(controller.isGrounded) {

				nextState = State.Stand;				

			}


		}

		else if(state == State.Hitted) {

			speedY += Constants.Gravity * Time.deltaTime;

			// Hitted waits for the end-of-animation signal, then goes to End if dead, otherwise to
			// Freefall.
			if(spriteEndAnim) {

				nextState = died ? State.End : State.Freefall;

			}

		}

		//ENTRAR/SALIR DE ESTADOS
		// resto de transiciones se hacen en el OnAttackHit
		
		//Si hay que dar la vuelta se da y se gira el area de ataque
		if(facing != nextFacing) {
			
			// The facing is applied before the transition block, so a facing chosen on entering
			// Jump or Hitted only takes effect next frame; this frame's jump still moves the old
			// way.
			sprite.SetFacing(nextFacing);

			attackArea.SetFacing(nextFacing);
			
			facing = nextFacing;
			
		}

		if(state != nextState) {

			//en exit
			if(state == State.Stand) {

				//en enter
				if(nextState == State.Jump) {

					if(isChasing) {

						// A chase jump heads toward the player's side; a timed jump reverses the
						// current facing.
						nextFacing = chaseDirection;

					}

					else {
					
						nextFacing = facing == Enums.Facing.RIGHT ? Enums.Facing.LEFT : Enums.Facing.RIGHT;
					
					}

				}

			}

			else if(state == State.Hitted) {

				// The attack area turned off during the stun comes back when Hitted is left.
				attackArea.collider.enabled = true;

			}
			
			if(nextState == State.Stand) {
				
				sprite.animation.Play("enemigo-saltador-parado");
				
				timer = standTime;
				
				speedX = Constants.TriggerSpeed;
				speedY = Constants.ContactSpeed;

			}
			
			else if(nextState == State.Jump) {
				
				sprite.animation.Rewind();
				sprite.animation.Play("enemigo-saltador-saltar");
				
				speedY = jumpSpeed;
				// A chase jump uses chaseSpeed horizontally, for example 10 instead of 5.
				speedX = isChasing ? chaseSpeed : moveSpeed;
				
				jumpTime = 0;
			
			}
			
			else if(nextState == State.Freefall) {
				
				sprite.animation.Rewind();
				sprite.animation.Play("enemigo-saltador-saltar");
				
				speedY = Constants.ContactSpeed;
				
			}

			//enter hitted
			else if(nextState == State.Hitted) {

				// With hits 3, the third hit kills; the cheat's hitsLeft of 0 makes the next hit
				// fatal.
				if(hitsLeft - 1 <= 0) {
					
					attackArea.collider.enabled = false;

					levelManager.GetSoundManager().SendMessage("Play", "enemyDie");
				
					died = true;

				}

				else {

					hitsLeft -= 1;

					levelManager.GetSoundManager().SendMessage("Play", "enemyHitted");

				}
				
				sprite.animation.Rewind();
				sprite.animation.Play(died ? "enemigo-saltador-morir" : "enemigo-saltador-atontado");

				nextFacing = hitFacing == Enums.Facing.LEFT ? Enums.Facing.RIGHT : Enums.Facing.LEFT;

				// The knockback is negated; with the default -2, speedX becomes 2 along the newly
				// chosen facing.
				speedX = -hittedSpeedX;
				speedY = hittedSpeedY;
				
				attackArea.collider.enabled = false;

			}

			//enter end
			else if(nextState == State.End) {

				Destroy(gameObject);

			}
			
			state = nextState;
			
		}

		//reseteo variables
		spriteEndAnim = false;

		//aplico MOVIMIENTO
		float sideFactor = facing == Enums.Facing.LEFT ? -1f : 1f;
		
		// Horizontal speed is stored positive and takes its sign from facing.
		controller.Move( new Vector3 (sideFactor * speedX * Time.deltaTime, speedY * Time.deltaTime, 0) );

	}

	public void SpriteEndAnim() {
		
		// The flag is only acted on while Hitted is active.
		spriteEndAnim = true;
		
	}

	public void OnAttackHit(Structs.AttackHit hit) {

		if(Flags.enableCheats && Flags.instantKills) {

			hitsLeft = 0;

		}

		// Hits landing during Hitted are ignored, so one stun costs only one hit.
		if(state != State.Hitted) {

			nextState = State.Hitted;

			hitFacing = hit.facing;

		}
		
	}

	public void OnPlayerDetected(Transform player) {

		isChasing = true;

		forgetTimer = forgetTime;

		// The player's side is recorded each time, and the next chase jump uses it.
		chaseDirection = player.position.x < transform.position.x ? Enums.Facing.LEFT : Enums.Facing.RIGHT;

	}

}
