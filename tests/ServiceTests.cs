/*
 * Runs the sharing, achievement, analytics, rating, lite-edition and epilogue code against the
 * FacebookAndroid and Engine fakes, and checks the results mostly through strings in Engine.log.
 * The constructor clears the static fake session, its friend list and both refusal switches, and
 * registers an empty level that tests can load. Helpers build a share manager from the prefab, an
 * achievements manager with localized messages, and a rate dialog that is shown at once. Tests
 * that set static Flags restore them in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Jobs 23 to 28 and the epilogue: achievements, share, web post, analytics, rate, lite.</summary>
public class ServiceTests : MenuScene
{
	public ServiceTests()
	{
		FacebookAndroid.logout();
		FacebookAndroid.friends.Clear();
		FacebookAndroid.refuseLogin = FacebookAndroid.refusePublish = false;
		// Lets Application.LoadLevel(Constants.LEVEL_EMPTY) succeed in the analytics and epilogue
		// tests.
		Engine.RegisterScene(Constants.LEVEL_EMPTY, () => { });
	}

	static FacebookMessaging ShareManager()
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(FacebookPrefab(), Vector3.zero, Quaternion.identity);
		// The menu test finds this manager by Constants.FacebookManagerName, so the clone must be
		// renamed to it.
		go.name = Constants.FacebookManagerName;
		return go.GetComponent<FacebookMessaging>();
	}

	static MLClasses.LocalizedString Text(string text) { return new MLClasses.LocalizedString { localizations = Texts(text) }; }

	static AchievementsManager Achievements()
	{
		AchievementsManager am = new GameObject("Achievements").AddComponent<AchievementsManager>();
		// The [world]-[stage] placeholders are filled in on posting; the coin test expects "All
		// coins of 1-3".
		am.facebookAllCoinsMessage = Text("All coins of [world]-[stage]");
		// Holds one message for each of world 1's five stages. OnLevelCompleted(1, 2) posts the
		// second one, "Completed 1-2".
		am.facebookStageMessageW1 = new MLClasses.LocalizedString[5];
		for (int i = 0; i < 5; i++) am.facebookStageMessageW1[i] = Text("Completed 1-" + (i + 1));
		return am;
	}

	static void SignIn()
	{
		FacebookAndroid.login();
		// Logs in and then grants publish_stream, so posts can go out without a login prompt.
		FacebookAndroid.reauthorizeWithPublishPermissions(new[] { "publish_stream" }, FacebookSessionDefaultAudience.Friends);
	}

	/// <summary>
	/// Matches by substring, so Count("RateMe.askToRate") counts every ask whatever its arguments.
	/// </summary>
	static int Count(string text) { return Engine.log.FindAll(l => l.Contains(text)).Count; }

	[Fact]
	public void AchievementsPostOnceAndKeepTheirFlags()
	{
		SignIn();
		ShareManager();
		Achievements();
		Engine.Step(Frame);
		AchievementsManager.instance.OnLevelCompleted(1, 2);
		Run(0.2f);
		// Completing 1-2 a second time must not post again; the count stays at 1.
		AchievementsManager.instance.OnLevelCompleted(1, 2);
		Run(0.2f);
		Assert.Equal(1, Count("message=Completed 1-2"));
		Assert.True(Logged("link=" + Constants.landingPageUrl));
		// Reports coins 1 to 20 of stage 1-3 one at a time, 0.1 s apart. The all-coins message
		// must be posted exactly once.
		for (int c = 1; c <= 20; c++)
		{
			GameState.CoinCollected(1, 3, c);
			AchievementsManager.instance.OnCoinCollected(1, 3);
			Run(0.1f);
		}
		Assert.Equal(1, Count("message=All coins of 1-3"));

		AchievementsManager second = Achievements();
		Engine.Step(Frame);
		Assert.Null(GameObject.Find("Achievements"));
		UnityEngine.Object.Destroy(AchievementsManager.instance.gameObject);
		Engine.Step(Frame);
		// The completion flag is kept in PlayerPrefs after the manager is destroyed. A fresh
		// manager therefore still leaves "Completed 1-2" posted only once.
		Assert.Equal(1, PlayerPrefs.GetInt("achievementStageCompletedW102"));
		Achievements();
		Engine.Step(Frame);
		AchievementsManager.instance.OnLevelCompleted(1, 2);
		Run(0.2f);
		Assert.Equal(1, Count("message=Completed 1-2"));
	}

	[Fact]
	public void TheMainMenuLogsInAndOut()
	{
		ToMainMenu();
		// The first press offers the login popup. Yes logs in with publish_stream and notifies
		// OnFacebookDone.
		Press("FacebookButton");
		Run(1);
		Assert.Equal("fblogin-en", GameObject.Find("ConfirmPopup").renderer.material.mainTexture.name);
		Click("Yes");
		Run(1);
		Assert.True(FacebookAndroid.isSessionValid());
		Assert.Contains("publish_stream", FacebookAndroid.getSessionPermissions());
		Assert.True(Logged("OnFacebookDone"));

		// A share manager busy with 200 posts refuses the logout, and the menu goes back at once.
		for (int i = 0; i < 200; i++) FacebookAndroid.friends.Add(Friend("f" + i));
		// Starts a send to 200 friends so the manager is busy. The logout attempt then logs
		// "Facebook cant initiate" once and the session stays valid.
		GameObject.Find(Constants.FacebookManagerName).GetComponent<FacebookMessaging>().SendMessage(2, new GameObject("Requester").AddComponent<Requester>().transform);
		Press("FacebookButton");
		Run(1);
		Click("Yes");
		Run(1);
		Assert.True(FacebookAndroid.isSessionValid());
		Assert.Equal(1, Count("Facebook cant initiate"));
		// After 4 s the send has finished, the popup offers logout, and Yes ends the session.
		// "Facebook done" has been logged twice, once for the login and once for the logout.
		Run(4);
		Press("FacebookButton");
		Run(1);
		Assert.Equal("fblogout-en", GameObject.Find("ConfirmPopup").renderer.material.mainTexture.name);
		Click("Yes");
		Run(1);
		Assert.False(FacebookAndroid.isSessionValid());
		Assert.Equal(1, Count("Facebook cant initiate"));
		Assert.Equal(2, Count("Facebook action: Facebook done"));
		Click("HowTo");
		Run(1);
		Assert.True(Logged("Menu howtoplay start"));
	}

	[Fact]
	public void AShareLockedStageOpensAfterSharing()
	{
		Flags.hasFacebookLocks = true;
		try
		{
			GameState.SetStageLock(1, 2, Enums.StageLock.Unlocked);
			ShareManager();
			BuildMap();
			// Stage 1-2 is unlocked but shows the Facebook icon while its share lock is set.
			// Pressing it and confirming posts the share, clears the lock and changes the icon to
			// Unlocked.
			map.confirmFacebookMessage = 1;
			Run(1);
			Assert.Equal("Facebook", Icon(1, 2));
			Press("BotonNivel-1-2");
			Run(0.5f);
			Press("ShareConfirmYes");
			Run(1);
			Assert.True(Logged("message=I play White"));
			Assert.False(GameState.GetFacebookLock(1, 2));
			Assert.Equal("Unlocked", Icon(1, 2));
		}
		finally { Flags.hasFacebookLocks = false; }
	}

	/// <summary>
	/// Records each OnFacebookDone result in order, so tests can assert the whole sequence of
	/// outcomes.
	/// </summary>
	class Requester : MonoBehaviour
	{
		public List<bool> outcomes = new List<bool>();
		void OnFacebookDone(bool success) { outcomes.Add(success); }
	}

	[Fact]
	public void MessagesGoToEachFriendOrThroughTheRequestDialog()
	{
		SignIn();
		FacebookMessaging fm = ShareManager();
		// With a limit of 2 and three friends, message 2 still posts to every friend's feed.
		// Message 3 goes through the apprequests dialog, whose to= list has only two entries.
		fm.friendsMessagesLimit = 2;
		Requester requester = new GameObject("Requester").AddComponent<Requester>();
		Engine.Step(Frame);
		FacebookAndroid.friends.AddRange(new[] { Friend("f1"), Friend("f2"), Friend("f3") });
		Assert.True(fm.SendMessage(2, requester.transform));
		Engine.Step(Frame);
		// Login is refused while a send is running.
		Assert.False(fm.Login(requester.transform));
		Run(0.3f);
		Assert.True(Logged("post /f1/feed message=Play White"));
		Assert.True(Logged("post /f2/feed"));
		Assert.True(Logged("post /f3/feed"));
		Assert.True(fm.SendMessage(3, requester.transform));
		Run(0.3f);
		string dialog = Engine.log.Find(l => l.StartsWith("FacebookAndroid.dialog apprequests"));
		Assert.Equal(2, dialog.Substring(dialog.IndexOf("to=")).Split(',').Length);
		// Message 9 is rejected and no result is reported, so outcomes are still two true values.
		Assert.False(fm.SendMessage(9, requester.transform));
		Assert.Equal(new[] { true, true }, requester.outcomes);

		fm.SendMessage(1, requester.transform);
		Engine.Step(Frame);
		// Logging out in the middle of a send reports false. The user send with doLoginIfNeeded
		// off, made while logged out, also reports false.
		FacebookAndroid.logout();
		Run(0.3f);
		Assert.Equal(new[] { true, true, false }, requester.outcomes);
		fm.SendMessage(FacebookMessaging.MessageTarget.user, new Hashtable(), requester.transform, new FacebookMessaging.SendMessageOptions { doLoginIfNeeded = false });
		Run(0.3f);
		Assert.Equal(new[] { true, true, false, false }, requester.outcomes);

		// A refused publish permission ends the session, and a refused login fails too. Both
		// report false, and no message is posted.
		FacebookAndroid.refusePublish = true;
		fm.SendMessage(1, requester.transform);
		Run(0.3f);
		Assert.False(FacebookAndroid.isSessionValid());
		FacebookAndroid.refuseLogin = true;
		fm.SendMessage(1, requester.transform);
		Run(0.3f);
		Assert.Equal(new[] { true, true, false, false, false, false }, requester.outcomes);
		Assert.False(Logged("message=I play White"));
	}

	static KeyValuePair<string, string> Friend(string id) { return new KeyValuePair<string, string>(id, "Friend " + id); }

	[Fact]
	public void TheWebBuildOpensThePostingUrl()
	{
		new GameObject("Web").AddComponent<FacebookWebInterface>().PostToUserWall("Hola & bye");
		// The text is URL-encoded before window.open: the spaces become + and & becomes %26.
		Assert.True(Logged("Application.ExternalEval window.open('" + Constants.FWIBaseURL + "/fbpublishasuser.php?m=Hola+%26+bye','White Publish Status')"));
	}

	[Fact]
	public void AnalyticsKeepsOneSessionAndTagsBuys()
	{
		// After the empty level loads, the first Localytics object survives and the copy is gone.
		// There is exactly one session start and no session end.
		GameObject first = new GameObject("xLocalytics");
		first.AddComponent<Localytics>().key = "key";
		Engine.Step(Frame);
		Application.LoadLevel(Constants.LEVEL_EMPTY);
		new GameObject("Copy").AddComponent<Localytics>().key = "key";
		Run(0.1f);
		Assert.True(first);
		Assert.Null(GameObject.Find("Copy"));
		Assert.Equal(1, Count("Localytics session start key"));
		Assert.Equal(0, Count("Localytics session end"));

		GameObject buy = new GameObject("PantallaBuy");
		// The buy button logs buyAppPressed, opens buyUrl and deactivates the screen. No "has no
		// receiver" line may appear, which means no Unity SendMessage went unanswered.
		buy.AddComponent<PantallaBuyLite>().OnBotonLitePressed(BotonLite.Id.buy);
		Assert.True(Logged("Localytics event buyAppPressed"));
		Assert.True(Logged("Application.OpenURL " + Constants.buyUrl));
		Assert.False(buy.active);
		Assert.False(Logged("has no receiver"));
	}

	RateApp Rate()
	{
		// Builds the dialog, waits a frame, shows it and waits another frame, so each call to Rate
		// is one complete attempt to ask.
		RateApp ra = new GameObject("xRateApp").AddComponent<RateApp>();
		ra.title = Texts("Rate White");
		ra.message = ra.rateButton = ra.remindMeButton = ra.cancelButton = Texts("text");
		Engine.Step(Frame);
		ra.ShowScreen();
		Engine.Step(Frame);
		return ra;
	}

	[Fact]
	public void TheRateDialogAsksUntilAnsweredAndRemindsAfterItsDays()
	{
		// Language 1 makes Texts give the "(es)" variant of the title.
		PlayerPrefs.SetInt("language", 1);
		Rate();
		Assert.Equal(1, Count("RateMe.askToRate " + Constants.appId + " | Rate White (es)"));
		// RemindMe stores RateState 1 and today's UTC day of the year. An attempt on that same day
		// does not ask, while stored days of today + 1 and today - 5 both ask again.
		RateMeListener.RemindMe();
		Engine.Step(Frame);
		Assert.Equal(1, PlayerPrefs.GetInt("RateState"));
		int today = DateTime.UtcNow.DayOfYear;
		Assert.Equal(today, PlayerPrefs.GetInt("RateRemindDay"));
		Rate();
		Assert.Equal(1, Count("RateMe.askToRate"));
		PlayerPrefs.SetInt("RateRemindDay", today + 1);
		Rate();
		Assert.Equal(2, Count("RateMe.askToRate"));
		PlayerPrefs.SetInt("RateRemindDay", today - 5);
		Rate();
		Assert.Equal(3, Count("RateMe.askToRate"));
		// Once the user rates, further attempts do not ask; the count stays at 3.
		RateMeListener.Rate();
		Engine.Step(Frame);
		Rate();
		Assert.Equal(3, Count("RateMe.askToRate"));
		// resetRateDialog clears the stored state so the dialog asks again, and the lite flag
		// switches the ask to appIdLite. Cancel afterwards stores RateState 2.
		Flags.resetRateDialog = Flags.isLiteVersion = true;
		try
		{
			Rate();
			Assert.True(Logged("RateMe.resetState"));
			Assert.True(Logged("RateMe.askToRate " + Constants.appIdLite));
		}
		finally { Flags.resetRateDialog = Flags.isLiteVersion = false; }
		RateMeListener.Cancel();
		Engine.Step(Frame);
		Assert.Equal(2, PlayerPrefs.GetInt("RateState"));

		new GameObject("Example").AddComponent<RateMePluginExample>();
		Engine.Step(Frame);
		// A GUI click at (50, 50), processed over the next frames, must ask once for
		// com.example.app.
		Engine.guiClick = new Vector2(50, 50);
		Engine.Step(Frame);
		Engine.Step(Frame);
		Assert.Equal(1, Count("RateMe.askToRate com.example.app"));
	}

	[Fact]
	public void TheLiteEditionOffersTheFullVersion()
	{
		Flags.isLiteVersion = true;
		try
		{
			// In the lite edition, the main menu shows MoscaLiteMain and Continue opens
			// PantallaBuy. Both Buy and close must remove it.
			ToMainMenu();
			Assert.True(GameObject.Find("MoscaLiteMain"));
			Click("Continue");
			Assert.True(GameObject.Find("PantallaBuy"));
			Click("Buy");
			Assert.Null(GameObject.Find("PantallaBuy"));
			Click("Continue");
			GameObject.Find("PantallaBuy").GetComponent<PantallaBuyLite>().OnBotonLitePressed(BotonLite.Id.close);
			Assert.Null(GameObject.Find("PantallaBuy"));
			Assert.False(Logged("has no receiver"));

			// Resets the engine and game state, then opens the map with stage 1-5 unlocked,
			// current and just completed. The buy screen must appear with "000" hidden until
			// Close, and pressing level 1-5 must bring the screen back.
			Engine.Reset();
			RegisterMusic();
			GameState.Clear();
			GameState.SetStageLock(1, 5, Enums.StageLock.Unlocked);
			GameState.SetCurrentStage(1, 5);
			Constants.nivelRecienCompletado = true;
			BuildMap();
			Run(1);
			Assert.True(GameObject.Find("PantallaBuy"));
			Assert.DoesNotContain(GUI.drawn, d => d.text == "000");
			Press("Close");
			Run(0.1f);
			Assert.Null(GameObject.Find("PantallaBuy"));
			Assert.Contains(GUI.drawn, d => d.text == "000");
			Press("BotonNivel-1-5");
			Run(0.1f);
			Assert.True(GameObject.Find("PantallaBuy"));
		}
		finally { Flags.isLiteVersion = false; Constants.nivelRecienCompletado = false; }
	}

	[Fact]
	public void TheEpiloguePlaysItsSlidesAndReturnsToTheMainMenu()
	{
		GameObject sound = new GameObject("Epilogue");
		SoundManager sm = sound.AddComponent<SoundManager>();
		// A SoundManager with 25 half-second sounds and two 60-second tracks is registered under
		// audio/prefabs/Epilogue.
		sm.sounds = new AudioClip[25];
		for (int i = 0; i < 25; i++) sm.sounds[i] = new AudioClip { name = "sound" + i, length = 0.5f };
		sm.musics = new[] { new AudioClip { name = "epilogue1", length = 60 }, new AudioClip { name = "epilogue2", length = 60 } };
		Engine.RegisterAsset("audio/prefabs/Epilogue", sound);
		GameObject cam = Stage.Camera("Main Camera", null);
		Epilogue ep = new GameObject("EpilogueScene").AddComponent<Epilogue>();
		ep.mainCamera = cam.transform;
		ep.diapositivas = Stage.Child(null, "Diapositivas").transform;
		ep.cortinas = Stage.Child(null, "Cortinas").transform;
		ep.fader = Stage.Child(null, "Fader").transform;
		ep.blackFader = Stage.Child(null, "BlackFader").transform;
		ep.textos = Stage.Child(null, "Textos").transform;
		// Every transform gets the same set of clips, each 100 s long.
		foreach (Transform t in new[] { ep.mainCamera, ep.diapositivas, ep.cortinas, ep.fader, ep.blackFader, ep.textos })
			Stage.Anim(t.gameObject, "epilogue-fade-on", 100f, null, "epilogue-fadeblack-off", 100f, null, "epilogue-camera-diapositivas", 100f, null,
				"texto-off", 100f, null, "diapositiva-off", 100f, null, "epilogue-fade-in", 100f, null, "epilogue-curtains-enter", 100f, null,
				"diapositiva-1-in", 100f, null, "texto-1-in", 100f, null);
		// After 5 s, slide 1 and text 1 are playing to epilogue1. After 65 s more, the 60-second
		// first track has given way to epilogue2 and sound19 has not played yet.
		Run(5, 0.1f);
		Assert.True(ep.diapositivas.animation.IsPlaying("diapositiva-1-in"));
		Assert.True(ep.textos.animation.IsPlaying("texto-1-in"));
		Assert.Equal("epilogue1", cam.audio.clip.name);
		Run(65, 0.1f);
		Assert.Equal("epilogue2", Camera.main.audio.clip.name);
		Assert.False(Logged("AudioSource.Play sound19"));
		Run(24, 0.1f);
		// Within the last 24 s, sound19 (thunder) must come before sound18 (laugh) in the log. The
		// empty level must then be loaded with the main menu queued as nivelACargar.
		int thunder = Engine.log.FindIndex(l => l.StartsWith("AudioSource.Play sound19"));
		int laugh = Engine.log.FindIndex(l => l.StartsWith("AudioSource.Play sound18"));
		Assert.True(thunder >= 0 && laugh > thunder);
		Assert.Equal(Constants.LEVEL_EMPTY, Application.loadedLevelName);
		Assert.Equal(Constants.LEVEL_MAINMENU, Constants.nivelACargar);
	}
}
