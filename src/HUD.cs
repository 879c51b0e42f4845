using UnityEngine;

/// <summary>
/// Draws the in-game overlay: the coin counter, a heart whose texture follows White's remaining
/// hits, and a set of child objects that can be hidden together. Start lays out edge-anchored items
/// for the screen's aspect ratio and only then captures the coin counter's GUI rectangle from two
/// world markers, so the counter uses the aligned positions. Update picks a font size for the
/// screen width, swaps the heart texture and applies showGUI changes, while OnGUI prints the coin
/// total.
/// </summary>
public class HUD : MonoBehaviour
{
	public Material heart;
	public Texture2D[] heartTextures;
	private White white;
	public GUIStyle coinsStyle;
	public bool showGUI;
	private bool lastShowGUI;
	public bool dontHidePauseButton;
	
	public Transform pauseButton;
	
	public Transform coins1;
	public Transform coins2;
	private Vector2 coinsPosition1;
	private Vector2 coinsPosition2;
	
	public Transform[] alignItemsLeft;
	public Transform[] alignItemsRight;
	public float alignReferenceAspectRatio;
	
	public Font smallFont;
	public Font bigFont;
	public Font veryBigFont;

	// Use this for initialization
	void Start ()
	{
		white = GameObject.FindWithTag("White").GetComponent<White>();
		DoAlignItems();
		coinsPosition1 = Utils2.WorldToGUI(coins1.position);
		coinsPosition2 = Utils2.WorldToGUI(coins2.position);
		lastShowGUI = showGUI;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Screen.width <= Constants.useSmallFontIfWidthBelow)
		{
			coinsStyle.font = smallFont;
		} else if (Screen.width >= Constants.useBigFontIfWidthOver)
		{
			coinsStyle.font = veryBigFont;
		} else
		{
			coinsStyle.font = bigFont;
		}
	
		// Heart textures are indexed by remaining hits minus one, so 3 hits left shows
		// heartTextures[2]; out-of-range counts keep the current texture.
		int hitsLeft = white.hitsLeft - 1;
		if (hitsLeft >= 0 && hitsLeft < heartTextures.Length)
		{
			heart.mainTexture = heartTextures[hitsLeft];
		}
		
		// Children are toggled only when showGUI changes, not every frame.
		if (lastShowGUI != showGUI)
		{
			if (showGUI)
			{
				foreach (Transform child in transform)
				{
					if (child.renderer != null)
					{
						child.renderer.enabled = true;
					}
					if (child.collider != null)
					{
						child.collider.enabled = true;
					}
				}
			} else
			{
				foreach (Transform child in transform)
				{
					Debug.Log("Dont hide pause button " + dontHidePauseButton);
					// The pause button is skipped only when dontHidePauseButton is set.
					if (!dontHidePauseButton || child != pauseButton)
					{
						if (child.renderer != null)
						{
							child.renderer.enabled = false;
						}
						if (child.collider != null)
						{
							child.collider.enabled = false;
						}
					}
				}
			}
			lastShowGUI = showGUI;
		}
	}
	
	public void OnButtonDown(ButtonId id)
    {
		if (id == ButtonId.Pause)
		{
			SendMessageUpwards("OnPause");
		}
    }
	
	public void OnGUI()
	{
		if (!showGUI)
		{
			return;
		}

		// The first marker gives the corner, and the absolute differences make the size
		// independent of which marker lies further along.
		Rect rect = new Rect(coinsPosition1.x, (int)coinsPosition1.y, Mathf.Abs(coinsPosition2.x - coinsPosition1.x), Mathf.Abs(coinsPosition2.y - coinsPosition1.y));
		int total = GameState.CollectedCoinsTotal();
		// The total is zero-padded to three digits, so 7 shows as 007.
		string text = string.Format("{0:000}", total);
		GUI.Label(rect, text, coinsStyle);
	}
	
	/// <summary>
	/// Keeps each item's distance from the left or right screen edge as laid out for
	/// alignReferenceAspectRatio. With an orthographicSize of 5 and a reference of 1.5, the edge is
	/// at 7.5, so an item at x -7 sits 0.5 inside it. At aspect 1.333 the edge moves to 6.667, and
	/// the item goes to -6.167.
	/// </summary>
	public void DoAlignItems()
	{
		float referenceAspect = alignReferenceAspectRatio;
		float aspect = Camera.main.aspect;
		float orthographicSize = Camera.main.orthographicSize;
	
		float horzSize = orthographicSize * referenceAspect;
		float dstHorzSize = orthographicSize * aspect;
		
		foreach (Transform item in alignItemsLeft)
		{
			Vector3 position = item.position;
			
			float distance = position.x - -horzSize;
			float dstX = -dstHorzSize + distance;
			
			item.position = new Vector3(dstX, position.y, position.z);
		}
		
		foreach (Transform item in alignItemsRight)
		{
			Vector3 position = item.position;
			
			float distance = position.x - horzSize;
			float dstX = dstHorzSize + distance;
			
			item.position = new Vector3(dstX, position.y, position.z);
		}
	}
	
	public Transform GetMoveCamera()
	{
		// Returns null when no child named MoveCamera exists.
		return transform.Find("MoveCamera");
	}
}
