/*
 * Drives a first-person player each frame. It turns keyboard or touch-joystick input into a move
 * vector for the CharacterMotor, tracks jumping, falling and landing with fall damage, and picks
 * which clip of the current weapon slot's Animation plays. Start adds every configured clip under
 * a name with the slot index appended (for example "walkAim2"), and Update and the coroutines look
 * clips up by those names. The static busy flag is set by reloading, weapon changes, ladders and
 * bomb deactivation, and it blocks firing, idling and hand IK. MovePlayer and DeactivateBomb take
 * over movement by setting moved, which makes Update stop reading input.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/FPS Animation")]
public class FPSAnimation : MonoBehaviour
{
	public FPSMovement fpsMovement = new FPSMovement();
	public float aimTime = 2f;
	public bool onlyWhenRun = true;
	public bool noAimWhenBusy;
	/// <summary>
	/// Entries are read by player.currentWeapon without a bounds check, so the array must cover
	/// every slot index the player can select.
	/// </summary>
	public FPSAnims[] fpsAnims = new FPSAnims[1];
	public float standAnimsSpeed = 1f;
	public float walkAnimsSpeed = 1f;
	public float walkHeadBobMultiplier = 1f;
	public float runAnimsSpeed = 1f;
	public float runHeadBobMultiplier = 1f;
	public FPSJumping fpsJumping = new FPSJumping();
	public FPSIdle fpsIdle = new FPSIdle();
	public FPSLeftHand fpsLeftHand = new FPSLeftHand();
	public Transform leftFoot;
	public Transform rightFoot;
	public Transform playerObject;
	public float crouchedControllerHeight = 0.9f;
	public float crouchedControllerCenterY = 0.47f;
	public float crouchedPlayerObjectY = 0.8f;
	/// <summary>
	/// Static, so one flag is shared by every instance. It is cleared by the routines that set it,
	/// by landing off a ladder, by reaching a ladder top and by IsDead.
	/// </summary>
	[NonSerialized]
	public static bool busy;
	/// <summary>
	/// While true, Update reads no movement input and leaves inputMoveDirection to MovePlayer or
	/// DeactivateBomb.
	/// </summary>
	[HideInInspector]
	public bool moved;
	[HideInInspector]
	public Vector3 directionVector;
	[HideInInspector]
	public bool crouch;
	[HideInInspector]
	public bool grounded = true;
	[HideInInspector]
	public bool aim;
	[HideInInspector]
	public bool shoot;
	[HideInInspector]
	public bool gunIsEmpty;
	[HideInInspector]
	public bool stopWaiting;
	[HideInInspector]
	public bool inWater;
	[HideInInspector]
	public bool underWater;
	/// <summary>
	/// Target local Y for playerObject. Update eases the real position toward it, so assigning it
	/// only schedules the move.
	/// </summary>
	[HideInInspector]
	public float playerObjectPos;
	private Transform t;
	private CharacterController controller;
	private CharacterMotor cm;
	private Player player;
	private FPSCamera fpsCam;
	private FadeGUITexture crosshair;
	private AimWeapons[] aimWeapons;
	private WaterInteractions waterScript;
	private UnderwaterEffects underwaterScript;
	private FootPrints footprintsScript;
	private ArmIK armIK;
	private float velocityMagnitude;
	private GameObject ladderTop;
	/// <summary>
	/// True when a ladder may be grabbed. OnTriggerStay clears it so the grab runs once per climb.
	/// </summary>
	private bool offLadder = true;
	/// <summary>
	/// True while an idle clip plays. It keeps the stand clips from cross-fading the idle clip
	/// away.
	/// </summary>
	private bool waiting;
	private bool deactivate;
	private bool run;
	/// <summary>
	/// Arms held-button mouse firing. It is set by a Fire1 press while already aiming and cleared
	/// whenever aim is off.
	/// </summary>
	private bool readyToFire;
	private float lastFireTime;
	private float footstepTimer;
	/// <summary>
	/// Alternates which foot transform receives the next FootPrint message.
	/// </summary>
	private bool swapFoot;
	/// <summary>
	/// Standing controller and playerObject values, captured in Start and restored when leaving
	/// crouch.
	/// </summary>
	private float currControllerHeight;
	private float currControllerCenterY;
	private float currPlayerObjectY;
	private float playerObjectVelocity;
	/// <summary>
	/// Read once in Start and reused for one-shot sounds. Idle playback also writes it back to the
	/// source's volume.
	/// </summary>
	private float vol;

	public void Start()
	{
		t = transform;
		controller = GetComponent<CharacterController>();
		cm = GetComponent<CharacterMotor>();
		fpsCam = GetComponentInChildren<FPSCamera>();
		player = GetComponent<Player>();
		// The crosshair is optional. Without crosshairGUI it stays null and Update skips the fade.
		if (player.playerGUI.crosshairGUI != null)
		{
			crosshair = player.playerGUI.crosshairGUI.GetComponent<FadeGUITexture>();
		}
		aimWeapons = GetComponentsInChildren<AimWeapons>(true);
		waterScript = GetComponentInChildren<WaterInteractions>();
		underwaterScript = (UnderwaterEffects)FindObjectOfType(typeof(UnderwaterEffects));
		footprintsScript = GetComponentInChildren<FootPrints>();
		armIK = GetComponent<ArmIK>();
		if (footprintsScript != null)
		{
			footprintsScript.leftFoot = leftFoot;
			footprintsScript.rightFoot = rightFoot;
			footprintsScript.alternative = false;
		}
		fpsCam.x = t.localRotation.eulerAngles.y;
		fpsCam.y = t.localRotation.eulerAngles.x;
		// Remembers the starting jump height so landing can restore it after SuperJump has raised
		// it.
		fpsJumping.currJumpHeight = cm.jumping.baseHeight;
		currControllerHeight = controller.height;
		currControllerCenterY = controller.center.y;
		currPlayerObjectY = playerObject.localPosition.y;
		playerObjectPos = currPlayerObjectY;
		vol = GetComponent<AudioSource>().volume;
		// On Android and iOS keyboard input is turned off, which leaves the movement joystick as
		// the input source.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			fpsMovement.useKeyboard = false;
		}
		// A slot with hasWeapon set but no weapon object starts in aim, the same state
		// WeaponChanged restores for such slots.
		if (player.weapons[player.currentWeapon].weapon == null && player.weapons[player.currentWeapon].hasWeapon)
		{
			aim = true;
		}
		// Base loops go on layer 2, jumping on layer 3, and shoot, reload, change and deactivate
		// on layer 4. In Unity's Animation higher layers take precedence, so an action overrides
		// locomotion while it plays. Slots without an animatedMesh are skipped entirely.
		for (int i = 0; i < fpsAnims.Length; i++)
		{
			if (fpsAnims[i].animatedMesh == null)
			{
				continue;
			}
			SetupAnimation(i, fpsAnims[i].standAnim, "stand" + i, 2, standAnimsSpeed);
			SetupAnimation(i, fpsAnims[i].standAimAnim, "standAim" + i, 2, standAnimsSpeed);
			SetupAnimation(i, fpsAnims[i].standShootAnim, "standShoot" + i, 4, 1f);
			SetupAnimation(i, fpsAnims[i].walkAnim, "walk" + i, 2, walkAnimsSpeed);
			SetupAnimation(i, fpsAnims[i].walkAimAnim, "walkAim" + i, 2, walkAnimsSpeed);
			SetupAnimation(i, fpsAnims[i].walkShootAnim, "walkShoot" + i, 4, 1f);
			SetupAnimation(i, fpsAnims[i].runAnim, "run" + i, 2, runAnimsSpeed);
			SetupAnimation(i, fpsAnims[i].runAimAnim, "runAim" + i, 2, runAnimsSpeed);
			SetupAnimation(i, fpsAnims[i].runShootAnim, "runShoot" + i, 4, 1f);
			SetupAnimation(i, fpsAnims[i].reloadAnim, "reload" + i, 4, 1f);
			SetupAnimation(i, fpsAnims[i].changeWeaponAnim, "changeWeapon" + i, 4, 1f);
			if (fpsAnims[i].deactivateAnimation != null)
			{
				// The deactivate, jump and idle clips are not added here. They are looked up by
				// the clip's own name, so the Animation must already hold them.
				fpsAnims[i].animatedMesh[fpsAnims[i].deactivateAnimation.name].wrapMode = WrapMode.Loop;
				fpsAnims[i].animatedMesh[fpsAnims[i].deactivateAnimation.name].layer = 4;
			}
			if (fpsAnims[i].jumpingAnimation != null)
			{
				fpsAnims[i].animatedMesh[fpsAnims[i].jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				fpsAnims[i].animatedMesh[fpsAnims[i].jumpingAnimation.name].layer = 3;
				// This flag is shared by all slots and is set if any slot has a jumping clip.
				// Update then reads the current slot's clip.
				fpsJumping.doJumping = true;
			}
			if (fpsAnims[i].idleAnimations.Length != 0)
			{
				foreach (AnimationClip animationClip in fpsAnims[i].idleAnimations)
				{
					fpsAnims[i].animatedMesh[animationClip.name].wrapMode = WrapMode.ClampForever;
					fpsAnims[i].animatedMesh[animationClip.name].layer = 2;
				}
				fpsIdle.waitingAnimation = fpsAnims[i].idleAnimations[0].name;
				fpsIdle.doWaiting = true;
			}
			// Automatic playback is turned off so that only the cross-fades in Update decide what
			// plays.
			fpsAnims[i].animatedMesh.playAutomatically = false;
		}
		StopIdle();
	}

	/// <summary>
	/// Adds a looping state under newName with the given layer and speed. A null clip adds nothing,
	/// so Update checks the slot's clip field before using that name.
	/// </summary>
	public void SetupAnimation(int index, AnimationClip animationClip, string newName, int animLayer, float speed)
	{
		if (animationClip != null)
		{
			fpsAnims[index].animatedMesh.AddClip(animationClip, newName);
			fpsAnims[index].animatedMesh[newName].wrapMode = WrapMode.Loop;
			fpsAnims[index].animatedMesh[newName].layer = animLayer;
			fpsAnims[index].animatedMesh[newName].speed = speed;
		}
	}

	public void Update()
	{
		// Skipped while paused, so the fall timer and the footstep timer do not advance.
		if (Time.deltaTime == 0f || Time.timeScale == 0f)
		{
			return;
		}
		velocityMagnitude = controller.velocity.magnitude;
		if (waterScript != null)
		{
			inWater = waterScript.inWater;
			if (footprintsScript != null)
			{
				footprintsScript.inWater = inWater;
			}
		}
		if (underwaterScript != null)
		{
			// Without a water-interaction script, the test uses the top of the capsule: Y 10,
			// height 1.8 and center 0.9 give 10 + 0.9 + 0.9 = 11.8, which is compared with
			// waterLevel.
			underWater = ((waterScript == null) ? (t.position.y + controller.height * 0.5f + controller.center.y < underwaterScript.waterLevel) : (waterScript.raycastPos.y < underwaterScript.waterLevel));
			if (footprintsScript != null)
			{
				footprintsScript.underWater = underWater;
			}
		}
		if (!moved)
		{
			if (fpsMovement.movementJoystick != null)
			{
				directionVector = ((!cm.ladderClimbing) ? new Vector3(fpsMovement.movementJoystick.position.x, 0f, fpsMovement.movementJoystick.position.y) : new Vector3(0f, fpsMovement.movementJoystick.position.y, 0f));
			}
			// When both sources exist, the keyboard overwrites the joystick value. On a ladder
			// only the vertical axis is used, mapped to local Y.
			if (fpsMovement.useKeyboard)
			{
				directionVector = ((!cm.ladderClimbing) ? new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical")) : new Vector3(0f, Input.GetAxis("Vertical"), 0f));
			}
			// Speed grows with the square of the deflection, capped at 1. For example, (0.5,0,0)
			// is normalized and then scaled by 0.25 to give (0.25,0,0), while a diagonal (1,0,1)
			// ends at length 1. A zero vector is skipped so there is no division by zero.
			if (directionVector != Vector3.zero)
			{
				float magnitude = directionVector.magnitude;
				directionVector /= magnitude;
				magnitude = Mathf.Min(1f, magnitude);
				magnitude *= magnitude;
				directionVector *= magnitude;
			}
			// Shift inverts the default gait. With defaultIsWalk false, holding shift walks; with
			// it true, holding shift runs. Sighting down always walks.
			if (FPSCamera.downSight || (Input.GetKey("left shift") || Input.GetKey("right shift")) != fpsMovement.defaultIsWalk)
			{
				directionVector *= fpsMovement.walkMultiplier;
				run = false;
			}
			else
			{
				run = true;
			}
			// Sighting down therefore applies both walkMultiplier and crouchMultiplier, and
			// crouching while sighting applies crouchMultiplier only once.
			if (crouch || FPSCamera.downSight)
			{
				directionVector *= fpsMovement.crouchMultiplier;
			}
			if ((waterScript != null && waterScript.waterDepth > fpsMovement.depthToReduceSpeed) || underWater)
			{
				directionVector *= fpsMovement.waterMultiplier;
			}
			// The local input vector is rotated into world space by the body's rotation.
			cm.inputMoveDirection = t.rotation * directionVector;
		}
		if (fpsJumping.doJumping)
		{
			// Touch jumping uses a double tap. While aiming, a released double tap lowers the
			// weapon. While not aiming, a held double tap requests one jump, and canJump stays
			// false until the tap count returns to 0 with the finger up.
			if (aim && fpsMovement.jumpJoystick != null && fpsMovement.jumpJoystick.tapCount == 2 && !fpsMovement.jumpJoystick.IsFingerDown())
			{
				aim = false;
			}
			else if (!aim && fpsJumping.canJump && fpsMovement.jumpJoystick != null && fpsMovement.jumpJoystick.tapCount == 2 && fpsMovement.jumpJoystick.IsFingerDown())
			{
				Jump();
				fpsJumping.canJump = false;
			}
			if (fpsMovement.jumpJoystick != null && fpsMovement.jumpJoystick.tapCount == 0 && !fpsMovement.jumpJoystick.IsFingerDown())
			{
				fpsJumping.canJump = true;
			}
			cm.inputJump = Input.GetButton("Jump") || fpsJumping.doJump;
			// Starting a jump consumes doJump, leaves any ladder, and plays the jumping clip from
			// time 0, held on its last frame until landing stops it.
			if (grounded && (Input.GetButtonDown("Jump") || fpsJumping.doJump))
			{
				fpsJumping.doJump = false;
				cm.ladderClimbing = false;
				grounded = false;
				fpsJumping.jump = true;
				if (fpsJumping.jumpingSound != null)
				{
					GetComponent<AudioSource>().PlayOneShot(fpsJumping.jumpingSound, vol);
				}
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsAnims[player.currentWeapon].jumpingAnimation.name, 0.1f);
				fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].time = 0f;
				fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
			}
			else if (grounded && !cm.grounded)
			{
				grounded = false;
			}
			else if (!grounded && cm.grounded)
			{
				// Landing effects apply only after a fall longer than fallTimeThreshold. injured
				// sends half the maximum hit points and dead sends twice, so with 100 hit points a
				// landing sends 50, 200 or both. Underwater neither is sent, but the flags are
				// still cleared.
				if (fpsJumping.fallingTimer > fpsJumping.fallTimeThreshold)
				{
					if (fpsJumping.landSound)
					{
						if (fpsJumping.landingSound != null && !inWater && !underWater)
						{
							GetComponent<AudioSource>().PlayOneShot(fpsJumping.landingSound, vol);
						}
						fpsJumping.landSound = false;
					}
					if (fpsJumping.injured)
					{
						if (!underWater)
						{
							BroadcastMessage("ApplyDamage", new DamageInfo(0.5f * player.playerHealth.maximumHitPoints, Vector3.zero, false, false));
						}
						fpsJumping.injured = false;
					}
					if (fpsJumping.dead)
					{
						if (!underWater)
						{
							BroadcastMessage("ApplyDamage", new DamageInfo(2f * player.playerHealth.maximumHitPoints, Vector3.zero, false, false));
						}
						fpsJumping.dead = false;
					}
				}
				// The jumping clip is stopped after a real jump or a long fall. A short drop never
				// started it.
				if (fpsJumping.jump || (!fpsJumping.jump && fpsJumping.fallingTimer > fpsJumping.fallTimeThreshold))
				{
					fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsAnims[player.currentWeapon].jumpingAnimation.name);
				}
				fpsJumping.fallingTimer = 0;
				fpsJumping.jump = false;
				fpsJumping.superJump = false;
				// Undoes any SuperJump height and returns playerObject to its standing or crouched
				// height.
				cm.jumping.baseHeight = fpsJumping.currJumpHeight;
				playerObjectPos = ((!crouch) ? currPlayerObjectY : crouchedPlayerObjectY);
				// Landing off a ladder reopens ladder grabbing and clears the busy flag the ladder
				// trigger had set.
				if (!cm.ladderClimbing)
				{
					offLadder = true;
					busy = false;
				}
				grounded = true;
			}
			else if (!grounded && fpsJumping.fallingTimer < fpsJumping.fallTimeThreshold)
			{
				fpsJumping.fallingTimer += Time.deltaTime;
				if (fpsJumping.fallingTimer >= fpsJumping.fallTimeThreshold && !fpsJumping.jump)
				{
					fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsAnims[player.currentWeapon].jumpingAnimation.name, 0.2f);
					fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].time = 0f;
					fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				}
			}
			else if (!grounded && fpsJumping.fallingTimer >= fpsJumping.fallTimeThreshold)
			{
				fpsJumping.fallingTimer += Time.deltaTime;
				playerObjectPos = ((!crouch) ? crouchedPlayerObjectY : (crouchedPlayerObjectY - 0.2f));
				if (fpsJumping.fallingTimer > 0.5f)
				{
					fpsJumping.landSound = true;
				}
				if (fpsJumping.fallingTimer > fpsJumping.injuredTimeThreshold && !fpsJumping.superJump && fpsJumping.fallingDamage)
				{
					fpsJumping.injured = true;
				}
				if (fpsJumping.fallingTimer > fpsJumping.deadTimeThreshold && !fpsJumping.superJump && fpsJumping.fallingDamage)
				{
					fpsJumping.dead = true;
				}
			}
		}
		if (fpsIdle.doWaiting)
		{
			// Any movement, aiming, busy state, time in the air, crouching, stopWaiting or ladder
			// use cancels idling and restarts the idle timer.
			if (velocityMagnitude > 0.01f || aim || busy || !grounded || crouch || stopWaiting || cm.ladderClimbing)
			{
				StopIdle();
			}
			// A new idle clip starts after idleTimeThreshold uninterrupted seconds, or at once
			// during the level intro, and again each time the current clip reaches its end. With a
			// threshold of 10 and the timer reset at 3 s, the first clip starts after 13 s.
			if ((!waiting && (LevelStatus.introIsPlaying || Time.time > fpsIdle.idleTimer + fpsIdle.idleTimeThreshold)) || (waiting && fpsAnims[player.currentWeapon].animatedMesh[fpsIdle.waitingAnimation].time >= fpsAnims[player.currentWeapon].animatedMesh[fpsIdle.waitingAnimation].length))
			{
				// The same random index selects the sound, so idleSounds lines up with the current
				// slot's idleAnimations. An empty array or a null entry stops the audio instead.
				int idleIndex = UnityEngine.Random.Range(0, fpsAnims[player.currentWeapon].idleAnimations.Length);
				fpsIdle.waitingAnimation = fpsAnims[player.currentWeapon].idleAnimations[idleIndex].name;
				fpsAnims[player.currentWeapon].animatedMesh[fpsIdle.waitingAnimation].time = 0f;
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsIdle.waitingAnimation, 0.3f);
				if (fpsIdle.idleSounds.Length != 0 && fpsIdle.idleSounds[idleIndex] != null && !LevelStatus.introIsPlaying)
				{
					GetComponent<AudioSource>().clip = fpsIdle.idleSounds[idleIndex];
					GetComponent<AudioSource>().volume = vol;
					GetComponent<AudioSource>().Play();
				}
				else
				{
					GetComponent<AudioSource>().Stop();
				}
				waiting = true;
			}
		}
		if (player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon)
		{
			// Screen.lockCursor gates all mouse and keyboard weapon input.
			if (Screen.lockCursor && Input.GetButtonDown("DropWeapon"))
			{
				player.Drop(player.currentWeapon, true);
			}
			if (Screen.lockCursor && Input.GetButtonDown("DownSight") && !aim)
			{
				lastFireTime = Time.time;
				aim = true;
			}
			else if (Screen.lockCursor && (player.weapons[player.currentWeapon].weapon == null ? (Input.GetButtonDown("DownSight") || Input.GetButtonDown("Fire2")) : (Input.GetButtonDown("DownSight") && !FPSCamera.downSight)) && aim)
			{
				aim = false;
			}
			bool fireHeld = Screen.lockCursor && Input.GetButton("Fire1") || (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.tapCount >= 2 && fpsMovement.fireJoystick.IsFingerDown());
			// A Fire1 press while lowered only raises the weapon and leaves readyToFire false, so
			// that press does not shoot.
			if (!aim && ((Screen.lockCursor && Input.GetButtonDown("Fire1")) || (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.tapCount >= 2 && !fpsMovement.fireJoystick.IsFingerDown())))
			{
				lastFireTime = Time.time;
				readyToFire = false;
				aim = true;
			}
			else if (aim)
			{
				// Firing is blocked while busy. For slots with a weapon object it is also blocked
				// while CameraAimTargets.tooClose is set.
				if (!busy && (player.weapons[player.currentWeapon].weapon == null || !CameraAimTargets.tooClose))
				{
					if (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.tapCount >= 2 && fpsMovement.fireJoystick.IsFingerDown())
					{
						BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
						lastFireTime = Time.time;
						readyToFire = true;
					}
					// readyToFire is checked before the press below sets it. After a mouse press
					// while aiming, firing therefore begins on the next frame if the button is
					// still held.
					if (readyToFire && Screen.lockCursor && Input.GetButton("Fire1"))
					{
						BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
						lastFireTime = Time.time;
					}
				}
				if (Screen.lockCursor && Input.GetButtonDown("Fire1"))
				{
					readyToFire = true;
				}
			}
			// With a weapon object, shoot copies that weapon's own shoot field. Otherwise it is
			// derived from the input read above.
			shoot = (player.weapons[player.currentWeapon].weapon == null ? (readyToFire && !busy && fireHeld) : player.weapons[player.currentWeapon].weapon.shoot);
			if (shoot)
			{
				// Above a speed of 0.6 the walk or run shoot clip plays; otherwise the stand one
				// plays. Slots with a weapon object cut in with no fade, and slots without one
				// fade over 0.2 s.
				if (velocityMagnitude > 0.6f && !run && fpsAnims[player.currentWeapon].walkShootAnim != null)
				{
					// When the shoot and aim clips are the same length, the shoot clip starts at
					// the aim clip's current time so the stride phase carries over.
					if (fpsAnims[player.currentWeapon].animatedMesh["walkShoot" + player.currentWeapon].length == fpsAnims[player.currentWeapon].animatedMesh["walkAim" + player.currentWeapon].length)
					{
						fpsAnims[player.currentWeapon].animatedMesh["walkShoot" + player.currentWeapon].time = fpsAnims[player.currentWeapon].animatedMesh["walkAim" + player.currentWeapon].time;
					}
					fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walkShoot" + player.currentWeapon, (player.weapons[player.currentWeapon].weapon == null) ? 0.2f : 0f);
				}
				else if (velocityMagnitude > 0.6f && run && fpsAnims[player.currentWeapon].runShootAnim != null)
				{
					if (fpsAnims[player.currentWeapon].animatedMesh["runShoot" + player.currentWeapon].length == fpsAnims[player.currentWeapon].animatedMesh["runAim" + player.currentWeapon].length)
					{
						fpsAnims[player.currentWeapon].animatedMesh["runShoot" + player.currentWeapon].time = fpsAnims[player.currentWeapon].animatedMesh["runAim" + player.currentWeapon].time;
					}
					fpsAnims[player.currentWeapon].animatedMesh.CrossFade("runShoot" + player.currentWeapon, (player.weapons[player.currentWeapon].weapon == null) ? 0.2f : 0f);
				}
				else if (fpsAnims[player.currentWeapon].standShootAnim != null)
				{
					if (fpsAnims[player.currentWeapon].animatedMesh["standShoot" + player.currentWeapon].length == fpsAnims[player.currentWeapon].animatedMesh["standAim" + player.currentWeapon].length)
					{
						fpsAnims[player.currentWeapon].animatedMesh["standShoot" + player.currentWeapon].time = fpsAnims[player.currentWeapon].animatedMesh["standAim" + player.currentWeapon].time;
					}
					fpsAnims[player.currentWeapon].animatedMesh.CrossFade("standShoot" + player.currentWeapon, (player.weapons[player.currentWeapon].weapon == null) ? 0.2f : 0f);
				}
			}
			else if (fpsAnims[player.currentWeapon].walkShootAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("walkShoot" + player.currentWeapon))
			{
				fpsAnims[player.currentWeapon].animatedMesh.Stop("walkShoot" + player.currentWeapon);
			}
			else if (fpsAnims[player.currentWeapon].runShootAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("runShoot" + player.currentWeapon))
			{
				fpsAnims[player.currentWeapon].animatedMesh.Stop("runShoot" + player.currentWeapon);
			}
			else if (fpsAnims[player.currentWeapon].standShootAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("standShoot" + player.currentWeapon))
			{
				fpsAnims[player.currentWeapon].animatedMesh.Stop("standShoot" + player.currentWeapon);
			}
			if (aim)
			{
				if (!CameraAimTargets.aimed)
				{
					FPSCamera.downSight = false;
				}
				// With aimTime 2 and a last shot at 10 s, moving above 0.6 at 12.1 s lowers the
				// weapon. If onlyWhenRun is set, this happens only while running. Slots without a
				// weapon object keep aim.
				if (player.weapons[player.currentWeapon].weapon != null && aimTime > 0f && Time.time - lastFireTime > aimTime && velocityMagnitude > 0.6f && (!onlyWhenRun || run))
				{
					aim = false;
				}
			}
			else
			{
				readyToFire = false;
			}
			foreach (AimWeapons aimWeapon in aimWeapons)
			{
				aimWeapon.on = (noAimWhenBusy ? (aim && !busy) : aim);
			}
			// Sighting down forces aim on and refreshes lastFireTime every frame, so the automatic
			// lowering above cannot trigger while sighting.
			if (FPSCamera.downSight)
			{
				aim = true;
				lastFireTime = Time.time;
			}
			if (crosshair != null)
			{
				crosshair.Fade(aim && !busy && CameraAimTargets.aimed && !FPSCamera.downSight);
			}
			if (armIK != null && player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.leftArmPos != null && (fpsLeftHand.alwaysSnapHandToWeapon ? (!busy) : aim))
			{
				// On the ground the left hand snaps unless idling; in the air it snaps only if
				// includingJump is set; while idling it snaps only if includingIdle is set.
				// Otherwise adjustment 0 releases the arm.
				if ((!grounded ? fpsLeftHand.includingJump : !waiting) || (fpsLeftHand.includingIdle && waiting))
				{
					armIK.arms[0].aimWeapon = player.weapons[player.currentWeapon].weapon.leftArmPos;
					armIK.arms[0].adjustment = 1;
				}
				else if (armIK != null)
				{
					armIK.arms[0].adjustment = 0;
				}
			}
			else if (armIK != null)
			{
				armIK.arms[0].adjustment = 0;
			}
		}
		else
		{
			aim = false;
			shoot = false;
		}
		if (velocityMagnitude > 0.6f && !run)
		{
			if (!aim && fpsAnims[player.currentWeapon].walkAnim != null)
			{
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walk" + player.currentWeapon, 0.2f);
			}
			else if (fpsAnims[player.currentWeapon].walkAimAnim != null)
			{
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walkAim" + player.currentWeapon, 0.2f);
			}
			// The head-bob frequency is set so one full bob cycle (2π) spans the aim-walk clip
			// scaled by the multiplier. For example, a clip of 1 s at speed 1 gives π/0.5 = 6.28
			// rad/s. This reads the walkAim clip even when the plain walk clip is playing, and the
			// walk clip when there is no walkAim clip.
			float walkLength = fpsAnims[player.currentWeapon].animatedMesh[(fpsAnims[player.currentWeapon].walkAimAnim != null ? "walkAim" : "walk") + player.currentWeapon].length;
			fpsCam.headBobSpeed = walkAnimsSpeed * Mathf.PI / (0.5f * walkHeadBobMultiplier * walkLength);
			// A footstep fires once footstepTimer has passed while grounded. Feet alternate
			// through swapFoot, and if a foot transform is missing the print goes to the other
			// foot or is not sent. On ladders only OnFootStrike is sent.
			if (grounded && !(Time.time <= footstepTimer))
			{
				if (leftFoot != null && swapFoot)
				{
					if (!cm.ladderClimbing)
					{
						BroadcastMessage("FootPrint", leftFoot, SendMessageOptions.DontRequireReceiver);
					}
					swapFoot = !swapFoot;
				}
				else if (rightFoot != null)
				{
					if (!cm.ladderClimbing)
					{
						BroadcastMessage("FootPrint", rightFoot, SendMessageOptions.DontRequireReceiver);
					}
					swapFoot = !swapFoot;
				}
				BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
				// This gives two steps per head-bob cycle: a 1 s clip at speed 1 with multiplier 1
				// yields a step every 0.5 s.
				footstepTimer = Time.time + 0.5f * walkHeadBobMultiplier * walkLength / walkAnimsSpeed;
			}
		}
		else if (velocityMagnitude > 0.6f && run)
		{
			if (!aim && fpsAnims[player.currentWeapon].runAnim != null)
			{
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("run" + player.currentWeapon, 0.2f);
			}
			else if (fpsAnims[player.currentWeapon].runAimAnim != null)
			{
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("runAim" + player.currentWeapon, 0.2f);
			}
			float runLength = fpsAnims[player.currentWeapon].animatedMesh[(fpsAnims[player.currentWeapon].runAimAnim != null ? "runAim" : "run") + player.currentWeapon].length;
			// A 0.8 s run clip at speed 1 with multiplier 1 gives π/0.4 ≈ 7.85 here and a footstep
			// every 0.4 s below.
			fpsCam.headBobSpeed = runAnimsSpeed * Mathf.PI / (0.5f * runHeadBobMultiplier * runLength);
			if (grounded && !(Time.time <= footstepTimer))
			{
				if (leftFoot != null && swapFoot)
				{
					if (!cm.ladderClimbing)
					{
						BroadcastMessage("FootPrint", leftFoot, SendMessageOptions.DontRequireReceiver);
					}
					swapFoot = !swapFoot;
				}
				else if (rightFoot != null)
				{
					if (!cm.ladderClimbing)
					{
						BroadcastMessage("FootPrint", rightFoot, SendMessageOptions.DontRequireReceiver);
					}
					swapFoot = !swapFoot;
				}
				BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
				footstepTimer = Time.time + 0.5f * runHeadBobMultiplier * runLength / runAnimsSpeed;
			}
		}
		else if (!waiting)
		{
			if (!aim && fpsAnims[player.currentWeapon].standAnim != null)
			{
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("stand" + player.currentWeapon, 0.2f);
			}
			else if (fpsAnims[player.currentWeapon].standAimAnim != null)
			{
				fpsAnims[player.currentWeapon].animatedMesh.CrossFade("standAim" + player.currentWeapon, 0.2f);
			}
		}
		// Only the local Y is eased: over 0.2 s on the ground, or over jumpLandCrouchTime in the
		// air.
		playerObject.localPosition = new Vector3(playerObject.localPosition.x, Mathf.SmoothDamp(playerObject.localPosition.y, playerObjectPos, ref playerObjectVelocity, (!grounded) ? fpsJumping.jumpLandCrouchTime : 0.2f), playerObject.localPosition.z);
		if (Input.GetButtonDown("Crouch"))
		{
			Crouch();
		}
	}

	/// <summary>
	/// Toggles crouching only when grounded (or when jumping is off) and not on a ladder. It swaps
	/// the controller's height and center Y between the crouched values and the standing values
	/// saved in Start.
	/// </summary>
	public void Crouch()
	{
		if ((!fpsJumping.doJumping || grounded) && !cm.ladderClimbing)
		{
			if (!crouch)
			{
				controller.height = crouchedControllerHeight;
				controller.center = new Vector3(controller.center.x, crouchedControllerCenterY, controller.center.z);
				playerObjectPos = crouchedPlayerObjectY;
				crouch = true;
			}
			else
			{
				controller.height = currControllerHeight;
				controller.center = new Vector3(controller.center.x, currControllerCenterY, controller.center.z);
				playerObjectPos = currPlayerObjectY;
				crouch = false;
			}
		}
	}

	/// <summary>
	/// Update calls this every frame while the player is active, which keeps the idle countdown
	/// starting from now.
	/// </summary>
	public void StopIdle()
	{
		if (waiting)
		{
			fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsIdle.waitingAnimation);
			if (fpsIdle.idleSounds.Length != 0)
			{
				GetComponent<AudioSource>().Stop();
			}
		}
		fpsIdle.idleTimer = Time.time;
		waiting = false;
	}

	/// <summary>
	/// Coroutine that turns the body toward the target in the horizontal plane and pushes forward
	/// while farther than minDistance. It ends once within minDistance and facing within 5 degrees.
	/// During bomb deactivation it leaves moved true for DeactivateBomb to clear.
	/// </summary>
	public IEnumerator MovePlayer(Vector3 position, float minDistance)
	{
		moved = true;
		do
		{
			Vector3 direction = position - t.position;
			direction.y = 0f;
			float angle = Vector3.Angle(t.forward, direction);
			float distance = direction.magnitude;
			if (angle < 5f && distance <= minDistance)
			{
				cm.inputMoveDirection = Vector3.zero;
				if (!deactivate)
				{
					moved = false;
				}
				yield break;
			}
			Vector3 facingDirection = direction;
			if (facingDirection.magnitude > 1f)
			{
				facingDirection = facingDirection.normalized;
			}
			UpdateFacingDirection(facingDirection);
			if (distance > minDistance)
			{
				Vector3 moveDirection = Vector3.forward;
				if (moveDirection.magnitude > 1f)
				{
					moveDirection = moveDirection.normalized;
				}
				cm.inputMoveDirection = t.TransformDirection(moveDirection);
			}
			else
			{
				cm.inputMoveDirection = Vector3.zero;
			}
			yield return null;
		}
		while (true);
	}

	/// <summary>
	/// The turn is at most maxRotationSpeed times deltaTime degrees, scaled in the air by the
	/// motor's air-to-ground acceleration ratio. Directions with a squared length of 0.01 or less
	/// are ignored.
	/// </summary>
	public void UpdateFacingDirection(Vector3 facingDirection)
	{
		if (!(facingDirection.sqrMagnitude <= 0.01f))
		{
			float angle = ((!cm.grounded) ? (fpsMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration) : fpsMovement.maxRotationSpeed) * Time.deltaTime;
			Vector3 forward = ConstantSlerp(t.forward, facingDirection, angle);
			// Flattening onto the body's up plane keeps the turn level.
			forward = ProjectOntoPlane(forward, t.up);
			t.rotation = Quaternion.LookRotation(forward, t.up);
		}
	}

	public Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
	{
		return v - Vector3.Project(v, normal);
	}

	/// <summary>
	/// Slerps by the fraction that covers angle degrees of the remaining gap. With 7.2 degrees per
	/// frame and 36 remaining, t is 0.2; a step larger than the gap clamps t to 1.
	/// </summary>
	public Vector3 ConstantSlerp(Vector3 from, Vector3 to, float angle)
	{
		float t = Mathf.Min(1f, angle / Vector3.Angle(from, to));
		return Vector3.Slerp(from, to, t);
	}

	/// <summary>
	/// Coroutine. A call while busy is ignored. Otherwise it holds busy for reloadTime seconds with
	/// the reload clip playing, then clears busy and gunIsEmpty.
	/// </summary>
	public IEnumerator Reloading(float reloadTime)
	{
		if (busy)
		{
			yield break;
		}
		busy = true;
		if (fpsAnims[player.currentWeapon].reloadAnim != null)
		{
			fpsAnims[player.currentWeapon].animatedMesh.CrossFade("reload" + player.currentWeapon, 0.2f);
		}
		yield return new WaitForSeconds(reloadTime);
		if (fpsAnims[player.currentWeapon].reloadAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("reload" + player.currentWeapon))
		{
			fpsAnims[player.currentWeapon].animatedMesh.Stop("reload" + player.currentWeapon);
		}
		gunIsEmpty = false;
		busy = false;
	}

	/// <summary>
	/// Holds busy for the fixed timeForChangeWeapon or the change clip's length, and waits not at
	/// all if neither applies. While deactivate is set, it leaves busy set for DeactivateBomb to
	/// clear.
	/// </summary>
	public IEnumerator WeaponChanged()
	{
		busy = true;
		if (fpsAnims[player.currentWeapon].changeWeaponAnim != null)
		{
			fpsAnims[player.currentWeapon].animatedMesh.CrossFade("changeWeapon" + player.currentWeapon, 0.2f);
		}
		if (fpsAnims[player.currentWeapon].setTimeForChange)
		{
			yield return new WaitForSeconds(fpsAnims[player.currentWeapon].timeForChangeWeapon);
		}
		else if (fpsAnims[player.currentWeapon].changeWeaponAnim != null)
		{
			yield return new WaitForSeconds(fpsAnims[player.currentWeapon].animatedMesh["changeWeapon" + player.currentWeapon].length);
		}
		if (fpsAnims[player.currentWeapon].changeWeaponAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("changeWeapon" + player.currentWeapon))
		{
			fpsAnims[player.currentWeapon].animatedMesh.Stop("changeWeapon" + player.currentWeapon);
		}
		if (!deactivate)
		{
			if (player.weapons[player.currentWeapon].weapon == null)
			{
				aim = true;
			}
			gunIsEmpty = false;
			busy = false;
		}
	}

	/// <summary>
	/// Coroutine that crouches the player, sets moved and busy, runs the change wait, hides the
	/// weapon, and plays the deactivate clip for the remaining time. It then reselects the weapon
	/// and restores the previous crouch. With deactivateTime 5 and a 1 s change, the clip plays for
	/// 4 s.
	/// </summary>
	public IEnumerator DeactivateBomb(float deactivateTime)
	{
		deactivate = true;
		busy = true;
		moved = true;
		// Only a crouch that this routine started is undone at the end.
		bool wasCrouch = false;
		if (!crouch)
		{
			Crouch();
		}
		else
		{
			wasCrouch = true;
		}
		yield return StartCoroutine(WeaponChanged());
		BroadcastMessage("HideCurrentWeapon", SendMessageOptions.DontRequireReceiver);
		fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsAnims[player.currentWeapon].deactivateAnimation.name, 0f);
		if (fpsAnims[player.currentWeapon].setTimeForChange)
		{
			yield return new WaitForSeconds(deactivateTime - fpsAnims[player.currentWeapon].timeForChangeWeapon);
		}
		else
		{
			yield return new WaitForSeconds(deactivateTime - (fpsAnims[player.currentWeapon].changeWeaponAnim != null ? fpsAnims[player.currentWeapon].animatedMesh["changeWeapon" + player.currentWeapon].length : 0f));
		}
		fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsAnims[player.currentWeapon].deactivateAnimation.name);
		BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
		if (!wasCrouch)
		{
			Crouch();
		}
		moved = false;
		busy = false;
		deactivate = false;
	}

	/// <summary>
	/// Message handler that sets gunIsEmpty. Reloading and WeaponChanged clear it.
	/// </summary>
	public void GunIsEmpty()
	{
		gunIsEmpty = true;
	}

	/// <summary>
	/// Flips the default gait that the shift test in Update compares against.
	/// </summary>
	public void Run()
	{
		fpsMovement.defaultIsWalk = !fpsMovement.defaultIsWalk;
	}

	/// <summary>
	/// Queues a jump that Update starts only when grounded. It is ignored during a jump or when no
	/// slot has a jumping clip.
	/// </summary>
	public void Jump()
	{
		if (fpsJumping.doJumping && !fpsJumping.jump)
		{
			fpsJumping.doJump = true;
		}
	}

	/// <summary>
	/// Raises the motor's jump height and queues a jump. Landing restores the saved height and
	/// clears superJump, which suppresses fall damage for this jump.
	/// </summary>
	public void SuperJump(float superHeight)
	{
		if (fpsJumping.doJumping && !fpsJumping.superJump)
		{
			cm.jumping.baseHeight = superHeight;
			fpsJumping.superJump = true;
			fpsJumping.doJump = true;
		}
	}

	/// <summary>
	/// Invoked one second after the ladder top is reached. It reopens ladder grabbing and sends
	/// ToggleTop to the top object a second time.
	/// </summary>
	public void OffLadder()
	{
		offLadder = true;
		ladderTop.SendMessage("ToggleTop");
	}

	/// <summary>
	/// Reaching a TopLadder trigger while climbing ends the climb and clears busy. Until OffLadder
	/// runs a second later, OnTriggerStay cannot restart the climb.
	/// </summary>
	public void OnTriggerEnter(Collider col)
	{
		if (!offLadder && col.tag == "TopLadder")
		{
			ladderTop = col.gameObject;
			ladderTop.SendMessage("ToggleTop");
			cm.ladderClimbing = false;
			busy = false;
			Invoke("OffLadder", 1f);
			Debug.Log("OffLadder!");
		}
	}

	/// <summary>
	/// Any frame inside a Ladder trigger while offLadder is true starts climbing, which makes
	/// movement input vertical and sets busy.
	/// </summary>
	public void OnTriggerStay(Collider col)
	{
		if (col.transform.tag == "Ladder" && offLadder)
		{
			busy = true;
			cm.ladderClimbing = true;
			Debug.Log("Ladder!");
			offLadder = false;
		}
	}

	/// <summary>
	/// Syncs the camera's angles and their inertial copies to the body's rotation. It clears jump,
	/// fall, aim, shoot, busy and idle state, stands the player up and leaves any ladder.
	/// </summary>
	public void IsDead()
	{
		fpsCam.x = t.localRotation.eulerAngles.y;
		fpsCam.y = t.localRotation.eulerAngles.x;
		fpsCam.inertialX = fpsCam.x;
		fpsCam.inertialY = fpsCam.y;
		if (fpsJumping.doJumping)
		{
			fpsJumping.fallingTimer = 0;
			fpsJumping.landSound = false;
			fpsJumping.injured = false;
			fpsJumping.dead = false;
			fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsAnims[player.currentWeapon].jumpingAnimation.name);
		}
		aim = false;
		shoot = false;
		busy = false;
		StopIdle();
		// Crouch checks the grounded and ladder conditions, so this stand-up is skipped when
		// either one blocks it.
		if (crouch)
		{
			Crouch();
		}
		if (cm.ladderClimbing)
		{
			offLadder = true;
			cm.ladderClimbing = false;
		}
	}
}
