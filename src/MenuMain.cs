using UnityEngine;

/// <summary>
/// Main menu buttons; in the lite build the continue button becomes a buy button with its own
/// textures and translations.
/// </summary>
public class MenuMain : MonoBehaviour {
	private bool animEnd;
	
	public Transform moscaLite;
	public Boton botonLite;
	public Texture2D texturaBotonLite1;
	public Texture2D texturaBotonLite2;
	public FacebookButton facebookButton;
	
	
	public Texture2D[] traduccionContinue;
	public Texture2D[] traduccionContinue2;
	public Texture2D[] traduccionBuy;
	public Texture2D[] traduccionBuy2;
	public Texture2D[] traduccionNewGame;
	public Texture2D[] traduccionNewGame2;
	public Texture2D[] traduccionHowtoPlay;
	public Texture2D[] traduccionHowtoPlay2;
	public Texture2D[] traduccionCabecera;
	public Boton botonContinue;
	public Boton botonNewGame;
	public Boton botonHowtoPlay;
	public Transform cabecera;

	private bool languageChanged;
	private int languageId;
	
	// Use this for initialization
	void Start () {
		animEnd = false;
		if (!Flags.isLiteVersion) {
			moscaLite.gameObject.SetActiveRecursively(false);
		} else {
			botonLite.SetTextures(texturaBotonLite1, texturaBotonLite2);
		}
		if (!Flags.hasFacebookButton) {
			facebookButton.gameObject.SetActiveRecursively(false);
		} else {
			facebookButton.gameObject.SetActiveRecursively(true);
		}
		
		
		if (Flags.enableCheats && Flags.noSound) {
			AudioListener.volume = 0;
		}
		// Continue is disabled when no saved game exists, but never in the lite build, where the
		// button buys instead.
		if (!Flags.isLiteVersion && !GameState.GetGameSaved()) {
			botonContinue.SetDisabled(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (animEnd) {
			SendMessageUpwards("OnAnimEnd", transform, SendMessageOptions.DontRequireReceiver);
			animEnd = false;
		}
		
		if (languageChanged) {
			// The lite build labels the continue button with the buy translations, matching the
			// OnBuyPressed message it sends.
			if (Flags.isLiteVersion) {
				Utils2.SetButtonLanguage(botonContinue, traduccionBuy, traduccionBuy2, languageId);
			} else {
				Utils2.SetButtonLanguage(botonContinue, traduccionContinue, traduccionContinue2, languageId);
			}
			Utils2.SetButtonLanguage(botonNewGame, traduccionNewGame, traduccionNewGame2, languageId);
			Utils2.SetButtonLanguage(botonHowtoPlay, traduccionHowtoPlay, traduccionHowtoPlay2, languageId);
			cabecera.renderer.material.mainTexture = traduccionCabecera[languageId];
		}
		
		// Cleared every frame so a language change is applied at most once per notification.
		languageChanged = false;
	}
	
	public void OnMenuInit() {
	}
	
	public void OnMenuStart() {
	}
	
	public void OnMenuEnd() {
	}
	
	public void OnAnimEnd() {
		animEnd = true;
	}
	
	public void OnButtonDown(ButtonId id) {
		if (id == ButtonId.MENU_NEWGAME) {
			SendMessageUpwards("OnNewGamePressed");
		} else if (id == ButtonId.MENU_CONTINUE) {
			if (!Flags.isLiteVersion) {
				SendMessageUpwards("OnContinuePressed");
			} else {
				SendMessageUpwards("OnBuyPressed");
			}
		} else if (id == ButtonId.MENU_HOWTO) {
			SendMessageUpwards("TransitionTo", MenuManager.State.howtoplay);
		} else if (id == ButtonId.MENU_INFO) {
			Debug.Log ("Pressed info button");
			SendMessageUpwards("TransitionTo", MenuManager.State.creditsMenu);
			if (Flags.clearCacheWhenOpeningCredits)
				DownloadManager.DoCleanCache();
		} else if (id == ButtonId.MENU_BTN_AJUSTES) {
			SendMessageUpwards("OnSettingsPressed");
		}
	}

	public void OnFacebookButtonPressed(Transform button) {
		Debug.Log ("Facebook pressed main menu");
		SendMessageUpwards("OnFacebookButtonPressed2", button);
	}

	public void OnLanguageChanged2(int id) {
		languageId = id;
		languageChanged = true;
	}
}
