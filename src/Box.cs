/*
 * A box that falls at a fixed speed through a CharacterController and is shoved sideways when
 * pushed at a set height. It slides down slopes steeper than slideAngle and can be knocked out by
 * an attack once moved far enough from its start. Requested states go into nextState and are
 * applied at the end of Update. SpriteEndAnim marks an animation end for one frame only. Entering
 * InOrigin puts the box back at initialPos.
 */
using UnityEngine;

public class Box : MonoBehaviour {
	enum State
	{
		InOrigin,
		Hitted
	} 
	
	// Movement	
	Enums.Facing facing, nextFacing;
	
	/// <summary>
	/// Number of attacks needed. With the default 1, the first accepted hit sets died.
	/// </summary>
	public int hits = 1;
	public Sprite sprite;
	State state, nextState;
	
	// Physics
	float speedX, speedY;
	Vector3 initialPos;
	CharacterController controller;
	
	bool spriteEndAnim 	= false;
	
	// Moving boundaries
	float limInf, limSup;			
	Enums.Facing hitFacing;
	
	// Others
	int hitsLeft;
	bool died = false;

    /// <summary>
    /// Angle in degrees. A surface counts as a slope when the x component of its normal exceeds the
    /// cosine of this angle.
    /// </summary>
    public float slideAngle = 80;
    public float slideSpeed = 2.0f;

    Enums.Facing chaseDirection;
    /// <summary>
    /// Distance the box must be from initialPos before attacks affect it.
    /// </summary>
    public int initialZone = 3;

    Vector3 slideSpeedVector;

	// Use this for initialization
	void Start () 
	{
		state = nextState = State.InOrigin;
		
		controller = transform.GetComponent<CharacterController>();
		
		spriteEndAnim = false;
		hitsLeft 		= hits;
		
		died = false;
		
		sprite.animation.Play("box-idle");
		
		// A constant fall speed rather than accumulated gravity, so the box presses down steadily
		// every frame.
		speedY = -8.25f;


		initialPos = transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		switch (state)
		{
			case State.Hitted:
			if (spriteEndAnim)	
			{
				// After the hit animation ends, the box returns to InOrigin, which puts it back at
				// its start.
				nextState = State.InOrigin;
			}
			break;
		}


		// Horizontal movement
		
		Vector3 accum = new Vector3(speedX, speedY, 0);
		// Moves even while Hitted; slideSpeedVector adds the slope slide worked out in
		// OnControllerColliderHit.
		controller.Move((accum + slideSpeedVector) * Time.deltaTime);
		
		// Deceleration
		if (Mathf.Abs(speedX) > 0)		
			speedX+= -20 * speedX * Time.deltaTime;
		else
			speedX = 0;
		
		// Cleared after states are handled, so an end-of-animation signal counts for one frame
		// only.
		spriteEndAnim = false;
		
		// Change states
		if (state != nextState)
		{		
			switch (nextState)
			{
				case State.InOrigin:
				sprite.animation.Rewind();
				transform.position = initialPos;
				sprite.animation.Play("box-appear");
				break;
				case State.Hitted:
				// Counts down hits: with hits = 2, the first hit leaves hitsLeft at 1 and the
				// second sets died. Only a death plays the vanish animation.
				if (hitsLeft-1 <= 0)
				{
					died = true;
				}
				else
				{
					hitsLeft--;
				}
				sprite.animation.Rewind();
				if(died)
				{
					sprite.animation.Play("box-dissapear");
				}
				break;
			}
			
			state = nextState;
		}
	}
	
	public void SpriteEndAnim()
	{
		spriteEndAnim = true;
	}
	
	public void OnAttackHit(Structs.AttackHit hit)
	{
        Debug.Log("Attack hit received");
        // A box still near its start ignores attacks, as does a box already in Hitted.
        if (Vector3.Distance(transform.position, initialPos) >
            initialZone && state != State.Hitted)
        {
            nextState 	= State.Hitted;
            hitFacing 	= hit.facing;
        }
	}

    void OnPush(Vector3 contactPoint)
    {
        Vector3 relPoint
            = transform.InverseTransformPoint(contactPoint);
        // Only contacts in a thin band of the box's local height start a shove. A contact right of
        // local x 0.1 pushes the box left at speed 10; any other contact pushes it right. Update's
        // deceleration then slows it down.
        if (relPoint.y <= 0.35f
            && relPoint.y >= 0.29)
        {
            float sign = relPoint.x;
            if (sign > 0.1f)
                speedX = -10;
            else
                speedX = 10;
        }
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        Vector3 normal = hit.normal;

        if (normal.y > 0 &&
            Mathf.Abs(normal.x) > Mathf.Cos(Mathf.Deg2Rad * slideAngle))
        {
            // Turns the unit normal 90 degrees about z toward the downhill side. For example, a
            // normal tilted left (x < 0) gives a vector pointing down and to the left, scaled to
            // slideSpeed.
            Quaternion quat = Quaternion.AngleAxis(
                normal.x <= 0 ? 90 : -90,
                new Vector3(0, 0, 1));

            slideSpeedVector = quat * normal * slideSpeed;
        }
        else
        {
            // Flat or non-upward contacts clear the slide, so it stops once the box leaves a
            // slope.
            slideSpeedVector = Vector3.zero;
        } 
    }
}
