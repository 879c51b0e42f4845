/**
 * OVERVIEW
 * MenuManager manages the logic passing throgh all states of our Menu Scene
 * It uses two private variables as state machine, one holds the current state and the other the nextState of the machine
 * There is also a variable to hold a transition state
 * The member initialState is set from the inspector and defines the starting state of the menu scene
 */
using System;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
	// States of the machine
	public enum State { initial, transition, mainMenu, howtoplay, titleMenu, loadLevel, creditsMenu, confirmMenu, facebookAction };

	// Transform of the fader for fading in and out every state
	public Transform fader;

	// The duration of the transition animations between states
	public float transitionTime = 1.0f;
	// The duration of the fading animations
	public float fadeTime = 0.2f;


	// The initial state of the machine
	// Which scene menu we begin in (menu title on first load or main menu while playing)
	public State initialState = State.titleMenu;

	public int musicaIndex;

	// The machine holds the state at which the menu currently is
	private State state;
	// The machine holds the state at which the menu will transition to
	private State nextState;
	// The machine holds while transition the state we transition to
	private State transitioningTo;

	// A member setted to true when the animation states of the machine inside the transition
	private bool transitionEnd;

	// Which level to load when the scene is loaded and transition to it after the fading animations
	private string levelToLoad;

	// Transforms for all meshes that define the differents states of the scene
	public Transform mainMenu;								//Mesh Main Menu
	public Transform howtoplay;								//Mesh Ho to play
	public Transform titleMenu;								//Mesh Title Menu
	public Transform creditsMenu;							//Mesh Credits Menu
	public Transform confirmMenu;							//Mesh Confirm Menu

	// Flag signaling if we are comming from a NewGame event
	private bool loadingNewGame;

	private bool enginePaused;

	private int screenshotIndex;
	public PantallaBuyLite pantallaBuy;

	public int facebookMessageIndex;
	private bool facebookPressed;
	FacebookMessaging facebookManager;
	public GameObject facebookManagerPrefab;

	public enum FacebookAction
	{
		login,
		logout,
		sendMessageToFriends
	}
	private FacebookAction facebookAction;

	private bool facebookCantInitiate;
	private bool facebookDone;

	public enum ConfirmType
	{
		newGame,
		loginFacebook,
		logoutFacebook
	}

	private ConfirmType confirmType;

	public Texture2D[] confirmTextures;
	public Transform confirmPopup;

	private Transform mlPopup;
	private bool mlVisible;
	private bool showMLPopup;
	private bool hideMLPopup;
	public int mlCloseSound;

	private bool languageChanged;
	private int languageId;

	public Texture2D[] traduccionCuerpoBuy;
	public Texture2D[] traduccionFacebookLogin;
	public Texture2D[] traduccionFacebookLogout;
	public Texture2D[] traduccionNewGame;

	public Transform cuerpoBuy;

	GameObject musicManager;

	void Start()
	{
		// The menu always starts as initial, then transition, then initialState. The first frame's
		// exit step hides every screen before the first animation runs.
		state = State.initial;
		nextState = State.transition;
		transitioningTo = initialState;

		// If a "Musica" object already exists from an earlier scene it is reused, so music is not
		// restarted twice.
		GameObject musicaMenu = GameObject.Find("Musica");
		if (musicaMenu != null)
		{
			musicaMenu.transform.position = new Vector3(0f, 0f, -10.0f);
		}
		else
		{
			GameObject musicaMenuPrefab = Resources.Load("audio/prefabs/Menu") as GameObject;

			// A downloaded music bundle takes priority over the built-in Resources prefab.
			if( DownloadManager.musicBundle != null )
			{
				musicaMenuPrefab = DownloadManager.musicBundle.Load("Menu") as GameObject;
				Debug.Log("Loaded prefab "+musicaMenuPrefab+" from assetbundle");
			}

			musicaMenu = Instantiate(musicaMenuPrefab, Camera.main.transform.position, Quaternion.identity) as GameObject;
			musicaMenu.name = "Musica";
			musicaMenu.transform.parent = null;
		}

		// The music object persists across scene loads. It is found again by its name.
		DontDestroyOnLoad(musicaMenu);
		musicManager = musicaMenu;
		musicManager.SendMessage("PlayClip", musicaIndex);

		// The Facebook manager is likewise created once, named, and kept across scene loads.
		GameObject managerFacebook = GameObject.Find(Constants.FacebookManagerName);

		if(managerFacebook == null)
		{
			managerFacebook = (GameObject)Instantiate(facebookManagerPrefab, Vector3.zero, Quaternion.identity);
			facebookManager = managerFacebook.GetComponent<FacebookMessaging>();
			managerFacebook.name = Constants.FacebookManagerName;
			DontDestroyOnLoad(managerFacebook);
		}
		else
		{
			facebookManager = managerFacebook.GetComponent<FacebookMessaging>();
		}

		// This forces a 4:3 view, since 4 / 3 = 1.3333334.
		Camera.main.aspect = 1.3333334f;

		Cursor.nextState = Cursor.State.disabled;

		Screen.showCursor = false;

		GameObject go = GameObject.Find("xMLPopup");

		if (go != null)
		{
			mlPopup = go.transform;
			mlPopup.gameObject.SendMessage("Hide");
			mlPopup.gameObject.SendMessage("SetListener", transform);
			mlVisible = false;
		}

		// Forcing languageChanged applies the stored language on the first frame. Language 0 is
		// used when none is saved.
		languageChanged = true;
		languageId = PlayerPrefs.GetInt("language", 0);
	}

	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update()
	{
		// While in transition the machine waits for OnAnimEnd to raise transitionEnd. The new
		// nextState is then applied by the change block below in this same frame.
		if (state == State.transition)
		{
			if (transitionEnd)
			{
				nextState = transitioningTo;
				transitionEnd = false;
			}
		}
		else if (state == State.mainMenu)
		{
			// Close the aplication
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Application.Quit();
			}

			// The Facebook button is only honoured on the main menu. The popup text depends on the
			// current login status and on languageId.
			if (facebookPressed)
			{
				nextState = State.transition;
				transitioningTo = State.confirmMenu;

				if (!facebookManager.IsLogged())
				{
					confirmType = ConfirmType.loginFacebook;
					confirmPopup.renderer.material.mainTexture = traduccionFacebookLogin[languageId];
				}
				else
				{
					confirmType = ConfirmType.logoutFacebook;
					confirmPopup.renderer.material.mainTexture = traduccionFacebookLogout[languageId];
				}
			}
		}
		else if (state == State.facebookAction)
		{
			Debug.Log("State facebook action");
			// This state waits for either flag and returns straight to the main menu, with no
			// transition animation.
			if (facebookCantInitiate)
			{
				nextState = State.mainMenu;
				Debug.Log("Facebook action: Facebook cant initiate");
			}
			else if (facebookDone)
			{
				nextState = State.mainMenu;
				Debug.Log("Facebook action: Facebook done");
			}
		}

		if (Input.GetKeyDown(KeyCode.P))
		{
			if (!enginePaused)
			{
				// A timeScale of 0 freezes time-driven updates. Pressing P again restores 1.
				Time.timeScale = 0.0f;
				enginePaused = true;
			}
			else
			{
				Time.timeScale = 1.0f;
				enginePaused = false;
			}
		}
		if (Input.GetKeyDown(KeyCode.K))
		{
			// The index starts at 0 on every run, so files from an earlier run are overwritten
			// (screenshot0.png, and so on).
			Application.CaptureScreenshot("screenshot" + screenshotIndex + ".png");
			screenshotIndex++;
		}

		// [Before Of the Update of the two states]
		// If we are gonna change state, then change to the next state and put input to respond
		// when necessary.
		// [Of the Update]
		// The first step to evaluate what is currently doing the state machine, this is the first
		// block of if statements. Here is the real logic of the state machine.
		// Right now needs two frames to change from one state to another, the first one to run inside
		// of the first block, and the second to run on the swtich nextState. If we change more than
		// one state it will hang.
		// [After Of the Update]
		// Now check the nextState variable to respond on the platform to the change of state.
		// This locks and unlocks some functions on the platform. At the end we set the state.
		if (state != nextState)
		{
			//////
			// Exit of the states
			//////
			// First we need to process the exit of the state.

			if (state == State.initial)
			{
				// Every screen is forced to the end of its "out" animation so that all of them
				// start hidden, whatever the scene had saved.
				Utils2.ForwardAndStop(mainMenu.animation, "menu-main-out");
				Utils2.ForwardAndStop(howtoplay.animation, "menu-howtoplay-out");
				Utils2.ForwardAndStop(titleMenu.animation, "menu-title-out");
				Utils2.ForwardAndStop(creditsMenu.animation, "menu-credits-out");
				Utils2.ForwardAndStop(confirmMenu.animation, "confirm-out");

				mainMenu.gameObject.SendMessage("OnMenuInit");
				howtoplay.gameObject.SendMessage("OnMenuInit");
				titleMenu.gameObject.SendMessage("OnMenuInit");
				creditsMenu.gameObject.SendMessage("OnMenuInit");
				confirmMenu.gameObject.SendMessage("OnMenuInit");

				loadingNewGame = false;

				Cursor.nextState = Cursor.State.disabled;
			}
			else if (state == State.mainMenu)
			{
				mainMenu.gameObject.SendMessage("OnMenuEnd");
				Cursor.nextState = Cursor.State.inactive;
			}
			else if (state == State.howtoplay)
			{
				howtoplay.gameObject.SendMessage("OnMenuEnd");
				Cursor.nextState = Cursor.State.inactive;
			}
			else if (state == State.creditsMenu)
			{
				creditsMenu.gameObject.SendMessage("OnMenuEnd");
				Cursor.nextState = Cursor.State.inactive;
			}
			else if (state == State.confirmMenu)
			{
				confirmMenu.gameObject.SendMessage("OnMenuEnd");
			}
			else if (state == State.titleMenu)
			{
				Cursor.nextState = Cursor.State.inactive;
			}

			// Second we need to call the animation in the transitions
			if (nextState == State.transition)
			{
				// Leaving initial fades the fader in. Every other transition turns the fader off
				// instead.
				if (state == State.initial)
				{
					Utils2.Play(fader.animation, "fade-in", fadeTime);
				}
				else
				{
					// The fader stays inactive until a loadLevel transition turns it back on for
					// the fade out.
					fader.gameObject.active = false;

					if (state == State.mainMenu)
					{
						//In "confirmMenu", the "menu-main anim" must not be played.
						if (transitioningTo != State.confirmMenu)
						{
							Utils2.Play(mainMenu.animation, "menu-main-out", transitionTime);
						}
					}
					else if (state == State.titleMenu)
					{
						Utils2.Play(titleMenu.animation, "menu-title-out", transitionTime);
					}
					else if (state == State.howtoplay)
					{
						Utils2.Play(howtoplay.animation, "menu-howtoplay-out", transitionTime);
					}
					else if (state == State.creditsMenu)
					{
						Utils2.Play(creditsMenu.animation, "menu-credits-out", transitionTime);
					}
					else if (state == State.confirmMenu)
					{
						Utils2.Play(confirmMenu.animation, "confirm-out", transitionTime);
					}
				}

				// OnMenuInit is sent before the "in" animation starts, so each screen resets
				// before it appears.
				if (transitioningTo == State.mainMenu)
				{
					//In "confirmMenu", the "menu-main anim" must not be played.
					if (state != State.confirmMenu)
					{
						mainMenu.gameObject.SendMessage("OnMenuInit");
						Utils2.Play(mainMenu.animation, "menu-main-in", transitionTime);
					}
				}
				else if (transitioningTo == State.titleMenu)
				{
					titleMenu.gameObject.SendMessage("OnMenuInit");
					Utils2.Play(titleMenu.animation, "menu-title-in", transitionTime);
				}
				else if (transitioningTo == State.howtoplay)
				{
					howtoplay.gameObject.SendMessage("OnMenuInit");
					Utils2.Play(howtoplay.animation, "menu-howtoplay-in", transitionTime);
				}
				else if (transitioningTo == State.creditsMenu)
				{
					creditsMenu.gameObject.SendMessage("OnMenuInit");
					Utils2.Play(creditsMenu.animation, "menu-credits-in", transitionTime);
				}
				else if (transitioningTo == State.loadLevel)
				{
					// The fade out must finish (OnAnimEnd from the fader) before loadLevel is
					// entered and the scene actually changes.
					fader.gameObject.active = true;
					Utils2.Play(fader.animation, "fade-out", fadeTime);
					Cursor.nextState = Cursor.State.disabled;
				}
				else if (transitioningTo == State.confirmMenu)
				{
					confirmMenu.gameObject.SendMessage("OnMenuInit");
					Utils2.Play(confirmMenu.animation, "confirm-in", transitionTime);
					Cursor.nextState = Cursor.State.active;
				}
			}


			//////
			// Enter of the states
			//////
			if (nextState == State.mainMenu)
			{
				mainMenu.gameObject.SendMessage("OnMenuStart");
				Cursor.nextState = Cursor.State.active;
			}
			else if (nextState == State.howtoplay)
			{
				howtoplay.gameObject.SendMessage("OnMenuStart");
				Cursor.nextState = Cursor.State.active;
			}
			else if (nextState == State.creditsMenu)
			{
				creditsMenu.gameObject.SendMessage("OnMenuStart");
				Cursor.nextState = Cursor.State.active;
			}
			else if (nextState == State.titleMenu)
			{
				Cursor.nextState = Cursor.State.active;
			}
			else if (nextState == State.loadLevel)
			{
				// A new game wipes the stored progress and unlocks stage (1, 1) before the level
				// loads. Otherwise the saved game is loaded.
				if(loadingNewGame)
				{
					GameState.Clear();

					GameState.SetStageLock(1, 1, Enums.StageLock.JustUnlocked);
					// The flag is cleared so a later Continue does not wipe the save.
					loadingNewGame = false;
				}
				else
				{
					GameState.Load();
				}

				// The scene load comes after GameState is prepared, so the next scene reads the
				// state chosen here.
				Application.LoadLevel(levelToLoad);
			}
			else if (nextState == State.confirmMenu)
			{
				confirmMenu.gameObject.SendMessage("OnMenuStart");
			}
			else if (nextState == State.facebookAction)
			{
				Debug.Log("Enter facebook action state");
				if(facebookAction == FacebookAction.login)
				{
					// The flag is reset before every attempt so that an earlier failure does not
					// carry over.
					facebookCantInitiate = false;

					if (!facebookManager.Login (this.transform))
					{
						facebookCantInitiate = true;
					}
				}
				else if(facebookAction == FacebookAction.logout)
				{
					facebookCantInitiate = false;

					if (!facebookManager.Logout (this.transform))
					{
						facebookCantInitiate = true;
					}
				}
			}

			// The last thing to change the state variable since the OnAnimEnd() msg arrives from the animation component
			state = nextState;
		}

		if (showMLPopup)
		{
			mlPopup.SendMessage("Show");
			mlVisible = true;
		}
		else if (hideMLPopup)
		{
			mlPopup.SendMessage("Hide");
			mlVisible = false;
		}

		if (languageChanged)
		{
			// languageId indexes every traduccion array, so each array needs an entry for every
			// language id.
			cuerpoBuy.renderer.material.mainTexture = traduccionCuerpoBuy[languageId];
			// DontRequireReceiver lets children without a handler ignore the message.
			transform.gameObject.BroadcastMessage("OnLanguageChanged2", languageId, SendMessageOptions.DontRequireReceiver);
		}

		// These flags are one-frame requests. They are cleared at the end of every Update, so a
		// press is acted on at most once, and a press made in a state that does not read it is
		// dropped.
		showMLPopup = false;
		hideMLPopup = false;

		facebookPressed = false;
		facebookDone = false;

		languageChanged = false;
	}

	// Called from the animation component signaling when the animation end
	public void OnAnimEnd(Transform t)
	{
		if (state == State.transition)
		{
			// Each check ends the transition only when the finishing animation belongs to the
			// screen being entered. A stray OnAnimEnd from the screen being left is ignored.
			transitionEnd |= ((transitioningTo == State.mainMenu) && (t == mainMenu));
			transitionEnd |= ((transitioningTo == State.titleMenu) && (t == titleMenu));
			transitionEnd |= ((transitioningTo == State.howtoplay) && (t == howtoplay));
			transitionEnd |= ((transitioningTo == State.creditsMenu) && (t == creditsMenu));
			transitionEnd |= ((transitioningTo == State.loadLevel) && (t == fader));
			transitionEnd |= ((transitioningTo == State.confirmMenu) && (t == confirmMenu));
			// Returning from the confirm popup to the main menu plays no "menu-main-in", so the
			// popup's own "confirm-out" is what ends the transition.
			transitionEnd |= ((transitioningTo == State.mainMenu) && (t == confirmMenu));
			// Entering facebookAction also plays no animation of its own, so it waits on the
			// confirm popup's exit as well.
			transitionEnd |= ((transitioningTo == State.facebookAction) && (t == confirmMenu));
		}
	}

	// Called from the buttons of the main menu
	public void TransitionTo(State _state)
	{
		// Only these source and target pairs are accepted. Any other request, including one made
		// during a transition, is ignored.
		bool canTransitionTo = false;

		if ((state == State.titleMenu) && (_state == State.mainMenu))
		{
			canTransitionTo = true;
		}
		else if ((state == State.mainMenu) && (_state == State.howtoplay))
		{
			canTransitionTo = true;
		}
		else if ((state == State.mainMenu) && (_state == State.creditsMenu))
		{
			canTransitionTo = true;
		}
		else if ((state == State.mainMenu) && (_state == State.confirmMenu))
		{
			canTransitionTo = true;
		}
		else if ((state == State.mainMenu) && (_state == State.loadLevel))
		{
			canTransitionTo = true;
		}
		else if ((state == State.howtoplay) && (_state == State.mainMenu))
		{
			canTransitionTo = true;
		}
		else if ((state == State.creditsMenu) && (_state == State.mainMenu))
		{
			canTransitionTo = true;
		}

		if (canTransitionTo)
		{
			nextState = State.transition;
			transitioningTo = _state;
		}
	}

	// Called from the buttons of the title menu
	public void LoadLevel(string level)
	{
		// Level loads are refused while a transition is running, but allowed from any other state.
		if (state != State.transition)
		{
			nextState = State.transition;
			transitioningTo = State.loadLevel;
			levelToLoad = level;
		}
	}

	// Response to the OK or NOT buttons of the confirm popup
	public void OnConfirm(bool yes)
	{
		Debug.Log("On confirm");
		if (state == State.confirmMenu)
		{
			if (yes)
			{
				// Both answers leave the popup through a transition, so "confirm-out" always
				// plays.
				nextState = State.transition;

				if (confirmType == ConfirmType.newGame)
				{
					transitioningTo = State.loadLevel;
					// Flags.noIntro skips the intro level and goes straight to the map.
					if(Flags.noIntro)
						levelToLoad = Constants.LEVEL_MAP;
					else
						levelToLoad = Constants.LEVEL_INTRO;
					loadingNewGame = true;
				}
				else if (confirmType == ConfirmType.loginFacebook)
				{
					transitioningTo = State.facebookAction;
					facebookAction = FacebookAction.login;
				}
				else if (confirmType == ConfirmType.logoutFacebook)
				{
					transitioningTo = State.facebookAction;
					facebookAction = FacebookAction.logout;
				}
			}
			else
			{
				nextState = State.transition;
				transitioningTo = State.mainMenu;
			}
		}
	}

	public void OnNewGamePressed()
	{
		if (state == State.mainMenu)
		{
			// With a save present, the player must confirm before it is overwritten. Without one,
			// the new game starts at once.
			if (GameState.GetGameSaved())
			{
				nextState = State.transition;
				transitioningTo = State.confirmMenu;
				confirmType = ConfirmType.newGame;
				confirmPopup.renderer.material.mainTexture = traduccionNewGame[languageId];
			}
			else
			{
				nextState = State.transition;
				transitioningTo = State.loadLevel;

				if (Flags.noIntro)
					levelToLoad = Constants.LEVEL_MAP;
				else
					levelToLoad = Constants.LEVEL_INTRO;

				loadingNewGame = true;
			}
		}
	}

	public void OnContinuePressed()
	{
		// Continue does nothing unless a save exists.
		if (state == State.mainMenu && GameState.GetGameSaved())
		{
			nextState = State.transition;
			transitioningTo = State.loadLevel;
			levelToLoad = Constants.LEVEL_MAP;
		}
	}

	public void OnBuyPressed()
	{
		pantallaBuy.Show();
	}

	public void OnSettingsPressed()
	{
		Debug.Log("On Settings Pressed");
		// The popup can only be toggled from the main menu, and only when "xMLPopup" was found in
		// Start.
		if (state == State.mainMenu && mlPopup != null)
		{
			if (mlVisible)
			{
				hideMLPopup = true;
				Debug.Log("Hide ML popup");
			}
			else
			{
				showMLPopup = true;
				Debug.Log("Show ML popup");
			}
		}
	}

	public void OnFacebookButtonPressed2(Transform button)
	{
		Debug.Log("Facebook pressed Menu Manager");
		facebookPressed = true;
	}

	public void OnFacebookDone(bool success)
	{
		Debug.Log("OnFacebookDone");
		facebookDone = true;
	}

	public void OnLanguageChanged(int id)
	{
		Debug.Log("Language changed to " + id);
		// Picking a language also closes the popup on the next frame.
		hideMLPopup = true;
			
		// The close sound is played through the persistent music object.
		musicManager.SendMessage("PlayMenuButton", mlCloseSound, SendMessageOptions.DontRequireReceiver);
		languageChanged = true;
		languageId = id;
	}
}
