/*
 * Runs the boss through one requested action at a time. DoAction starts a prepare step, followed
 * by a move toward the action's point, the action itself, and a done step that reports back with
 * SendMessageUpwards("OnBossDone"). Update decides transitions from animation-end signals, the
 * arrival flag set in FixedUpdate and timers, and it plays the animations and sounds for each
 * state it enters. Hits from OnAttackHit break into the current state, count down hitsLeft and
 * report either a hit or a death. Facing, collider offsets and which attack areas are live are
 * refreshed at the end of every Update.
 */
using UnityEngine;

public class FinalBoss : MonoBehaviour
{
	public Sprite sprite;
	public float reachDistance = 0.1f;
	public float moveSpeed = 3.0f;
	public float waitTime = 1.0f;
	/// <summary>
	/// Each hit while hitsLeft is above zero decrements it, and the hit that arrives at zero kills,
	/// so with 8 the ninth hit is fatal.
	/// </summary>
	public int hits = 8;
	public AttackArea attackArea;
	public AttackArea bodyAttackArea;
	public string soundPrepareMelee;
	public string soundMelee;
	public string soundDie;
	
	public enum State
	{
		initial,
		prepare,
		move,
		action,
		done,
		hitted,
	}
	private State state;
	private State nextState;
	private Enums.Facing facing;
	private Enums.Facing nextFacing;
	private bool spriteEndAnim;
	private Vector3 point;
	private bool reachedPoint;
	private float waitTimer;
	public enum ActionType
	{
		none,
		patrol,
		meleeAttack,
		die,
	}
	public class Action
	{
		public ActionType type;
		public Vector3 point;
		public Enums.Facing facing;
	}
	Action action;
	private int hitsLeft;
	private bool died;
	private GameObject audioManager;
	private bool isFirst;
	public enum DoneReason
	{
		none,
		died,
		hitted,
	}
	DoneReason doneReason;
	/// <summary>
	/// Fraction of the melee flight time that passes before the attack area is switched on.
	/// </summary>
	public float enableAttackPercent;
	private float enableAttackTimer;
	private LevelManager levelManager;

	// Use this for initialization
	void Start ()
	{
		state = State.initial;
		nextState = State.initial;
		facing = Enums.Facing.RIGHT;
		nextFacing = Enums.Facing.RIGHT;
		spriteEndAnim = false;
		reachedPoint = false;
		levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (died)
		{
			// Keeps the body attack area off once dead, even though leaving the hitted state
			// re-enables it.
			bodyAttackArea.collider.enabled = false;
		}
		
		if (state == State.move)
		{
			bool isMeleeAttack = action.type == ActionType.meleeAttack;
			// Patrol and die moves end on arrival, while a melee move ends when the attack
			// animation, which is timed to the flight, finishes.
			if (!isMeleeAttack && reachedPoint || isMeleeAttack && spriteEndAnim)
			{
				nextState = State.action;
				reachedPoint = false;
			}
		} else if (state == State.action)
		{
			if (action.type == ActionType.patrol)
			{
				// Patrol holds at the point for waitTime seconds before reporting done.
				if (waitTimer - Time.deltaTime <= 0.0f)
				{
					nextState = State.done;
					doneReason = DoneReason.none;
				} else
				{
					waitTimer -= Time.deltaTime;
				}
			} else if (action.type == ActionType.meleeAttack)
			{
				// A melee attack reports done on the frame after it arrives.
				nextState = State.done;
				doneReason = DoneReason.none;
			} else if (action.type == ActionType.die && spriteEndAnim)
			{
				nextState = State.done;
				doneReason = DoneReason.none;
			}
		} else if (state == State.prepare)
		{
			if (action.type == ActionType.patrol)
			{
				nextState = State.move;
			} else if (action.type == ActionType.meleeAttack)
			{
				// The melee waits for its preparation animation to end, while patrol and die move
				// on at once.
				if (spriteEndAnim)
				{
					nextState = State.move;
				}
			} else if (action.type == ActionType.die)
			{
				nextState = State.move;
			}
			
			if (action.facing != Enums.Facing.NONE)
			{
				nextFacing = action.facing;
			}
		} else if (state == State.hitted)
		{
			// A kill reports immediately, while a survivable hit waits for the hit animation to
			// end.
			if (died)
			{
				nextState = State.done;
				doneReason = DoneReason.died;
			} else if (spriteEndAnim)
			{
				nextState = State.done;
				doneReason = DoneReason.hitted;
			}
		}
		
		if (state != nextState)
		{
			// Leaving the initial state, which happens on the first DoAction or hit, resets the
			// hit budget.
			if (state == State.initial)
			{
				hitsLeft = hits;
				died = false;
			}
			if (state == State.hitted)
			{
				bodyAttackArea.collider.enabled = true;
			}
			if (nextState == State.move)
			{
				if (action.type == ActionType.patrol)
				{
					sprite.animation.Play("finalboss-volando");
				} else if (action.type == ActionType.die)
				{
					sprite.animation.Play("finalboss-muerte-1");
				} else if (action.type == ActionType.meleeAttack)
				{
					// The attack animation is stretched to the flight time: a point 6 units away
					// at moveSpeed 3 gives 2 seconds, and with an enableAttackPercent of 0.5 the
					// attack area goes live after 1 second.
					float distance = (action.point - transform.position).magnitude;
					float time = distance / moveSpeed;
					Utils2.Play(sprite.animation, "finalboss-melee-ataque", time);
					enableAttackTimer = time * enableAttackPercent;
				}
			} else if (nextState == State.action)
			{
				// Snaps exactly onto the point, because the move stops anywhere within
				// reachDistance of it.
				transform.position = action.point;
				nextFacing = action.facing != Enums.Facing.NONE ? action.facing : nextFacing;
				if (action.type == ActionType.patrol)
				{
					waitTimer = waitTime;
				} else if (action.type == ActionType.meleeAttack)
				{
					sprite.animation.Play("finalboss-volando");
					levelManager.GetSoundManager().SendMessage("Play", soundMelee);
				} else if (action.type == ActionType.die)
				{
					sprite.animation.Play("finalboss-muerte-2");
					levelManager.GetSoundManager().SendMessage("Play", soundDie);
				}
			} else if (nextState == State.prepare)
			{
				if (action.type == ActionType.meleeAttack)
				{
					sprite.animation.Play("finalboss-melee-preparar");
					if (isFirst)
					{
						levelManager.GetSoundManager().SendMessage("Play", soundPrepareMelee);
					}
				}
			} else if (nextState == State.done)
			{
				// Reaches FinalBattle when that component sits on this object or one of its
				// ancestors.
				gameObject.SendMessageUpwards("OnBossDone", doneReason);
			} else if (nextState == State.hitted)
			{
				// The body attack area stays off while the hit plays and is restored on leaving
				// the hitted state.
				bodyAttackArea.collider.enabled = false;
				if (hitsLeft == 0)
				{
					died = true;
				} else
				{
					hitsLeft--;
					sprite.animation.Play("finalboss-golpeado");
				}
			}
			
			state = nextState;
		}

		// An animation end only counts for the Update that follows it.
		spriteEndAnim = false;
		
		if (facing != nextFacing)
		{
			sprite.SetFacing(nextFacing);
			// The capsule center is shifted by 0.75 on x when facing left and is centered
			// otherwise.
			if (nextFacing == Enums.Facing.LEFT)
			{
				(collider as CapsuleCollider).center = new Vector3(0.75f, 0.0f, 0.0f);
			} else
			{
				(collider as CapsuleCollider).center = new Vector3(0.0f, 0.0f, 0.0f);
			}
			attackArea.SetFacing(nextFacing);
			bodyAttackArea.SetFacing(nextFacing);
			facing = nextFacing;
		}
		
		// The main collider is enabled only while the current action is a patrol.
		if (action != null && action.type == ActionType.patrol)
		{
			collider.enabled = true;
		} else
		{
			collider.enabled = false;
		}
		
		enableAttackTimer -= Time.deltaTime;
		// The attack area is live only during a melee flight, and only once enableAttackTimer has
		// run out.
		if (state == State.move && action.type == ActionType.meleeAttack && enableAttackTimer <= 0.0f)
		{
			attackArea.collider.enabled = true;
		} else
		{
			attackArea.collider.enabled = false;
		}
	}
	
	public void SpriteEndAnim(Sprite _sprite)
	{
		spriteEndAnim = true;
	}
	
	void FixedUpdate()
	{
		if (state == State.move)
		{
			// Moves at moveSpeed until within reachDistance, then flags arrival for Update instead
			// of moving further.
			Vector3 vector = action.point - transform.position;
			if (vector.magnitude <= reachDistance)
			{
				reachedPoint = true;
			} else
			{
				transform.position += vector.normalized * moveSpeed * Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// Replaces any current action, and the boss enters prepare on its next Update. _isFirst only
	/// decides whether the preparation sound plays.
	/// </summary>
	public void DoAction(Action _action, bool _isFirst = false)
	{
		nextState = State.prepare;
		action = _action;
		isFirst = _isFirst;
	}
	
	public void OnAttackHit(Structs.AttackHit hit)
	{
		// With cheats on, the instant-kill flag zeroes the hit budget so that this hit kills.
		if (Flags.enableCheats && Flags.instantKills)
		{
			hitsLeft = 0;
		}
		
		// Hits are ignored while a hit is already playing or after death.
		if (state != State.hitted && !died)
		{
			nextState = State.hitted;
		}
	}
}
