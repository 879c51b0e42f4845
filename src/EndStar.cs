/*
 * An end-of-level star that plays its idle animation from Start. When any collider enters it while
 * idle, it plays its vanish animation. At that point it tells the tagged LevelManager the level is
 * complete, unless dontEndLevel is set or no manager exists, and runs the optional action.
 */
using UnityEngine;

public class EndStar : MonoBehaviour
{
	enum State
	{
		Start,
		Idle,
		Dissapear
	}

	public Sprite sprite;
	State state, nextState;
	bool spriteEndAnim;

    LevelManager levelManager;
    public bool dontEndLevel;

	public TriggerAction action;
	public string idleAnim 		= "estrella-final-idle";
	public string finalAnim 	= "estrella-final-dissapear";


	// Use this for initialization
	void Start ()
	{
		state = State.Start;
		nextState = State.Idle;
		spriteEndAnim = false;

        // Found by tag once. Without a tagged object, levelManager stays null and completion is
        // skipped.
        GameObject levelManagerGO = GameObject.FindWithTag("LevelManager");
        if (levelManagerGO)
        {
            levelManager = levelManagerGO.GetComponent<LevelManager>();
        }

		// Enter state
		Update();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Enter state
		if (state != nextState)
		{
			if (nextState == State.Idle)
			{
				sprite.animation.Play(idleAnim);
			}
			else if (nextState == State.Dissapear)
			{
				// Dissapear is final: nothing leads out of it, so completion and the action run
				// once.
				sprite.animation.Play(finalAnim);

                if (levelManager && !dontEndLevel)
                {
                    levelManager.OnLevelCompleted();
                }
				
				if (action != null)
				{
					action.DoAction();
				}
			}
			
			state = nextState;
		}

		spriteEndAnim = false;
		
	}

	void OnTriggerEnter(Collider other)
	{
		// Triggers during Start or after the star has vanished are ignored.
		if (state == State.Idle)
		{
			nextState = State.Dissapear;
		}
	}

	void SpriteEndAnim(Sprite sprite)
	{
		spriteEndAnim = true;
	}

}
