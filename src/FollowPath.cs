/*
 * Moves the object along a chain of Waypoint objects linked by next, starting either at once or
 * when touched by White. FixedUpdate advances toward the current waypoint, snaps onto it once
 * close enough and takes its successor, and stops at the end of the chain. Triggers tagged as slow
 * platforms reduce speed for slowTime seconds after the last contact, and Stop freezes movement
 * for good.
 */
using UnityEngine;

public class FollowPath : MonoBehaviour
{
	public Waypoint firstWaypoint;
	public float speed = 3.0f;
	public float slowSpeed = 2.0f;
	public float verySlowSpeed = 1.0f;
	public float slowTime = 1.0f;
	public float waypointDistance = 0.1f;
	public bool autoStart = true;
	
	private enum State
	{
		initial,
		moving,
		end,
	}
	State state;
	State nextState;
	Waypoint nextWaypoint;
	bool reachedWaypoint;
	bool touched;
	float slowTimer;
	bool verySlow;
	
	private bool stopped;

	// Use this for initialization
	void Start ()
	{
		state = State.initial;
		nextState = autoStart ? State.moving : State.initial;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void FixedUpdate()
	{
		if (stopped)
		{
			return;
		}
		
		// A positive slowTimer means a slow platform was touched recently, and verySlow picks
		// which slowed speed applies.
		float currentSpeed = slowTimer > 0.0f ? (verySlow ? verySlowSpeed : slowSpeed) : speed;
	
		if (state == State.initial && touched)
		{
			nextState = State.moving;
		} else if (state == State.moving)
		{
			if (!nextWaypoint)
			{
				nextState = State.end;
			} else
			{
				Vector3 towards = nextWaypoint.transform.position - transform.position;
				bool enoughClose = towards.magnitude < waypointDistance;
				
				if (enoughClose)
				{
					// Snapping lands exactly on the waypoint, so the next leg starts from it.
					transform.position = nextWaypoint.transform.position;
					nextWaypoint = nextWaypoint.next;
				} else
				{
					transform.position += towards.normalized * currentSpeed * Time.deltaTime;
				}
			}
		}
		
		if (state != nextState)
		{
			// Leaving initial teleports the object to firstWaypoint and aims it at that waypoint's
			// successor; movement begins on the next step.
			if (state == State.initial)
			{
				transform.position = firstWaypoint.transform.position;
				nextWaypoint = firstWaypoint.next;
				reachedWaypoint = false;
			}
			
			state = nextState;
		}
		
		// Counts down without going below zero.
		if (slowTimer - Time.deltaTime <= 0.0f)
		{
			slowTimer = 0.0f;
		} else
		{
			slowTimer -= Time.deltaTime;
		}
		// A touch only counts for the step right after it.
		touched = false;
	}
	
	void OnTouched2()
	{
		touched = true;
	}
	
	void OnTriggerStay2(Collider other)
	{
		if (other.gameObject.tag == "SlowMovingPlatform")
		{
			Debug.Log("Slowdown");
			slowTimer = slowTime;
			verySlow = false;
		} else if (other.gameObject.tag == "VerySlowMovingPlatform")
		{
			slowTimer = slowTime;
			verySlow = true;
		}
	}
	
	void OnTriggerEnter2(Collider other)
	{
		if (other.gameObject.tag == "White")
		{
			touched = true;
		}
	}
	
	void Stop()
    {
		stopped = true;
    }
}
