using UnityEngine;

/// <summary>
/// Pickup that plays an idle animation until something enters its trigger while idle. It then tells
/// the touching object which item it got through OnItem, plays a disappear animation and destroys
/// itself when the sprite reports that animation's end. Coins are identified by coinId within the
/// level manager's world and stage. Collecting a coin records it in GameState, and a coin already
/// recorded is destroyed at Start.
/// </summary>
public class Item : MonoBehaviour
{
	public Enums.Items item;
	public int coinId = 1;
	public enum State
	{
		initial,
		idle,
		dissapear,
		end,
	}
	State state;
	State nextState;
	public Sprite sprite;
	
	/* Coins */
	private int world = 1;
	private int stage = 1;
	private LevelManager levelManager;

	// Use this for initialization
	void Start ()
	{
		state = State.initial;
		nextState = State.idle;
		levelManager = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
		
		if (item == Enums.Items.Coin)
		{
			world = levelManager.world;
			stage = levelManager.stage;
			// An already-collected coin is not spawned again when the stage is replayed.
			if (GameState.IsCoinCollected(world, stage, coinId))
			{
				Destroy(gameObject);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (state != nextState)
		{
			if (nextState == State.idle)
			{
				if (item == Enums.Items.Coin)
				{
					sprite.animation.Play("item-moneda-idle");
				} else if (item == Enums.Items.Life)
				{
					sprite.animation.Play("item-corazon-idle");
				} else if (item == Enums.Items.ExtraLife)
				{
					sprite.animation.Play("item-vidaextra-idle");
				}
			} else if (nextState == State.dissapear)
			{
				if (item == Enums.Items.Coin)
				{
					sprite.animation.Play("item-moneda-dissapear");
					// The coin is recorded in memory only and reaches PlayerPrefs when
					// GameState.Save runs.
					GameState.CoinCollected(world, stage, coinId);
					if (AchievementsManager.instance != null)
					{
						AchievementsManager.instance.OnCoinCollected(world, stage);
					}
					levelManager.GetSoundManager().SendMessage("Play", "coin");
				} else if (item == Enums.Items.Life)
				{
					sprite.animation.Play("item-corazon-dissapear");
					levelManager.GetSoundManager().SendMessage("Play", "coin");
				} else if (item == Enums.Items.ExtraLife)
				{
					sprite.animation.Play("item-vidaextra-dissapear");
				}
			} else if (nextState == State.end)
			{
				Destroy(gameObject);
			}
			
			state = nextState;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (state == State.idle)
		{
			// DontRequireReceiver lets the item be taken by objects that have no OnItem handler.
			other.gameObject.SendMessage("OnItem", item, SendMessageOptions.DontRequireReceiver);
			nextState = State.dissapear;
		}
	}
	
	public void SpriteEndAnim(Sprite _sprite)
	{
		// Only the end of the disappear animation finishes the item, so the idle loop ending has
		// no effect.
		if (state == State.dissapear)
		{
			nextState = State.end;
		}
	}
}
