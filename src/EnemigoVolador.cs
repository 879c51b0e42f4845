/*
 * A flying enemy that only acts within 10 units of the object named White. It glides back and
 * forth between two marker children, LimInf and LimSup, turning at each end. OnAttackHit asks
 * Update to enter Hitted. Once the hit or death animation ends, SpriteEndAnim lets it resume
 * flying or get destroyed. Out of range its sprite is hidden and nothing else updates.
 */
using UnityEngine;

public class EnemigoVolador : MonoBehaviour {

	private Enums.Facing facing;
	private Enums.Facing nextFacing;
	public Sprite sprite;
	private State state;
	private State nextState;
	[Range(0.0f, 10.0f)]
	public float moveSpeed = 5.0f;
	private float speedX;
	private float speedY;
	private CharacterController controller;
	private bool spriteEndAnim;
	
	private Vector3 limInf;
	private Vector3 limSup;
	
	[Range(0f, 20f)]
	public float hittedSpeedX = -2f;
	[Range(0f, 20f)]
	public float hittedSpeedY = 5f;
	private Enums.Facing hitFacing;
	[Range(0, 10)]
	public int hits = 3;
	private int hitsLeft;
	private bool died;
	private Enums.Facing chaseDirection;

	public AttackArea attackArea;

	GameObject white;

	private LevelManager levelManager;

	private enum State {
		
		Hitted,
		End,
		Flying
			
	}

	// Use this for initialization
	void Start () {

		facing = Enums.Facing.RIGHT;
		nextFacing = Enums.Facing.RIGHT;

		state = State.Flying;
		nextState = State.Flying;
		
		controller = transform.GetComponent<CharacterController>();
	
		// The marker positions are copied once at Start, so the patrol ends stay fixed in the
		// world even as the children move with the enemy.
		limInf = transform.FindChild("LimInf").transform.position;
		limSup = transform.FindChild("LimSup").transform.position;
		
		spriteEndAnim = false;
		
		hitsLeft = hits;

		died = false;
		
		attackArea.collider.enabled = true;
		
		sprite.animation.Play("enemigo-volador-patrulla");

		white = GameObject.Find("White");

		levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
		
	}
	
	// Update is called once per frame
	void Update () {

		// Everything below only runs within 10 units of White; farther away the sprite is hidden
		// instead.
		if(Vector3.Distance(transform.position, white.transform.position) < 10) {

			if(!sprite.renderer.enabled) {

				sprite.renderer.enabled = true;

			}

			// GESTION DE ESTADOS
			if(state == State.Flying) {

				// Turning happens once the enemy reaches or passes a marker, in the direction it
				// is heading.
				if(facing == Enums.Facing.RIGHT) {

					if(transform.position.x >= limSup.x) {

						nextFacing = Enums.Facing.LEFT;

					}

				}

				if(facing == Enums.Facing.LEFT) {

					if(transform.position.x <= limInf.x) {

						nextFacing = Enums.Facing.RIGHT;

					}

				}

				speedX = 0.5f;
				speedY = 0.25f * Vector3.Distance(limInf, limSup);

				Vector3 target = facing == Enums.Facing.LEFT ? limInf : limSup;
				// The transform is moved straight toward the marker ahead at 0.7 units per second;
				// with deltaTime 0.02 that is 0.014 units per frame.
				transform.position = Vector3.MoveTowards(transform.position, target, 0.7f * Time.deltaTime);

			}

			else if(state == State.Hitted) {

				// The entry block turns the attack area off; from the next frame it stays on
				// during a stun and off during the death animation.
				attackArea.collider.enabled = !died;

				if(spriteEndAnim) {

					// The end-of-animation signal either resumes the patrol or leads to End.
					nextState = died ? State.End : State.Flying;

				}

			}

			else if(state == State.End) {

				// End destroys the object on the first frame spent in that state.
				Destroy(gameObject);

			}


			//ENTRAR/SALIR DE ESTADOS
			// resto de transiciones se hacen en el OnAttackHit

			//Si hay que dar la vuelta se da y se gira el area de ataque
			if(facing != nextFacing) {
				
				sprite.SetFacing(nextFacing);
				
				attackArea.SetFacing(nextFacing);
				
				facing = nextFacing;
				
			}

			if(state != nextState) {

				if(nextState == State.Flying) {

					sprite.animation.Rewind();
					sprite.animation.Play("enemigo-volador-patrulla");

				}

				else if(nextState == State.Hitted) {

					// With hits 3, the third hit kills; the cheat's hitsLeft of 0 makes the next
					// hit fatal.
					if(hitsLeft - 1 <= 0) {
						
						died = true;
						
					}
					
					else {
						
						hitsLeft -= 1;
						
					}
					
					sprite.animation.Rewind();
					sprite.animation.Play(died ? "enemigo-volador-morir" : "enemigo-volador-atontado");
					
					if(died) {
						
						levelManager.GetSoundManager().SendMessage("Play", "enemyDie");
						
					}
					
					else {
						
						levelManager.GetSoundManager().SendMessage("Play", "enemyHitted");
						
					}
					
					// The enemy turns to face away from hitFacing.
					nextFacing = hitFacing == Enums.Facing.LEFT ? Enums.Facing.RIGHT : Enums.Facing.LEFT;
					
					attackArea.collider.enabled = false;

				}

				state = nextState;

			}

			//reseteo variables
			spriteEndAnim = false;

		}

		else {

			if(sprite.renderer.enabled) {

				sprite.renderer.enabled = false;

			}

		}

	}
	
	public void SpriteEndAnim() {
		
		spriteEndAnim = true;
		
	}
	
	public void OnAttackHit(Structs.AttackHit hit) {

		if(Flags.enableCheats && Flags.instantKills) {
			
			hitsLeft = 0;
			
		}
		
		// Hits landing during Hitted are ignored.
		if(state != State.Hitted) {
			
			nextState = State.Hitted;
			
			hitFacing = hit.facing;
			
		}
		
	}

}
