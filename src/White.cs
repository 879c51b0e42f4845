/*
 * Runs the player character frame by frame. Update gathers keyboard, joystick and button requests
 * and casts two short downward rays for ground. It then advances the movement state machine in
 * UpdateMoveState, followed by the attack combo, invulnerability blinking, power timers and
 * facing. Finally it moves the CharacterController by the sum of run/jump, slope-slide and push
 * velocities. Most changes are two-phase: code writes a next* field, and a later block compares it
 * with the current value, runs exit and entry work once, and copies it over. Collision, trigger
 * and message callbacks only set fields that Update reads on a later pass, and request flags are
 * cleared at the end of Update.
 */
using UnityEngine;
using System.Collections;

public class White : MonoBehaviour
{
	/// <summary>
	/// Hitted covers both the knockback and the death sequence; isDead tells the two apart inside
	/// UpdateMoveState.
	/// </summary>
	private enum MoveState { Stand, Run, OnAir, Hitted }
	private enum FacingState { LEFT = 0, RIGHT }
	/// <summary>
	/// A continued combo steps Attack1, Attack2, Attack3 and then wraps back to Attack1.
	/// </summary>
	private enum AttackState { Idle, Attack1, Attack2, Attack3 }

	/// <summary>
	/// Main body sprite. Its renderer and attackSprite's are swapped through visibleSprite so only
	/// one of them shows.
	/// </summary>
	public Sprite sprite;
	private CharacterController controller;
	/// <summary>
	/// moveState only changes inside UpdateMoveState's transition block, after nextMoveState has
	/// been chosen for the frame.
	/// </summary>
	private MoveState moveState;
	private MoveState nextMoveState;
	private FacingState facing;
	private FacingState nextFacing;
	/// <summary>
	/// speedX is a magnitude; the direction comes from facingSign in Update. A negative value, as
	/// set on being hit, therefore moves against the facing direction.
	/// </summary>
	private float speedX;
	private float speedY;

	// Saltos.
	public float jumpSpeed = 10.0f;
	/// <summary>
	/// While OnAir, landing is not checked until jumpTimer reaches this time, so rays still
	/// touching the ground at takeoff cannot end a jump at once.
	/// </summary>
	public float jumpMinTime = 0.1f;
	private float jumpTimer;
	public float gravity = -10.0f;

	// Joystick.
	public Joystick3D joystick;

	// Estado interno.
	private bool wantsJump;
	private bool wantsLeft;
	private bool wantsRight;
	private bool wantsAttack;

	// Más animaciones.
	private AttackState attackState;
	private AttackState nextAttackState;
	public Sprite attackSprite;
	/// <summary>
	/// Set by SpriteEndAnim when the attack animation finishes, and cleared when the combo step
	/// that consumed it is decided.
	/// </summary>
	private bool attackSpriteEnd;
	public AttackArea attackArea;

	// Eventos.
	public float hittedSpeedY;
	public float hittedSpeedX = 2;
	public float hittedTime = 1;
	/// <summary>
	/// Counts down the knockback; when it would reach zero the state goes to OnAir with
	/// invulnerability.
	/// </summary>
	private float hittedTimer;
	public int hits = 3;
	public int hitsLeft;
	private bool isDead;
	/// <summary>
	/// Set by SpriteEndAnim for the main sprite and cleared at the end of every UpdateMoveState, so
	/// it only reports an animation end since the last call.
	/// </summary>
	private bool spriteEnd;

	// Invulnerable.
	private bool invulnerable;
	private bool nextInvulnerable;
	public float invulnerableTime = 3;
	/// <summary>
	/// Counts down the invulnerable period started on leaving Hitted.
	/// </summary>
	private float invulnerableTimer;
	public float blinkTime = 0.01f;
	/// <summary>
	/// Time left until the next visibility toggle while invulnerable.
	/// </summary>
	private float blinkTimer;

	// Poderes.
	public Sprite powerSprite;
	private Enums.Power power;
	/// <summary>
	/// OnPower writes here; Update applies the change, running the exit of the old power and the
	/// entry of the new one.
	/// </summary>
	private Enums.Power nextPower;
	public float powerTime = 8;
	private float powerTimer;
	/// <summary>
	/// Read by GetMaxRunSpeed and GetJumpSpeed to switch to the power speeds.
	/// </summary>
	private bool powerRun;
	private bool powerJump;

	// Items.
	public int coins = 0;

	// Disparo.
	public Transform markerShoot;
	/// <summary>
	/// Overwritten in Start with the marker's local x, which is mirrored when facing left.
	/// </summary>
	public float markerShootOffsetX;
	public GameObject shoot;

	// Movimiento en plataformas.
	private Transform movingPlatform;
	private Transform lastMovingPlatform;
	/// <summary>
	/// Platform position from the previous frame, used to tell which way a big moving platform is
	/// travelling.
	/// </summary>
	private Vector3 mpLastPosition;
	private Vector3 platformLocalPoint;
	private Vector3 platformGlobalPoint;
	/// <summary>
	/// Positive while the trigger named FixBug85 keeps refreshing it; during that time right input
	/// and platform carrying are suppressed.
	/// </summary>
	private float fixBug85;

	// Detectar mirada.
	public float lookTime = 1;
	/// <summary>
	/// Each look timer is active while positive. Triggers and big moving platforms reset it to
	/// lookTime, and Update keeps decreasing it.
	/// </summary>
	private float lookDownTimer;
	private float lookLeftTimer;
	private float lookRightTimer;

	// Raycast para detectar el suelo.
	public Transform groundRaycastFront;
	public Transform groundRaycastBack;
	public float groundRaycastDistance = 0.2f;
	/// <summary>
	/// Local x offsets for right facing, captured in Start; left facing uses their negation.
	/// </summary>
	private float groundRaycastFrontOffsetX;
	private float groundRaycastBackOffsetX;
	/// <summary>
	/// Results of the front and back rays. Either one, or the controller's own flag, counts as
	/// grounded.
	/// </summary>
	private bool isGroundedFront;
	private bool isGroundedBack;
	private bool controllerIsGrounded;

	// Referencia al level manager.
	private LevelManager levelManager;

	// Matar instantaneamente.
	public bool instantKill;
	/// <summary>
	/// Forces the transition block to run even when the state is unchanged, which is how an instant
	/// kill re-enters Hitted.
	/// </summary>
	public bool forceMoveStateChange;

	// Deslizarse.
	private Vector3 slideSpeedVector;
	public float slideSpeed = 2.5f;
	public float slideLimitAngle = 60;

	// Animación en el salto.
	[System.Serializable]
		public class JumpAnimation
		{
			/// <summary>
			/// Frame indices within jumpFrameset for rising, falling and the four frames around the
			/// top of the arc.
			/// </summary>
			public int jumpFrameset;
			public int jumpFPS;
			public int jumpFrameUp1;
			public int jumpFrameUp2;
			public int jumpFrameTop1;
			public int jumpFrameTop2;
			public int jumpFrameTop3;
			public int jumpFrameTop4;
			public int jumpFrameDown1;
			public int jumpFrameDown2;
			/// <summary>
			/// Time since entering OnAir; it drives the two-frame alternation at jumpFPS.
			/// </summary>
			public float timer;
		}

	public JumpAnimation jumpAnimation;
	public float jumpAnimationTimer;
	/// <summary>
	/// When |speedY| / jump speed is at or below this fraction during a real jump, the top-of-arc
	/// frames are used instead.
	/// </summary>
	public float jumpTopPercent = 0.2f;
	/// <summary>
	/// True when OnAir was entered by jumping, false when walking off an edge; only jumps show the
	/// top-of-arc frames.
	/// </summary>
	public bool isJump;

	// Dibujar sprite.
	private Sprite visibleSprite;
	private Sprite nextVisibleSprite;

	// Contra techo.
	private bool hittedCeiling;
	private bool hasHittedCeiling;

	// Attack.
	private bool continueCombo;
	/// <summary>
	/// Set when entering Hitted, so any running attack goes back to Idle in the same Update.
	/// </summary>
	private bool cancelAttack;
	public AttackArea attackArea2;

	// Empujar objetos.
	private Vector3 groundNormal;
	private Vector3 groundSlide;
	/// <summary>
	/// Angles in degrees, compared through their sines with the ground normal's components.
	/// </summary>
	public float pushInAngle = 10;
	public float pushOutAngle = 30;
	public float pushSpeed = 2.0f;
	public float pushOutSpeed = 20;
	public bool disablePush;
	private Vector3 pushSpeedVector;

	// Congelar.
	private bool frozen;
	/// <summary>
	/// Freeze sets the request, and Update latches it into frozen, which blanks all input and makes
	/// OnAttackHit ignore hits.
	/// </summary>
	private bool freeze;

	// Mover a plataforma.
	private bool moveToPlatformTop;
	public float moveToPlatformTopTolerance = 0.2f;
	private Transform platform;

	// Mirar abajo.
	private bool wantsLookDown;
	private bool lookDown;
	private MoveCamera moveCamera;

	// Limitación de la cámara.
	private Transform cameraLimit;
	private Transform nextCameraLimit;
	private float cameraLimitTimer;
	public float cameraLimitTime = 1;

	// Movimientos horizontal
	public float runFriction = 0.1f;
	public float runAcceleration = 1.0f;
	public float runSpeedMin = 1.0f;
	public float runSpeedMax = 5.0f;

	// Movimientos en el aire.
	public float airFriction = 0.9f;
	public float airAcceleration = 1.0f;

	// Powers.
	public float powerRunSpeed = 10;
	public float powerJumpSpeed = 10;

	/// <summary>
	/// Puts every state machine into its resting state, facing right, with only the main sprite
	/// visible and no power.
	/// </summary>
	void Start()
	{
		facing = FacingState.RIGHT;
		nextFacing = FacingState.RIGHT;
		moveState = MoveState.Stand;
		nextMoveState = MoveState.Stand;
		controller = GetComponent<CharacterController>();
		speedX = Constants.TriggerSpeed;
		speedY = Constants.ContactSpeed;
		wantsJump = false;
		wantsLeft = false;
		wantsRight = false;
		wantsAttack = false;
		attackState = AttackState.Idle;
		nextAttackState = AttackState.Idle;
		sprite.renderer.enabled = true;
		attackSprite.renderer.enabled = false;
		attackSpriteEnd = false;
		attackArea.collider.enabled = false;
		hitsLeft = hits;
		isDead = false;
		spriteEnd = false;
		invulnerable = false;
		nextInvulnerable = false;
		power = Enums.Power.None;
		nextPower = Enums.Power.None;
		powerSprite.renderer.enabled = false;
		powerRun = false;
		powerJump = false;
		// Marker offsets are read here for right facing, the starting facing, and later mirrored
		// by sign.
		markerShootOffsetX = markerShoot.transform.localPosition.x;
		groundRaycastFrontOffsetX = groundRaycastFront.transform.localPosition.x;
		groundRaycastBackOffsetX = groundRaycastBack.transform.localPosition.x;
		isGroundedFront = false;
		isGroundedBack = false;
		// Without an object tagged LevelManager, moveCamera stays null, which the look-down block
		// checks for.
		GameObject levelManagerObject = GameObject.FindWithTag("LevelManager");
		if(levelManagerObject) {
			levelManager = levelManagerObject.GetComponent<LevelManager>();
			HUD hud = levelManager.GetHud().GetComponent<HUD>();
			moveCamera = hud.GetMoveCamera().GetComponent<MoveCamera>();
		}
		instantKill = false;
		
		visibleSprite = sprite;
		nextVisibleSprite = sprite;
		
		hittedCeiling = false;
		// Starting at true means no ceiling stop can happen until the first OnAir entry resets it.
		hasHittedCeiling = true;
		continueCombo = false;
		cancelAttack = false;
		
		frozen = false;
		freeze = false;
	}

	// Actualiza el input, realiza los cálculos y mueve al personaje.
	void Update()
	{
// Entrada ===================================================================//
		wantsLeft = Input.GetKey(KeyCode.LeftArrow) || joystick.inputValue.x<-Constants.joystickDeadzone;
		wantsRight = Input.GetKey(KeyCode.RightArrow) || joystick.inputValue.x>Constants.joystickDeadzone;

		// GetKeyDown is true only on the press frame, so OR-ing keeps a press that also came in
		// through OnButtonDown.
		wantsJump |= Input.GetKeyDown(KeyCode.A);
		wantsAttack |= Input.GetKeyDown(KeyCode.S);
		wantsLookDown = Input.GetKey(KeyCode.DownArrow);

		// Cuando está pasando por la zona de bug de la plataforma 85, Blanco quiere
		// ir a la derecha, pero se queda atorado. Aquí lo corregimos.
		if(fixBug85 > 0) {
			wantsRight = false;
		}

		// Congelar.
		if(freeze) {
			frozen = true;
			freeze = false;
		}
		if(frozen) {
			wantsLeft = false;
			wantsRight = false;
			wantsJump = false;
			wantsAttack = false;
		}

// Detección de suelo ========================================================//
		Vector3 raycastOrigin = groundRaycastFront.transform.position;
		Vector3 raycastDir = new Vector3(0, -1, 0);
		RaycastHit raycastInfo;
		int raycastMask = (1 << Constants.LayerSolidPlatforms) |
			(1 << Constants.LayerOneWayPlatforms) | (1 << Constants.LayerMovingPlatforms) |
			(1 << Constants.LayerBoxes);
		isGroundedFront = Physics.Raycast(raycastOrigin, raycastDir, out raycastInfo,
			groundRaycastDistance, raycastMask);

		raycastOrigin = groundRaycastBack.transform.position;
		raycastDir = new Vector3(0, -1, 0);
		RaycastHit raycastInfo2;
		isGroundedBack = Physics.Raycast(raycastOrigin, raycastDir, out raycastInfo2,
			groundRaycastDistance, raycastMask);

// Estados (incluye timers de estados) =======================================//
		
		// Actualiza el estado del jugador.
		UpdateMoveState();
		
		// Ataque.
		if(attackState == AttackState.Idle) {
			bool isState = moveState!=MoveState.Hitted;
			if(wantsAttack && isState) {
				nextAttackState = AttackState.Attack1;
			}
		} else if(attackState == AttackState.Attack1 || attackState == AttackState.Attack2 ||
			attackState == AttackState.Attack3) {
			if(cancelAttack) {
				nextAttackState = AttackState.Idle;
				Debug.Log("Attack canceled");
			} else if(attackSpriteEnd) {
				if(!continueCombo) {
					nextAttackState = AttackState.Idle;
				} else {
					if(attackState == AttackState.Attack1) {
						nextAttackState = AttackState.Attack2;
					} else if(attackState == AttackState.Attack2) {
						nextAttackState = AttackState.Attack3;
					} else if(attackState == AttackState.Attack3) {
						nextAttackState = AttackState.Attack1;
					}
				}
				attackSpriteEnd = false;
			} else if(wantsAttack) {
				continueCombo = true;
			}
		}
		// Exit work for the old attack state, then entry work for the new one. Every entry rewinds
		// and replays its clip, plays the sound and may fire a shot.
		if(attackState != nextAttackState) {
			bool doShoot = false;
			
			if(attackState == AttackState.Idle) {
				attackArea.collider.enabled = true;
				nextVisibleSprite = attackSprite;
			} else if(attackState == AttackState.Attack2) {
				attackArea2.collider.enabled = false;
			} else if(attackState == AttackState.Attack3) {
				attackArea2.collider.enabled = false;
			}
			
			if(nextAttackState == AttackState.Idle) {
				attackArea.collider.enabled = false;
				nextVisibleSprite = sprite;
			} else if(nextAttackState == AttackState.Attack1) {
				attackSprite.animation.Rewind();		
				attackSprite.animation.Play("white-ataque1");
				levelManager.GetSoundManager().SendMessage("Play", "whiteAttack");
				doShoot = true;
				continueCombo = false;
			} else if(nextAttackState == AttackState.Attack2) {
				attackSprite.animation.Rewind();		
				attackSprite.animation.Play("white-ataque2");
				levelManager.GetSoundManager().SendMessage("Play", "whiteAttack");
				attackArea2.collider.enabled = true;
				doShoot = true;
				continueCombo = false;
			} else if(nextAttackState == AttackState.Attack3) {
				attackSprite.animation.Rewind();		
				attackSprite.animation.Play("white-ataque3");
				levelManager.GetSoundManager().SendMessage("Play", "whiteAttack");
				attackArea2.collider.enabled = true;
				doShoot = true;
				continueCombo = false;
			}
			
			// Determina si ha de haber disparo.
			if(doShoot) {
				bool isCheat = Flags.enableCheats && Flags.powerFire;
				if(power == Enums.Power.Fire || isCheat) {
					GameObject go = (GameObject)Instantiate(shoot, markerShoot.transform.position, Quaternion.identity);
					go.GetComponent<Disparo>().facing = facing==FacingState.RIGHT ? Enums.Facing.RIGHT : Enums.Facing.LEFT;
				}
			}
			
			attackState = nextAttackState;
		}
		// Cleared every frame so a cancel raised while Idle has no later effect.
		cancelAttack = false;
		
		if(invulnerable) {
			// Leftover time carries into the next period. Example: blinkTime 0.01, blinkTimer
			// 0.004, deltaTime 0.016 toggles once, and blinkTimer becomes 0.01 − 0.012 = −0.002,
			// so the next frame toggles again.
			if(blinkTimer - Time.deltaTime <= 0) {
				bool isEnabled = visibleSprite.renderer.enabled;
				visibleSprite.renderer.enabled = !isEnabled;
				
				float extra = -(blinkTimer - Time.deltaTime);
				blinkTimer = blinkTime - extra;
			} else {
				blinkTimer -= Time.deltaTime;
			}
		
			if(invulnerableTimer - Time.deltaTime <= 0) {
				nextInvulnerable = false;
			} else {
				invulnerableTimer -= Time.deltaTime;
			}
		}
		// Entering resets both timers. Leaving forces the visible sprite on, so a blink cannot
		// leave the player hidden.
		if(invulnerable != nextInvulnerable) {
			if(nextInvulnerable == true) {// Enable invulnerability.
				invulnerableTimer = invulnerableTime;			
				blinkTimer = blinkTime;
			} else if(nextInvulnerable == false) {// Disable invulnerability.
				visibleSprite.renderer.enabled = true;
			}
		
			invulnerable = nextInvulnerable;
		}

		// Hay cambio de sprite visible.
		if(visibleSprite != nextVisibleSprite) {
			bool isEnabled = visibleSprite.renderer.enabled;
			visibleSprite.renderer.enabled = false;
			nextVisibleSprite.renderer.enabled = isEnabled;
			visibleSprite = nextVisibleSprite;
		}

		// Picking up the same power only refreshes powerTimer in OnPower, so this countdown
		// restarts without running the transition.
		if(power != Enums.Power.None) {
			if(powerTimer - Time.deltaTime <= 0) {
				nextPower = Enums.Power.None;
			} else {
				powerTimer -= Time.deltaTime;
			}
		}
		if(power != nextPower) {
			// Disable.
			if(power == Enums.Power.None) {
				powerSprite.renderer.enabled = true;
			} else if(power == Enums.Power.Speed) {
				powerRun = false;
			} else if(power == Enums.Power.Jump) {
				powerJump = false;
			}
		
			// Enable.
			if(nextPower == Enums.Power.None) {
				powerSprite.renderer.enabled = false;
			} else if(nextPower == Enums.Power.Fire) {
				powerSprite.animation.Play("white-poder-disparo");
				powerTimer = powerTime;
			} else if(nextPower == Enums.Power.Jump) {
				powerSprite.animation.Play("white-poder-salto");
				powerTimer = powerTime;
				powerJump = true;
			} else if(nextPower == Enums.Power.Speed) {
				powerSprite.animation.Play("white-poder-velocidad");
				powerTimer = powerTime;
				powerRun = true;
			}
			
			power = nextPower;
		}

		// Facing changes.
		if(facing != nextFacing) {
			if(nextFacing == FacingState.LEFT) {
				sprite.SetFacing(Enums.Facing.LEFT);
				attackSprite.SetFacing(Enums.Facing.LEFT);
				attackArea.SetFacing(Enums.Facing.LEFT);
				attackArea2.SetFacing(Enums.Facing.RIGHT);

				Vector3 markerShootPos = markerShoot.transform.localPosition;
				markerShoot.transform.localPosition = new Vector3(-this.markerShootOffsetX,
					markerShootPos.y, markerShootPos.z);
				
				markerShootPos = groundRaycastFront.transform.localPosition;
				groundRaycastFront.transform.localPosition = new Vector3(-groundRaycastFrontOffsetX,
					markerShootPos.y, markerShootPos.z);
				
				markerShootPos = groundRaycastBack.transform.localPosition;
				groundRaycastBack.transform.localPosition = new Vector3(-groundRaycastBackOffsetX,
					markerShootPos.y, markerShootPos.z);
			}
			else if(nextFacing == FacingState.RIGHT) {
				sprite.SetFacing(Enums.Facing.RIGHT);
				attackSprite.SetFacing(Enums.Facing.RIGHT);
				attackArea.SetFacing(Enums.Facing.RIGHT);
				attackArea2.SetFacing(Enums.Facing.LEFT);

				Vector3 markerShootPos = markerShoot.transform.localPosition;
				markerShoot.transform.localPosition = new Vector3(this.markerShootOffsetX,
					markerShootPos.y, markerShootPos.z);

				markerShootPos = groundRaycastFront.transform.localPosition;
				groundRaycastFront.transform.localPosition = new Vector3(groundRaycastFrontOffsetX,
					markerShootPos.y, markerShootPos.z);
				
				markerShootPos = groundRaycastBack.transform.localPosition;
				groundRaycastBack.transform.localPosition = new Vector3(groundRaycastBackOffsetX,
					markerShootPos.y, markerShootPos.z);
			}
			
			facing = nextFacing;
		}

// Empujando. ================================================================//
		if(disablePush) {
			pushSpeedVector = Vector3.zero;
		} else if(moveState != MoveState.Run) {
			pushSpeedVector = Vector3.zero;
		} else {
			Vector3 normal = groundNormal;
			Vector3 slide = groundSlide;
			Vector3 blancoPos = transform.position;
			float pushInSineAngle = Mathf.Abs(Mathf.Sin(Mathf.Deg2Rad * pushInAngle));
			float pushOutSineAngle = Mathf.Abs(Mathf.Sin(Mathf.Deg2Rad * pushOutAngle));
			// facingSlide means the player faces against groundSlide's horizontal direction.
			// groundSlide is the normal turned 90 degrees, (x,y) to (−y,x) when normal.x ≤ 0, so
			// flat ground gives (−1,0).
			bool facingSlide = (slide.x < 0 && facing == FacingState.RIGHT) ||
				(slide.x > 0 && facing == FacingState.LEFT);
			
			// Push in: a gentle but not flat slope. Example: normal (−0.1, 0.995) gives slide
			// (−0.995, −0.1). Facing right, the push is (1.99, 0.2) with pushSpeed 2.
			if(facingSlide &&
				Mathf.Abs(normal.x) <= pushInSineAngle && Mathf.Abs(normal.y) < 0.999f) {
				pushSpeedVector = -slide * pushSpeed;
				Debug.Log("Pushing in " + Time.time);
				moveToPlatformTop = true;
			} else if(facingSlide &&
				Mathf.Abs(normal.y) <= pushOutSineAngle && Mathf.Abs(normal.x) < 0.99f) {
				pushSpeedVector = slide * (GetMaxRunSpeed() + pushOutSpeed);
				Debug.Log("Pushing out " + Time.time);
			} else {
				pushSpeedVector = Vector3.zero;
			}
		}

// Movimiento relativo a plataformas en movimiento. ==========================//
		if(fixBug85 > 0) {
			movingPlatform = null;
			fixBug85 -= Time.deltaTime;
		}
		if(movingPlatform != null) {
			movingPlatform.SendMessage("OnTouched", null as Hashtable, SendMessageOptions.DontRequireReceiver);

			// The stored local contact point, moved by the platform since the last frame, gives
			// the displacement to apply to the player.
			Vector3 newGlobalPlatformPoint = movingPlatform.TransformPoint(platformLocalPoint);
			transform.position = transform.position + newGlobalPlatformPoint - platformGlobalPoint;

			// A big moving platform also points the look timers the way it travels, comparing its
			// position with the previous frame's only while riding the same platform.
			bool isBigMovingPlatform = movingPlatform!=null && movingPlatform.gameObject.tag == "BigMovingPlatform";
			if((movingPlatform == lastMovingPlatform) && isBigMovingPlatform) {
				Vector3 p = movingPlatform.position;
				Vector3 delta = p - mpLastPosition;
				if(delta.y < 0) {
					lookDownTimer = lookTime;
				}
				if(delta.x > 0) {
					lookRightTimer = lookTime;
				}
				if(delta.x < 0) {
					lookLeftTimer = lookTime;
				}
			}
			mpLastPosition = movingPlatform.position;
		}
		lastMovingPlatform = movingPlatform;
		// Cleared before the move; the move's collision callback sets it again if the player still
		// touches a moving platform.
		movingPlatform = null;

// Lookdown /left/right timers ===============================================//
		lookDownTimer -= Time.deltaTime;
		lookLeftTimer -= Time.deltaTime;
		lookRightTimer -= Time.deltaTime;

// Camera limit. =============================================================//
		if(cameraLimit != null) {
			cameraLimitTimer -= Time.deltaTime;
			if(cameraLimitTimer <= 0) {
				nextCameraLimit = null;
			}
		}
		if(cameraLimit != nextCameraLimit) {
			Debug.Log("Change camera limit");
			cameraLimit = nextCameraLimit;
		}

// Velocidad =================================================================//
		
		// Límites de velocidad.
		if(Flags.enableCheats && Flags.fly) {
			bool joystickGoUp = joystick.inputValue.y > Constants.joystickDeadzone;
			bool joystickGoDown = joystick.inputValue.y < -Constants.joystickDeadzone;
			bool up = joystickGoUp || Input.GetKey(KeyCode.UpArrow);
			bool down = joystickGoDown || Input.GetKey(KeyCode.DownArrow);
			if(up) {
				speedY = GetJumpSpeed();
			} else if(down) {
				speedY = -GetJumpSpeed();
			} else {
				speedY = 0;
			}
			
			if(wantsLeft || wantsRight) {
				speedX = GetMaxRunSpeed();
			}
		}
		if(speedX > GetMaxRunSpeed()) {
			speedX = GetMaxRunSpeed();
		}
		if(speedY > GetJumpSpeed()) {
			speedY = GetJumpSpeed();
		}
		
		// Velocidad vector.
		float facingSign = facing==FacingState.LEFT ? -1 : 1;
		Vector3 speed = new Vector3(facingSign * speedX, speedY, 0);
		
		// Mueve el personaje.
		Vector3 origPos = transform.position;
		// Move raises OnControllerColliderHit for each contact, which refreshes movingPlatform,
		// the slide and push inputs, platform and the ceiling flag.
		controller.Move((speed + slideSpeedVector + pushSpeedVector) * Time.deltaTime);

		// Conserva la profundidad original.
		Vector3 pos0 = transform.position;
		transform.position = new Vector3(pos0.x, pos0.y, origPos.z);

// Move to platform top. =====================================================//
		if(moveToPlatformTop) {
			if(platform != null) {
				Vector3 platformMax = Utils2.GetBounds(platform).max;
				Vector3 playerPos = transform.position;
				// posDiff is the platform top minus the player's bottom. Example: top 2.0, y 2.35,
				// radius 0.5 gives 0.15, within 0.2, so y becomes 2.5.
				float posDiff = platformMax.y - (playerPos.y - controller.radius);
				if(posDiff >= 0) {
					if(Mathf.Abs(posDiff) <= moveToPlatformTopTolerance) {
						playerPos = new Vector3(playerPos.x, platformMax.y + controller.radius, playerPos.z);
					}
				}
				transform.position = playerPos ;
			}
		}

// Movimiento relativo a plataformas en movimiento 2 ========================//
		if(movingPlatform != null) {
			platformGlobalPoint = transform.position;
			platformLocalPoint = movingPlatform.InverseTransformPoint(transform.position);
		}

// Look down. ================================================================//
		if(lookDown || lookDownTimer>0) {
			if(moveCamera != null) {			
				moveCamera.OnLookDown();
			}
		}

// Reset input. ==============================================================//
		wantsLeft = false;
		wantsRight = false;
		wantsJump = false;
		wantsAttack = false;
		moveToPlatformTop = false;
		lookDown = false;
	}
	/// <summary>
	/// Chooses nextMoveState and updates speeds from the current state and requests, then runs the
	/// exit and entry work of any transition. It needs the ray results Update has just computed.
	/// </summary>
	void UpdateMoveState()
	{
		controllerIsGrounded = controller.isGrounded;
		bool isGrounded = controller.isGrounded || isGroundedFront || isGroundedBack;
		
		if(moveState == MoveState.Stand) { ///////////////////////////
			if(wantsJump) {
				nextMoveState = MoveState.OnAir;
				speedY = GetJumpSpeed();
			} else if(wantsLeft || wantsRight) {
				// Example: with runAcceleration 1 and runSpeedMin 1, held input reaches Run after
				// (1 − TriggerSpeed) seconds.
				speedX += runAcceleration * Time.deltaTime;
			} else if(!wantsLeft && !wantsRight) {
				speedX = Constants.TriggerSpeed;
			}
			
			if(speedX >= runSpeedMin) {
				nextMoveState = MoveState.Run;
			} else if(speedX <= Constants.TriggerSpeed) {
				speedX = Constants.TriggerSpeed;
			}
			
			// Walking off an edge goes to OnAir with wantsJump cleared, so the entry block starts
			// with speedY 0 and isJump false.
			if(!isGrounded) {
				nextMoveState = MoveState.OnAir;
				wantsJump = false;
			}
			
			if(wantsLeft) {
				nextFacing = FacingState.LEFT;
			} else if(wantsRight) {
				nextFacing = FacingState.RIGHT;
			} else if(wantsLookDown) {
				lookDown = true;
			}
		} else if(moveState == MoveState.OnAir) { ///////////////////////////
			speedY += gravity * Time.deltaTime;

			// A ceiling hit while still rising zeroes speedY once, so gravity then takes the
			// player down.
			if(hittedCeiling && !hasHittedCeiling && speedY>=0) {
				hasHittedCeiling = true;
				speedY = 0;
			}

			// In the air any horizontal input jumps straight to full speed; otherwise airFriction
			// slows it.
			if(wantsLeft || wantsRight) {
				speedX = GetMaxRunSpeed();
			} else {
				speedX -= airFriction * Time.deltaTime;
			}
			
			if(speedX < Constants.TriggerSpeed) {
				speedX = Constants.TriggerSpeed;
			} else if(speedX > GetMaxRunSpeed()) {
				speedX = GetMaxRunSpeed();
			}
			
			// Example: jumpMinTime 0.1 at a 0.0167 s frame time allows landing from about the
			// sixth airborne frame.
			if(jumpTimer + Time.deltaTime < jumpMinTime) {
				jumpTimer += Time.deltaTime;
			} else {
				if(isGrounded) {
					nextMoveState = MoveState.Run;
					levelManager.GetSoundManager().SendMessage("Play", "whiteIsGrounded");
				}
			}
			
			if(wantsLeft) {
				nextFacing = FacingState.LEFT;
			} else if(wantsRight) {
				nextFacing = FacingState.RIGHT;
			}
			
			// Animación de salto.
			float p = speedY / GetJumpSpeed();
			// JumpAnimation is a class, so this names the same object and the timer change below
			// persists.
			JumpAnimation animation = jumpAnimation;
			
			if(!isJump || Mathf.Abs(p) > jumpTopPercent) {
				animation.timer += Time.deltaTime;
				float t = 1.0f / animation.jumpFPS;
				// Example: jumpFPS 10 gives t 0.1, and a timer of 0.25 gives s 2, an even step
				// that shows the first rising or falling frame.
				int s = (int)(animation.timer / t);
				bool b = s % 2 == 0;
				if(speedY > 0f) {
					sprite.frame = b ? animation.jumpFrameUp1 : animation.jumpFrameUp2;
				} else {
					sprite.frame = b ? animation.jumpFrameDown1 : animation.jumpFrameDown2;
				}
			} else {
				p /= jumpTopPercent;
				
				if(p>0) {
					if(Mathf.Abs(p)>0.1f) {
						sprite.frame = jumpAnimation.jumpFrameTop1;
					} else {
						sprite.frame = jumpAnimation.jumpFrameTop2;
					}
				} else {
					if(Mathf.Abs(p)<0.1) {
						sprite.frame = jumpAnimation.jumpFrameTop3;
					} else {
						sprite.frame = jumpAnimation.jumpFrameTop4;
					}
				}
			}
		} else if(moveState == MoveState.Run) { ///////////////////////////
			if(wantsJump) {
				nextMoveState = MoveState.OnAir;
				wantsJump = true;
				speedY = GetJumpSpeed();
			}
			if(wantsLeft || wantsRight) {
				speedX += runAcceleration * Time.deltaTime;
				
				// Sonido.
				if(sprite.frame == 2 || sprite.frame == 8) {
					levelManager.GetSoundManager().SendMessage("Play", "whiteWalking");
				}
			} else {
				speedX -= runFriction * Time.deltaTime;
			}
			
			// Dropping under runSpeedMin returns to Stand, whose entry resets speedX.
			if(speedX < runSpeedMin) {
				nextMoveState = MoveState.Stand;
			} else if(speedX > GetMaxRunSpeed()) {
				speedX = GetMaxRunSpeed();
			}
			
			if(!isGrounded) {
				nextMoveState = MoveState.OnAir;
			}

			if(wantsLeft) {
				nextFacing = FacingState.LEFT;
			} else if(wantsRight) {
				nextFacing = FacingState.RIGHT;
			}
		} else if(moveState == MoveState.Hitted) { ///////////////////////////
			// While alive, the knockback arcs under gravity until hittedTimer expires. Once dead,
			// it waits for the death animation's end before notifying the level manager.
			if(!isDead) {
				speedY += gravity * Time.deltaTime;
				
				if(hittedTimer - Time.deltaTime <= 0) {
					nextMoveState = MoveState.OnAir;
					wantsJump = false;
					nextInvulnerable = true;
				} else {
					hittedTimer -= Time.deltaTime;
				}
			} else {
				if(spriteEnd) {
					levelManager.gameObject.SendMessage("OnWhiteDied");
				}
			}
		}
		
		if(moveState != nextMoveState || forceMoveStateChange) {
			if(moveState == MoveState.Stand && nextMoveState == MoveState.Run) {
				speedX = runSpeedMin;
			}
			if(moveState == MoveState.Run && nextMoveState == MoveState.Stand) {
				speedX = Constants.TriggerSpeed;
			}
			
			// wantsJump tells a jump from a fall: a jump gets full jump speed and its sound, a
			// fall starts at zero vertical speed.
			if(nextMoveState == MoveState.OnAir) {
				sprite.animation.Stop();
				sprite.SetFrameset(jumpAnimation.jumpFrameset);
				jumpAnimation.timer = 0;
				
				
				if(wantsJump) {
					speedY = GetJumpSpeed();
					isJump = true;
					wantsJump = false;
					levelManager.GetSoundManager().SendMessage("Play", "whiteJump");
				} else {
					speedY = 0;
					isJump = false;
				}
				jumpTimer = 0;
				
				hasHittedCeiling = false;
			} else if(nextMoveState == MoveState.Stand) {
				sprite.animation.Play("white-parado");
				speedY = Constants.ContactSpeed;
			} else if(nextMoveState == MoveState.Run) {
				sprite.animation.Play("white-correr");
				speedY = Constants.ContactSpeed;
			} else if(nextMoveState == MoveState.Hitted) {
				// Example with hits 3: the first hit leaves 2, the second 1, and the third finds 1
				// − 1 ≤ 0 and starts the death.
				if(!isDead) {
					bool isDying = false;
					
					if(hitsLeft-1 <= 0 || instantKill) {
						isDead = true;
						isDying = true;
						hitsLeft = 0;
						instantKill = false;
					} else {
						--hitsLeft;
					}
					
					if(isDying) {
						sprite.animation.Play("white-muere");
						speedX = 0;
						speedY = 0;
						levelManager.GetSoundManager().SendMessage("Play", "whiteDie");
						Debug.Log("Play die sound");
						levelManager.gameObject.SendMessage("OnWhiteDying");
					} else {
						sprite.animation.Play("white-golpeado");
						// Knockback: the negative magnitude pushes against the facing direction.
						speedX = -hittedSpeedX;
						speedY = hittedSpeedY;
						hittedTimer = hittedTime;
						
						if(hitsLeft-1 <= 0 || instantKill) {
							levelManager.GetSoundManager().SendMessage("Play", "whiteHitted2");
						} else {
							levelManager.GetSoundManager().SendMessage("Play", "whiteHitted");
						}
					}
				}
				
				cancelAttack = true;
			}
			
			moveState = nextMoveState;
			
			// Reset here so a forced change runs only once.
			forceMoveStateChange = false;
		}

		// Eventos.
		spriteEnd = false;
		hittedCeiling = false;
	}
	void OnSpriteEndAnim()
	{
	}
	
	// Regresa hacia dónde mira blanco, ya sea por que está donde se va,
	// o por que mira en específico hacia alguna dirección.
	public Enums.Facing GetFacing()
	{
		if(lookLeftTimer > 0) {
			return Enums.Facing.LEFT;
		} else if(lookRightTimer > 0) {
			return Enums.Facing.RIGHT;
		} else {
			if(facing == FacingState.LEFT) {
				return Enums.Facing.LEFT;
			} else {
				return Enums.Facing.RIGHT;
			}
		}
	}
	
	public void OnButtonDown(ButtonId id)
	{
		// Each press adds its request, as the keyboard does.
		wantsJump |= id == ButtonId.Jump;
		wantsAttack |= id == ButtonId.Attack;
	}
	/// <summary>
	/// Routes an animation-end notice to the attack combo or the main state machine, depending on
	/// which sprite sent it.
	/// </summary>
	public void SpriteEndAnim(Sprite _sprite)
	{
		if(_sprite == attackSprite) {
			attackSpriteEnd = true;
		} else if(_sprite == sprite) {
			spriteEnd = true;
		}
	}
	
	// Eventos.
	public void OnAttackHit(Structs.AttackHit hit)
	{
		if(frozen) {
			return;
		}
		
		// Cheats. No recibe daño.
		if(Flags.enableCheats && Flags.invulnerable) {
			return;
		}
		
		if(hit.instantKill) {
			instantKill = true;
			
			// Crea forzadamente la transición hacia "Hitted", ya que ésta no sucedería
			// por que el jugador está invulnerable.
			forceMoveStateChange = true;
			nextMoveState = MoveState.Hitted;
		} else if(moveState != MoveState.Hitted) {
			if(!invulnerable) {
				nextMoveState = MoveState.Hitted;
			}
		}
	}
	/// <summary>
	/// The same power refreshes its timer; a different one is applied by Update, which disables the
	/// old one first.
	/// </summary>
	public void OnPower(Enums.Power _power)
	{
		Debug.Log("received power " + _power);
		if(power == _power) {
			powerTimer = powerTime;
		} else {
			nextPower = _power;
		}
	}
	public void OnItem(Enums.Items _items)
	{
		Debug.Log("recieved item " + _items);
		switch(_items) {
			case Enums.Items.Life:
				// Life items are capped at hits.
				if(hitsLeft < hits) {
					++hitsLeft;
				}
				break;
			case Enums.Items.Coin:
				++coins;
				break;
		}
	}
	
	/// <summary>
	/// Called for each contact during controller.Move. Later contacts in the same move overwrite
	/// slideSpeedVector, groundNormal, groundSlide and platform.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit)
	{		
		if(hit.gameObject.tag == "Box") {
			Debug.Log("Push");
			hit.gameObject.SendMessage("OnPush", hit.point, SendMessageOptions.DontRequireReceiver);
		}
		
		if(hit.gameObject.layer == Constants.LayerMovingPlatforms) {
			movingPlatform = hit.transform;
		}
		
		int layer = hit.gameObject.layer;
		bool isGround = layer == Constants.LayerMovingPlatforms ||
			layer == Constants.LayerSolidPlatforms ||
			layer == Constants.LayerOneWayPlatforms ||
			layer == Constants.LayerBoxes;
		
		// Calcula la velocidad vector de deslizamiento.
		Vector3 normal = hit.normal;
		// Ground steeper than slideLimitAngle, met while not rising, makes the hero slide
		// downhill. Rotating the normal by 90 degrees toward its downhill side gives the slope
		// direction. Example: at 60 degrees the limit is sin 60 = 0.87 on |normal.x|.
		if(isGround && normal.y > 0 && speedY <= 0 &&
			Mathf.Abs(normal.x) > Mathf.Sin(Mathf.Deg2Rad * slideLimitAngle)) {
			// Example: normal (0.9, 0.44) uses −90, mapping (x,y) to (y,−x), which gives (0.44,
			// −0.9), down and to the right.
			Quaternion q = Quaternion.AngleAxis(normal.x <= 0 ? 90 : -90, new Vector3(0, 0, 1));
			slideSpeedVector = q * normal * slideSpeed;
			slideSpeedVector = new Vector3(slideSpeedVector.x, slideSpeedVector.y, 0);
		} else {
			slideSpeedVector = Vector3.zero;
		}

		// Empujando.
		bool isPushingIn = layer == Constants.LayerMovingPlatforms ||
			layer == Constants.LayerSolidPlatforms ||
			layer == Constants.LayerOneWayPlatforms ||
			layer == Constants.LayerBoxes;

		// Defaults to flat ground and no platform unless this contact is an upward-facing ground
		// surface.
		groundNormal = new Vector3(0, 1, 0);
		groundSlide = new Vector3(1, 0, 0);
		platform = null;
		if(isPushingIn && normal.y >= 0) {
			Quaternion q = Quaternion.AngleAxis(normal.x <= 0 ? 90 : -90, new Vector3(0, 0, 1));
			groundNormal = normal;
			groundSlide = q * normal;
			groundSlide = new Vector3(groundSlide.x, groundSlide.y, 0);
			platform = hit.transform;
		}

		// Rebote en techos.
		bool isCeiling = hit.normal.y<0 && (layer==Constants.LayerSolidPlatforms ||
			layer==Constants.LayerBoxes);
		if(isCeiling && layer == Constants.LayerSolidPlatforms &&
			hit.collider.GetType().ToString() == "UnityEngine.MeshCollider") {
			// No hay techo.
			isCeiling = false;
		}
		
		if(isCeiling) {
			hittedCeiling = true;
		}
	}
	
	/// <summary>
	/// Called each physics step while inside a trigger, so every timer here is refreshed for as
	/// long as the player stays inside.
	/// </summary>
	public void OnTriggerStay(Collider trigger)
	{
		if(trigger.gameObject.tag == "LookDownArea") {
			lookDownTimer = lookTime;
		} else if(trigger.gameObject.tag == "LookLeftArea") {
			lookLeftTimer = lookTime;
		} else if(trigger.gameObject.tag == "LookRightArea") {
			lookRightTimer = lookTime;
		}

		if(trigger.gameObject.tag == "CameraLimit") {
			nextCameraLimit = trigger.transform;
			cameraLimitTimer = cameraLimitTime;
		}
		
		if(trigger.gameObject.name == "FixBug85") {
			fixBug85 = 0.2f;
		}
	}
	
	/// <summary>
	/// The cheat flags take precedence over the real power.
	/// </summary>
	public float GetMaxRunSpeed()
	{
		if(Flags.enableCheats && Flags.powerSpeed) {
			return powerRunSpeed;
		}
		
		return powerRun ? powerRunSpeed : runSpeedMax;
	}
	public float GetJumpSpeed()
	{
		if(Flags.enableCheats && Flags.powerJump) {
			return powerJumpSpeed;
		}
		return powerJump ? powerJumpSpeed : jumpSpeed;
	}
	
	// Para que el jugador se pueda congelar durante ciertos eventos.
	public void Freeze()
	{
		freeze = true;
	}
	
	public Transform GetCameraLimit()
	{
		return cameraLimit;
	}
}
