/*
 * Drives the final boss fight as a loop of patrol and melee phases that ends in a death sequence
 * and a level-end trigger. Each Update reads the boss's completion report, which arrives through
 * OnBossDone, and picks the next phase. When the phase changes or must repeat, it builds a
 * FinalBoss.Action and hands it to boss.DoAction. The boss answers each action with a new report,
 * so the fight moves forward one boss report at a time.
 */
using UnityEngine;

public class FinalBattle : MonoBehaviour
{
	public FinalBoss boss;
	public int meleeRepeats = 3;
	public Transform meleePoint;
	public Transform patrolPoint1;
	public Transform patrolPoint2;
	public int patrolRepeats = 1;
	public int patrolRepeatsMax = 3;
	public Transform diePoint;
	public TriggerAction triggerDied;
	
	private enum State
	{
		initial,
		patrol,
		melee,
		die,
		levelEnd,
	}
	private State state;
	private State nextState;
	
	private bool bossDone;
	private Transform patrolPoint;
	private bool reenterState;
	private int patrolsLeft;
	public White white;
	private int meleesLeft;
	
	private bool bossDied;
	private bool bossHitted;

	// Use this for initialization
	void Start ()
	{
		state = State.initial;
		nextState = State.patrol;
		patrolPoint = patrolPoint1;
		
		// Random.Range on ints excludes the upper bound, hence the +1: with 1 and 3 the count is
		// 1, 2 or 3.
		patrolsLeft = Random.Range(patrolRepeats, patrolRepeatsMax+1);
		bossDone = false;
		
		reenterState = false;
		
		bossDied = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// A death report overrides the current phase, and clearing bossDone keeps the phase
		// branches below from also reacting to it.
		if (state != State.die && bossDone && bossDied)
		{
			nextState = State.die;
			bossDone = false;
		}
	
		if (state == State.patrol)
		{
			if (bossDone)
			{
				// Being hit while patrolling cuts the patrol short and starts a melee run.
				if (bossHitted)
				{
					nextState = State.melee;
					meleesLeft = meleeRepeats;
				} else if (patrolsLeft == 0)
				{
					nextState = State.melee;
					meleesLeft = meleeRepeats;
				} else
				{
					if (patrolPoint == patrolPoint1)
					{
						patrolPoint = patrolPoint2;
					} else
					{
						patrolPoint = patrolPoint1;
					}
					reenterState = true;
					
					// Each report with patrols left flies to the other point, so a patrolsLeft of
					// 2 gives three patrol flights before melee.
					patrolsLeft--;
				}
				
				bossDone = false;
			}
		} else if (state == State.melee)
		{
			if (bossDone)
			{
				// Counting down from meleeRepeats to zero, one attack per report, gives
				// meleeRepeats + 1 attacks: with 3, the values 3, 2, 1 and 0 each launch one.
				if (meleesLeft == 0)
				{
					nextState = State.patrol;
					patrolsLeft = Random.Range(patrolRepeats, patrolRepeatsMax+1);
					patrolPoint = patrolPoint1;
				} else
				{
					meleesLeft--;
					reenterState = true;
				}
				
				bossDone = false;
			}
		} else if (state == State.die)
		{
			if (bossDone)
			{
				nextState = State.levelEnd;
				bossDone = false;
			}
		}
		
		// Transition step: it runs on a phase change or on a repeat requested by reenterState,
		// which is cleared at the end of every Update.
		if (state != nextState || reenterState)
		{
			if (nextState == State.patrol)
			{
				FinalBoss.Action action = new FinalBoss.Action();
				action.type = FinalBoss.ActionType.patrol;
				action.point = patrolPoint.position;
				// Facing is chosen from which side of the boss the target point lies on.
				bool facingLeft = boss.transform.position.x < action.point.x;
				action.facing = facingLeft ? Enums.Facing.LEFT : Enums.Facing.RIGHT;
				
				boss.DoAction(action);
			} else if (nextState == State.melee)
			{
				// The melee target is re-aimed at White's current position on every attack.
				meleePoint.position = white.transform.position;
				
				FinalBoss.Action action = new FinalBoss.Action();
				action.type = FinalBoss.ActionType.meleeAttack;
				action.point = meleePoint.position;
				bool facingLeft = boss.transform.position.x < action.point.x;
				action.facing = facingLeft ? Enums.Facing.LEFT : Enums.Facing.RIGHT;
				
				bool isFirst = false;
				// Only the first attack of a run has meleesLeft equal to meleeRepeats, and the
				// boss uses this flag to play its preparation sound once.
				if (meleesLeft == meleeRepeats)
				{
					isFirst = true;
				}
				
				Debug.Log("Is first " + isFirst + " " + meleesLeft + " / " + meleeRepeats);
				boss.DoAction(action, isFirst);
			} else if (nextState == State.die)
			{
				FinalBoss.Action action = new FinalBoss.Action();
				action.type = FinalBoss.ActionType.die;
				action.point = diePoint.position;
				boss.DoAction(action);
			} else if (nextState == State.levelEnd)
			{
				if (triggerDied != null)
				{
					triggerDied.DoAction();
				}
			}
			
			state = nextState;
		}
		
		reenterState = false;
	}
	
	/// <summary>
	/// Receives the report that FinalBoss sends with SendMessageUpwards; the next Update consumes
	/// these flags.
	/// </summary>
	public void OnBossDone(FinalBoss.DoneReason reason)
	{
		bossDied = reason == FinalBoss.DoneReason.died;
		bossHitted = reason == FinalBoss.DoneReason.hitted;
		bossDone = true;
	}
}
