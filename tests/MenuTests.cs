/*
 * MenuScene builds the menu and map scenes out of plain objects, the way the engine would load
 * them, with a texture and text set for each language, buttons that Click can reach, and helpers
 * to press and inspect them. The menu, map and intro scenes are registered empty, so loading one
 * only changes Application.loadedLevelName. MenuTests drives the title, the main menu, the
 * how-to-play pages, the credits, the choice of language, new game and continue, the intro and
 * credits scenes, the cursor and small overlays, by clicking through Camera.main and stepping
 * time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The menu scenes' objects, built as the engine would load them.</summary>
public abstract class MenuScene : GameTest
{
	protected MenuManager manager;
	/// <summary>
	/// One frame of 0.02 s, the step that Click and the single Engine.Step calls use.
	/// </summary>
	protected const float Frame = 0.02f;

	protected MenuScene()
	{
		foreach (string scene in new[] { Constants.LEVEL_MAINMENU, Constants.LEVEL_MAP, Constants.LEVEL_INTRO })
			Engine.RegisterScene(scene, () => { });
	}

	protected static Texture2D[] Textures(string name)
	{
		// English, Spanish and Japanese in that order, so a language value of 1 picks the -es
		// entry, as the language test expects.
		return new[] { new Texture2D { name = name + "-en" }, new Texture2D { name = name + "-es" }, new Texture2D { name = name + "-jp" } };
	}

	static GameObject Screen(GameObject parent, string name, string prefix, float z)
	{
		GameObject go = Stage.Child(parent, name, 0, 0, z);
		// Every screen gets prefix-in and prefix-out clips of 0.3 s, each of which calls OnAnimEnd
		// when it finishes.
		Stage.Anim(go, prefix + "-in", 0.3f, "OnAnimEnd", prefix + "-out", 0.3f, "OnAnimEnd");
		return go;
	}

	protected static Boton Button(GameObject parent, string name, ButtonId id, float x, float y)
	{
		GameObject go = Stage.Child(parent, name, x, y);
		go.AddComponent<Renderer>();
		Stage.Box(go, 0.8f, 0.8f);
		Boton b = go.AddComponent<Boton>();
		b.id = id;
		return b;
	}

	internal static GameObject Plain(GameObject parent, string name, float x = 0, float y = 0)
	{
		GameObject go = Stage.Child(parent, name, x, y);
		go.AddComponent<Renderer>();
		return go;
	}

	/// <summary>Registers the music and share prefabs the menu instantiates.</summary>
	protected static void RegisterMusic()
	{
		GameObject music = new GameObject("Menu");
		music.AddComponent<AudioSource>();
		MusicManagerMenu mm = music.AddComponent<MusicManagerMenu>();
		// Index 0 is the menu tune and index 1 the intro tune; the intro test plays clip 0 and
		// sets introMusic to 1.
		mm.clips = new[] { new AudioClip { name = "menu", length = 60 }, new AudioClip { name = "intro", length = 60 } };
		mm.buttonSounds = new[] { new AudioClip { name = "click", length = 0.2f } };
		Engine.RegisterAsset("audio/prefabs/Menu", music);
	}

	protected static GameObject FacebookPrefab()
	{
		GameObject fb = new GameObject("FacebookManager");
		FacebookMessaging fm = fb.AddComponent<FacebookMessaging>();
		fm.messageExtrasData = new[] { new FacebookMessaging.MessageExtrasData { link = Constants.landingPageUrl, name = "White" } };
		fm.messagesData = new[]
		{
			new FacebookMessaging.MessageData { message = "I play White", target = FacebookMessaging.MessageTarget.user, extras = 1 },
			new FacebookMessaging.MessageData { message = "Play White", target = FacebookMessaging.MessageTarget.friends },
			new FacebookMessaging.MessageData { message = "Join me", target = FacebookMessaging.MessageTarget.friendsWithDialog },
		};
		Engine.MarkPrefab(fb);
		return fb;
	}

	/// <summary>The menu scene: camera, manager with its screens, fader, popups and language popup.</summary>
	protected void BuildMenu(MenuManager.State initial = MenuManager.State.titleMenu)
	{
		RegisterMusic();
		Stage.Camera("Main Camera", null);
		GameObject root = new GameObject("MenuManager");
		manager = root.AddComponent<MenuManager>();
		manager.initialState = initial;
		manager.transitionTime = 0.3f;
		manager.facebookManagerPrefab = FacebookPrefab();
		manager.facebookMessageIndex = 2;
		manager.traduccionCuerpoBuy = Textures("buy");
		manager.traduccionFacebookLogin = Textures("fblogin");
		manager.traduccionFacebookLogout = Textures("fblogout");
		manager.traduccionNewGame = Textures("confirmnew");
		manager.cuerpoBuy = Plain(root, "CuerpoBuy").transform;
		manager.confirmPopup = Plain(root, "ConfirmPopup").transform;

		// The fader's z of -9 is lower than that of any screen built below, whose z runs from -1
		// to -7.
		GameObject fader = Stage.Child(root, "Fader", 0, 0, -9);
		fader.AddComponent<Renderer>();
		Stage.Anim(fader, "fade-in", 0.2f, "OnAnimEnd", "fade-out", 0.2f, "OnAnimEnd");
		fader.AddComponent<Fader>();
		manager.fader = fader.transform;
		Plain(null, "Loading");

		GameObject title = Screen(root, "Title", "menu-title", -1);
		MenuTitle mt = title.AddComponent<MenuTitle>();
		mt.moscaLite = Plain(title, "MoscaLite").transform;
		mt.botonLetsgo = Stage.SpriteChild(title, "LetsGoSprite");
		// One offset for each language; after Spanish is chosen the language test expects 10, the
		// entry at index 1.
		mt.offsetsLetsGo = new[] { 0, 10, 20 };
		GameObject letsGo = Plain(title, "LetsGo", 0, -2);
		Stage.Box(letsGo, 1, 1);
		// LetsGo takes a Button2, with its own id enum, rather than a Boton.
		letsGo.AddComponent<Button2>().id = Button2.ButtonId.letsGo;
		manager.titleMenu = title.transform;

		GameObject main = Screen(root, "Main", "menu-main", -2);
		MenuMain mm = main.AddComponent<MenuMain>();
		mm.moscaLite = Plain(main, "MoscaLiteMain").transform;
		mm.botonLite = Button(main, "BotonLite", ButtonId.MENU_INFO, 4, 3);
		mm.texturaBotonLite1 = new Texture2D { name = "lite1" };
		mm.texturaBotonLite2 = new Texture2D { name = "lite2" };
		GameObject fbButton = Plain(main, "FacebookButton", -4, -3);
		Stage.Box(fbButton, 0.8f, 0.8f);
		mm.facebookButton = fbButton.AddComponent<FacebookButton>();
		mm.botonNewGame = Button(main, "NewGame", ButtonId.MENU_NEWGAME, 0, 1);
		mm.botonContinue = Button(main, "Continue", ButtonId.MENU_CONTINUE, 0, 0);
		mm.botonHowtoPlay = Button(main, "HowTo", ButtonId.MENU_HOWTO, 0, -1);
		Button(main, "Info", ButtonId.MENU_INFO, 3, -3);
		Button(main, "Settings", ButtonId.MENU_BTN_AJUSTES, 4, -3);
		mm.cabecera = Plain(main, "Cabecera", 0, 3).transform;
		mm.traduccionContinue = Textures("continue");
		mm.traduccionContinue2 = Textures("continue2");
		mm.traduccionBuy = Textures("buybtn");
		mm.traduccionBuy2 = Textures("buybtn2");
		mm.traduccionNewGame = Textures("newgame");
		mm.traduccionNewGame2 = Textures("newgame2");
		mm.traduccionHowtoPlay = Textures("howto");
		mm.traduccionHowtoPlay2 = Textures("howto2");
		mm.traduccionCabecera = Textures("cabecera");
		manager.mainMenu = main.transform;

		GameObject how = Screen(root, "HowToPlay", "menu-howtoplay", -3);
		MenuHowtoplay mh = how.AddComponent<MenuHowtoplay>();
		// The three step objects serve both as the pages and as the bodies that take the
		// translated page textures.
		Transform[] steps = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject step = Plain(how, "Step" + (i + 1));
			// page-out has no callback, so only a page's arrival calls OnAnimEnd.
			Stage.Anim(step, "menu-howtoplay-page-in", 0.2f, "OnAnimEnd", "menu-howtoplay-page-out", 0.2f, null);
			step.AddComponent<MenuHowtoplayStep>();
			steps[i] = step.transform;
		}
		mh.step1 = steps[0];
		mh.step2 = steps[1];
		mh.step3 = steps[2];
		mh.botonBack = Button(how, "HowBack", ButtonId.MENU_HOWTO_BACK, -3, -3);
		mh.botonPrevious = Button(how, "HowPrevious", ButtonId.MENU_HOWTO_PREVIOUS, -1, -3);
		mh.botonNext = Button(how, "HowNext", ButtonId.MENU_HOWTO_NEXT, 1, -3);
		mh.cabecera = Plain(how, "HowCabecera", 0, 3).transform;
		mh.cuerpoHowToPlay1 = steps[0];
		mh.cuerpoHowToPlay2 = steps[1];
		mh.cuerpoHowToPlay3 = steps[2];
		mh.traduccionesBotonBack = Textures("back");
		mh.traduccionesBotonBack2 = Textures("back2");
		mh.traduccionesBotonPrevious = Textures("previous");
		mh.traduccionesBotonPrevious2 = Textures("previous2");
		mh.traduccionesBotonNext = Textures("next");
		mh.traduccionesBotonNext2 = Textures("next2");
		mh.traduccionesCabecera = Textures("howcabecera");
		mh.traduccionesHowToPlay1 = Textures("page1");
		mh.traduccionesHowToPlay2 = Textures("page2");
		mh.traduccionesHowToPlay3 = Textures("page3");
		manager.howtoplay = how.transform;

		GameObject credits = Screen(root, "Credits", "menu-credits", -4);
		MenuCredits mc = credits.AddComponent<MenuCredits>();
		mc.cuerpo = Plain(credits, "CreditsBody").transform;
		mc.about = Plain(credits, "About").transform;
		mc.back = Button(credits, "CreditsBack", ButtonId.Back, -3, -3).transform;
		mc.traduccionesCuerpo = Textures("credits");
		mc.traduccionesAbout = Textures("about");
		mc.traduccionesBotonBack = Textures("cback");
		mc.traduccionesBotonBack2 = Textures("cback2");
		manager.creditsMenu = credits.transform;

		GameObject confirm = Screen(root, "Confirm", "confirm", -5);
		confirm.AddComponent<MenuConfirm>();
		GameObject confirmFader = Plain(confirm, "Fader");
		Stage.Box(confirmFader, 20, 20);
		// The confirm screen's fader is a 20 by 20 box set back to z 0.5 relative to its Yes and
		// No buttons.
		confirmFader.transform.localPosition = new Vector3(0, 0, 0.5f);
		Button(confirm, "Yes", ButtonId.Yes, -1, -1);
		Button(confirm, "No", ButtonId.No, 1, -1);
		manager.confirmMenu = confirm.transform;

		GameObject buy = Stage.Child(root, "PantallaBuy", 0, 0, -6);
		manager.pantallaBuy = buy.AddComponent<PantallaBuyLite>();
		GameObject buyButton = Plain(buy, "Buy", 0, -1);
		Stage.Box(buyButton, 1, 1);
		BotonLite bl = buyButton.AddComponent<BotonLite>();
		bl.id = BotonLite.Id.buy;
		bl.pantalla = manager.pantallaBuy;
		// The buy screen starts hidden, together with all its children.
		buy.SetActiveRecursively(false);

		// The language popup hangs off the scene root, not off the manager, with its buttons at x
		// -2, 0 and 2.
		GameObject ml = Stage.Child(null, "xMLPopup", 0, 0, -7);
		ml.AddComponent<MLPopup>();
		string[] langs = { "English", "Japanese", "Spanish" };
		for (int i = 0; i < 3; i++)
		{
			GameObject b = Plain(ml, langs[i], -2 + 2 * i, 2);
			Stage.Box(b, 1, 1);
			// Each id is the button's position in langs, cast to MLButton.Id.
			b.AddComponent<MLButton>().id = (MLButton.Id)i;
		}
	}

	protected static void Click(string name)
	{
		// Unlike StageTest.Click, this aims through Camera.main, the camera these menu scenes
		// build.
		Engine.mousePosition = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position);
		Engine.mousePressed = true;
		Engine.Step(Frame);
		Engine.mouseReleased = true;
		Engine.Step(Frame);
	}

	/// <summary>
	/// Same language order as Textures: English, Spanish, Japanese.
	/// </summary>
	protected static string[] Texts(string text) { return new[] { text, text + " (es)", text + " (jp)" }; }

	protected static bool Playing(string screen, string anim) { return GameObject.Find(screen).animation.IsPlaying(anim); }

	protected MenuMap map;

	GameObject Confirm(GameObject parent, string name)
	{
		// A map popup with 0.2 s confirm-in and confirm-out clips, a 20 by 20 fader, and Yes and
		// No buttons named after the popup, so NoCoinsYes and ConfirmNo can be found by name.
		GameObject go = Stage.Child(parent, name, 0, 0, -3);
		Stage.Anim(go, "confirm-in", 0.2f, "OnAnimEnd", "confirm-out", 0.2f, "OnAnimEnd");
		go.AddComponent<MenuConfirm>();
		Stage.Box(Plain(go, "Fader"), 20, 20);
		Button(go, name + "Yes", ButtonId.Yes, -1, -2);
		Button(go, name + "No", ButtonId.No, 1, -2);
		return go;
	}

	/// <summary>The map scene: three worlds of five stage buttons with their lock icons.</summary>
	protected void BuildMap()
	{
		RegisterMusic();
		Stage.Camera("Main Camera", null);
		GameObject root = new GameObject("MenuMap");
		// Every map clip, including all six world-to-world moves, lasts 0.2 s and calls
		// OnAnimend2.
		Stage.Anim(root, "menu-map-in", 0.2f, "OnAnimend2", "menu-map-out", 0.2f, "OnAnimend2",
			"menu-map-world-1-to-2", 0.2f, "OnAnimend2", "menu-map-world-1-to-3", 0.2f, "OnAnimend2", "menu-map-world-2-to-1", 0.2f, "OnAnimend2",
			"menu-map-world-2-to-3", 0.2f, "OnAnimend2", "menu-map-world-3-to-1", 0.2f, "OnAnimend2", "menu-map-world-3-to-2", 0.2f, "OnAnimend2");
		map = root.AddComponent<MenuMap>();
		map.labelStyle = new GUIStyle();
		map.totalCoins1 = Stage.Child(root, "Total1", 3, 3).transform;
		map.totalCoins2 = Stage.Child(root, "Total2", 4, 2.5f).transform;
		map.flechaDerecha = Plain(root, "Next", 5, 0).transform;
		map.flechaIzquierda = Plain(root, "Previous", -5, 0).transform;
		map.flechaDerecha.gameObject.AddComponent<Boton>().id = ButtonId.nextWorld;
		map.flechaIzquierda.gameObject.AddComponent<Boton>().id = ButtonId.previousWorld;
		Stage.Box(map.flechaDerecha.gameObject, 1, 1);
		Stage.Box(map.flechaIzquierda.gameObject, 1, 1);
		Button(root, "Exit", ButtonId.exit, -5, 3.5f);
		map.confirm = Confirm(root, "Confirm").transform;
		map.confirmNoCoins = Confirm(root, "NoCoins").transform;
		map.confirmFacebook = Confirm(root, "ShareConfirm").transform;
		map.fader = Plain(root, "Fader").transform;
		GameObject buy = Stage.Child(root, "PantallaBuy", 0, 0, -4);
		map.pantallaBuy = buy.AddComponent<PantallaBuyLite>();
		GameObject close = Plain(buy, "Close", 2, 2);
		Stage.Box(close, 1, 1);
		BotonLite bl = close.AddComponent<BotonLite>();
		bl.pantalla = map.pantallaBuy;
		buy.SetActiveRecursively(false);
		Transform[] worlds = new Transform[3];
		for (int w = 1; w <= 3; w++)
		{
			// Worlds sit 20 units apart, at x 0, 20 and 40.
			GameObject world = Stage.Child(root, "Mundo" + w, 20 * (w - 1), 0);
			MenuMapWorld mw = world.AddComponent<MenuMapWorld>();
			mw.world = w;
			mw.labelStyle = new GUIStyle();
			mw.moscas = new Transform[5];
			mw.coinPositions = new Transform[5];
			mw.coinPositions2 = new Transform[5];
			for (int s = 1; s <= 5; s++)
			{
				// Stage s gets the id s - 1 places after Mosca1, so the ButtonId values must stay
				// consecutive; the buttons land at x -2, 0, 2, 4 and 6.
				Boton b = Button(world, "BotonNivel-" + w + "-" + s, (ButtonId)((int)ButtonId.Mosca1 + s - 1), -4 + 2 * s, 0);
				b.texture1 = new Texture2D { name = "mosca" };
				b.texture2 = new Texture2D { name = "mosca-current" };
				// The order of these icons decides what Icon reports when more than one is
				// enabled.
				foreach (string icon in new[] { "Locked", "Unlocked", "Coins1", "Coins2", "Coins3", "Facebook" }) Plain(b.gameObject, icon);
				mw.moscas[s - 1] = b.transform;
				mw.coinPositions[s - 1] = Stage.Child(b.gameObject, "CoinA", 0, -1).transform;
				mw.coinPositions2[s - 1] = Stage.Child(b.gameObject, "CoinB", 0.5f, -1.3f).transform;
			}
			worlds[w - 1] = world.transform;
		}
		map.world1 = worlds[0];
		map.world2 = worlds[1];
		map.world3 = worlds[2];
	}

	protected static string Icon(int world, int stage)
	{
		foreach (Transform icon in GameObject.Find("BotonNivel-" + world + "-" + stage).transform)
			if (icon.renderer != null && icon.renderer.enabled) return icon.name;
		return null;
	}

	/// <summary>
	/// Press sends OnMouseDown straight to the object and skips position and camera, while Click
	/// goes through the mouse.
	/// </summary>
	protected static void Press(string name) { GameObject.Find(name).SendMessage("OnMouseDown"); }

	/// <summary>Starts the menu and walks from the title to the main menu.</summary>
	protected void ToMainMenu()
	{
		BuildMenu();
		Run(1);
		Click("LetsGo");
		Run(1);
	}

}

/// <summary>Jobs 4 to 7, credits (29) and 30.</summary>
public class MenuTests : MenuScene
{
	[Fact]
	public void TitleLeadsToTheMainMenuItsScreensAndANewGame()
	{
		BuildMenu();
		Run(1);
		// Assert.True on a GameObject goes through its implicit bool, which is true while the
		// object exists.
		Assert.True(GameObject.Find("Musica"));
		Assert.Equal("menu", GameObject.Find("Musica").audio.clip.name);
		// The title screen is still showing, so this click loads nothing.
		Click("NewGame");
		Run(1);
		Assert.Equal("", Application.loadedLevelName);
		Click("LetsGo");
		// LetsGo starts the main menu's in clip at once, within Click's two frames.
		Assert.True(Playing("Main", "menu-main-in"));
		Run(1);

		Click("HowTo");
		Run(1);
		Assert.True(Logged("Menu howtoplay start"));
		Click("HowBack");
		Run(1);
		Click("Info");
		Run(1);
		Assert.True(Logged("Menu credits start"));
		Click("CreditsBack");
		Run(1);

		Click("Continue");
		Run(1);
		Assert.Equal("", Application.loadedLevelName);
		// This coin is never saved, so NewGame goes to the intro without asking, and the new game
		// wipes the coin.
		GameState.CoinCollected(1, 1, 1);
		Click("NewGame");
		Run(1);
		Assert.Equal(Constants.LEVEL_INTRO, Application.loadedLevelName);
		// A new game marks 1-1 as JustUnlocked rather than Unlocked.
		Assert.Equal(Enums.StageLock.JustUnlocked, GameState.GetStageLock(1, 1));
		Assert.Equal(0, GameState.CollectedCoinsTotal());
		Assert.True(GameObject.Find("Musica"));
	}

	[Fact]
	public void ASavedGameAsksBeforeANewGameAndContinues()
	{
		GameState.SetStageLock(1, 3, Enums.StageLock.Unlocked);
		GameState.SetCurrentStage(1, 3);
		// Clear and a second Save follow the first save, so the saved flag and the 1-3 lock that
		// the test later expects come from the prefs set by hand below.
		GameState.Save();
		GameState.Clear();
		GameState.Save();
		PlayerPrefs.SetInt("gameSaved", 1);
		PlayerPrefs.SetInt("lock03", (int)Enums.StageLock.Unlocked);
		ToMainMenu();
		Click("NewGame");
		Run(1);
		// The confirm popup takes the English texture, since no language was chosen.
		Assert.Equal("confirmnew-en", GameObject.Find("ConfirmPopup").renderer.material.mainTexture.name);
		Click("No");
		Run(1);
		Assert.Equal("", Application.loadedLevelName);
		Click("Continue");
		Run(1);
		// Continuing a saved game goes to the map and loads the 1-3 lock.
		Assert.Equal(Constants.LEVEL_MAP, Application.loadedLevelName);
		Assert.Equal(Enums.StageLock.Unlocked, GameState.GetStageLock(1, 3));
	}

	[Fact]
	public void ConfirmingANewGameWithNoIntroGoesToTheMap()
	{
		PlayerPrefs.SetInt("gameSaved", 1);
		// With noIntro set, a confirmed new game goes to the map instead of the intro.
		Flags.noIntro = true;
		try
		{
			ToMainMenu();
			Click("NewGame");
			Run(1);
			Click("Yes");
			Run(1);
			Assert.Equal(Constants.LEVEL_MAP, Application.loadedLevelName);
			// Confirming the new game also drops the saved game.
			Assert.False(GameState.GetGameSaved());
		}
		finally { Flags.noIntro = false; }
	}

	[Fact]
	public void EscapeQuitsAndTransitionsRefuseWhatTheyDoNotAllow()
	{
		BuildMenu();
		Run(1);
		// From the title screen a jump to howtoplay is refused, so its start is never logged.
		manager.TransitionTo(MenuManager.State.howtoplay);
		Run(1);
		Assert.False(Logged("Menu howtoplay start"));
		Assert.Equal("", Application.loadedLevelName);
		manager.TransitionTo(MenuManager.State.mainMenu);
		Engine.Step(Frame);
		// Both calls land while the transition to the main menu is still running, and neither
		// loads a scene; OnAnimEnd gets the credits screen, not the one that is animating.
		manager.LoadLevel("menu-map");
		manager.OnAnimEnd(GameObject.Find("Credits").transform);
		Run(1);
		Assert.Equal("", Application.loadedLevelName);
		// Escape is added directly, because MenuScene's Press takes an object name, not a key; on
		// the main menu it asks the application to quit.
		Engine.keysDown.Add(KeyCode.Escape);
		Engine.Step(Frame);
		Assert.True(Logged("Application.Quit"));
		PlayerPrefs.SetInt("gameSaved", 1);
		// After the quit request, Continue loads nothing even with a saved game.
		Click("Continue");
		Run(1);
		Assert.Equal("", Application.loadedLevelName);
	}

	[Fact]
	public void HowToPlayPagesWrapAndIgnorePressesDuringAChange()
	{
		ToMainMenu();
		Click("HowTo");
		Run(1);
		string[] expected = { "Step2", "Step3", "Step1" };
		foreach (string step in expected)
		{
			// Two clicks per page: the second falls while the first change is still playing and is
			// ignored, so each pair moves one page, and Step3 wraps to Step1.
			Click("HowNext");
			Click("HowNext");
			Assert.True(Playing(step, "menu-howtoplay-page-in"));
			Run(0.5f);
		}
		// Previous from Step1 wraps back to Step3.
		Click("HowPrevious");
		Assert.True(Playing("Step3", "menu-howtoplay-page-in"));
		Run(0.5f);
		Click("HowBack");
		Run(1);
		Assert.True(Logged("Menu howtoplay ends"));
		Click("Info");
		Run(1);
		Assert.True(Logged("Menu credits start"));
	}

	[Fact]
	public void ChoosingALanguageSavesItAndEveryScreenTakesIt()
	{
		ToMainMenu();
		Assert.False(GameObject.Find("Spanish").renderer.enabled);
		Click("Settings");
		// Settings shows the language popup, whose buttons were hidden until now.
		Assert.True(GameObject.Find("Spanish").renderer.enabled);
		Click("Spanish");
		Engine.Step(Frame);
		// Spanish is saved as language 1, its position in each texture set.
		Assert.Equal(1, PlayerPrefs.GetInt("language"));
		// The button for the current language stops taking clicks.
		Assert.False(GameObject.Find("Spanish").collider.enabled);
		Assert.Equal("newgame-es", GameObject.Find("NewGame").renderer.material.mainTexture.name);
		Assert.Equal("cabecera-es", GameObject.Find("Cabecera").renderer.material.mainTexture.name);
		// Step2 and CreditsBody belong to screens that are not showing, yet they take the Spanish
		// texture too.
		Assert.Equal("page2-es", GameObject.Find("Step2").renderer.material.mainTexture.name);
		Assert.Equal("credits-es", GameObject.Find("CreditsBody").renderer.material.mainTexture.name);
		Assert.Equal("buy-es", GameObject.Find("CuerpoBuy").renderer.material.mainTexture.name);
		// offsetsLetsGo[1] is 10.
		Assert.Equal(10, GameObject.Find("LetsGoSprite").GetComponent<Sprite>().frameOffset);

		GameObject label = Plain(null, "Label");
		label.AddComponent<MLSetTexture>().textures = Textures("label");
		GameObject button = Plain(null, "Translated");
		button.AddComponent<Boton>();
		SetButtonLanguage sbl = button.AddComponent<SetButtonLanguage>();
		sbl.textures = Textures("tb");
		sbl.textures2 = Textures("tb2");
		// Objects added after the choice pick up the saved language on their first frame.
		Engine.Step(Frame);
		Assert.Equal("label-es", label.renderer.material.mainTexture.name);
		Assert.Equal("tb2-es", button.GetComponent<Boton>().texture2.name);
	}

	GameObject Fade(string name)
	{
		GameObject fade = Plain(null, name);
		Stage.Anim(fade, "FadeIN", 0.5f, null, "FadeOUT", 0.5f, null);
		return fade;
	}

	[Fact]
	public void TheIntroPlaysAndASkipReturnsToTheMap()
	{
		RegisterMusic();
		GameObject cam = Stage.Camera("Main Camera", null);
		Stage.Anim(cam, "intro", 20f, null);
		// The test does the main menu's part here: it instantiates the music prefab as Musica,
		// keeps it across loads and starts clip 0.
		GameObject music = (GameObject)Object.Instantiate(Resources.Load("audio/prefabs/Menu"), Vector3.zero, Quaternion.identity);
		music.name = "Musica";
		Object.DontDestroyOnLoad(music);
		music.SendMessage("PlayClip", 0);
		MenuIntro intro = new GameObject("Intro").AddComponent<MenuIntro>();
		intro.planoFade = Fade("PlanoFade");
		intro.introMusic = 1;
		Engine.Step(Frame);
		Assert.Equal("intro", music.audio.clip.name);
		Assert.True(intro.planoFade.animation.IsPlaying("FadeIN"));
		// The test expects the skip's fade-out to start between 0.3 and 0.7 s later, after which
		// the menu tune returns and the map loads.
		intro.SendMessage("OnButtonDown", ButtonId.INTRO_SKIP);
		Run(0.3f);
		Assert.False(intro.planoFade.animation.IsPlaying("FadeOUT"));
		Run(0.4f);
		Assert.True(intro.planoFade.animation.IsPlaying("FadeOUT"));
		Run(1);
		Assert.Equal("menu", music.audio.clip.name);
		Assert.Equal(Constants.LEVEL_MAP, Application.loadedLevelName);
	}

	[Fact]
	public void CreditsFadeInAndATouchReturnsToTheMainMenu()
	{
		Stage.Camera("Main Camera", null);
		Creditos creditos = new GameObject("Creditos").AddComponent<Creditos>();
		creditos.planoFade = Fade("PlanoFade");
		Run(0.2f);
		// A touch in its Began phase is the tap that leaves the credits.
		Engine.touches.Add(new Touch { phase = TouchPhase.Began });
		Engine.Step(Frame);
		// The fade-out starts between one frame and half a second after the touch.
		Assert.False(creditos.planoFade.animation.IsPlaying("FadeOUT"));
		Run(0.5f);
		Assert.True(creditos.planoFade.animation.IsPlaying("FadeOUT"));
		Run(1);
		Assert.Equal(Constants.LEVEL_MAINMENU, Application.loadedLevelName);
	}

	[Fact]
	public void TheCursorFollowsAndFadesAndTheOverlaysShow()
	{
		GameObject cam = Stage.Camera("Main Camera", null);
		GameObject cursorGo = new GameObject("Cursor");
		GameObject sprite = Plain(cursorGo, "Sprite");
		Cursor cursor = cursorGo.AddComponent<Cursor>();
		cursor.dontAdjustPosition = true;
		cursor.alphaSpeed = 10;
		cursor.asGuiObject = true;
		cursor.textureActive = new Texture2D { name = "active" };
		cursor.textureWidth = cursor.textureHeight = 16;
		Engine.mousePosition = new Vector3(1024, 768, 0);
		// nextState is static, so each assignment here is read by the Cursor over the frames that
		// follow.
		Cursor.nextState = Cursor.State.active;
		Run(0.2f);
		Assert.True(cursorGo);
		// Precision 3: the two x positions must match to three decimal places.
		Assert.Equal(Camera.main.ScreenToWorldPoint(Engine.mousePosition).x, cursorGo.transform.position.x, 3);
		Assert.Equal(1, sprite.renderer.material.color.a);
		Rect drawn = GUI.drawn.Single(d => d.texture == cursor.textureActive).rect;
		// The cursor texture is drawn square, with a positive width.
		Assert.True(drawn.width > 0 && drawn.height == drawn.width);
		Cursor.nextState = Cursor.State.inactive;
		Run(0.2f);
		Assert.Equal(cursor.alphaInactive, sprite.renderer.material.color.a);
		Cursor.nextState = Cursor.State.disabled;
		Engine.Step(Frame);
		// Disabled brings alpha to 0 within a single frame.
		Assert.Equal(0, sprite.renderer.material.color.a);

		// The info line shows this camera position, formatted below as 01.50 , 02.00 , -10.00.
		cam.transform.position = new Vector3(1.5f, 2, -10);
		GameObject info = new GameObject("Info");
		info.AddComponent<GUIText>();
		info.AddComponent<InfoString>();
		GameObject loading = Plain(null, "WhiteLoading");
		WhiteLoading wl = loading.AddComponent<WhiteLoading>();
		wl.textures = Textures("loading");
		GameObject logo = Plain(null, "Logo", 3, 3);
		Stage.Box(logo, 1, 1);
		// Application.OpenURL only logs the URL here, and the last assertion reads that log.
		logo.AddComponent<TouchableLogo>().url = "http://localhost/white";
		Engine.Step(0.06f);
		Assert.Equal(Constants.VersionString + " |  | 01.50 , 02.00 , -10.00", info.guiText.text);
		// The loading texture is -es after 0.06 s and -en after another 0.1 s.
		Assert.Equal("loading-es", loading.renderer.material.mainTexture.name);
		Engine.Step(0.1f);
		Assert.Equal("loading-en", loading.renderer.material.mainTexture.name);
		Click("Logo");
		Assert.True(Logged("Application.OpenURL http://localhost/white"));
	}
}
