/*
 * A walking, shooting enemy that patrols between two scene markers, pauses and turns at each end,
 * and fires a volley when the player stands in front of it. It also staggers when hit and is
 * destroyed once its hits run out. Update runs a per-frame state machine in three phases: it picks
 * nextState from the current state and the hitted and playerDetected flags, runs the entry actions
 * when the state changes or a shot repeats, then applies facing and moves the CharacterController.
 * OnAttackHit and OnPlayerDetected only raise flags. Each visible Update reads those flags once
 * and then clears them.
 */
using UnityEngine;

public class EnemigoDisparador : MonoBehaviour {

	public Sprite sprite;
	/// <summary>
	/// Transitions happen only in the entry block of Update, which runs when nextState differs from
	/// state; assigning nextState elsewhere just requests the change.
	/// </summary>
	private State state;
	private State nextState;
	private CharacterController controller;
	[Range(0.0f, 10.0f)]
	public float moveSpeedX = 3f;
	private float speedX;
	private float speedY;
	private Enums.Facing facing;
	private Enums.Facing nextFacing;
	[Range(0f, 10f)]
	public float standTime =  2f;
	private float standTimer;
	public Transform limiteIzquierda;
	public Transform limiteDerecha;
	private float leftLimit;
	private float rightLimit;
	private Enums.Facing hitFacing;
	[Range(0, 10)]
	public int hits = 3;
	private int hitsLeft;
	private bool died;
	public GameObject shoot;
	private GameObject shootInst;
	public Transform markerShoot;
	[Range(0f, 20f)]
	public float cooldown = 1f;
	public AttackArea attackArea;
	[Range(0f, 20f)]
	public float reactionMin = 0.3f;
	[Range(0f, 20f)]
	public float reactionMax = 1f;
	private float reactionTimer;
	private float cooldownTimer;
	[Range(0, 10)]
	public int shootsInARow = 3;
	private int shootsLeft;
	private bool playerDetected;
	/// <summary>
	/// Set when detection has already loaded a random reaction delay into cooldownTimer, so
	/// entering fire keeps that delay instead of the editor cooldown; it is cleared on every fire
	/// entry.
	/// </summary>
	private bool cooldownSetted;
	/// <summary>
	/// Raised by OnAttackHit and cleared at the end of each visible Update.
	/// </summary>
	private bool hitted;
	[Range(0f, 10f)]
	public float waitTime = 1f;
	private float waitTimer;
	[Range(0f, 2f)]
	public float preshootTime = 0.1f;
	private float preshootTimer;
	private float animTimer;
	
	private enum State {
		
		initial,
		stand,
		move,
		fire,
		waitAfterFire,
		hitted,
		end
			
	};

	// Use this for initialization
	void Start () {
	
		state = State.initial;
		nextState = State.move;

		controller = GetComponent<CharacterController>();

		facing = Enums.Facing.RIGHT;
		nextFacing = Enums.Facing.RIGHT;
		
		leftLimit = limiteIzquierda.transform.position.x;
		rightLimit = limiteDerecha.transform.position.x;

		hitsLeft = hits;

		died = false;

		attackArea.collider.enabled = true;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// While the sprite is off-screen the enemy is frozen: no transitions and no movement, and
		// the hit and detection flags stay raised until the next visible frame.
		if(!sprite.renderer.isVisible) {

			return;

		}

		// repeat forces the entry block to run even though state already equals nextState, so each
		// extra shot reloads preshootTimer and cooldownTimer.
		bool repeat = false;
		bool startFire = false;

		//si he sido golpeado dejo lo que estaba haciendo y paso a reacionar al golpe

		if(state == State.move || state == State.stand || state == State.fire) {

			// Only move, stand and fire are interrupted by a hit; waitAfterFire and hitted finish
			// first.
			if(hitted) {

				nextState = State.hitted;

			}

		}

		//si el jugador esta delante y estaba andando o parado saco disparar

		if(state == State.move || state == State.stand) {

			// A hit in the same frame wins over detection, so the enemy staggers instead of
			// firing.
			if(playerDetected && !hitted) {

				nextState = State.fire;
				
				// The first shot waits a random reaction delay, for example 0.3 to 1 s with the
				// defaults, instead of the editor cooldown.
				cooldownTimer = Random.Range(reactionMin, reactionMax);
				cooldownSetted = true;

				shootsLeft = shootsInARow;

				startFire = true;

			}

		}

		// GESTION DE ESTADOS

		if(startFire) {

			//ya se ha decidido disparar, no se gestiona el estado actual

		}

		else if(state == State.hitted) {
			
			// animTimer holds the length of the hit or death clip, set on entering hitted.
			animTimer -= Time.deltaTime;

			if(animTimer <= 0f) {

				// A dead enemy goes to end, where its GameObject is destroyed.
				nextState = died ? State.end : State.move;

			}

		}

		else if(state == State.move) {

			//debug
			Debug.Log("Move update");
			//termino debug

			if( facing == Enums.Facing.RIGHT && transform.position.x + speedX * Time.deltaTime > rightLimit || facing == Enums.Facing.LEFT && transform.position.x - speedX * Time.deltaTime < leftLimit ) {

				// The check uses the position one step ahead, so the enemy stops before it crosses
				// the limit; for example x 4.9, speed 3 and deltaTime 0.05 give 5.05, which passes
				// a right limit of 5 and switches to stand.
				nextState = State.stand;

			}
		}

		else if(state == State.stand) {

			// Counts standTime down; once the remaining time would reach zero it clamps to 0 and
			// returns to move, which also turns the enemy around.
			if(standTimer - Time.deltaTime > 0f) {

				standTimer -= Time.deltaTime;
				
			}

			else {

				standTimer = 0f;
				nextState = State.move;

			}
		}

		else if(state == State.fire) {

			// The enemy stands still for the whole volley.
			speedX = 0f;

			// The shooting animation starts only on the frame the cooldown runs out: later frames
			// find cooldownTimer already at 0 and skip it. A cooldown of 0 therefore plays no
			// animation.
			if(cooldownTimer - Time.deltaTime <= 0f) {

				if(cooldownTimer > 0f) {

					sprite.animation.Play("enemigo-disparador-dispara");

				}

				cooldownTimer = 0f;
				
			}

			else {

				cooldownTimer -= Time.deltaTime;

			}

			if(cooldownTimer <= 0f) {

				// After the cooldown, preshootTime, for example 0.1 s, must also pass before the
				// projectile spawns.
				preshootTimer -= Time.deltaTime;

				if(preshootTimer <= 0f) {

					shootInst = (GameObject) Instantiate(shoot, markerShoot.transform.position, Quaternion.identity);
					// The projectile takes the facing held before the flip below, which only takes
					// effect at the end of this frame.
					shootInst.GetComponent<Disparo>().facing = facing;
					
					//disparo sentido al contrario
					if(facing == Enums.Facing.LEFT) {

						nextFacing = Enums.Facing.RIGHT;

					}

					else {

						nextFacing = Enums.Facing.LEFT;

					}
					
					// Every projectile is removed after 4 s whether or not it has hit anything.
					Destroy(shootInst, 4f);
					
					shootsLeft -= 1;
					
					// With shootsInARow 3, the first two shots repeat fire and the third moves on
					// to waitAfterFire. Repeats use the editor cooldown because cooldownSetted is
					// already cleared. A value of 0 still fires one shot.
					if(shootsLeft > 0) {
						
						nextState = State.fire;
						repeat = true;
						
					}
					
					else {
		
						nextState = State.waitAfterFire;
						
					}

				}

			}
		
		}

		else if(state == State.waitAfterFire) {

			// waitTimer is loaded from waitTime on entering waitAfterFire.
			waitTimer -= Time.deltaTime;

			if(waitTimer <= 0f) {

				nextState = State.move;

			}

		}
	
		//ENTRAR/SALIR DE ESTADOS

		if(state != nextState || repeat == true) {
			
			if(state == State.stand && nextState == State.move) {

				// Leaving stand for a walk turns around, so it goes back toward the other limit.
				nextFacing = facing == Enums.Facing.RIGHT ? Enums.Facing.LEFT : Enums.Facing.RIGHT;

			}

			if(nextState == State.move) {

				sprite.animation.Play("enemigo-disparador-mover");
				
				speedX = moveSpeedX;
				speedY = Constants.ContactSpeed;

			}
			
			else if(nextState == State.stand) {
				
				sprite.animation.Play("enemigo-disparador-parado");

				speedX = Constants.TriggerSpeed;
				speedY = Constants.ContactSpeed;

				// The pause restarts in full on every entry to stand.
				standTimer = standTime;
				
			}

			//enter hitted
			else if(nextState == State.hitted) {

				// With hits 3, the first two hits lower hitsLeft to 2 and then 1, and the third
				// kills. The instant-kill cheat sets hitsLeft to 0, so the next hit kills.
				if(hitsLeft - 1 <= 0) {

					attackArea.collider.enabled = false;
					
					hitsLeft = 0;
					
					died = true;

				}

				else {

					hitsLeft -= 1;

				}

				sprite.animation.Rewind();
				sprite.animation.Play(died ? "enemigo-disparador-muere" : "enemigo-disparador-golpeado");
				// The clip length drives how long hitted lasts, through animTimer.
				animTimer = sprite.animation[died ? "enemigo-disparador-muere" : "enemigo-disparador-golpeado"].length;
				
				speedX = Constants.TriggerSpeed;
				speedY = Constants.ContactSpeed;

				// The enemy turns to face away from hitFacing; a hit with facing LEFT leaves it
				// facing RIGHT.
				nextFacing = hitFacing == Enums.Facing.LEFT ? Enums.Facing.RIGHT : Enums.Facing.LEFT;

			}

			//enter end
			else if(nextState == State.end) {

				Debug.Log("DESTROYED");
				// The object is destroyed as soon as end is entered.
				Destroy(gameObject);

			}

			//enter fire
			else if(nextState == State.fire) {

				preshootTimer = preshootTime;

				//si el ataque no estaba puesto me pongo el del editor
				if(!cooldownSetted) {

					// Repeat shots and any fire entry not triggered by detection use the editor
					// cooldown.
					cooldownTimer = cooldown;

				}

				cooldownSetted = false;

			}

			//enter waitAfterFire
			else if(nextState == State.waitAfterFire) {

				waitTimer = waitTime;

			}

			state = nextState;

		}

		//Si hay que dar la vuelta se da y se cambia el lado de salida del disparo
		if(facing != nextFacing) {
			
			// The shot marker is mirrored to the new side by sign only, keeping its distance; a
			// local x of 0.5 becomes -0.5 when facing LEFT.
			sprite.SetFacing(nextFacing);

			float sideShoot = nextFacing == Enums.Facing.LEFT ? -1f : 1f;
			
			Vector3 shootPosition = markerShoot.transform.localPosition;
			markerShoot.transform.localPosition = new Vector3(sideShoot * Mathf.Abs(shootPosition.x), shootPosition.y, shootPosition.z);

			facing = nextFacing;

		}

		//aplico MOVIMIENTO
		float sideFactor = facing == Enums.Facing.LEFT ? -1f : 1f;
		// Horizontal speed is always stored positive; facing gives it its sign.
		controller.Move( new Vector3 (sideFactor * speedX * Time.deltaTime, speedY * Time.deltaTime, 0f) );
		
		//reseteo variables
		hitted = false;
		playerDetected = false;

	}

	public void OnAttackHit(Structs.AttackHit hit) {

		// The cheat only zeroes the remaining hits; the death itself happens when Update enters
		// hitted.
		if(Flags.enableCheats && Flags.instantKills) {

			hitsLeft = 0;

		}

		hitFacing = hit.facing;

		hitted = true;

	}

	public void OnPlayerDetected(Transform player) {

		// Detection only counts when the player is on the side the enemy faces, so a player behind
		// it is ignored.
		if(player.position.x < transform.position.x && facing == Enums.Facing.LEFT || player.position.x > transform.position.x && facing == Enums.Facing.RIGHT) {

			playerDetected = true;

		}

	}

	public void SpriteEndAnim(Sprite _sprite) {
		
	}

}
