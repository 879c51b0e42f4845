using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Drives the level through a state machine: callbacks only set nextState or flags, and Update
/// applies the exit actions of the old state and the entry actions of the new one in a single pass.
/// </summary>
public class LevelManager : MonoBehaviour
{
	// prefabs
	public Transform pauseMenu;
	public Transform hud;
	public Transform fader;
	public Transform mensajeWelcome;
	public Transform mensajeCongratulations;
	private enum State {
		initial,
		play,
		levelCompleted,
		transition,
		loadLevel,
		pause,
		dying,
	};
	private State state;
	private State nextState;
	private bool levelCompleted;
	/// <summary>
	/// Which state to enter once the transition animation reports its end through OnAnimEnd.
	/// </summary>
	private State transitionNextState;
	private bool animEnd;
	private string levelToLoad;
	public int world;
	public int stage;
	private bool saveState;
	private bool whenFadeEndShowGUI;
	private bool unlockNextStage;
	private bool whenFadeEndDisableIt;
	private bool enginePaused;
	private int screenshotIndex;
	public string soundPrefab;
	private GameObject soundManager;
	private bool achieveLevelCompleted;
	private bool tagLevelCompleted;

	// Use this for initialization
	void Start ()
	{
		state = State.initial;
		nextState = State.play;
		levelCompleted = false;
		animEnd = false;
		saveState = false;
		whenFadeEndShowGUI = false;
		unlockNextStage = false;
		whenFadeEndDisableIt = false;
		GameState.SetCurrentStage (world, stage);

		// The Resources copy is the default, and it is replaced when a music bundle is present.
		Object soundManagerPrefab = Resources.Load(soundPrefab);

		// Obtener musica correcta
		if (DownloadManager.musicBundle != null) {
			string assetName = soundPrefab;
			// Bundle assets are looked up by bare name, so any folder path before the last slash
			// is dropped, e.g. "Music/Level1" becomes "Level1".
			int slashIndex = soundPrefab.LastIndexOf('/');
			if (slashIndex >= 0) {
				assetName = soundPrefab.Substring(slashIndex + 1);
			}
			soundManagerPrefab = DownloadManager.musicBundle.Load(assetName);
		}

		GameObject soundManagerObject = (GameObject)Instantiate(soundManagerPrefab, Vector3.zero, Quaternion.identity);
		soundManagerObject.name = "SoundManager";
		soundManager = soundManagerObject;
		// musicIndex is a serialized field, so the inspector value is already set when Start runs.
		soundManager.SendMessage("PlayMusic", musicIndex);

		if (Flags.enableCheats) {
			// Si está silenciado, deshabilitar el sonido.
			if (Flags.noSound) {
				Camera.main.GetComponent<AudioListener>().enabled = false;
			}
		}

		Cursor.nextState = Cursor.State.disabled;
		Screen.showCursor = false;

		// Si es el nivel 3-5, hay que desactivar algunos objetos en escena, así
		// no se ven durante los créditos.
		if (Flags.usesAssetBundles) {
			if (world == 3 && stage == 5) {
				GameObject obj = GameObject.Find("FinalBattle");
				if (obj != null) {
					obj.SetActiveRecursively(false);
				}
				obj = GameObject.Find("HappyStars");
				if (obj != null) {
					obj.SetActiveRecursively(false);
				}
				obj = GameObject.Find("Flecha1");
				if (obj != null) {
					obj.SetActiveRecursively(false);
				}
				obj = GameObject.Find("Flecha2");
				if (obj != null) {
					obj.SetActiveRecursively(false);
				}
				obj = GameObject.Find("Flecha3");
				if (obj != null) {
					obj.SetActiveRecursively(false);
				}
			}
		}

		if (Flags.usesRateScreen && stage == Constants.StagesPerWorld) {
			// Nos quedamos en uno de los niveles 5, así que habilitamos la ventana de rate
			PlayerPrefs.SetInt ("canShowRateScreen", 1);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Flags set by OnLevelCompleted are handled here so the unlock runs before the save in the
		// same frame, and the saved state already holds the new stage.
		if (unlockNextStage) {
			// Set the next level, unlock it, and make it the current level
			int _stage = 0;
			int _world = 0;
			// After the last stage of a world the next stage is stage 1 of the next world; after
			// the last world _stage stays 0 and nothing is unlocked.
			if (stage + 1 <= Constants.StagesPerWorld) {
				_world = world;
				_stage = stage + 1;
			} else if (world + 1 <= Constants.Worlds) {
				_world = world + 1;
				_stage = 1;
			}
			if (_stage > 0) {
				Enums.StageLock _lock = GameState.GetStageLock (_world, _stage);
				// Only a locked stage is marked JustUnlocked, so replaying a level never resets a
				// stage that is already open.
				if (_lock == Enums.StageLock.Locked) {
					GameState.SetStageLock (_world, _stage, Enums.StageLock.JustUnlocked);
				}
				GameState.SetCurrentStage (_world, _stage);
			}
			unlockNextStage = false;
		}
		if (saveState) {
			GameState.Save ();
			saveState = false;
		}

		// Mientras no haya que cambiar de estado, capturar input
		if (Input.GetKeyDown (KeyCode.Escape)) {
			OnPause ();
		}

		if (Flags.enableCheats) {
			if (Input.GetKeyDown (KeyCode.P)) {
				// Pausar/reanudar
				if (!enginePaused) {
					Time.timeScale = 0.0f;
					enginePaused = true;
				} else {
					Time.timeScale = 1.0f;
					enginePaused = false;
				}
			}

			if (Input.GetKeyDown (KeyCode.K)) {
				// Screenshot
				Application.CaptureScreenshot("screenshot" + screenshotIndex + ".png");
				screenshotIndex ++;
			}
		}

		if (state == State.play) {
			if (Flags.enableCheats && Flags.completeLevelWithSpace) {
				// Completar nivel
				if (Input.GetKey (KeyCode.Space)) {
					OnLevelCompleted ();
				}
			}
			// Pasar a estado "Nivel completado"
			if (levelCompleted) {
				nextState = State.levelCompleted;
				levelCompleted = false;
			}
			// The fader animation state is polled each frame because the fade-in end is not
			// reported through OnAnimEnd.
			if (whenFadeEndShowGUI && !fader.animation.isPlaying) {
				// Mostrar GUI del HUD
				hud.GetComponent<HUD> ().showGUI = true;
				whenFadeEndShowGUI = false;
			}
			if (whenFadeEndDisableIt && !fader.animation.isPlaying) {
				fader.renderer.enabled = false;
				whenFadeEndDisableIt = false;
			}
		} else if (state == State.levelCompleted) {
			// Cambiar de estado cuando termine la animación del cartel de
			// nivel completado
			if (animEnd) {
				nextState = State.transition;
				transitionNextState = State.loadLevel;
				// Ir al mapa, pero si es el stage 5 del mundo 3, mostrar los créditos
				if (world == Constants.Worlds && stage == Constants.StagesPerWorld) {
					if (Flags.noEpilogue) {
						Constants.nivelACargar = Constants.LEVEL_MAINMENU;
					} else {
						Constants.nivelACargar = Constants.LEVEL_EPILOGUE;
					}
				} else {
					Constants.nivelRecienCompletado = true;
					Constants.nivelACargar = Constants.LEVEL_MAP;
				}
				levelToLoad = Constants.LEVEL_EMPTY;
				animEnd = false;
			}
		} else if (state == State.transition) {
			// Cambiar al siguiente estado cuando termine la animación de
			// transición
			if (animEnd) {
				nextState = transitionNextState;
				animEnd = false;
			}
		}

		// Exit actions keyed on the old state run first, then entry actions keyed on nextState,
		// and state is assigned last.
		if (state != nextState) {
			if (state == State.initial) {
				// Ahora el level puede mostrar un mensaje
				mensajeWelcome.gameObject.SendMessage ("OnMessageInit");
				mensajeCongratulations.gameObject.SendMessage ("OnMessageInit");
				// Desactivar la animación de transición
				Utils2.RewindAndStop (fader.animation, "fade-in");
				// Comenzar desde el estado inicial haciendo lo especificado en la conversión de estado.
				Utils2.Play (fader.animation, "fade-in", 1f);
				mensajeWelcome.gameObject.SendMessage ("OnMessageIn");
				// No deberia estar forzando lo del menu pausa, esto más adelante tiene que
				// ser sólo de la máquina de estados PlayState en HUD.cs
				pauseMenu.gameObject.SetActiveRecursively (false);
				hud.GetComponent<HUD> ().showGUI = false;
				// Bandera para cuando termine fade-in para mostrar en GUI
				whenFadeEndShowGUI = true;
				whenFadeEndDisableIt = true;
			} else if (state == State.pause) {
				// Time is resumed on leaving pause; entering pause sets it to 0, so any path out
				// of pause must pass through here.
				Time.timeScale = 1.0f;
				pauseMenu.gameObject.SendMessage ("OnMenuEnd");
				pauseMenu.gameObject.SetActiveRecursively (false);
				fader.renderer.enabled = true;
				Cursor.nextState = Cursor.State.disabled;
				hud.GetComponent<HUD> ().dontHidePauseButton = false;
			} else if (state == State.play) {
				hud.GetComponent<HUD> ().showGUI = false;
			}
			if (nextState == State.levelCompleted) {
				mensajeCongratulations.SendMessage ("OnMessageIn");
				GameObject g = GameObject.FindWithTag ("White");
				if (g)
					g.SendMessage ("Freeze");
				soundManager.SendMessage ("StopMusic");
				soundManager.SendMessage("Play", "level-end");
			}
			else if (nextState == State.transition) {
				if (transitionNextState == State.loadLevel) {
					// Comenzar animación de transición de pantalla
					Utils2.Play (fader.animation, "fade-out", 1f);
					GameObject g = GameObject.FindWithTag ("White");
					if (g)
						g.SendMessage ("Freeze");
				}
			}
			else if (nextState == State.loadLevel) {
				// The scene loaded is always LEVEL_EMPTY; the real destination travels in
				// Constants.nivelACargar.
				Application.LoadLevel (levelToLoad);
			}
			else if (nextState == State.pause) {
				Time.timeScale = 0.0f;
				pauseMenu.gameObject.SetActiveRecursively (true);
				pauseMenu.gameObject.SendMessage ("OnMenuStart");
				fader.renderer.enabled = false;
				Cursor.nextState = Cursor.State.active;
				hud.GetComponent<HUD> ().dontHidePauseButton = true;
			} else if (nextState == State.play) {
				// While the fade-in is still running the HUD is shown by the fade-end check
				// instead, so it is not shown early.
				if (!whenFadeEndShowGUI)
					// Mostrar GUI del HUD
					hud.GetComponent<HUD> ().showGUI = true;
			}
			state = nextState;
		}

		// The achievement and analytics flags are cleared every frame, so each completion is
		// reported at most once.
		if (achieveLevelCompleted) {
			if (AchievementsManager.instance != null) {
				AchievementsManager.instance.OnLevelCompleted(world, stage);
			}
		}
		achieveLevelCompleted = false;

		if (tagLevelCompleted) {
			if (Localytics.instance != null) {
				Debug.Log("Tagging event level completed");
				White white = GameObject.FindWithTag("White").GetComponent<White>();
				Dictionary<string, string> attributes = new Dictionary<string, string>();
				// Coins are padded to three digits, e.g. 7 becomes "007".
				attributes.Add("coins", string.Format("{0:000}", GameState.CollectedCoinsTotal()));
				attributes.Add("hearts", white.hitsLeft.ToString());
				// The event name pads world and stage to two digits, e.g. world 1, stage 3 gives
				// "CompletedLevel-01-03".
				Localytics.instance.TagEvent("CompletedLevel-" + string.Format("{0:00}", world) + "-" + string.Format("{0:00}", stage), attributes);
			}
		}
		tagLevelCompleted = false;
	}

	// Mensaje desde la animación. Se utiliza para cambiar de estado.
	public void OnAnimEnd (Transform t)
	{
		// Compares nextState because the congratulations animation can end in the same frame the
		// state changes.
		if (nextState == State.levelCompleted && t == mensajeCongratulations) {
			animEnd = true;
		}
		else if (state == State.transition) {
			if (transitionNextState == State.loadLevel && t == fader) {
				animEnd = true;
			} else if (transitionNextState == State.pause && t == pauseMenu) {
				animEnd = true;
			} else if (transitionNextState == State.play && t == pauseMenu) {
				// Salir del pause
				animEnd = true;
			}
		}
	}

	// llamado cuando el personaje completo el nivel. Envia al estado "Nivel completado"
	public void OnLevelCompleted ()
	{
		Debug.Log ("On level completed");
		// Only flags are set here; Update turns them into the state change, unlock, save and
		// reports.
		levelCompleted = true;
		saveState = true;
		unlockNextStage = true;
		achieveLevelCompleted = true;
		tagLevelCompleted = true;
	}

	public void OnPause()
	{
		if (state == State.play) {
			nextState = State.pause;
		} else if (state == State.pause) {
			nextState = State.play;
		}
	}

	public void OnResume()
	{
		if (state == State.pause) {
			nextState = State.play;
		}
	}

	public void OnExit()
	{
		if (state == State.pause) {
			nextState = State.transition;
			transitionNextState = State.loadLevel;
			Constants.nivelACargar = Constants.LEVEL_MAP;
			levelToLoad = Constants.LEVEL_EMPTY;
			saveState = true;
		}
	}

	public void OnRestart()
	{
		if (state == State.pause) {
			nextState = State.transition;
			transitionNextState = State.loadLevel;
			Constants.nivelACargar = Application.loadedLevelName;
			levelToLoad = Constants.LEVEL_EMPTY;
			saveState = true;
		}
	}

	public void OnWhiteDying()
	{
		// No branch in Update handles dying, so the level waits in that state for OnWhiteDied.
		nextState = State.dying;
	}

	public void OnWhiteDied()
	{
		nextState = State.transition;
		transitionNextState = State.loadLevel;
		// Restarting after death reloads the current scene through the empty-level route, the same
		// as OnRestart.
		Constants.nivelACargar = Application.loadedLevelName;
		levelToLoad = Constants.LEVEL_EMPTY;
		saveState = true;
	}

	public GameObject GetSoundManager()
	{
		return soundManager;
	}

	public Transform GetHud()
	{
		return hud;
	}

	public int musicIndex = 1;
}
