/*
 * Tests that drive a loaded stage through the engine and check enemies, the boss, levers, doors,
 * boxes, moving platforms and level triggers by their positions, collider state, playing
 * animations and the engine's log of audio plays. The constructor gives each test a stage that has
 * already run for one second, and helpers build extra enemies, attack areas, shooters and triggers
 * as new objects. Time advances either with Run or with fixed 0.02 second Engine.Step calls, and
 * the state is sampled between steps. Sounds are checked by searching log lines for
 * "AudioSource.Play soundN".
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 14 to 19: enemies, boss, levers and doors, boxes, moving platforms, level events.</summary>
public class StageObjectTests : StageTest
{
	/// <summary>
	/// xUnit creates a new instance for every test, so each test starts from a freshly loaded stage
	/// that has been simulated for one second.
	/// </summary>
	public StageObjectTests()
	{
		LoadStage();
		Run(1);
	}

	/// <summary>
	/// Builds a named child of owner with a w by w box and an AttackArea. The component is returned
	/// so it can be assigned straight to an enemy's attack-area field.
	/// </summary>
	static AttackArea Area(GameObject owner, string name, float w)
	{
		GameObject go = Stage.Child(owner, name);
		Stage.Box(go, w, w, true);
		return go.AddComponent<AttackArea>();
	}

	/// <summary>
	/// Creates a root object at (x, y) with a CharacterController of radius 0.4 and height 0.8,
	/// which serves as the body of an enemy built in code.
	/// </summary>
	static GameObject Enemy(string name, float x, float y)
	{
		GameObject go = Stage.Child(null, name, x, y);
		CharacterController cc = go.AddComponent<CharacterController>();
		cc.radius = 0.4f;
		cc.height = 0.8f;
		return go;
	}

	/// <summary>
	/// Counts the log lines that contain text. A trailing space in a pattern such as "sound1 "
	/// stops it from also matching sound10 to sound19.
	/// </summary>
	static int Count(string text) { return Engine.log.Count(l => l.Contains(text)); }

	[Fact]
	public void TheSpiderPatrolsChasesIsStunnedAndDies()
	{
		Transform spider = Find("Arania").transform;
		float min = 99, max = -99;
		// 400 steps of 0.02 s give eight seconds of patrol, while the extremes of x are recorded.
		// The asserts then require the turning points to lie near 12 and 15.
		for (int i = 0; i < 400; i++)
		{
			Engine.Step(0.02f);
			min = System.Math.Min(min, spider.position.x);
			max = System.Math.Max(max, spider.position.x);
		}
		Assert.True(max >= 14.9f && max < 15.2f);
		Assert.True(min <= 12.1f && min > 11.8f);

		// The hero stands 2.2 units to the spider's left. After 0.2 s to react, the spider must
		// cover more than 0.6 units in 0.3 s, which means chasing at over 2 units per second.
		PutHero(spider.position.x - 2.2f);
		Run(0.2f);
		float x = spider.position.x;
		Run(0.3f);
		Assert.True(x - spider.position.x > 0.6f);
		// The hero is moved far off and 1.5 s pass before the hits start.
		PutHero(-3);
		Run(1.5f);

		Sprite sprite = spider.GetComponent<EnemigoArania>().sprite;
		// The hits come 0.6 s apart. The first two play the stunned animation and the third plays
		// the death animation, after which the object is gone.
		for (int hit = 0; hit < 3; hit++)
		{
			spider.SendMessage("OnAttackHit", new Structs.AttackHit());
			Run(0.1f);
			Assert.True(sprite.animation.IsPlaying(hit < 2 ? "enemigo-arania-atontado" : "enemigo-arania-morir"));
			Run(0.5f);
		}
		Assert.Null(Find("Arania"));
	}

	[Fact]
	public void TheJumperHopsItsSeriesAndTurns()
	{
		GameObject go = Enemy("Saltador", 30, 0.4f);
		EnemigoSaltador jumper = go.AddComponent<EnemigoSaltador>();
		jumper.sprite = Stage.SpriteChild(go, "Sprite", "enemigo-saltador-parado", 1f, null, "enemigo-saltador-saltar", 0.5f, null);
		jumper.attackArea = Area(go, "AttackArea", 0.6f);
		jumper.standTime = 1;
		jumper.moveSpeed = 2;
		float top = 0;
		// 150 steps cover three seconds with standTime 1. The jumper must rise above 1.5, end left
		// of its start, show a flipped texture (scale x of -1) and play sound1 at least three
		// times.
		for (int i = 0; i < 150; i++)
		{
			Engine.Step(0.02f);
			top = System.Math.Max(top, go.transform.position.y);
		}
		Assert.True(top > 1.5f);
		Assert.True(go.transform.position.x < 30);
		Assert.Equal(-1, jumper.sprite.renderer.material.GetTextureScale("_MainTex").x);
		Assert.True(Count("AudioSource.Play sound1 ") >= 3);
	}

	/// <summary>
	/// The shooter stands at x 35, with patrol limits at offsets of -2 and +2, a shot marker 0.5
	/// ahead and an 8 by 2 detect area. It fires bursts of three shots, and each shot lives 0.5 s.
	/// </summary>
	static EnemigoDisparador Shooter()
	{
		GameObject go = Enemy("Disparador", 35, 0.4f);
		EnemigoDisparador shooter = go.AddComponent<EnemigoDisparador>();
		shooter.sprite = Stage.SpriteChild(go, "Sprite", "enemigo-disparador-mover", 1f, null, "enemigo-disparador-parado", 1f, null, "enemigo-disparador-dispara", 0.2f, null,
			"enemigo-disparador-golpeado", 0.3f, null);
		shooter.attackArea = Area(go, "AttackArea", 0.6f);
		shooter.limiteIzquierda = Stage.Child(go, "LimIzq", -2, 0).transform;
		shooter.limiteDerecha = Stage.Child(go, "LimDer", 2, 0).transform;
		shooter.markerShoot = Stage.Child(go, "Marker", 0.5f, 0).transform;
		shooter.shoot = Stage.ShotPrefab();
		shooter.shootsInARow = 3;
		GameObject detect = Stage.Child(go, "DetectArea");
		Stage.Box(detect, 8, 2, true);
		detect.AddComponent<DetectArea>();
		shooter.shoot.GetComponent<Disparo>().lifeTime = 0.5f;
		return shooter;
	}

	/// <summary>
	/// Runs seconds / 0.02 steps; four seconds, for example, gives 200 steps. After each step it
	/// looks up a shot clone by name and records each Disparo once, in the order it was first seen.
	/// </summary>
	static System.Collections.Generic.List<Disparo> Shots(float seconds)
	{
		var shots = new System.Collections.Generic.List<Disparo>();
		for (int i = 0; i < seconds / 0.02f; i++)
		{
			Engine.Step(0.02f);
			GameObject shot = Find("Disparo(Clone)");
			if (shot && !shots.Contains(shot.GetComponent<Disparo>())) shots.Add(shot.GetComponent<Disparo>());
		}
		return shots;
	}

	[Fact]
	public void TheShooterFiresABurstThatAlternatesSides()
	{
		Shooter();
		PutHero(38, 3);
		// With the hero at (38, 3), the first three shots found must face right, left and right.
		Assert.Equal(new[] { Enums.Facing.RIGHT, Enums.Facing.LEFT, Enums.Facing.RIGHT }, Shots(4).Select(d => d.facing).Take(3));
	}

	[Fact]
	public void TheShooterTakesAHitSeenWithTheHeroAndFiresAtHimFromAnEdge()
	{
		EnemigoDisparador shooter = Shooter();
		// The hero is first seen at 33, then moved to 38.5 just before a left-facing hit, which
		// must start the hit animation within one step.
		PutHero(33);
		Run(0.2f);
		PutHero(38.5f);
		shooter.SendMessage("OnAttackHit", new Structs.AttackHit { facing = Enums.Facing.LEFT });
		Engine.Step(0.02f);
		Assert.True(shooter.sprite.animation.IsPlaying("enemigo-disparador-golpeado"));

		// With the hero back at 33, no shot may appear after 1.2 s and the shooter must be
		// standing. Once the hero is at 38.5, the first shot within 1.5 s must face right, toward
		// him.
		PutHero(33);
		Run(1.2f);
		Assert.Empty(Shots(0.1f));
		Assert.True(shooter.sprite.animation.IsPlaying("enemigo-disparador-parado"));
		PutHero(38.5f);
		Assert.Equal(Enums.Facing.RIGHT, Shots(1.5f).First().facing);
	}

	[Fact]
	public void TheFlyerMovesOnlyNearTheHero()
	{
		GameObject go = Enemy("Volador", 40, 3);
		EnemigoVolador flyer = go.AddComponent<EnemigoVolador>();
		flyer.sprite = Stage.SpriteChild(go, "Sprite", "enemigo-volador-patrulla", 1f, null);
		flyer.attackArea = Area(go, "AttackArea", 0.6f);
		// The limits are offsets around the flyer at (40, 3). With the hero far away the flyer
		// stays hidden and does not move. Near the hero it shows itself and moves up and to the
		// right.
		Stage.Child(go, "LimInf", -2, -1);
		Stage.Child(go, "LimSup", 2, 1);
		Run(1);
		Assert.False(flyer.sprite.renderer.enabled);
		Assert.Equal(40, go.transform.position.x);
		PutHero(36, 3);
		Run(1);
		Assert.True(flyer.sprite.renderer.enabled);
		Assert.True(go.transform.position.x > 40.3f && go.transform.position.y > 3.1f);
	}

	[Fact]
	public void TheBossPatrolsChargesIsHitOnlyWhilePatrollingAndDies()
	{
		GameObject battleGo = Stage.Child(null, "FinalBattle", 40, 0);
		GameObject bossGo = Stage.Child(battleGo, "Boss", 0, 2);
		bossGo.AddComponent<CapsuleCollider>();
		FinalBoss boss = bossGo.AddComponent<FinalBoss>();
		boss.sprite = Stage.SpriteChild(bossGo, "Sprite", "finalboss-volando", 1f, null, "finalboss-melee-preparar", 0.3f, "OnEndAnim",
			"finalboss-melee-ataque", 1f, "OnEndAnim", "finalboss-golpeado", 0.3f, "OnEndAnim", "finalboss-muerte-1", 1f, null, "finalboss-muerte-2", 0.5f, "OnEndAnim");
		boss.attackArea = Area(bossGo, "Attack", 1);
		boss.bodyAttackArea = Area(bossGo, "Body", 1);
		boss.hits = 1;
		boss.moveSpeed = 5;
		boss.soundDie = "finalboss-muere";
		FinalBattle battle = battleGo.AddComponent<FinalBattle>();
		battle.boss = boss;
		battle.white = hero;
		// Patrol points lie at x 37 and 43 (offsets of -3 and +3 from the battle at 40). The die
		// point is at (40, 1), and hits = 1 means a single landed hit is enough.
		battle.patrolPoint1 = Stage.Child(battleGo, "P1", -3, 2).transform;
		battle.patrolPoint2 = Stage.Child(battleGo, "P2", 3, 2).transform;
		battle.meleePoint = Stage.Child(battleGo, "Melee").transform;
		battle.diePoint = Stage.Child(battleGo, "Die", 0, 1).transform;
		battle.patrolRepeats = battle.patrolRepeatsMax = 1;
		battle.meleeRepeats = 1;
		battle.triggerDied = Trigger(-50, true);
		battle.triggerDied.playSound = "level-end";
		PutHero(45);

		// After 1.5 s the boss must have reached the first patrol point with its collider on, and
		// 2.5 s later it must be at the second.
		Run(1.5f);
		Assert.Equal(37, bossGo.transform.position.x, 1);
		Assert.True(bossGo.collider.enabled);
		Run(2.5f);
		Assert.Equal(43, bossGo.transform.position.x, 1);
		bool charged = false;
		// Steps for up to six seconds until the boss has charged and its collider is back on. When
		// the boss comes within 0.3 of (45, 0.5), its collider must be off, so it cannot be hit
		// mid-charge.
		for (int i = 0; i < 300 && !(charged && bossGo.collider.enabled); i++)
		{
			Engine.Step(0.02f);
			if (!charged && Vector3.Distance(bossGo.transform.position, new Vector3(45, 0.5f, 0)) < 0.3f)
			{
				charged = true;
				Assert.False(bossGo.collider.enabled);
			}
		}
		Assert.True(charged && bossGo.collider.enabled);
		// Hits the boss whenever its collider is enabled, for up to 1000 steps (20 s), until
		// sound24 is logged. The boss must end exactly on the die point.
		for (int i = 0; i < 1000 && !Logged("AudioSource.Play sound24"); i++)
		{
			if (bossGo.collider.enabled) bossGo.SendMessage("OnAttackHit", new Structs.AttackHit());
			Engine.Step(0.02f);
		}
		Assert.Equal(new Vector3(40, 1, 0), bossGo.transform.position);
		Assert.True(Logged("AudioSource.Play sound22"));
		Assert.True(Logged("AudioSource.Play sound24"));
	}

	[Fact]
	public void LeversOpenAndCloseDoors()
	{
		// The door starts closed, with its collider enabled. One hit opens it, and a second hit on
		// the non-reversible lever leaves it open.
		GameObject door = Find("Puerta");
		Switch lever = Find("Switch").GetComponent<Switch>();
		Assert.True(door.collider.enabled);
		lever.OnAttackHit(new Structs.AttackHit());
		Run(0.5f);
		Assert.False(door.collider.enabled);
		lever.OnAttackHit(new Structs.AttackHit());
		Run(0.5f);
		Assert.False(door.collider.enabled);

		// Once the lever is reversible, the next hit closes the door again.
		lever.reversible = true;
		lever.OnAttackHit(new Structs.AttackHit());
		Run(0.5f);
		Assert.True(door.collider.enabled);

		// The second door starts opened, and its lever has the closeDoors action. A hit closes the
		// door, and after the lever is made reversible another hit reopens it.
		Puerta p2 = Stage.Door(null, "Puerta2", 30);
		p2.initialState = Puerta.InitialState.opened;
		GameObject door2 = p2.gameObject;
		Switch s2 = Stage.Lever(null, "Closer", 29, p2);
		s2.action = Switch.Action.closeDoors;
		Run(0.1f);
		Assert.False(door2.collider.enabled);
		s2.OnAttackHit(new Structs.AttackHit());
		Run(0.5f);
		Assert.True(door2.collider.enabled);
		s2.reversible = true;
		s2.OnAttackHit(new Structs.AttackHit());
		Run(0.5f);
		Assert.False(door2.collider.enabled);
	}

	[Fact]
	public void ACombinationLockOpensOnlyOnItsCombination()
	{
		Puerta door = Find("Puerta").GetComponent<Puerta>();
		CombinationLock lockGo = Stage.Child(null, "Lock").AddComponent<CombinationLock>();
		lockGo.targetCombination = new[] { true, false };
		lockGo.puertas = new[] { door };
		Switch lever = Find("Switch").GetComponent<Switch>();
		// The lever is detached from its doors and feeds the lock instead, so the door only
		// changes through the lock. The first hit must open it and the second must close it again.
		lever.puertas = new Puerta[0];
		lever.combinationLock = lockGo;
		lever.reversible = true;
		Run(0.1f);
		Assert.True(door.collider.enabled);
		lever.OnAttackHit(new Structs.AttackHit());
		Run(0.5f);
		Assert.False(door.collider.enabled);
		lever.OnAttackHit(new Structs.AttackHit());
		Run(0.5f);
		Assert.True(door.collider.enabled);
	}

	[Fact]
	public void TheDoorCheatKeepsDoorsOpen()
	{
		// The flags are static, so the finally block resets them to keep them from affecting other
		// tests. With both flags set, Close must leave the door's collider disabled.
		Flags.enableCheats = Flags.traverseDoors = true;
		try
		{
			Puerta door = Find("Puerta").GetComponent<Puerta>();
			door.Close();
			Run(0.1f);
			Assert.False(door.collider.enabled);
		}
		finally { Flags.enableCheats = Flags.traverseDoors = false; }
	}

	[Fact]
	public void ABoxHitFarFromItsSpawnComesBack()
	{
		// A hit at the spawn point does not make the crate vanish. Moved five units away, the same
		// hit plays the disappear animation, and 0.5 s later the crate is back at x 30 playing the
		// appear animation.
		Box box = Crate(30);
		GameObject go = box.gameObject;
		Run(0.1f);
		box.OnAttackHit(new Structs.AttackHit());
		Run(0.1f);
		Assert.False(box.sprite.animation.IsPlaying("box-dissapear"));
		go.transform.position = new Vector3(35, 0.2f, 0);
		box.OnAttackHit(new Structs.AttackHit());
		Run(0.1f);
		Assert.True(box.sprite.animation.IsPlaying("box-dissapear"));
		Run(0.5f);
		Assert.Equal(30, go.transform.position.x, 2);
		Assert.True(box.sprite.animation.IsPlaying("box-appear"));
	}

	[Fact]
	public void PlatformsShuttleWaitForATouchAndFollowPaths()
	{
		GameObject go = Stage.Child(null, "Plataforma", 40, 3);
		PlataformaMovil pm = go.AddComponent<PlataformaMovil>();
		pm.point1 = Stage.Child(null, "P1", 40, 3).transform;
		pm.point2 = Stage.Child(null, "P2", 44, 3).transform;
		// A phase of 0.5 between x 40 and 44 holds the platform at 42 while it waits for a touch.
		// After the touch, speed 2 for 0.5 s brings it to 43, and two more seconds must take it
		// past the end and back below 43.
		pm.phase = 0.5f;
		pm.speed = 2;
		pm.waitForTouch = true;
		Run(1);
		Assert.Equal(42, go.transform.position.x, 2);
		go.SendMessage("OnTriggerEnter2", hero.collider);
		Run(0.5f);
		Assert.Equal(43, go.transform.position.x, 0);
		Run(2);
		Assert.True(go.transform.position.x < 43);

		// Lifts waiting for the hero, who drops onto each: from 3.61 a step ends on the top within
		// rounding; from 3.5 it ends just above, and the lift then rises into his feet.
		float[] drops = { 3.61f, 3.5f };
		// Each lift is a 2 by 0.3 box on the moving-platform layer, with a reporting trigger on
		// top at offset 0.25. After two seconds the lift must be above 2, and the hero must ride
		// 0.65 above its origin, within 0.05.
		for (int i = 0; i < drops.Length; i++)
		{
			float at = 30 + 4 * i;
			GameObject lift = Stage.Child(null, "Lift", at, 0.8f);
			Stage.Box(lift, 2, 0.3f, false, Constants.LayerMovingPlatforms);
			Stage.Box(Stage.Child(lift, "Top", 0, 0.25f), 2, 0.2f, true).gameObject.AddComponent<ReportTrigger>();
			PlataformaMovil up = lift.AddComponent<PlataformaMovil>();
			up.type = PlataformaMovil.PlatformType.vertical;
			up.point1 = Stage.Child(null, "L1", at, 0.8f).transform;
			up.point2 = Stage.Child(null, "L2", at, 5).transform;
			up.waitForTouch = true;
			Engine.Step(0.02f);
			PutHero(at + 0.5f, drops[i]);
			Run(2);
			Assert.True(lift.transform.position.y > 2);
			Assert.Equal(lift.transform.position.y + 0.65f, hero.transform.position.y, 0.05);
		}

		GameObject path = Stage.Child(null, "Path", 50, 3);
		FollowPath fp = path.AddComponent<FollowPath>();
		Waypoint w1 = Stage.Child(null, "W1", 50, 3).AddComponent<Waypoint>();
		Waypoint w2 = Stage.Child(null, "W2", 52, 3).AddComponent<Waypoint>();
		Waypoint w3 = Stage.Child(null, "W3", 52, 6).AddComponent<Waypoint>();
		w1.next = w2;
		w2.next = w3;
		fp.firstWaypoint = w1;
		// With autoStart off, the path does not move until OnTouched2. The route then runs (50, 3)
		// to (52, 3) to (52, 6) at speed 4.
		fp.autoStart = false;
		fp.speed = 4;
		Run(0.5f);
		Assert.Equal(50, path.transform.position.x);
		path.SendMessage("OnTouched2");
		Run(0.3f);
		Assert.True(path.transform.position.x > 50.5f);
		GameObject slow = Stage.Child(null, "Slow");
		slow.tag = "VerySlowMovingPlatform";
		Stage.Box(slow, 1, 1, true);
		// While the path stays in a trigger tagged VerySlowMovingPlatform, 0.2 s must move it
		// exactly 0.2 times verySlowSpeed. Three more seconds must bring it exactly to the last
		// waypoint.
		path.SendMessage("OnTriggerStay2", slow.collider);
		float x = path.transform.position.x;
		Run(0.2f);
		Assert.Equal(x + 0.2f * fp.verySlowSpeed, path.transform.position.x, 2);
		Run(3);
		Assert.Equal(new Vector3(52, 6, 0), path.transform.position);
		path.SendMessage("Stop");

		GameObject wheel = Stage.Child(null, "Rueda", 60, 3);
		RuedaDentadaGigante rueda = wheel.AddComponent<RuedaDentadaGigante>();
		rueda.white = hero.transform;
		rueda.tipo = RuedaDentadaGigante.Tipo.vertical;
		// The wheel waits for its trigger. Once triggered, it matches the hero's x, and after Stop
		// it no longer follows him to x 5.
		rueda.waitForTrigger = true;
		Run(0.1f);
		Assert.Equal(60, wheel.transform.position.x);
		wheel.SendMessage("OnTriggerEnter2", hero.collider);
		Run(0.1f);
		Assert.Equal(hero.transform.position.x, wheel.transform.position.x);
		wheel.SendMessage("Stop");
		PutHero(5);
		Run(0.1f);
		Assert.NotEqual(5, wheel.transform.position.x);
	}

	/// <summary>
	/// Places a 1 by 3 trigger at (x, 1) with empty door and enable lists. The once flag decides
	/// whether it fires on every entry.
	/// </summary>
	TriggerAction Trigger(float x, bool once)
	{
		GameObject go = Stage.Child(null, "Trigger", x, 1);
		Stage.Box(go, 1, 3, true);
		TriggerAction t = go.AddComponent<TriggerAction>();
		t.closeDoors = t.openDoors = t.disable = t.enable = new Transform[0];
		t.once = once;
		t.playSound = "palanca";
		return t;
	}

	[Fact]
	public void TriggerActionsFireOnEntryOnceOrEveryTime()
	{
		TriggerAction again = Trigger(-3, false);
		TriggerAction chained = Trigger(50, true);
		chained.freezeWhite = true;
		again.chainedAction = chained;
		again.openDoors = new[] { Find("Puerta").transform };
		again.disable = new[] { Find("Coin1").transform };
		again.playMusic = 1;
		again.musicOffset = 5;
		again.delay = 0.5f;
		TriggerAction once = Trigger(-1, true);
		// Each pass enters the repeating trigger at -3, then the once trigger at -1, then leaves
		// at 2. On the first pass the coin still exists after 0.2 s because the 0.5 s delay has
		// not elapsed.
		for (int pass = 0; pass < 2; pass++)
		{
			PutHero(-3);
			Run(0.2f);
			Assert.True(Find("Coin1") || pass > 0);
			Run(0.5f);
			PutHero(-1);
			Run(0.2f);
			PutHero(2);
			Run(0.2f);
		}
		// The expected count of 2 + 1 + 1 matches the repeating trigger firing on both passes and
		// each once trigger firing a single time. The chained trigger froze the hero, so holding
		// right for one second leaves him at x 2.
		Assert.Equal(2 + 1 + 1, Count("AudioSource.Play sound7 "));
		Assert.Null(Find("Coin1"));
		Assert.False(Find("Puerta").collider.enabled);
		Assert.Equal(5, Camera.main.audio.time, 0);
		Hold(KeyCode.RightArrow, 1);
		Assert.Equal(2, hero.transform.position.x, 1);
	}

	[Fact]
	public void ObjectActionsPopUpsStarsAndDecorations()
	{
		GameObject trigger = Stage.Child(null, "ObjectAction");
		TriggerObjectAction toa = trigger.AddComponent<TriggerObjectAction>();
		toa.action = TriggerObjectAction.Action.sendMessage;
		toa.param = "Freeze";
		toa.objs = new[] { hero.transform };
		// Sending Freeze to the hero through the trigger must stop him from moving when right is
		// held.
		trigger.SendMessage("OnTriggerEnter2", hero.collider);
		Run(0.1f);
		Hold(KeyCode.RightArrow, 1);
		Assert.Equal(0, hero.transform.position.x, 1);

		GameObject popup = Stage.Child(null, "PopUp", 10, 1);
		Stage.Anim(popup, "FadeIN", 0.3f, null, "FadeOUT", 0.3f, null);
		TriggerPopUp tp = popup.AddComponent<TriggerPopUp>();
		// After the 0.5 s ready wait, entering must play FadeOUT and leaving must play FadeIN. A
		// popup with forMobileVersion false is removed within 0.1 s.
		tp.waitBeforeReadyTime = 0.5f;
		Run(1);
		popup.SendMessage("OnTriggerEnter", hero.collider);
		Run(0.1f);
		Assert.True(popup.animation.IsPlaying("FadeOUT"));
		popup.SendMessage("OnTriggerExit", hero.collider);
		Run(0.1f);
		Assert.True(popup.animation.IsPlaying("FadeIN"));
		GameObject pcOnly = Stage.Child(null, "PcPopUp");
		pcOnly.AddComponent<TriggerPopUp>().forMobileVersion = false;
		Run(0.1f);
		Assert.Null(Find("PcPopUp"));

		GameObject star = Stage.Child(null, "HappyStar");
		Stage.Anim(star, "happy", 2f, null);
		HappyStar hs = star.AddComponent<HappyStar>();
		hs.animations = new[] { "happy" };
		hs.position = star.transform;
		GameObject deco = Stage.Child(null, "Deco", -3, 0);
		Decorative d = deco.AddComponent<Decorative>();
		d.frameId = Decorative.FrameId.M01_flor1;
		Sprite decoSprite = Stage.SpriteChild(deco, "Sprite");
		GameObject look = Stage.Child(null, "Look", -3, 1);
		look.AddComponent<Renderer>();
		look.AddComponent<LookToWhite>();
		Engine.Step(0.02f);
		// After one step the star's animation time must differ from the step length, and the
		// decoration's sprite must show its frame id. On the next step the look object's texture
		// scale x must be 1.
		Assert.True(star.animation.IsPlaying("happy"));
		Assert.NotEqual(0.02f, star.animation["happy"].time, 3);
		Assert.Equal((int)Decorative.FrameId.M01_flor1, (int)decoSprite.frame);
		Engine.Step(0.02f);
		Assert.Equal(1, look.renderer.material.mainTextureScale.x);
	}
}
