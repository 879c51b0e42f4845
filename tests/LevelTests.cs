/*
 * StageTest builds stage 1-1 through Stage, finds the hero and the level manager by tag, and
 * drives them by writing mouse and key state into Engine and stepping frames. LevelTests plays
 * that stage through: the welcome message and the pause menu, finishing the stage and going to the
 * map by way of the empty scene, the exit confirmation, and death and restart, each of which
 * reloads the stage.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Tests on the example's stage 1-1, built as the game reaches it.</summary>
public abstract class StageTest : GameTest
{
	protected White hero;
	protected LevelManager level;

	protected void LoadStage()
	{
		Stage.Register();
		Stage.Load();
		// Both lookups run after Stage.Load, so hero and level stay null until LoadStage is
		// called, and PutHero needs it first.
		hero = GameObject.FindWithTag("White").GetComponent<White>();
		level = GameObject.FindWithTag("LevelManager").GetComponent<LevelManager>();
	}

	protected static GameObject Find(string name) { return GameObject.Find(name); }

	/// <summary>Where the player sees the object: through the fixed camera of the HUD and menus.</summary>
	protected static Vector3 OnScreen(string name)
	{
		return Find("HUD Camera").camera.WorldToScreenPoint(Find(name).transform.position);
	}

	/// <summary>Presses the mouse on the object as a player would.</summary>
	protected static void Click(string name)
	{
		// The press and the release land in separate frames, so code that reacts to either one
		// sees it on its own step.
		Engine.mousePosition = OnScreen(name);
		Engine.mousePressed = true;
		Engine.Step(0.02f);
		Engine.mouseReleased = true;
		Engine.Step(0.02f);
	}

	protected static void Hold(KeyCode key, float seconds)
	{
		Engine.keysHeld.Add(key);
		Run(seconds);
		Engine.keysHeld.Remove(key);
	}

	protected static void Press(KeyCode key)
	{
		Engine.keysDown.Add(key);
		Engine.Step(0.02f);
	}

	protected void PutHero(float x, float y = 0.5f) { hero.transform.position = new Vector3(x, y, 0); }

	/// <summary>A pushable box standing on the ground at x.</summary>
	protected static Box Crate(float x)
	{
		// At y 0.2, a controller 0.4 high with radius 0.2 has its bottom at y 0, standing on the
		// ground.
		GameObject go = Stage.Child(null, "Caja", x, 0.2f);
		go.tag = "Box";
		go.layer = Constants.LayerBoxes;
		CharacterController cc = go.AddComponent<CharacterController>();
		cc.radius = 0.2f;
		cc.height = 0.4f;
		Box box = go.AddComponent<Box>();
		box.sprite = Stage.SpriteChild(go, "Sprite", "box-idle", 1f, null, "box-appear", 0.3f, null, "box-dissapear", 0.3f, "OnEndAnim");
		return box;
	}
}

/// <summary>Job 10: a level played through.</summary>
public class LevelTests : StageTest
{
	[Fact]
	public void TheLevelPlaysPausesAndEnds()
	{
		new GameObject("Localytics").AddComponent<Localytics>().key = "k";
		LoadStage();
		HUD hud = Find("HUD").GetComponent<HUD>();
		Assert.True(Find("MensajeWelcome").animation.IsPlaying("welcome-in"));
		Assert.False(hud.showGUI);
		Run(1);
		Assert.True(hud.showGUI);

		Press(KeyCode.Escape);
		Engine.Step(0.02f);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Find("MenuPause").active);
		Click("Resume");
		Engine.Step(0.02f);
		Assert.Equal(1, Time.timeScale);
		Assert.Null(Find("MenuPause"));

		// At x 25.5 the hero is where the test expects the level to report completion within five
		// seconds.
		PutHero(25.5f);
		Run(5);
		Assert.True(Logged("On level completed"));
		Assert.Equal(Enums.StageLock.JustUnlocked, GameState.GetStageLock(1, 2));
		Assert.True(GameState.GetGameSaved());
		Assert.Equal(2, GameState.GetCurrentStage());
		// coins=000 because nothing was picked up, and hearts=3 because the hero was never hit.
		Assert.True(Logged("Localytics event CompletedLevel-01-01 coins=000 hearts=3"));
		Assert.Equal(Constants.LEVEL_MAP, Constants.nivelACargar);
		Assert.Equal(Constants.LEVEL_EMPTY, Application.loadedLevelName);
	}

	[Fact]
	public void ExitFromThePauseMenuAsksThenGoesToTheMap()
	{
		LoadStage();
		Run(1);
		Click("PauseButton");
		Engine.Step(0.02f);
		Assert.Equal(0, Time.timeScale);
		Click("Exit");
		Engine.Step(0.02f);
		Assert.True(Find("Confirm").active);
		Press(KeyCode.Escape);
		Engine.Step(0.02f);
		Assert.Equal(1, Time.timeScale);
		Click("PauseButton");
		Engine.Step(0.02f);
		Click("Exit");
		Engine.Step(0.02f);
		Assert.True(Find("Confirm").active);
		Click("No");
		Engine.Step(0.02f);
		Assert.Null(Find("Confirm"));
		// Click already steps twice, so Yes follows straight after the release on Exit.
		Click("Exit");
		Click("Yes");
		Run(2);
		Assert.Equal(1, Time.timeScale);
		Assert.True(GameState.GetGameSaved());
		Assert.Equal(Constants.LEVEL_MAP, Constants.nivelACargar);
		Assert.Equal(Constants.LEVEL_EMPTY, Application.loadedLevelName);
	}

	[Fact]
	public void RestartAndDeathReloadTheStageWithCoinsKept()
	{
		LoadStage();
		Run(1);
		Hold(KeyCode.RightArrow, 3);
		Assert.Equal(3, hero.coins);
		hero.SendMessage("OnAttackHit", new Structs.AttackHit { instantKill = true });
		Run(4);
		Assert.Equal(Stage.Scene, Application.loadedLevelName);
		Run(0.5f);
		// The reload replaced the scene, so the hero is looked up again; the old reference does
		// not point to the new hero.
		hero = GameObject.FindWithTag("White").GetComponent<White>();
		Assert.Equal(3, hero.hitsLeft);
		// The reloaded hero starts with 0 coins, yet Coin1 stays gone and the Heart is back.
		Assert.Equal(0, hero.coins);
		Assert.Null(Find("Coin1"));
		Assert.NotNull(Find("Heart"));

		Run(1);
		Press(KeyCode.Escape);
		Click("Restart");
		Run(2);
		Assert.True(Logged("PASA POR ESCENA VACIA"));
		Assert.Equal(Stage.Scene, Application.loadedLevelName);
	}
}
