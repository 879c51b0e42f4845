/*
 * A spider enemy that patrols between child markers, stops for standTime at each end, then turns
 * around. A player detection makes it chase at higher speed within wider markers until forgetTime
 * runs out. Attacks stun it, and the last allowed hit kills and destroys it. Update first updates
 * the current state and applies a facing change to both sprite and attackArea. Only then does it
 * enter any newly requested state.
 */
using UnityEngine;

public class EnemigoArania : MonoBehaviour
{
	enum State
	{
		Start,
		Stand,
		Walk,
		Freefall,
		Hitted,
		End
	}
	
	// Movement
	Enums.Facing facing, nextFacing;
	
	// Animation
	public Sprite sprite;
	State state, nextState;	
	float timer;	
	int jumpsLeft;
	/// <summary>
	/// Marker x positions are read once in world space at Start, so the patrol range does not
	/// follow the spider afterward.
	/// </summary>
	float limInf, limInfMax;	// Moving boundaries
	float limSup, limSupMax;	// Moving boundaries

	// Physics
	float speedX, speedY;
	CharacterController controller;
	float jumpTime;
	bool spriteEndAnim 		= false;
		
	// AttackArea
	public AttackArea attackArea;
		
	// Others
	public float standTime = 3;
	public int jumps = 3;
	public float jumpSpeed = 10;
	public float moveSpeed = 5;
	public float hittedSpeedX = -2;
	public float hittedSpeedY = 5;
	public int hits = 3;
	
	Enums.Facing 	hitFacing;
	int 			hitsLeft;
	bool 			died;


    bool isChasing;
    Enums.Facing chaseDirection;
    public float forgetTime;
    float forgetTimer;

    public float chaseSpeed = 10;

    /// <summary>
    /// Horizontal distance within which a detected player does not change the spider's facing.
    /// </summary>
    public float playerTooClose = 0.5f;

	// Use this for initialization
	void Start ()
	{
		facing 		= Enums.Facing.RIGHT;
		nextFacing	= Enums.Facing.RIGHT;
		
		state 		= State.Walk;
		nextState 	= State.Walk;
		
		controller 	= transform.GetComponent<CharacterController>();
		
		// get limits
		limInf 		= transform.FindChild("LimInf").transform.position.x;
		// Each of the four child markers must exist, or Start fails when reading its transform.
		limInfMax 	= transform.FindChild("LimInfMax").transform.position.x;
		limSup 		= transform.FindChild("LimSup").transform.position.x;
		limSupMax 	= transform.FindChild("LimSupMax").transform.position.x;

		spriteEndAnim 	= false;		
		hitsLeft 		= hits;
		
		died = false;

        isChasing = false;

		attackArea.collider.enabled = true;

		sprite.animation.Play("enemigo-arania-caminar");
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Only update if sprite is visible
		if (!sprite.renderer.isVisible)
		{
			// While its sprite is not visible the spider does nothing, and its timers are paused.
			return;
		}
		
		switch (state)
        {
            case State.Walk:

		            if (isChasing)
		            {
		                this.speedX = 3f;
		
		                // Each detection refreshes forgetTimer, so the chase ends only forgetTime
		                // after the last one.
		                if (this.forgetTimer - Time.deltaTime <= 0)
                        {
		                    this.isChasing = false;
		                }
                        else
                        {
                            this.forgetTimer -= Time.deltaTime;
                        }
		            }
		            else
		            {
		                speedX = .75f;
		            }
		            float sign = facing == Enums.Facing.LEFT ? -1 : 1;
		
		            // Gravity builds up in speedY across frames and is applied through the
		            // controller.
		            speedY += Constants.Gravity
		                * Time.deltaTime;
		            controller.Move(
		                new Vector3(
		                     sign * speedX *Time.deltaTime,
		                     speedY * Time.deltaTime,
		                     0)
		                );
		


                // Reaching a boundary only requests Stand; the turn itself happens when Stand
                // ends.
                if (!isChasing)
                {
		            if (facing == Enums.Facing.RIGHT)
		            {
		                if (transform.position.x >= this.limSup)
		                    nextState = State.Stand;
		            }
		            if (facing == Enums.Facing.LEFT)
		            {
		                if (transform.position.x <= limInf)
		                    nextState = State.Stand;
		            }
                }
                else
                {
		            if (facing == Enums.Facing.RIGHT)
		            {
		                if (transform.position.x >= this.limSupMax)
		                    nextState = State.Stand;
		            }
		            if (facing == Enums.Facing.LEFT)
		            {
		                if (transform.position.x <= limInfMax)
		                    nextState = State.Stand;
		            }
                }
                break;
		
            case State.Stand:
                if (timer - Time.deltaTime <= 0)
                {
                    if (facing == Enums.Facing.RIGHT)
                    {
                        nextFacing = Enums.Facing.LEFT;
                    }
		
                    if (facing == Enums.Facing.LEFT)
                    {
                        nextFacing = Enums.Facing.RIGHT;
                    }
		
                    nextState = State.Walk;
                }
                else if (isChasing)
                {
                    timer = 0;
                }
                else
                {
                    timer -= Time.deltaTime;
                }
                break;

			case State.Hitted:
			// Entering Hitted disables the attack area; from the next frame a stunned spider can
			// hurt again, a dying one cannot.
			attackArea.collider.enabled = !died;

			if (spriteEndAnim)	
			{
                // Waits for the stun or death animation to end before walking again or moving to
                // End.
                nextState = died ? State.End : State.Walk;
			}
			break;

			case State.End:
			Destroy(gameObject);
			break;

        }
		
		// Facing is applied before state entry, so the turn set on entering Hitted takes effect on
		// the next frame.
		if (facing != nextFacing)
		{
			sprite.SetFacing(nextFacing);
			attackArea.SetFacing(nextFacing);
			facing = nextFacing;
		}
		
		if (state != nextState)
		{		
			switch (nextState)
			{
				case State.Walk:
				sprite.animation.Rewind();
				sprite.animation.Play("enemigo-arania-caminar");
				break;
				case State.Hitted:
				// With hits = 3, the first two hits leave 2 and then 1, and the third kills. A
				// cheat-zeroed hitsLeft kills on the current hit.
				if (hitsLeft-1 <= 0)
				{
					died = true;
				}
				else
				{
					hitsLeft--;
				}
				sprite.animation.Rewind();
				sprite.animation.Play(died ? "enemigo-arania-morir" : "enemigo-arania-atontado");
				
				// Turns opposite to the hit's facing. For example, a hit facing RIGHT makes the
				// spider face LEFT.
				nextFacing = hitFacing == Enums.Facing.LEFT ? 
									Enums.Facing.RIGHT : Enums.Facing.LEFT;
				attackArea.collider.enabled = false;
				
				break;
				case State.Stand:
				sprite.animation.Rewind();
				sprite.animation.Play("enemigo-arania-stand");
				timer = standTime;
				break;
			}
			
			state = nextState;
		}
		

		spriteEndAnim = false;
	}
		
	public void SpriteEndAnim()
	{
		spriteEndAnim = true;
	}
	
	public void OnAttackHit(Structs.AttackHit hit)
	{
		if (Flags.enableCheats && Flags.instantKills)
		{
			hitsLeft = 0;
		}
		// Hits during a stun are ignored, so an attack area reporting every overlap frame counts
		// once.
		if (state != State.Hitted)
		{
			nextState 	= State.Hitted;
			hitFacing 	= hit.facing;
		}
	}





    public void OnPlayerDetected(Transform player)
    {
        isChasing = true;
        forgetTimer  = forgetTime;
        float longitud = Mathf.Abs(player.position.x - transform.position.x);
        // For example, a player at x 2 and a spider at x 3 are 1 apart, more than 0.5, so the
        // spider faces LEFT. A closer player keeps the current facing.
        if(longitud>playerTooClose){
			nextFacing = chaseDirection = 
				player.position.x < transform.position.x 
					? Enums.Facing.LEFT 
						: Enums.Facing.RIGHT;
		} else {
			nextFacing = chaseDirection = facing;
		}
    }
}
