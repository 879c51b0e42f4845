/*
 * Plays stage 1-1 through the StageTest harness and checks what comes out of each scenario. Each
 * test moves the hero with held keys, touches or direct calls, then advances simulated time with
 * Run or Engine.Step. It then asserts on positions, animations, colliders, HUD drawing and lines
 * in the engine log. Some tests first build extra objects with the Stage helpers, such as a
 * platform, a crate, a scroll plane or a HUD item.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The hero's moves and fights, items and powers, camera, HUD and sound on stage 1-1.</summary>
public class PlayTests : StageTest
{
	/// <summary>
	/// Loads the stage and runs one second of simulated time, so every test begins from a stage
	/// that has already been stepped.
	/// </summary>
	public PlayTests()
	{
		LoadStage();
		Run(1);
	}

	/// <summary>
	/// X and Y read the hero's transform on each access. A test that compares positions before and
	/// after must copy the value into a local first, as slow and x do.
	/// </summary>
	float X { get { return hero.transform.position.x; } }
	float Y { get { return hero.transform.position.y; } }
	Sprite AttackSprite { get { return hero.attackSprite; } }

	[Fact]
	public void TheHeroRunsTurnsJumpsAndFallsOffEdges()
	{
		// Every frame of the FramesObject gets offsetX 5. The later checks rely on it: facing left
		// puts the sprite at -0.04 and facing right at +0.04, the same offset mirrored.
		foreach (FramesObject.Frame f in Find("FramesObject").GetComponent<FramesObject>().frames) f.offsetX = 5;
		Hold(KeyCode.LeftArrow, 0.5f);
		float slow = X;
		Assert.True(slow < 0);
		Assert.True(hero.attackArea.transform.localPosition.x < 0);
		// A texture scale of -1 on x is the mirroring that goes with facing left.
		Assert.Equal(-1, hero.sprite.renderer.material.GetTextureScale("_MainTex").x);
		Assert.Equal(-0.04f, hero.sprite.transform.localPosition.x, 3);
		Hold(KeyCode.RightArrow, 1);
		Assert.True(hero.attackArea.transform.localPosition.x > 0);
		Assert.Equal(0.04f, hero.sprite.transform.localPosition.x, 3);
		float x = X;
		Hold(KeyCode.RightArrow, 1);
		// A full second of held running must cover more than 1 unit and no more than runSpeedMax,
		// which checks that speed is capped.
		Assert.True(X - x > 1 && X - x <= hero.runSpeedMax);
		Press(KeyCode.A);
		Run(0.2f);
		// At 0.2 s after the jump the hero is above 1. After 1.5 s more it has landed back at 0.5,
		// checked to two decimals.
		Assert.True(Y > 1);
		Run(1.5f);
		Assert.Equal(0.5f, Y, 2);

		// Starting at -5.2 and walking left for a second takes the hero off the edge, so Y drops
		// below -1.
		PutHero(-5.2f);
		Hold(KeyCode.LeftArrow, 1);
		Assert.True(Y < -1);
	}

	[Fact]
	public void FreezeStopsAllInputAndLookingDownPansTheCamera()
	{
		MoveCamera moveCamera = Find("MoveCamera").GetComponent<MoveCamera>();
		Hold(KeyCode.DownArrow, 1);
		Assert.True(moveCamera.moveValue.y < -0.5f);
		// Once frozen, a second of held right arrow leaves X at 0, checked to one decimal.
		hero.Freeze();
		Hold(KeyCode.RightArrow, 1);
		Assert.Equal(0, X, 1);
	}

	[Fact]
	public void AMovingPlatformCarriesTheHero()
	{
		// Builds a 3 by 1 box on the moving-platform layer at (-20, 5) that travels from P1 at -20
		// towards P2 at -10 at speed 2. The hero starts one unit above it.
		GameObject platform = Stage.Child(null, "Plataforma", -20, 5);
		Stage.Box(platform, 3, 1, false, Constants.LayerMovingPlatforms);
		PlataformaMovil pm = platform.AddComponent<PlataformaMovil>();
		pm.point1 = Stage.Child(null, "P1", -20, 5).transform;
		pm.point2 = Stage.Child(null, "P2", -10, 5).transform;
		pm.speed = 2;
		PutHero(-20, 6);
		Run(2);
		Assert.True(platform.transform.position.x > -17);
		// The hero's X must match the platform's to zero decimals and Y must stay at 6, which
		// shows the hero rode along instead of being left behind.
		Assert.Equal(platform.transform.position.x + 0.0f, X, 0);
		Assert.Equal(6, Y, 1);
	}

	[Fact]
	public void RunningIntoABoxPushesIt()
	{
		// The crate starts at x 2, and 2.5 s of running right must push it past 2.5.
		GameObject box = Crate(2).gameObject;
		Hold(KeyCode.RightArrow, 2.5f);
		Assert.True(box.transform.position.x > 2.5f);
	}

	[Fact]
	public void SteepGroundSlidesAndBoundsStartAtThePlatform()
	{
		Run(0.5f);
		float x = X;
		// Fakes a ground contact whose normal tilts about 64 degrees from vertical, since
		// acos(0.436) is about 64. Within one 0.02 step the hero must slide right by more than
		// 0.02.
		hero.SendMessage("OnControllerColliderHit", new ControllerColliderHit
		{
			collider = Find("Ground").collider, normal = new Vector3(0.9f, 0.436f, 0), point = hero.transform.position
		});
		Engine.Step(0.02f);
		Assert.True(X > x + 0.02f);
		Run(0.5f);
		x = X;
		// This normal tilts about 40 degrees (acos 0.766), and X must stay unchanged to three
		// decimals, so a slope this shallow does not slide.
		hero.SendMessage("OnControllerColliderHit", new ControllerColliderHit
		{
			collider = Find("Ground").collider, normal = new Vector3(0.643f, 0.766f, 0), point = hero.transform.position
		});
		Engine.Step(0.02f);
		Assert.Equal(x, X, 3);

		GameObject low = Stage.Child(null, "Low", 0, -10);
		Stage.Box(low, 4, 1);
		// A 4 by 1 box centred at y -10 has its top at -10 + 0.5 = -9.5, which is what GetBounds
		// must return.
		Assert.Equal(-9.5f, Utils2.GetBounds(low.transform).max.y, 3);
	}

	[Fact]
	public void TheAttackComboPlaysOneTwoThree()
	{
		// Each S press moves the combo one step further. The second and third steps are checked
		// 0.4 s after their presses. 0.5 s after the third step, both attack colliders must be off
		// again.
		Press(KeyCode.S);
		Assert.True(AttackSprite.animation.IsPlaying("white-ataque1"));
		Assert.True(hero.attackArea.collider.enabled);
		Press(KeyCode.S);
		Run(0.4f);
		Assert.True(AttackSprite.animation.IsPlaying("white-ataque2"));
		Assert.True(hero.attackArea2.collider.enabled);
		Press(KeyCode.S);
		Run(0.4f);
		Assert.True(AttackSprite.animation.IsPlaying("white-ataque3"));
		Run(0.5f);
		Assert.False(hero.attackArea.collider.enabled);
		Assert.False(hero.attackArea2.collider.enabled);
	}

	[Fact]
	public void WithFireEachAttackShootsAShotThatHitsAndSparks()
	{
		// With the Fire power, each attack spawns a Disparo. The crate is given height 1 and a
		// centre at y 0.5, so it stands on the ground 3 units ahead of the hero at 40.
		hero.OnPower(Enums.Power.Fire);
		Box crate = Crate(43);
		crate.GetComponent<CharacterController>().height = 1;
		crate.transform.position = new Vector3(43, 0.5f, 0);
		PutHero(40);
		Run(0.1f);
		Press(KeyCode.S);
		GameObject shot = GameObject.Find("Disparo(Clone)");
		Assert.NotNull(shot);
		Assert.Equal(Enums.Facing.RIGHT, shot.GetComponent<Disparo>().facing);
		Run(0.3f);
		// A destroyed Unity object converts to false, so this asserts the shot is gone within 0.3
		// s of being fired.
		Assert.False(shot);
		Assert.True(Logged("Attack hit received"));
		GameObject sparks = GameObject.Find("Sparks(Clone)");
		// The sparks appear 0.35 left of the crate's x, at 42.65, checked to two decimals. The
		// next 0.3 s must remove them as well.
		Assert.Equal(43 - 0.35f, sparks.transform.position.x, 2);
		Assert.True(Logged("AudioSource.Play sound17"));
		Run(0.3f);
		Assert.False(sparks);
	}

	[Fact]
	public void TheSwordAndShotsHitTheSpiderOnlyWhereTheyTouchIt()
	{
		Transform spider = Find("Arania").transform;
		Animation anim = spider.GetComponent<EnemigoArania>().sprite.animation;
		// The sword swung from 3.2 units away must not stun the spider. After a one-second pause,
		// a swing from 1.2 units must stun it.
		PutHero(spider.position.x - 3.2f);
		Press(KeyCode.S);
		Run(0.2f);
		Assert.False(anim.IsPlaying("enemigo-arania-atontado"));
		Run(1);
		PutHero(spider.position.x - 1.2f);
		Press(KeyCode.S);
		Run(0.2f);
		Assert.True(anim.IsPlaying("enemigo-arania-atontado"));

		// A shot from 5 units, once the spider walks past the items.
		PutHero(0);
		while (spider.position.x < 14.6f) Engine.Step(0.02f);
		hero.OnPower(Enums.Power.Fire);
		PutHero(spider.position.x - 5);
		Press(KeyCode.S);
		Run(0.2f);
		Assert.True(GameObject.Find("Disparo(Clone)"));
		// 0.2 s after firing, the shot exists but has not stunned the spider yet. By 0.5 s it has,
		// and the sparks sit about 0.35 left of the spider, within 0.1.
		Assert.False(anim.IsPlaying("enemigo-arania-atontado"));
		Run(0.3f);
		Assert.True(anim.IsPlaying("enemigo-arania-atontado"));
		Assert.Equal(spider.position.x - 0.35f, GameObject.Find("Sparks(Clone)").transform.position.x, 0.1);
	}

	[Fact]
	public void EnemyHitsKnockBackBlinkAndTheLastOneKills()
	{
		EnemigoArania spider = Find("Arania").GetComponent<EnemigoArania>();
		// Standing 0.5 units left of the spider makes contact. After 0.1 s, hitsLeft is 2 and the
		// HUD heart shows the hearts2 texture.
		PutHero(spider.transform.position.x - 0.5f);
		Run(0.1f);
		Assert.Equal(2, hero.hitsLeft);
		Assert.Equal("hearts2", Find("HUD").GetComponent<HUD>().heart.mainTexture.name);
		bool blinked = false;
		// For 60 steps of 0.02 s (1.2 s), the hero is put back against the spider on every frame.
		// blinked records any frame with the renderer off. hitsLeft must still be 2, so contact
		// during the blink does no damage.
		for (int i = 0; i < 60; i++)
		{
			Engine.Step(0.02f);
			blinked |= !hero.sprite.renderer.enabled;
			PutHero(spider.transform.position.x - 0.5f);
		}
		Assert.True(blinked);
		Assert.Equal(2, hero.hitsLeft);

		// Moves the hero away and waits invulnerableTime + hittedTime, so that the next hit
		// counts. One default AttackHit then takes hitsLeft from 1 to 0 and starts the white-muere
		// animation.
		hero.hitsLeft = 1;
		PutHero(-2);
		Run(hero.invulnerableTime + hero.hittedTime);
		hero.OnAttackHit(new Structs.AttackHit());
		Engine.Step(0.02f);
		Assert.Equal(0, hero.hitsLeft);
		Assert.True(hero.sprite.animation.IsPlaying("white-muere"));
		Run(3);
		// Three seconds after dying, the object tagged White has 3 hits again. It is looked up by
		// tag rather than through the hero field.
		Assert.Equal(3, GameObject.FindWithTag("White").GetComponent<White>().hitsLeft);
	}

	[Fact]
	public void HeartsNeverPassTheMaximumAndPowersLastTheirTime()
	{
		// A Life item at full health and another one at 2 hits both end at 3, so hearts stay
		// capped.
		hero.OnItem(Enums.Items.Life);
		Assert.Equal(3, hero.hitsLeft);
		hero.hitsLeft = 2;
		hero.OnItem(Enums.Items.Life);
		Assert.Equal(3, hero.hitsLeft);

		// Taking Speed again 1 s before it runs out keeps the boost alive 2 s later, past the
		// first expiry. One more powerTime returns the speed to runSpeedMax.
		hero.OnPower(Enums.Power.Speed);
		Run(hero.powerTime - 1);
		Assert.Equal(hero.powerRunSpeed, hero.GetMaxRunSpeed());
		hero.OnPower(Enums.Power.Speed);
		Run(2);
		Assert.Equal(hero.powerRunSpeed, hero.GetMaxRunSpeed());
		Run(hero.powerTime);
		Assert.Equal(hero.runSpeedMax, hero.GetMaxRunSpeed());
		hero.OnPower(Enums.Power.Jump);
		// One step must pass after taking Jump before GetJumpSpeed reports powerJumpSpeed.
		Engine.Step(0.02f);
		Assert.Equal(hero.powerJumpSpeed, hero.GetJumpSpeed());
	}

	[Fact]
	public void TheCameraFollowsPansAndStaysInsideTheStage()
	{
		Transform cam = Find("Main Camera").transform;
		GameObject plane = MenuScene.Plain(null, "Plane");
		// A scroll plane with factorX 0.1 must have its texture offset equal to 0.1 times the
		// camera's x.
		cam.GetComponent<MainCamera>().scrollPlanes = new[] { new MainCamera.ScrollPlane { transform = plane.transform, factorX = 0.1f } };
		Hold(KeyCode.RightArrow, 2);
		Run(1);
		// After running right, the camera sits 2 units ahead of the hero, checked to one decimal.
		Assert.Equal(X + 2, cam.position.x, 1);
		Assert.Equal(0.1f * cam.position.x, plane.renderer.material.GetTextureOffset("_MainTex").x, 3);

		// With limits on and the hero at -4, the screen's left edge in world space must be -5,
		// checked to one decimal.
		cam.GetComponent<MainCamera>().disableLimits = false;
		PutHero(-4);
		Run(1);
		float left = cam.camera.ScreenToWorldPoint(new Vector3(0, 0, 0)).x;
		Assert.Equal(-5, left, 1);

		Vector3 start = OnScreen("MoveCamera");
		Engine.touches.Add(new Touch { fingerId = 1, position = start, phase = TouchPhase.Began });
		Engine.Step(0.02f);
		// Dragging a touch 300 pixels down from the MoveCamera control must pan its moveValue
		// below -1.
		Engine.touches[0] = new Touch { fingerId = 1, position = start + new Vector3(0, -300, 0), phase = TouchPhase.Moved };
		Engine.Step(0.02f);
		Assert.True(Find("MoveCamera").GetComponent<MoveCamera>().moveValue.y < -1);
	}

	[Fact]
	public void TheHudShowsHeartsCoinsAndHidesButThePauseButton()
	{
		Hold(KeyCode.RightArrow, 3);
		Engine.Step(0.02f);
		// After three seconds of running right, the HUD draws the text "003".
		Assert.Contains(GUI.drawn, d => d.text == "003");
		HUD hud = Find("HUD").GetComponent<HUD>();
		// With showGUI off and dontHidePauseButton on, the jump button is hidden, the pause button
		// stays visible and "003" is no longer drawn. Turning showGUI back on re-enables the jump
		// button's collider.
		hud.dontHidePauseButton = true;
		hud.showGUI = false;
		Engine.Step(0.02f);
		Assert.False(Find("JumpButton").renderer.enabled);
		Assert.True(Find("PauseButton").renderer.enabled);
		Assert.DoesNotContain(GUI.drawn, d => d.text == "003");
		hud.showGUI = true;
		Engine.Step(0.02f);
		Assert.True(Find("JumpButton").collider.enabled);

		GameObject left = Stage.Child(null, "LeftItem", -6, 0);
		hud.alignItemsLeft = new[] { left.transform };
		// At aspect 16/9, DoAlignItems must place the left item at -5 × 16/9 + 2/3, that is -8.889
		// + 0.667 = -8.222.
		Camera.main.aspect = 16f / 9;
		hud.DoAlignItems();
		Assert.Equal(-5 * 16f / 9 + 2f / 3, left.transform.position.x, 3);
	}

	[Fact]
	public void TouchControlsDriveTheHero()
	{
		PutHero(28);
		Hold(KeyCode.RightArrow, 5);
		// From 28, five seconds of running right must take both the hero and the camera past 38.
		Assert.True(X > 38 && Find("Main Camera").transform.position.x > 38);
		float x = X;
		Vector3 stick = OnScreen("Joystick");
		Engine.touches.Add(new Touch { fingerId = 3, position = stick, phase = TouchPhase.Began });
		Engine.Step(0.02f);
		// Dragging the stick 200 pixels left gives inputValue.x of -1, and one second moves the
		// hero more than 0.3 left. Clearing the touches returns the input to 0 on the next step.
		Engine.touches[0] = new Touch { fingerId = 3, position = stick - new Vector3(200, 0, 0), phase = TouchPhase.Moved };
		Run(1);
		Assert.Equal(-1, hero.joystick.inputValue.x, 2);
		Assert.True(X < x - 0.3f);
		Engine.touches.Clear();
		Engine.Step(0.02f);
		Assert.Equal(0, hero.joystick.inputValue.x);

		Run(1);
		// Jump and attack sent in the same frame must both take effect: the attack animation plays
		// and Y rises above 1.
		hero.OnButtonDown(ButtonId.Jump);
		hero.OnButtonDown(ButtonId.Attack);
		Engine.Step(0.02f);
		Assert.True(AttackSprite.animation.IsPlaying("white-ataque1"));
		Run(0.2f);
		Assert.True(Y > 1);
		Run(2);
		Click("JumpButton");
		Run(0.2f);
		Assert.True(Y > 1);
		// Clicking the pause button sets Time.timeScale to 0.
		Click("PauseButton");
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void SoundsPlayAtTheCameraAndStepsOneAtATime()
	{
		// "coin" must play sound0 at volume 0.7 on a "One shot audio" child of the main camera.
		SoundManager sm = level.GetSoundManager().GetComponent<SoundManager>();
		sm.Play("coin");
		GameObject shot = Camera.main.transform.Find("One shot audio").gameObject;
		Assert.Equal("sound0", shot.audio.clip.name);
		Assert.Equal(0.7f, shot.audio.volume);
		// Two whiteWalking calls back to back must log sound16 only once. 0.4 s later, the next
		// call must play sound15.
		sm.Play("whiteWalking");
		sm.Play("whiteWalking");
		Assert.Equal(1, Engine.log.Count(l => l == "AudioSource.Play sound16 on One shot audio"));
		Run(0.4f);
		sm.Play("whiteWalking");
		Assert.True(Logged("AudioSource.Play sound15"));

		// The offset of 12 must apply to the first PlayMusic(1). A second PlayMusic(1) starts at
		// 0, and PlayMusic(0) must leave the camera's music stopped.
		sm.SetPlayMusicOffset(12);
		sm.PlayMusic(1);
		Assert.Equal(12, Camera.main.audio.time);
		sm.PlayMusic(1);
		Assert.Equal(0, Camera.main.audio.time);
		sm.PlayMusic(0);
		Assert.False(Camera.main.audio.isPlaying);
	}
}
