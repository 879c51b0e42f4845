/*
 * Runs the world-selection map as a state machine. Input callbacks mostly record a request in
 * flags, in nextState or in transitionNextState, and Update acts on them once per frame. Every
 * move between worlds, dialogs and level loading passes through the transition state, which waits
 * for animEnd before switching to transitionNextState. On a state change, Update first closes
 * whatever the old state owned, then starts the animations and cursor mode for the new one, and
 * only then commits state = nextState. ShowGUI switches the total-coin label here and the stage
 * labels in the three MenuMapWorld children together.
 */
using System;

using UnityEngine;

public class MenuMap : MonoBehaviour {
	
	
	public Transform world1;
	public Transform world2;
	public Transform world3;
	public Transform confirm;
	
	/// <summary>
	/// world1..world3 are idle on a map page, transition waits for an animation end, confirm,
	/// noCoins and confirmFacebook are dialogs, loadLevel leaves the scene, and doFacebookAction
	/// waits for OnFacebookDone.
	/// </summary>
	private enum State {
		initial,
		world1,
		world2,
		world3,
		transition,
		loadLevel,
		confirm,
		noCoins,
		confirmFacebook,
		doFacebookAction,
	}
	
	/// <summary>
	/// state is what Update runs this frame; nextState is what a handler has asked for, applied in
	/// the same Update.
	/// </summary>
	private State state;
	private State nextState;
	/// <summary>
	/// Destination a transition switches to once animEnd arrives; set together with nextState =
	/// transition.
	/// </summary>
	private State transitionNextState;
	/// <summary>
	/// Set by OnAnimEnd or OnAnimend2 only while in transition, and consumed and cleared by Update.
	/// </summary>
	private bool animEnd;
	/// <summary>
	/// next and previous are latched by OnButtonDown and cleared by the world state that handles
	/// them.
	/// </summary>
	private bool next;
	private bool previous;
	
	public Transform fader;
	
	/// <summary>
	/// Filled by OnLoadStage from LEVEL_NAMES, or with LEVEL_MAINMENU on a confirmed exit; read
	/// when loadLevel is entered.
	/// </summary>
	private String levelToLoad;
	
	private bool confirmed; // una confirmacion pendiente de procesar
	private bool confirmYes; // bool para procesar la confirmacion
	private State confirmNextStateNo; // estado al que irse si la respuesta es no
	
	/// <summary>
	/// totalCoins1 and totalCoins2 are world-space corners whose screen positions bound the
	/// total-coin label.
	/// </summary>
	public Transform totalCoins1;
	public Transform totalCoins2;
	public GUIStyle labelStyle;
	
	/// <summary>
	/// Deferred ShowGUI(true), applied when the current transition's animation ends.
	/// </summary>
	private bool enableGUI;

	public Transform confirmNoCoins;
	/// <summary>
	/// World state to return to after the no-coins dialog.
	/// </summary>
	private State confirmNoCoinsNextState;
	
	private bool showGUI;
	
	public Transform flechaDerecha;
	public Transform flechaIzquierda;
	
	/// <summary>
	/// Arrows are hidden while the map slides between worlds and shown again when that transition
	/// ends.
	/// </summary>
	bool enableArrows;
	
	/// <summary>
	/// world and stage are read from GameState in Start and choose the first page and the
	/// highlighted stage button.
	/// </summary>
	int world;
	int stage;
	
	/// <summary>
	/// Set when leaving initial and consumed on the first transition frame to start "menu-map-in".
	/// </summary>
	bool playMenuIn;
	
	// pantalla de compra
	public PantallaBuyLite pantallaBuy;
	/// <summary>
	/// Acted on only while idle on a world page; it shows pantallaBuy once and then clears.
	/// </summary>
	public bool showPantallaBuy;
	
	// confirmacion de compartir en feisbuc
	public Transform confirmFacebook;
	/// <summary>
	/// Message id passed to FacebookMessaging.SendMessage.
	/// </summary>
	public int confirmFacebookMessage = 1;
	/// <summary>
	/// Stage whose Facebook lock is cleared on success; confirmFacebookNextState is the world state
	/// to return to afterwards.
	/// </summary>
	private Structs.StageId confirmFacebookStage;
	private State confirmFacebookNextState;
	
	/// <summary>
	/// Set on entering doFacebookAction, it makes that frame's Update send exactly one request and
	/// is then cleared.
	/// </summary>
	private bool doFacebookAction; // flag para hacer FacBook action
	/// <summary>
	/// Set by OnFacebookDone and reset at the end of every Update, so only the first
	/// doFacebookAction frame after the callback sees it.
	/// </summary>
	private bool facebookActionDone; // se completo el intento de accion
	private bool facebookActionSuccess;  // se desbloqueo el nivel
	
	public Font smallFont;
	public Font bigFont;
	
	// Use this for initialization
	
	void Start () {
	
		// Reuses a music object carried over from another scene, or builds one; the downloaded
		// bundle's prefab replaces the Resources one when the bundle is loaded.
		if ( GameObject.Find( "Musica" ) )
		{
			GameObject.Find( "Musica" ).transform.position = new Vector3( 0 , 0 , -10 ) ;
			
		}
		else
		{
			GameObject prefabMusica = (GameObject) Resources.Load("audio/prefabs/Menu");
			
			if( DownloadManager.musicBundle != null )
			{
				prefabMusica = (GameObject) DownloadManager.musicBundle.Load( "Menu" ) ;
			}
			
			GameObject musica = (GameObject) Instantiate( prefabMusica , Camera.main.transform.position , Quaternion.identity);
			musica.name = "Musica";
			
			
		}
		// Music survives scene loads; it is destroyed only when a stage is loaded.
		DontDestroyOnLoad( GameObject.Find("Musica") );
		

		
		// Forces a 4:3 camera aspect whatever the screen shape.
		Camera.main.aspect = 4.0f/3.0f;
		
		// Starts in initial with an immediate request for transition; saved world 1 leads to
		// world1, 2 to world2, and any other value to world3.
		state = State.initial;
		nextState = State.transition;
		world = GameState.GetCurrentWorld();
		stage = GameState.GetCurrentStage();
		if (world == 1) transitionNextState = State.world1;
		else if (world == 2) transitionNextState = State.world2;
		else transitionNextState = State.world3;
		
		// For world 2 stage 3 this finds "Mundo2/BotonNivel-2-3"; if the button exists, its
		// texture1 is replaced with texture2.
		String boton = "Mundo" +  world + "/BotonNivel-" + world + "-" + stage;
		Debug.Log ( "Find " + boton );
		Transform t = transform.Find( boton );
		
		if (t)
		{
			Boton b = t.GetComponent<Boton>();
			b.texture1 = b.texture2;
		}
		
		animEnd = false;
		next = false;
		previous = false;
		
		// Each of the three dialogs is set up with its confirm-out clip before any of them is
		// shown.
		Utils2.ForwardAndStop(confirm.animation, "confirm-out");
		confirmed = false;
		confirmYes = false;
		
		enableGUI = false;
		
		Utils2.ForwardAndStop(confirmNoCoins.animation, "confirm-out");
		
		showGUI = false;
		
		enableArrows = false;
		
		playMenuIn = false;
		
		// activar pantalla de compra
		if (Flags.isLiteVersion)
		{
			Debug.Log("Nivel recien completado " + Constants.nivelRecienCompletado + " mundo " + world + " stage " + stage);
			// Lite build only: a level just finished beyond the lite limits opens the buy screen
			// on the first world page; clearing nivelRecienCompletado keeps it from opening again
			// on the next map load.
			if ( Constants.nivelRecienCompletado )
			{
				if  ( world > Constants.liteVersionMaxWorld || stage > Constants.liteVersionMaxStage )
				{
					showPantallaBuy = true;
					Constants.nivelRecienCompletado = false;
				}
			}
		}
		
		Utils2.ForwardAndStop(confirmFacebook.animation, "confirm-out");
		
		// Cursor stays disabled until the first transition ends, when Update activates it.
		Cursor.nextState = Cursor.State.disabled;
		Screen.showCursor = false;
		
		if (Flags.usesRateScreen)
		{
			GameObject rate = GameObject.Find("xRateApp");
			if (rate != null)
			{
				RateApp ra = rate.GetComponent<RateApp>();
				
				// The rating screen opens only when the canShowRateScreen pref is nonzero.
				int sr = PlayerPrefs.GetInt("canShowRateScreen", 0);
				if (sr != 0) ra.ShowScreen();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// mecanismo para cargar fuentes segun resolución/ancho de pantalla
		if (Screen.width <= Constants.useSmallFontIfWidthBelow)
		{
			labelStyle.font = smallFont;
		}
		else
		{
			labelStyle.font = bigFont;
		}

		// A buy request made during a transition waits here until the map is idle on a world page.
		if (state == State.world1 || state == State.world2 || state == State.world3)
		{
			if (showPantallaBuy) 
			{
				ShowGUI(false);
				pantallaBuy.Show();
				showPantallaBuy = false;
			}
		}

		// When the animation ends, the deferred GUI and arrow re-enables are applied and the
		// destination is requested; clearing animEnd stops a stale signal from ending the next
		// transition.
		if (state == State.transition) 
		{
			if (animEnd)
			{
				if (enableGUI)
				{
					ShowGUI(true);
					enableGUI = false;
				}
				if ( enableArrows )
				{
					flechaIzquierda.renderer.enabled = true;
					flechaDerecha.renderer.enabled = true;
					enableArrows = false;
				}
				nextState = transitionNextState;
				animEnd = false;
			}
			
			// playMenuIn is set in the frame that leaves initial, so "menu-map-in" starts on the
			// first transition frame.
			if ( playMenuIn )
			{
				Utils2.Play(animation, "menu-map-in", 1f);
				playMenuIn = false;
			}
		}
		else if (state == State.world1) 
		{
			// Navigation wraps: next goes 1→2→3→1 and previous goes 1→3→2→1.
			if (next)
			{
				nextState = State.transition;
				transitionNextState = State.world2;
				next = false;
			}
			if (previous)
			{
				nextState = State.transition;
				transitionNextState = State.world3;
				previous = false;
			}
		}
		else if (state == State.world2) 
		{
			if (next)
			{
				nextState = State.transition;
				transitionNextState = State.world3;
				next = false;
			}
			if (previous)
			{
				nextState = State.transition;
				transitionNextState = State.world1;
				previous = false;
			}
		}
		else if (state == State.world3) 
		{
			if (next)
			{
				nextState = State.transition;
				transitionNextState = State.world1;
				next = false;
			}
			if (previous)
			{
				nextState = State.transition;
				transitionNextState = State.world2;
				previous = false;
			}
		}
		else if (state == State.confirm)
		{
			// Yes leaves for the main menu through a transition; no returns to the world saved in
			// confirmNextStateNo and brings the GUI back when that transition ends.
			if (confirmed)
			{
				if (confirmYes)
				{
					nextState = State.transition;
					transitionNextState = State.loadLevel;
					levelToLoad = Constants.LEVEL_MAINMENU;
				}
				else
				{
					nextState = State.transition;
					transitionNextState = confirmNextStateNo;
					enableGUI = true;
				}
				confirmed = false;
			}
		}
		else if (state == State.noCoins) 
		{
			// The no-coins dialog has one outcome: any answer returns to the saved world.
			if (confirmed)
			{
				nextState = State.transition;
				transitionNextState = confirmNoCoinsNextState;
				confirmed = false;
				enableGUI = true;
			}
		}
		else if ( state == State.confirmFacebook )
		{
			if ( confirmed )
			{
				nextState = State.transition;
				// Yes goes on to the Facebook action; no returns to the saved world.
				transitionNextState = confirmYes ? State.doFacebookAction : confirmFacebookNextState;
				confirmed = false;
				enableGUI = true;
			}
		}
		else if (state == State.doFacebookAction)
		{
			// Stays here until OnFacebookDone. Success clears the stage's Facebook lock and makes
			// each world rebuild its lock icons; either way it returns straight to the saved world
			// without a transition.
			if ( facebookActionDone )
			{
				if (facebookActionSuccess)
				{
					// se envio por facebook entonces desbloqueamos el nivel
					Structs.StageId id = confirmFacebookStage;
					GameState.SetFacebookLock(id.world, id.stage, false);
					
					// avisar a los niveles
					world1.gameObject.SendMessage("OnLocksChanged");
					world2.gameObject.SendMessage("OnLocksChanged");
					world3.gameObject.SendMessage("OnLocksChanged");
				}
				
				nextState = confirmFacebookNextState;
			}
		}
		
		if (state != nextState)
		{
			// Leaving a dialog tells it OnMenuEnd, matching the OnMenuStart it got on entry.
			if (state == State.confirm)
			{
				confirm.gameObject.SendMessage("OnMenuEnd");
			}
			else if (state == State.noCoins)
			{
				confirmNoCoins.gameObject.SendMessage("OnMenuEnd");
			}
			else if ( state == State.confirmFacebook )
			{
				confirmFacebook.gameObject.SendMessage("OnMenuEnd");
			}
			else if (state == State.transition)
			{
				// Leaving a transition enables the cursor unless a level is about to load.
				if (transitionNextState != State.loadLevel)
				{
					Cursor.nextState = Cursor.State.active;
				}
			}
			
			if (nextState == State.transition)
			{
				// destino
				bool nextIsNotMsg = transitionNextState != State.confirm && transitionNextState != State.noCoins && transitionNextState != State.confirmFacebook;
				if ( nextIsNotMsg )
				{
					bool triggerArrow = false;
					// origen
					if (state == State.world1)
					{
						if (transitionNextState == State.world2)
						{
							Utils2.Play(animation, "menu-map-world-1-to-2", 1.0f);
							triggerArrow = true;
						}
						else if (transitionNextState == State.world3)
						{
							Utils2.Play(animation, "menu-map-world-1-to-3", 1.0f);
							triggerArrow = true;
						}
					}
					else if (state == State.world2)
					{
						if (transitionNextState == State.world1)
						{
							Utils2.Play(animation, "menu-map-world-2-to-1", 1.0f);
							triggerArrow = true;
						}
						else if (transitionNextState == State.world3)
						{
							Utils2.Play(animation, "menu-map-world-2-to-3", 1.0f);
							triggerArrow = true;
						}
					}
					else if (state == State.world3)
					{
						if (transitionNextState == State.world1)
						{
							Utils2.Play(animation, "menu-map-world-3-to-1", 1.0f);
							triggerArrow = true;
						}
						else if (transitionNextState == State.world2)
						{
							Utils2.Play(animation, "menu-map-world-3-to-2", 1.0f);
							triggerArrow = true;
						}
					}
					else if (state == State.confirm)
					{
						// Returning from a dialog plays its confirm-out clip.
						Utils2.Play(confirm.animation, "confirm-out", 1);
					}
					else if (state == State.noCoins)
					{
						Utils2.Play(confirmNoCoins.animation, "confirm-out", 1);
					}
					else if (state == State.confirmFacebook)
					{
						Utils2.Play(confirmFacebook.animation, "confirm-out", 1);
					}

					if (state == State.world1 || state == State.world2 || state == State.world3)
					{
						// Leaving a world for a stage hides all labels and plays "menu-map-out".
						if (transitionNextState == State.loadLevel)
						{
							ShowGUI(false);
							Utils2.Play(animation, "menu-map-out", 1);
						}
					}
					else if (state == State.initial)
					{
						// Rewinds the slide clip whose name starts at the saved world, e.g. world
						// 2 rewinds "menu-map-world-2-to-3", before "menu-map-in" plays.
						if (world == 1)
							Utils2.RewindAndStop(animation, "menu-map-world-1-to-2");
						else if (world == 2)
							Utils2.RewindAndStop(animation, "menu-map-world-2-to-3");
						else
							Utils2.RewindAndStop(animation, "menu-map-world-3-to-1");
						
						playMenuIn = true;
						
						// The GUI is hidden now and requested again for when this first transition
						// ends.
						ShowGUI(false);
						enableGUI = true;
					}
					
					if (triggerArrow)
					{
						flechaDerecha.renderer.enabled = false;
						flechaIzquierda.renderer.enabled = false;
						enableArrows = true;
					}
				}
				
				// cursor
				if (transitionNextState == State.confirm || transitionNextState == State.noCoins || transitionNextState == State.confirmFacebook)
				{
					Cursor.nextState = Cursor.State.active;
				}
				else if (transitionNextState == State.loadLevel)
				{
					Cursor.nextState = Cursor.State.disabled;
				}
				else
				{
					Cursor.nextState = Cursor.State.inactive;
				}
				
				// hacer visible el mensaje
				bool confirmIsNotMsg = state != State.confirm && state != State.noCoins && state != State.confirmFacebook;
				if ( confirmIsNotMsg )
				{
					if (transitionNextState == State.confirm)
					{
						ShowGUI(false);
						Utils2.Play(confirm.animation, "confirm-in", 1);
					}
					else if (transitionNextState == State.noCoins)
					{
						ShowGUI(false);
						Utils2.Play(confirmNoCoins.animation, "confirm-in", 1);
					}
					else if (transitionNextState == State.confirmFacebook)
					{
						ShowGUI(false);
						Utils2.Play(confirmFacebook.animation, "confirm-in", 1);
					}
				}
				
			}
			else if (nextState == State.loadLevel)
			{
				Debug.Log("Loading level " + levelToLoad);
				// Music is kept for the main menu but destroyed for a stage; the target scene goes
				// through nivelACargar.
				if (levelToLoad != Constants.LEVEL_MAINMENU)
				{
					Destroy( GameObject.Find("Musica") );
				}
				Constants.nivelACargar = levelToLoad;
				Application.LoadLevel(Constants.LEVEL_EMPTY); // siempre pasar por una escena en blanco
			}
			else if (nextState == State.confirm)
			{
				// Entering a dialog starts it; its OnConfirm reply arrives later through OnConfirm
				// here.
				confirm.gameObject.SendMessage("OnMenuStart");
			}
			else if ( nextState == State.noCoins )
			{
				confirmNoCoins.gameObject.SendMessage("OnMenuStart");
			}
			else if ( nextState == State.confirmFacebook )
			{
				confirmFacebook.gameObject.SendMessage("OnMenuStart");
			} else if (nextState == State.doFacebookAction)
			{
				// Consumed below in this same Update.
				doFacebookAction = true;
			}
			
			state = nextState;
		}
		
		// resetear flags
		facebookActionDone = false;
		
		// hacer accion en el plugin
		if ( doFacebookAction )
		{
			// If the manager object is missing, nothing is sent and the map stays in
			// doFacebookAction until OnFacebookDone arrives.
			GameObject mgr = GameObject.Find(Constants.FacebookManagerName);
			if ( mgr != null )
			{
				FacebookMessaging msg = mgr.GetComponent<FacebookMessaging>();
				msg.SendMessage(confirmFacebookMessage, gameObject.transform, null);
			}
		}
		
		// resetear flags
		doFacebookAction = false;
		
	}
	
	
	/// <summary>
	/// Only ends a transition: the fader counts when loading a level, and any of the three dialogs
	/// counts; other senders, such as the world pages, are ignored.
	/// </summary>
	public void OnAnimEnd( Transform t )
	{
		if (state == State.transition)
		{
			if (transitionNextState == State.loadLevel && t == fader) {
				animEnd = true;
			} else if (transitionNextState == State.confirm && t == confirm) {
				animEnd = true;
			} else if (t == confirm) {
				animEnd = true;
			} else if (t == confirmNoCoins) {
				animEnd = true;
			} else if ( t == confirmFacebook ) {
				animEnd = true;
			}
		}
	}
	
	/// <summary>
	/// Ignored during transitions; exit opens the quit dialog and remembers the current state for a
	/// "no" answer.
	/// </summary>
	public void OnButtonDown(ButtonId id)
	{
		if (state != State.transition)
		{
			if (id == ButtonId.nextWorld)
			{
				next = true;
			}
			else if (id == ButtonId.previousWorld)
			{
				previous = true;
			}
			else if (id == ButtonId.exit)
			{
				nextState = State.transition;
				transitionNextState = State.confirm;
				confirmNextStateNo = state;
			}
		}
	}
	
	/// <summary>
	/// Index is (world-1)*StagesPerWorld + (stage-1); with 5 stages per world, world 2 stage 3
	/// gives 7.
	/// </summary>
	public void OnLoadStage ( Structs.StageId p )
	{
		if (state != State.transition)
		{
			Debug.Log("Load stage " + p.stage + " world " + p.world);
			nextState = State.transition;
			transitionNextState = State.loadLevel;
			levelToLoad = Constants.LEVEL_NAMES[ ((p.world - 1) * Constants.StagesPerWorld) + (p.stage - 1) ];
		}
	}
	
	/// <summary>
	/// The reply is only recorded for the dialog that is open; noCoins ignores the answer's value.
	/// </summary>
	public void OnConfirm( bool yes )
	{
		if (state == State.confirm)
		{
			confirmed = true;
			confirmYes = yes;
		}
		else if (state == State.noCoins)
		{
			confirmed = true;
		} 
		else if ( state == State.confirmFacebook )
		{
			confirmed = true;
			confirmYes = yes;
		}
	}
	
	/// <summary>
	/// Ends a transition whichever object sent it.
	/// </summary>
	public void OnAnimend2()
	{
		if (state == State.transition)
		{
			animEnd = true;
		}
	}
	
	/// <summary>
	/// The label rect spans the two anchors' GUI positions; the total is padded to three digits, so
	/// 7 shows "007" and 1234 stays "1234".
	/// </summary>
	public void OnGUI()
	{
		if (showGUI)
		{
			Vector2 p1 = Utils2.WorldToGUI(totalCoins1.position);
			Vector2 p2 = Utils2.WorldToGUI(totalCoins2.position);
            float w = Mathf.Abs(p2.x - p1.x);
            float h = Mathf.Abs(p2.y - p1.y);
            Rect rect = new Rect(p1.x, p1.y, w, h);
			
			int total = GameState.CollectedCoinsTotal();
			string totalStr = String.Format("{0:000}", total);
			
			GUI.Label(rect, totalStr, labelStyle);
			
		}
	}
	
	/// <summary>
	/// OnMenuIn and OnMenuOut fan the map's fade out to every stage icon on all three pages.
	/// </summary>
	public void OnMenuIn()
	{
		world1.GetComponent<MenuMapWorld>().FadeIn();
		world2.GetComponent<MenuMapWorld>().FadeIn();
		world3.GetComponent<MenuMapWorld>().FadeIn();
	}
	
	public void OnMenuOut()
	{
		world1.GetComponent<MenuMapWorld>().FadeOut();
		world2.GetComponent<MenuMapWorld>().FadeOut();
		world3.GetComponent<MenuMapWorld>().FadeOut();
	}
	
	// callback que notifica que se pulso uno de los niveles bloqueados por coins
	public void OnNotEnoughCoins()
	{
		if (state == State.world1 || state == State.world2 || state == State.world3)
		{
			nextState = State.transition;
			transitionNextState = State.noCoins;
			confirmNoCoinsNextState = state;
		}
	}
	
	/// <summary>
	/// Only sets the flag; Update shows the screen once a world page is idle.
	/// </summary>
	public void OnBuyFullVersion()
	{
		showPantallaBuy = true;
	}
	
	public void OnPantallaBuyClosed()
	{
		ShowGUI(true);
	}
	
	/// <summary>
	/// Opens the Facebook dialog only from an idle world page, remembering the stage and the return
	/// state.
	/// </summary>
	public void OnFacebookLock(Structs.StageId stage)
	{
		if (state == State.world1 || state == State.world2 || state == State.world3)
		{
			nextState = State.transition;
			transitionNextState = State.confirmFacebook;
			confirmFacebookNextState = state;
			confirmFacebookStage = stage;
			// ir a pantalla de confirmacion
		}
	}
	
	/// <summary>
	/// The result is read by the next Update while in doFacebookAction.
	/// </summary>
	public void OnFacebookDone (bool success)
	{
		facebookActionDone = true;
		facebookActionSuccess = success;
	}
	
	// utility para prender y apagar la GUI local y de submenus
	public void ShowGUI(bool yes)
	{
		// showGUI is set on each world page and here, so every coin label shows or hides together.
		world1.GetComponent<MenuMapWorld>().showGUI = yes;
		world2.GetComponent<MenuMapWorld>().showGUI = yes;
		world3.GetComponent<MenuMapWorld>().showGUI = yes;
		this.showGUI = yes;
	}
	
}
