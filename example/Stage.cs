/*
 * Builds stage 1-1 in code and registers it with Engine. Register stores the sound and level
 * prefabs under their paths and sets up two scene builders; Load, which must come after it, loads
 * the stage scene and steps three frames. That scene's builder only creates an InstantiateLevel
 * set to world 1 level 1. Every object is composed from Child, Box, Anim and SpriteChild, and
 * LevelPrefab wires the level manager, hero, HUD, menus, cameras, ground and the stage's objects.
 */
using System;
using UnityEngine;

/// <summary>
/// The host's part for stage 1-1: registers the assets and builds in code what the engine would
/// load from the scene and prefab files. Art is blank; each animation the scripts play is added
/// with a length and the end event the scripts wait for.
/// </summary>
public static class Stage
{
	public const string Scene = "nivel-01-01-empty";
	public const string Prefab = "levels/prefabs/nivel-01-01";
	public const string SoundPrefab = "audio/prefabs/nivel-01";

	/// <summary>Layers of the hero's attack areas and shots and of the enemies' attack and detect
	/// areas, which the project's collision matrix sets apart.</summary>
	public const int LayerHeroAttacks = 20, LayerEnemyAreas = 21;

	/// <summary>Registers the stage scene, its prefab and sounds, and the empty routing scene.</summary>
	public static void Register()
	{
		// With these two layers set apart, the hero's attack areas and shots get no contact with
		// the spider's attack and detect areas.
		Physics.IgnoreLayerCollision(LayerHeroAttacks, LayerEnemyAreas);
		Engine.RegisterAsset(SoundPrefab, SoundManagerPrefab());
		Engine.RegisterAsset(Prefab, LevelPrefab());
		// This builder does not create the level objects itself; it only places an
		// InstantiateLevel for world 1, level 1.
		Engine.RegisterScene(Scene, () =>
		{
			InstantiateLevel spawn = new GameObject("InstantiateLevel").AddComponent<InstantiateLevel>();
			spawn.world = 1;
			spawn.level = 1;
		});
		// The empty scene holds a single camera, tagged MainCamera, that carries EscenaVacia.
		Engine.RegisterScene(Constants.LEVEL_EMPTY, () =>
		{
			GameObject go = Camera("Main Camera", null);
			go.AddComponent<EscenaVacia>();
		});
	}

	/// <summary>Loads the stage the way the download scene leaves it and runs its first frame.</summary>
	public static void Load()
	{
		Application.LoadLevel(Scene);
		// This advances 0.06 seconds of game time in three steps before any command runs.
		for (int i = 0; i < 3; i++) Engine.Step(0.02f);
	}

	/// <summary>
	/// The position is local, so x, y and z are offsets from the parent; with a null parent the
	/// object is a root and the values are world coordinates.
	/// </summary>
	public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// States are read in triples of name (string), length (float) and end function (string or
	/// null). A length written as 1 instead of 1f fails the cast, and an incomplete last triple
	/// reads past the array. An Animation the object already has is reused, so later calls add to
	/// it.
	/// </summary>
	public static Animation Anim(GameObject go, params object[] states)
	{
		Animation anim = go.animation ?? go.AddComponent<Animation>();
		for (int i = 0; i < states.Length; i += 3)
		{
			AnimationClip clip = new AnimationClip { name = (string)states[i], length = (float)states[i + 1] };
			if (states[i + 2] != null)
				clip.AddEvent(new AnimationEvent { time = clip.length, functionName = (string)states[i + 2] });
			// Adding a state under a name that already exists replaces the earlier state.
			anim.AddClip(clip, clip.name);
		}
		return anim;
	}

	/// <summary>A child with a Sprite, a renderer and the given animation states.</summary>
	public static Sprite SpriteChild(GameObject parent, string name, params object[] states)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<Renderer>();
		Anim(go, states);
		return go.AddComponent<Sprite>();
	}

	public static BoxCollider Box(GameObject go, float w, float h, bool trigger = false, int layer = -1)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(w, h, 1);
		box.isTrigger = trigger;
		// The default layer of -1 leaves the object's layer as it is.
		if (layer >= 0) go.layer = layer;
		return box;
	}

	public static GameObject Camera(string name, GameObject parent)
	{
		// The z of -10 places the camera in front of the stage. The MainCamera tag is what lets
		// Camera.main find this camera.
		GameObject go = Child(parent, name, 0, 0, -10);
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.AddComponent<AudioListener>();
		go.AddComponent<AudioSource>();
		return go;
	}

	static GameObject SoundManagerPrefab()
	{
		GameObject go = new GameObject("SoundManager");
		SoundManager sm = go.AddComponent<SoundManager>();
		sm.sounds = new AudioClip[25];
		// This makes 25 clips of 0.5 seconds each, so valid sound indexes run from 0 to 24.
		for (int i = 0; i < sm.sounds.Length; i++) sm.sounds[i] = new AudioClip { name = "sound" + i, length = 0.5f };
		sm.musics = new[] { new AudioClip { name = "music1", length = 120 } };
		return go;
	}

	/// <summary>
	/// The 1x1 solid box is what receives the mouse. A button with reportTo sends OnButtonDown
	/// straight to that object; one without it sends the message up through its parents.
	/// </summary>
	static Boton Button(GameObject parent, string name, ButtonId id, float x, float y, Transform reportTo = null)
	{
		GameObject go = Child(parent, name, x, y);
		go.AddComponent<Renderer>();
		Box(go, 1, 1);
		Boton b = go.AddComponent<Boton>();
		b.id = id;
		b.texture1 = new Texture2D { name = name + "1" };
		b.texture2 = new Texture2D { name = name + "2" };
		b.reportTo = reportTo;
		return b;
	}

	static Mensaje Message(GameObject parent, string name, string prefix)
	{
		GameObject go = Child(parent, name, 0, 0, -4);
		go.AddComponent<Renderer>();
		// Each of the three message states, in (0.5 s), hold (1 s) and out (0.5 s), ends with
		// OnAnimEnd2.
		Anim(go, prefix + "-in", 0.5f, "OnAnimEnd2", prefix + "-hold", 1f, "OnAnimEnd2", prefix + "-out", 0.5f, "OnAnimEnd2");
		Mensaje m = go.AddComponent<Mensaje>();
		m.animIn = prefix + "-in";
		m.animHold = prefix + "-hold";
		m.animOut = prefix + "-out";
		return m;
	}

	static Item Item(GameObject parent, string name, Enums.Items kind, int coinId, float x)
	{
		// At y 0.5, the item's 0.5-unit trigger spans y 0.25 to 0.75, just above the ground's top
		// at 0.
		GameObject go = Child(parent, name, x, 0.5f);
		Box(go, 0.5f, 0.5f, true);
		Item item = go.AddComponent<Item>();
		item.item = kind;
		item.coinId = coinId;
		// Every item gets both the coin and the heart states, whatever its kind.
		item.sprite = SpriteChild(go, "Sprite", "item-moneda-idle", 1f, null, "item-moneda-dissapear", 0.3f, "OnEndAnim",
			"item-corazon-idle", 1f, null, "item-corazon-dissapear", 0.3f, "OnEndAnim");
		return item;
	}

	/// <summary>The stage prefab: the level manager with its HUD, menus and messages, the hero, the
	/// camera, the ground and the stage's objects. Ground runs from x -5 to 60 with its top at y 0.</summary>
	public static GameObject LevelPrefab()
	{
		GameObject root = new GameObject("nivel-01-01");

		// The level manager and its children.
		GameObject lmGo = Child(root, "LevelManager");
		lmGo.tag = "LevelManager";
		LevelManager lm = lmGo.AddComponent<LevelManager>();
		lm.world = 1;
		lm.stage = 1;
		// This uses the same constant the sound prefab was registered under, so the path matches.
		lm.soundPrefab = SoundPrefab;

		// The hero.
		GameObject hero = Child(root, "White", 0, 0.5f);
		hero.tag = "White";
		hero.layer = Constants.LayerPlayer;
		CharacterController cc = hero.AddComponent<CharacterController>();
		cc.radius = 0.3f;
		cc.height = 1;
		White white = hero.AddComponent<White>();
		white.sprite = SpriteChild(hero, "Sprite", "white-parado", 1f, null, "white-correr", 1f, null,
			"white-golpeado", 0.5f, null, "white-muere", 1f, "OnEndAnim");
		white.attackSprite = SpriteChild(hero, "AttackSprite", "white-ataque1", 0.3f, "OnEndAnim",
			"white-ataque2", 0.3f, "OnEndAnim", "white-ataque3", 0.3f, "OnEndAnim");
		white.powerSprite = SpriteChild(hero, "PowerSprite", "white-poder-disparo", 1f, null,
			"white-poder-salto", 1f, null, "white-poder-velocidad", 1f, null);
		// The two attack areas sit at x +0.6 and -0.6. The second starts with its collider turned
		// off.
		white.attackArea = AttackArea(hero, "AttackArea", 0.6f);
		white.attackArea2 = AttackArea(hero, "AttackArea2", -0.6f);
		white.attackArea2.collider.enabled = false;
		white.markerShoot = Child(hero, "MarkerShoot", 1.1f, 0.1f).transform;
		// The ground ray origins are 0.2 in front of and behind the centre, at -0.45: just above
		// the controller's bottom, which is at -0.5 local.
		white.groundRaycastFront = Child(hero, "GroundFront", 0.2f, -0.45f).transform;
		white.groundRaycastBack = Child(hero, "GroundBack", -0.2f, -0.45f).transform;
		white.jumpAnimation = new White.JumpAnimation { jumpFPS = 10, jumpFrameset = -1 };
		white.gravity = Constants.Gravity;
		white.runFriction = 20;
		white.shoot = ShotPrefab();

		// HUD, in front of the stage so that nothing there touches it.
		GameObject hudGo = Child(lmGo, "HUD", 0, 0, -5);
		HUD hud = hudGo.AddComponent<HUD>();
		hud.heart = new Material();
		hud.heartTextures = new[] { new Texture2D { name = "hearts1" }, new Texture2D { name = "hearts2" }, new Texture2D { name = "hearts3" } };
		hud.coinsStyle = new GUIStyle();
		hud.coins1 = Child(hudGo, "Coins1", 4, 3.5f).transform;
		hud.coins2 = Child(hudGo, "Coins2", 5, 3f).transform;
		hud.alignItemsLeft = new Transform[0];
		hud.alignItemsRight = new Transform[0];
		hud.alignReferenceAspectRatio = 4f / 3f;
		GameObject moveCam = Child(hudGo, "MoveCamera", 0, 0, 1);
		// This solid 6x4 box is on LayerMoveCamera and sits 1 behind the HUD, at world z -4.
		Box(moveCam, 6, 4, false, Constants.LayerMoveCamera);
		moveCam.AddComponent<MoveCamera>();
		hud.pauseButton = Button(hudGo, "PauseButton", ButtonId.Pause, 6, 4).transform;
		GameObject stick = Child(hudGo, "Joystick", -5.5f, -3);
		stick.AddComponent<Renderer>();
		Box(stick, 2, 2);
		// The stick's 2x2 box matches Joystick3D's default radius of 1, so a touch at the box's
		// edge gives an inputValue of length 1.
		white.joystick = stick.AddComponent<Joystick3D>();
		// The jump and attack buttons report to the hero. The pause, menu and confirm buttons have
		// no reportTo, so their OnButtonDown goes up through their parents.
		Button(hudGo, "JumpButton", ButtonId.Jump, 5.5f, -3, hero.transform);
		Button(hudGo, "AttackButton", ButtonId.Attack, 4, -3, hero.transform);
		lm.hud = hudGo.transform;

		// Pause menu, with its fader and exit confirmation.
		GameObject pause = Child(lmGo, "MenuPause", 0, 0, -6);
		// The pause menu's single state ends with OnAnimEnd2 after 0.3 seconds.
		Anim(pause, "pause-in", 0.3f, "OnAnimEnd2");
		pause.AddComponent<MenuPause>();
		GameObject pauseFader = Child(pause, "Fader", 0, 0, 0.5f);
		pauseFader.AddComponent<Renderer>();
		Box(pauseFader, 20, 20);
		Button(pause, "Resume", ButtonId.resume, 0, 1);
		Button(pause, "Restart", ButtonId.restart, 0, 0);
		Button(pause, "Exit", ButtonId.exit, 0, -1);
		GameObject confirm = Child(pause, "Confirm", 0, 0, -0.5f);
		MenuConfirm mc = confirm.AddComponent<MenuConfirm>();
		// pauseMode is set on the confirmation so that it belongs to the pause menu.
		mc.pauseMode = true;
		GameObject confirmFader = Child(confirm, "Fader", 0, 0, 0.2f);
		confirmFader.AddComponent<Renderer>();
		Box(confirmFader, 20, 20);
		Button(confirm, "Yes", ButtonId.Yes, -1, 0);
		Button(confirm, "No", ButtonId.No, 1, 0);
		pause.GetComponent<MenuPause>().confirm = confirm.transform;
		lm.pauseMenu = pause.transform;

		// Fader, with the Loading object it shows.
		GameObject fader = Child(lmGo, "Fader", 0, 0, -7);
		fader.AddComponent<Renderer>();
		// fade-in and fade-out each last 0.5 seconds and end with OnAnimEnd, not OnAnimEnd2.
		Anim(fader, "fade-in", 0.5f, "OnAnimEnd", "fade-out", 0.5f, "OnAnimEnd");
		fader.AddComponent<Fader>();
		lm.fader = fader.transform;
		GameObject loading = Child(lmGo, "Loading", 0, 0, -8);
		loading.AddComponent<Renderer>();
		Anim(loading, "loadingFade-Out", 0.5f, null);

		lm.mensajeWelcome = Message(lmGo, "MensajeWelcome", "welcome").transform;
		lm.mensajeCongratulations = Message(lmGo, "MensajeCongratulations", "congratulations").transform;

		// The fixed camera the HUD and menus are seen through, and the camera that follows the hero,
		// with the limits it keeps the view inside.
		Camera("HUD Camera", root);
		// This camera is not given the MainCamera tag, so inside the stage Camera.main finds the
		// HUD Camera. Joystick3D's ScreenToWorldPoint therefore works through the fixed camera.
		GameObject cam = Child(root, "Main Camera", 0, 0, -10);
		cam.AddComponent<Camera>();
		MainCamera mcam = cam.AddComponent<MainCamera>();
		mcam.target = white;
		mcam.moveCamera = moveCam.GetComponent<MoveCamera>();
		// The look limits sit at ±2 in x and +1/-1 in y from the camera; the move limits at ±3 in
		// x and +2/-3 in y.
		mcam.leftLookLimit = Child(cam, "LeftLook", -2, 0).transform;
		mcam.rightLookLimit = Child(cam, "RightLook", 2, 0).transform;
		mcam.topLookLimit = Child(cam, "TopLook", 0, 1).transform;
		mcam.bottomLookLimit = Child(cam, "BottomLook", 0, -1).transform;
		mcam.leftMoveLimit = Child(cam, "LeftMove", -3, 0).transform;
		mcam.rightMoveLimit = Child(cam, "RightMove", 3, 0).transform;
		mcam.topMoveLimit = Child(cam, "TopMove", 0, 2).transform;
		mcam.bottomMoveLimit = Child(cam, "BottomMove", 0, -3).transform;
		// The world limits run from x -5 to 60, matching the ground's ends, and from y -2 to 10.
		mcam.leftLimit = Child(root, "LeftLimit", -5, 0).transform;
		mcam.rightLimit = Child(root, "RightLimit", 60, 0).transform;
		mcam.topLimit = Child(root, "TopLimit", 0, 10).transform;
		mcam.bottomLimit = Child(root, "BottomLimit", 0, -2).transform;
		mcam.scrollPlanes = new MainCamera.ScrollPlane[0];

		// Frames shared by every sprite.
		GameObject frames = Child(root, "FramesObject");
		frames.tag = "FramesObject";
		FramesObject fo = frames.AddComponent<FramesObject>();
		fo.framesets = new FramesObject.Frameset[0];
		// This creates ten 64x64 frames, frame0 to frame9, and no framesets.
		fo.frames = new FramesObject.Frame[10];
		for (int i = 0; i < fo.frames.Length; i++)
			fo.frames[i] = new FramesObject.Frame { texture = new Texture2D { name = "frame" + i }, width = 64, height = 64 };

		// Ground.
		GameObject ground = Child(root, "Ground", 27.5f, -0.5f);
		Box(ground, 65, 1, false, Constants.LayerSolidPlatforms);

		// Coins, a heart and a speed power.
		Item(root, "Coin1", Enums.Items.Coin, 1, 3);
		Item(root, "Coin2", Enums.Items.Coin, 2, 4);
		Item(root, "Coin3", Enums.Items.Coin, 3, 5);
		Item(root, "Heart", Enums.Items.Life, 0, 7);
		GameObject power = Child(root, "PowerSpeed", 9, 0.5f);
		Box(power, 0.5f, 0.5f, true);
		Poder poder = power.AddComponent<Poder>();
		poder.power = Enums.Power.Speed;
		poder.sprite = SpriteChild(power, "Sprite", "poder-velocidad", 1f, null, "poder-salto", 1f, null, "poder-disparo", 1f, null);

		// A spider patrolling from x 12 to 15.
		Spider(root, 14);

		// A lever that opens the door ahead.
		Lever(root, "Switch", 20, Door(root, "Puerta", 22));

		// The end star.
		GameObject star = Child(root, "EndStar", 26, 0.75f);
		Box(star, 0.5f, 0.5f, true);
		EndStar es = star.AddComponent<EndStar>();
		es.sprite = SpriteChild(star, "Sprite", "estrella-final-idle", 1f, null, "estrella-final-dissapear", 0.5f, "OnEndAnim");
		return root;
	}

	/// <summary>A closed door three units high standing on the ground at x.</summary>
	public static Puerta Door(GameObject parent, string name, float x)
	{
		// A centre of y 1.5 with a height of 3 makes the door stand from y 0 to 3. It is on the
		// solid platform layer, like the ground.
		GameObject door = Child(parent, name, x, 1.5f);
		Box(door, 0.5f, 3, false, Constants.LayerSolidPlatforms);
		Anim(door, "puerta-desaparece", 0.5f, null);
		Puerta puerta = door.AddComponent<Puerta>();
		puerta.extraColliders = new Transform[0];
		return puerta;
	}

	/// <summary>A lever at x that opens its doors when hit.</summary>
	public static Switch Lever(GameObject parent, string name, float x, params Puerta[] doors)
	{
		GameObject lever = Child(parent, name, x, 0.5f);
		// The lever's trigger spans y 0 to 1, on LayerSwitches.
		Box(lever, 0.5f, 1, true, Constants.LayerSwitches);
		Switch sw = lever.AddComponent<Switch>();
		sw.sprite = SpriteChild(lever, "Sprite", "palanca-activar", 0.3f, "OnEndAnim", "palanca-desactivar", 0.3f, "OnEndAnim");
		sw.puertas = doors;
		return sw;
	}

	public static AttackArea AttackArea(GameObject owner, string name, float x)
	{
		GameObject go = Child(owner, name, x, 0);
		// The Rigidbody gives the trigger something to report contacts with, since Unity sends
		// trigger messages only when a Rigidbody is involved.
		Box(go, 0.6f, 0.8f, true, LayerHeroAttacks);
		go.AddComponent<Rigidbody>();
		return go.AddComponent<AttackArea>();
	}

	/// <summary>A spider at x walking between x-2 and x+1, chasing to x-4 and x+3.</summary>
	public static EnemigoArania Spider(GameObject parent, float x)
	{
		GameObject go = Child(parent, "Arania", x, 0.4f);
		CharacterController cc = go.AddComponent<CharacterController>();
		cc.radius = 0.4f;
		cc.height = 0.8f;
		EnemigoArania spider = go.AddComponent<EnemigoArania>();
		// These are plain named children at x -2, +1, -4 and +3 from the spider; nothing here
		// assigns them to its fields.
		Child(go, "LimInf", -2, 0);
		Child(go, "LimSup", 1, 0);
		Child(go, "LimInfMax", -4, 0);
		Child(go, "LimSupMax", 3, 0);
		spider.sprite = SpriteChild(go, "Sprite", "enemigo-arania-caminar", 1f, null, "enemigo-arania-stand", 1f, null,
			"enemigo-arania-atontado", 0.4f, "OnEndAnim", "enemigo-arania-morir", 0.4f, "OnEndAnim");
		GameObject area = Child(go, "AttackArea", 0, 0);
		// Both the attack area (1.2x0.6) and the detect area (5x2) use LayerEnemyAreas, so
		// Register keeps them from touching the hero's attack layer.
		Box(area, 1.2f, 0.6f, true, LayerEnemyAreas);
		spider.attackArea = area.AddComponent<AttackArea>();
		GameObject detect = Child(go, "DetectArea", 0, 0);
		Box(detect, 5, 2, true, LayerEnemyAreas);
		detect.AddComponent<DetectArea>();
		spider.forgetTime = 1;
		return spider;
	}

	public static GameObject ShotPrefab()
	{
		// The sparks are built first because the shot keeps a reference to them.
		GameObject sparks = new GameObject("Sparks");
		sparks.AddComponent<Renderer>();
		// This makes the sparks state the Animation's default clip, so it plays when an instance
		// starts and sends OnEndAnim after 0.2 seconds.
		Anim(sparks, "sparks", 0.2f, "OnEndAnim").clip = sparks.animation["sparks"].clip;
		sparks.AddComponent<Sprite>().dontAdjust = true;
		sparks.AddComponent<SparksFX>();
		Engine.MarkPrefab(sparks);
		GameObject shot = new GameObject("Disparo");
		Box(shot, 0.3f, 0.3f, true, LayerHeroAttacks);
		shot.AddComponent<Rigidbody>();
		Disparo d = shot.AddComponent<Disparo>();
		// The shot's speed is 8, and its flight state, at 0.5 seconds, has no end event.
		d.speed = 8;
		d.sparksFX = sparks;
		d.sprite = SpriteChild(shot, "Sprite", "disparo-vuela", 0.5f, null);
		Engine.MarkPrefab(shot);
		return shot;
	}
}
