/*
 * Draws one world page of the map and turns stage presses into messages for MenuMap. Lock icons
 * are rebuilt in Update only while doUpdateLocks is set, which happens at Start and after
 * OnLocksChanged. A stage press weighs its stage lock, coin requirement, lite limits and Facebook
 * lock to send OnLoadStage, OnFacebookLock, OnBuyFullVersion or OnNotEnoughCoins, and sends
 * nothing for a locked stage. MenuMap sets showGUI and calls FadeIn and FadeOut.
 */
using UnityEngine;
using System;

public class MenuMapWorld : MonoBehaviour {
	
	public int world = 1;
	private bool animEnd;
	
	/// <summary>
	/// coinPositions[i] and coinPositions2[i] are the corners of the label for stage i+1.
	/// </summary>
	public Transform[] coinPositions;
	public Transform[] coinPositions2;
	public GUIStyle labelStyle;
	public bool showGUI;
	
	/// <summary>
	/// One icon per stage, at index stage-1; each needs Locked, Unlocked, Coins1-3 and Facebook
	/// children, and the array needs StagesPerWorld entries.
	/// </summary>
	public Transform[] moscas;
	private bool doUpdateLocks;
	
	public Font smallFont;
	public Font bigFont;
	
	// Use this for initialization
	void Start () {
		animEnd = false;
		
		// inicializar candados
		doUpdateLocks = true;
	}
	
	// Update is called once per frame
	void Update () {
		
		// mecanismo para cargar en fuente segun el ancho/resolucion de pantalla
		if (Screen.width <= Constants.useSmallFontIfWidthBelow)
		{
			labelStyle.font = smallFont;
		}
		else
		{
			labelStyle.font = bigFont;
		}
		
		if (animEnd) 
		{
			// Passes this page's transform up; MenuMap's OnAnimEnd does not end a transition for
			// it.
			SendMessageUpwards("OnAnimEnd", transform);
			
			animEnd = false;
		}
		
		// update de locks
		if (doUpdateLocks)
		{
			// All six icons are hidden, then one is shown by priority: Locked, Facebook, Coins1-3
			// by required level, else Unlocked. The coin icon follows the lock level, not the
			// coins collected.
			for (int i = 1 ; i <= Constants.StagesPerWorld ; i++)
			{
				Transform stageTrans = moscas[i-1];
				Transform locked = stageTrans.Find("Locked");
				Transform unlocked = stageTrans.Find("Unlocked");
				Transform coins1 = stageTrans.Find("Coins1");
				Transform coins2 = stageTrans.Find("Coins2");
				Transform coins3 = stageTrans.Find("Coins3");
				Transform facebook = stageTrans.Find("Facebook");
				facebook.renderer.enabled = false;
				locked.renderer.enabled = false;
				unlocked.renderer.enabled = false;
				coins1.renderer.enabled = false;
				coins2.renderer.enabled = false;
				coins3.renderer.enabled = false;
				
				Enums.StageLock st = GameState.GetStageLock( world , i );
				Enums.CoinsLock cl = GameState.GetCoinsLock( world , i );
				bool fbl = GameState.GetFacebookLock( world , i );
				
				if (st == Enums.StageLock.Locked)
				{
					locked.renderer.enabled = true;
				}
				else if ( fbl )
				{
					facebook.renderer.enabled = true;
				}
				else if (cl == Enums.CoinsLock.Needs1)
				{
					coins1.renderer.enabled = true;
				}
				else if (cl == Enums.CoinsLock.Needs2)
				{
					coins2.renderer.enabled = true;
				}
				else if (cl == Enums.CoinsLock.Needs3)
				{
					coins3.renderer.enabled = true;
				}
				else
				{
					unlocked.renderer.enabled = true;
				}
			}
		}
		// Cleared every frame, so one request rebuilds the icons once.
		doUpdateLocks = false;
	}
	
	public void OnAnimEnd()
	{
		animEnd = true;
	}
	
	
	public void OnButtonDown(ButtonId id)
	{
		// Buttons other than Mosca1-5 leave stage at -1 and do nothing.
		int stage = -1;
		
		if (id == ButtonId.Mosca1) 
		{
			stage = 1;
		}
		else if (id == ButtonId.Mosca2)
		{
			stage = 2;
		}
		else if (id == ButtonId.Mosca3)
		{
			stage = 3;
		}
		else if (id == ButtonId.Mosca4)
		{
			stage = 4;
		}
		else if (id == ButtonId.Mosca5)
		{
			stage = 5;
		}
		
		if ( stage > 0 )
		{
			Enums.StageLock stageLock = GameState.GetStageLock(world, stage);
			Enums.CoinsLock coinsLock = GameState.GetCoinsLock(world, stage);
			
			int collectedCoins = GameState.CollectedCoinsTotal();
			
			bool hasCandado = false;
			// A coin lock blocks only while the collected total is below that level's threshold,
			// e.g. Needs2 with fewer than CoinsNeeded2 coins.
			if ( coinsLock == Enums.CoinsLock.Needs1 && collectedCoins < Constants.CoinsNeeded1 ) hasCandado = true;
			if ( coinsLock == Enums.CoinsLock.Needs2 && collectedCoins < Constants.CoinsNeeded2 ) hasCandado = true;
			if ( coinsLock == Enums.CoinsLock.Needs3 && collectedCoins < Constants.CoinsNeeded3 ) hasCandado = true;
			
			bool stageDesbloqueado = stageLock == Enums.StageLock.Unlocked || stageLock == Enums.StageLock.JustUnlocked;
			
			bool buyFullVersion = false;
			if (Flags.isLiteVersion)
			{
				buyFullVersion = (world > Constants.liteVersionMaxWorld) || (stage > Constants.liteVersionMaxStage);
			}
			
			// determinar si aparece pantalla de facebook
			bool facebookLock = GameState.GetFacebookLock(world, stage);
			
			Structs.StageId st = new Structs.StageId();
			st.stage = stage;
			st.world = world;
			
			Debug.Log("Level unlocked " + stageDesbloqueado);
			Debug.Log("Needs more coins " + hasCandado);
			Debug.Log("Buy full " + buyFullVersion);
			Debug.Log("Has facebook lock " + facebookLock);
			
			// When a stage is both over the lite limits and short of coins, the buy screen wins.
			if ( stageDesbloqueado && !hasCandado && !buyFullVersion)
			{
				if ( facebookLock )
				{
					SendMessageUpwards("OnFacebookLock", st);
				} else
				{
					SendMessageUpwards("OnLoadStage", st);
				}
			}
			else if (stageDesbloqueado && buyFullVersion)
			{
				SendMessageUpwards("OnBuyFullVersion");
			}
			else if (stageDesbloqueado && hasCandado)
			{
				SendMessageUpwards("OnNotEnoughCoins");
			}
		}
	}
	
	void OnGUI()
	{
		if ( ! showGUI ) return;
		
		for (int i = 0; i < Constants.StagesPerWorld ; i++)
		{
			// World 3 shows labels only for its first four stages.
			if (world == 3 && i == 4)
				break;
			
			Vector2 p1 = Utils2.WorldToGUI(coinPositions[i].position);
			Vector2 p2 = Utils2.WorldToGUI(coinPositions2[i].position);
            float w = Mathf.Abs(p2.x - p1.x);
            float h = Mathf.Abs(p2.y - p1.y);
            Rect rect = new Rect(p1.x, p1.y, w, h);
			
			int coins = GameState.CollectedCoinsInStage(world, i+1);
			// Pads to two digits, so 5 shows "05".
			String coinsStr = String.Format("{0:00}", coins);
			
			GUI.Label(rect, coinsStr, labelStyle);
		}
	}
	
	public void FadeIn()
	{
		for (int i = 0 ; i < Constants.StagesPerWorld ; i++)
		{
			moscas[i].animation.Play("menu-map-mosca-in");
		}
	}
	
	public void FadeOut()
	{
		for (int i = 0 ; i < Constants.StagesPerWorld ; i++)
		{
			moscas[i].animation.Play("menu-map-mosca-out");
		}
	}
	
	public void OnLocksChanged()
	{
		doUpdateLocks = true;
	}
}
