/*
 * Drives a third-person player each frame through the legacy Animation component. Update turns
 * look and move input into body rotation and CharacterMotor movement. It blends each weapon's
 * normal, crouch, aim and fire animation groups from weights that fade between 0 and 1. It also
 * runs jumping, fall damage, idle animations, ladders, sliding, crouching and weapon controls.
 * Start registers extra clips under generated names such as "reload0" or "impactFront2", and later
 * code finds them by those same names. The static busy flag is set by the coroutines, triggers and
 * sliding, and blocks firing, idling, reloading and head-look while raised.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/TPS Animation")]
public class TPSAnimation : MonoBehaviour
{
	public TPSMovement tpsMovement = new TPSMovement();

	public float aimTime;

	public bool lookAtEnemies = true;

	/// <summary>
	/// Mixing transform for the upper-body clips (reload, weapon change, deactivate), so they move
	/// only this bone and the bones under it.
	/// </summary>
	public Transform spine;

	/// <summary>
	/// Indexed by weapon slot. Update reads tpsAnims[index] for every slot in player.weapons, so it
	/// must hold at least as many entries.
	/// </summary>
	public TPSAnims[] tpsAnims = new TPSAnims[1];

	/// <summary>
	/// When set, the "LocomotionSystem" state's weight is reduced by the summed weights of the
	/// current stance's noLocomotion clips.
	/// </summary>
	public bool noLocomotionOnStops;

	public AnimationClip deactivateAnimation;

	public AnimationClip ladderClimbAnimation;

	public AnimationClip slidingAnimation;

	public TPSDamage tpsDamage = new TPSDamage();

	public TPSJumping tpsJumping = new TPSJumping();

	public TPSIdle tpsIdle = new TPSIdle();

	public TPSLeftHand tpsLeftHand = new TPSLeftHand();

	/// <summary>
	/// The three crouched values are applied by Crouch. The standing values it switches back to are
	/// captured in Start.
	/// </summary>
	public float crouchedControllerHeight = 0.9f;

	public float crouchedControllerCenterY = 0.47f;

	public float crouchedPlayerObjectY = 0.8f;

	/// <summary>
	/// Static, so every instance shares it. It is raised during reload, weapon change, sliding,
	/// ladder climbing, bomb deactivation and hit reactions, and it stops firing and idling.
	/// </summary>
	[NonSerialized]
	public static bool busy;

	/// <summary>
	/// Raw yaw and pitch targets, accumulated from look input each frame; x and y below trail them
	/// and x steers the body.
	/// </summary>
	[HideInInspector]
	public float inputX;

	[HideInInspector]
	public float inputY;

	[HideInInspector]
	public float x;

	[HideInInspector]
	public float y;

	[HideInInspector]
	public bool crouch;

	[HideInInspector]
	public bool aim;

	[HideInInspector]
	public bool shoot;

	[HideInInspector]
	public bool gunIsEmpty;

	/// <summary>
	/// Set from outside to cancel any idle animation; Update checks it every frame.
	/// </summary>
	[HideInInspector]
	public bool stopWaiting;

	[HideInInspector]
	public bool inWater;

	[HideInInspector]
	public bool underWater;

	/// <summary>
	/// True while an idle clip from tpsIdle is playing.
	/// </summary>
	[HideInInspector]
	public bool waiting;

	private Transform t;

	private Animation a;

	private CharacterController controller;

	private CharacterMotor cm;

	private Player player;

	private Transform playerObject;

	private TPSCamera tpsCam;

	private WaterInteractions waterScript;

	private UnderwaterEffects underwaterScript;

	private FootPrints footprintsScript;

	private FadeGUITexture crosshair;

	private AimWeapons[] aimWeapons;

	private LegAnimator la;

	private ArmIK armIK;

	private HeadLook headLook;

	private HeadLookController headLookControl;

	/// <summary>
	/// Head-look rotation multiplier as found at Start. It is restored whenever the player is
	/// neither shooting nor busy.
	/// </summary>
	private float headLookRotation;

	/// <summary>
	/// Top-of-ladder trigger object, stored on entry so that OffLadder can message it again one
	/// second later.
	/// </summary>
	private GameObject ladderTop;

	/// <summary>
	/// The four weights stay in [0,1] because they change only through CrossFadeUp and
	/// CrossFadeDown.
	/// </summary>
	private float groundedWeight = 1f;

	private float crouchWeight;

	private float aimWeight;

	private float fireWeight;

	/// <summary>
	/// While true, Update ignores player movement input; MovePlayer and DeactivateBomb drive the
	/// motor instead.
	/// </summary>
	private bool moved;

	private bool run;

	/// <summary>
	/// This script's own grounded state. It changes only inside the jump handling, so it can lag
	/// cm.grounded by a frame.
	/// </summary>
	private bool grounded = true;

	private bool sliding;

	private bool deactivate;

	/// <summary>
	/// True when not on a ladder. OnTriggerStay grabs a ladder only while this is true, which stops
	/// it re-grabbing every frame.
	/// </summary>
	private bool offLadder = true;

	/// <summary>
	/// Remembers that the down-sight view was open when something closed it, so it can be reopened
	/// afterwards.
	/// </summary>
	private bool inSight;

	/// <summary>
	/// Aiming started by a Fire1 press leaves this false, so the same press does not also fire.
	/// </summary>
	private bool readyToFire;

	private float lastFireTime;

	private float currControllerHeight;

	private float currControllerCenterY;

	private float currPlayerObjectY;

	/// <summary>
	/// Target local height for playerObject; Update smooths the real height toward it.
	/// </summary>
	private float playerObjectPos;

	private float playerObjectVelocity;

	/// <summary>
	/// Audio volume at Start, reused for one-shot jump and land sounds and for idle sounds.
	/// </summary>
	private float vol;

	public virtual void Start()
	{
		t = transform;
		// The legacy Animation component; every clip lookup in this class goes through it.
		a = animation;
		controller = GetComponent<CharacterController>();
		cm = GetComponent<CharacterMotor>();
		player = GetComponent<Player>();
		// Reads a static, so LevelStatus.playerObject must be assigned before this Start runs.
		playerObject = LevelStatus.playerObject.transform;
		tpsCam = GetComponentInChildren<TPSCamera>();
		aimWeapons = GetComponentsInChildren<AimWeapons>(true);
		waterScript = GetComponentInChildren<WaterInteractions>();
		underwaterScript = (UnderwaterEffects)FindObjectOfType(typeof(UnderwaterEffects));
		footprintsScript = GetComponentInChildren<FootPrints>();
		headLookControl = GetComponent<HeadLookController>();
		la = GetComponent<LegAnimator>();
		armIK = GetComponent<ArmIK>();
		headLook = GetComponent<HeadLook>();
		if (headLook != null)
		{
			headLookRotation = headLook.rotationMultiplier;
		}
		if (player.playerGUI.crosshairGUI != null)
		{
			crosshair = player.playerGUI.crosshairGUI.gameObject.GetComponent<FadeGUITexture>();
		}
		// Seeding the look targets from the current rotation keeps the first Update from snapping
		// the body around.
		inputX = t.localRotation.eulerAngles.y;
		inputY = t.localRotation.eulerAngles.x;
		run = (!tpsMovement.defaultIsWalk ? true : false);
		tpsMovement.currWalkMultiplier = tpsMovement.walkMultiplier;
		// Stores the normal jump height, because SuperJump raises cm.jumping.baseHeight and
		// landing restores it from here.
		tpsJumping.currJumpHeight = cm.jumping.baseHeight;
		currControllerHeight = controller.height;
		currControllerCenterY = controller.center.y;
		currPlayerObjectY = playerObject.localPosition.y;
		playerObjectPos = currPlayerObjectY;
		vol = audio.volume;
		// Keyboard movement is turned off on iPhone and Android builds, leaving the on-screen
		// joysticks.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			tpsMovement.useKeyboard = false;
		}
		// A slot marked as held but with no weapon object starts out aiming; WeaponChanged applies
		// the same rule.
		if (player.weapons[player.currentWeapon].weapon == null && player.weapons[player.currentWeapon].hasWeapon)
		{
			aim = true;
		}
		// For each slot, registers copies such as "reload0" and "cchangeWeapon0" on layer 3,
		// masked to the spine. Reloading and WeaponChanged look them up using
		// player.currentWeapon.
		for (int i = 0; i < tpsAnims.Length; i++)
		{
			SetupAnimation(tpsAnims[i].reloadAnim, "reload" + i, 3, spine);
			SetupAnimation(tpsAnims[i].crouchReloadAnim, "creload" + i, 3, spine);
			SetupAnimation(tpsAnims[i].changeWeaponAnim, "changeWeapon" + i, 3, spine);
			SetupAnimation(tpsAnims[i].crouchChangeWeapon, "cchangeWeapon" + i, 3, spine);
		}
		SetupAnimation(deactivateAnimation, "deactivateUpperBody", 2, spine);
		if (ladderClimbAnimation != null)
		{
			// Ladder clip loops on layer 1. Update sets its speed from vertical velocity.
			a[ladderClimbAnimation.name].wrapMode = WrapMode.Loop;
			a[ladderClimbAnimation.name].layer = 1;
		}
		if (slidingAnimation != null)
		{
			a[slidingAnimation.name].wrapMode = WrapMode.Loop;
		}
		// A side with any empty direction has its front array cleared. From here on the front
		// array's length stands for the whole side being usable, and only front lengths are
		// checked. For example, an empty impactLeft empties impactFront, so no light hit clips are
		// registered.
		if (tpsDamage.impactBack.Length == 0 || tpsDamage.impactLeft.Length == 0 || tpsDamage.impactRight.Length == 0)
		{
			tpsDamage.impactFront = new AnimationClip[0];
		}
		if (tpsDamage.impactHeavyBack.Length == 0 || tpsDamage.impactHeavyLeft.Length == 0 || tpsDamage.impactHeavyRight.Length == 0)
		{
			tpsDamage.impactHeavyFront = new AnimationClip[0];
		}
		if (tpsDamage.deathBack.Length == 0 || tpsDamage.deathLeft.Length == 0 || tpsDamage.deathRight.Length == 0)
		{
			tpsDamage.deathFront = new AnimationClip[0];
		}
		// Light hits are additive, so they layer over the current pose. Heavy hits and deaths
		// replace it. All of them go on layer 100, above every other layer.
		if (tpsDamage.impactFront.Length != 0)
		{
			SetupAnimations(tpsDamage.impactFront, "impactFront", true);
			SetupAnimations(tpsDamage.impactBack, "impactBack", true);
			SetupAnimations(tpsDamage.impactLeft, "impactLeft", true);
			SetupAnimations(tpsDamage.impactRight, "impactRight", true);
		}
		if (tpsDamage.impactHeavyFront.Length != 0)
		{
			SetupAnimations(tpsDamage.impactHeavyFront, "impactHeavyFront", false);
			SetupAnimations(tpsDamage.impactHeavyBack, "impactHeavyBack", false);
			SetupAnimations(tpsDamage.impactHeavyLeft, "impactHeavyLeft", false);
			SetupAnimations(tpsDamage.impactHeavyRight, "impactHeavyRight", false);
		}
		if (tpsDamage.deathFront.Length != 0)
		{
			SetupAnimations(tpsDamage.deathFront, "deathFront", false);
			SetupAnimations(tpsDamage.deathBack, "deathBack", false);
			SetupAnimations(tpsDamage.deathLeft, "deathLeft", false);
			SetupAnimations(tpsDamage.deathRight, "deathRight", false);
		}
		// ClampForever holds the last frame through a long fall. doJumping is what turns on the
		// jump handling in Update.
		if (tpsJumping.jumpingAnimation != null)
		{
			a[tpsJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
			a[tpsJumping.jumpingAnimation.name].layer = 1;
			tpsJumping.doJumping = true;
		}
		// With idleAnimSpine set, idle clips play masked on layer 2 over the body. Without it they
		// play full body on layer 1.
		if (tpsIdle.idleAnimations.Length != 0)
		{
			for (int i = 0; i < tpsIdle.idleAnimations.Length; i++)
			{
				if (tpsIdle.idleAnimSpine != null)
				{
					SetupAnimation(tpsIdle.idleAnimations[i], "idleAnimation" + i, 2, tpsIdle.idleAnimSpine);
				}
				else
				{
					SetupAnimation(tpsIdle.idleAnimations[i], "idleAnimation" + i, 1, null);
				}
			}
			tpsIdle.doWaiting = true;
		}
		// Clips start only when this script crossfades them.
		a.playAutomatically = false;
		la.startAutomatically = true;
	}

	/// <summary>
	/// Adds the clip under newName as a looping state on animLayer, masked to animSpine when one is
	/// given. A null clip registers nothing, so a later lookup by that name finds no state.
	/// </summary>
	public virtual void SetupAnimation(AnimationClip animationClip, string newName, int animLayer, Transform animSpine)
	{
		if (animationClip != null)
		{
			a.AddClip(animationClip, newName);
			if (animSpine != null)
			{
				a[newName].AddMixingTransform(animSpine);
			}
			a[newName].wrapMode = WrapMode.Loop;
			a[newName].layer = animLayer;
		}
	}

	/// <summary>
	/// Registers each clip as newName plus its index from 0. PlayDamageAnim picks Random.Range(0,
	/// Length) over the same arrays, so the indices match. ClampForever holds the final pose until
	/// the clip is stopped.
	/// </summary>
	public virtual void SetupAnimations(AnimationClip[] damageAnimations, string newName, bool additive)
	{
		for (int i = 0; i < damageAnimations.Length; i++)
		{
			a.AddClip(damageAnimations[i], newName + i);
			a[newName + i].wrapMode = WrapMode.ClampForever;
			if (additive)
			{
				a[newName + i].blendMode = AnimationBlendMode.Additive;
			}
			a[newName + i].layer = 100;
		}
	}

	/// <summary>
	/// Restarts the idle timer, so an idle animation cannot begin the moment the component is
	/// enabled.
	/// </summary>
	public virtual void OnEnable()
	{
		StopIdle();
	}

	public virtual void Update()
	{
		// Skipped while paused. A zero deltaTime would also turn the zero-length fades below into
		// 0/0 and put NaN into the weights.
		if (Time.deltaTime == 0f || Time.timeScale == 0f)
		{
			return;
		}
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
			if (waterScript != null)
			{
				// Without the water script, the top of the capsule stands in for head height:
				// position.y + height/2 + center.y. For example, height 2 and center.y 1 put it 2
				// units above the position.
				underWater = waterScript.raycastPos.y < underwaterScript.waterLevel;
			}
			else
			{
				underWater = t.position.y + controller.height * 0.5f + controller.center.y < underwaterScript.waterLevel;
			}
			if (footprintsScript != null)
			{
				footprintsScript.underWater = underWater;
			}
		}
		// Mouse, second stick and camera joystick are summed, and the sum is clamped to [-1,1] per
		// frame, so a fast mouse flick of 3 counts as 1. The result is then scaled by FOV and
		// sensitivity. Pitch is subtracted, so upward mouse movement lowers inputY.
		inputX += Mathf.Clamp((tpsCam.useKeyboard ? Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal2") : 0f) + ((tpsCam.cameraJoystick == null) ? 0f : tpsCam.cameraJoystick.position.x), -1f, 1f) * tpsCam.fovMultiplier * GameStatus.mouseSensitivityX;
		inputY -= Mathf.Clamp((tpsCam.useKeyboard ? Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical2") : 0f) + ((tpsCam.cameraJoystick == null) ? 0f : tpsCam.cameraJoystick.position.y), -1f, 1f) * tpsCam.fovMultiplier * GameStatus.mouseSensitivityY;
		inputY = ClampAngle(inputY, tpsCam.yMinLimit, tpsCam.yMaxLimit);
		if (tpsCam.inertia)
		{
			// With inertia, x and y chase the targets. While shooting, except in third person
			// without down-sight, they move at a fifth of the speed, which damps aim drift. The
			// pitch rate is scaled by sensitivityX/sensitivityY.
			x = Mathf.Lerp(x, inputX, (!shoot || (tpsCam.startThirdPerson && !TPSCamera.downSight)) ? (Time.deltaTime * tpsCam.maxInertialSpeed) : (Time.deltaTime * tpsCam.maxInertialSpeed * 0.2f));
			y = Mathf.Lerp(y, inputY, (!shoot || (tpsCam.startThirdPerson && !TPSCamera.downSight)) ? (Time.deltaTime * tpsCam.maxInertialSpeed * GameStatus.mouseSensitivityX / GameStatus.mouseSensitivityY) : (Time.deltaTime * tpsCam.maxInertialSpeed * 0.2f));
		}
		else
		{
			x = ((!shoot || (tpsCam.startThirdPerson && !TPSCamera.downSight)) ? inputX : Mathf.Lerp(x, inputX, Time.deltaTime * tpsCam.maxInertialSpeed * 0.2f));
			y = ((!shoot || (tpsCam.startThirdPerson && !TPSCamera.downSight)) ? inputY : Mathf.Lerp(y, inputY, Time.deltaTime * tpsCam.maxInertialSpeed * 0.2f));
		}
		// Player movement is read only when no script drives the motor and no heavy hit is
		// playing.
		if (!moved && !tpsDamage.noRepeat)
		{
			Vector3 moveDirection = default(Vector3);
			// Body-relative mode maps sticks to x/z, or to y on a ladder. Camera-relative mode is
			// used with combined controls when not aiming, in third person and out of down-sight.
			// It builds the vector in the camera's screen plane and turns it further below.
			if (!GameStatus.combinedControls || aim || !tpsCam.startThirdPerson || TPSCamera.downSight)
			{
				if (tpsMovement.movementJoystick != null)
				{
					moveDirection = ((!cm.ladderClimbing) ? new Vector3(tpsMovement.movementJoystick.position.x, 0f, tpsMovement.movementJoystick.position.y) : new Vector3(0f, tpsMovement.movementJoystick.position.y, 0f));
				}
				// Keyboard input overwrites joystick input when both are enabled.
				if (tpsMovement.useKeyboard)
				{
					moveDirection = ((!cm.ladderClimbing) ? new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical")) : new Vector3(0f, Input.GetAxis("Vertical"), 0f));
				}
			}
			else if (GameStatus.combinedControls)
			{
				if (tpsMovement.movementJoystick != null)
				{
					moveDirection = ((!cm.ladderClimbing) ? new Vector3(tpsMovement.movementJoystick.position.x, tpsMovement.movementJoystick.position.y, 0f) : new Vector3(0f, 0f, -tpsMovement.movementJoystick.position.y));
				}
				if (tpsMovement.useKeyboard)
				{
					moveDirection = ((!cm.ladderClimbing) ? new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0f) : new Vector3(0f, 0f, -Input.GetAxis("Vertical")));
				}
			}
			// Direction is kept, and length is clamped to 1 and then squared. A half-pushed stick
			// (0.5) gives 0.25 speed, a full one gives 1, and a keyboard diagonal (length 1.414)
			// gives 1.
			if (moveDirection != Vector3.zero)
			{
				float magnitude = moveDirection.magnitude;
				moveDirection /= magnitude;
				magnitude = Mathf.Min(1f, magnitude);
				magnitude *= magnitude;
				moveDirection *= magnitude;
			}
			if (GameStatus.combinedControls && !aim && tpsCam.startThirdPerson && !TPSCamera.downSight)
			{
				// Rotates by the camera, then turns the camera's back axis onto the body's up.
				// Screen-up input then becomes camera-forward along the ground, and on a ladder
				// the negated vertical input becomes movement along up.
				moveDirection = TPSCamera.rotation * moveDirection;
				Quaternion upRotation = Quaternion.FromToRotation(TPSCamera.rotation * -Vector3.forward, t.up);
				moveDirection = upRotation * moveDirection;
			}
			// Walk is applied when "shift held or run off" differs from defaultIsWalk. With
			// defaultIsWalk false and run on, holding shift walks. While aiming sets defaultIsWalk
			// true, holding shift runs instead.
			if (tpsMovement.walkMultiplier != 1f && (Input.GetKey("left shift") || Input.GetKey("right shift") || !run) != tpsMovement.defaultIsWalk)
			{
				moveDirection *= tpsMovement.walkMultiplier;
			}
			if (crouch)
			{
				moveDirection *= tpsMovement.crouchMultiplier;
			}
			if ((waterScript != null && waterScript.waterDepth > tpsMovement.depthToReduceSpeed) || underWater)
			{
				moveDirection *= tpsMovement.waterMultiplier;
			}
			if (!GameStatus.combinedControls || aim || !tpsCam.startThirdPerson || TPSCamera.downSight)
			{
				// The body turns toward x by the shortest way, at most maxRotationSpeed degrees
				// per second. For example, currentY 350 and x 10 give Repeat(-340,360) = 20, so it
				// turns +20° rather than -340°.
				cm.inputMoveDirection = t.rotation * moveDirection;
				float currentY = t.localRotation.eulerAngles.y;
				float deltaAngle = Mathf.Repeat(x - currentY, 360f);
				if (deltaAngle > 180f)
				{
					deltaAngle -= 360f;
				}
				float newY = Mathf.MoveTowards(currentY, currentY + deltaAngle, Time.deltaTime * tpsMovement.maxRotationSpeed);
				Quaternion localRotation = t.localRotation;
				Vector3 eulerAngles = localRotation.eulerAngles;
				eulerAngles.y = newY;
				localRotation.eulerAngles = eulerAngles;
				t.localRotation = localRotation;
			}
			else if (GameStatus.combinedControls)
			{
				// In camera-relative mode the vector is already in world space, and the body turns
				// to face the direction of travel.
				cm.inputMoveDirection = moveDirection;
				UpdateFacingDirection(moveDirection);
			}
		}
		int index = 0;
		if (ladderClimbAnimation != null && cm.ladderClimbing)
		{
			a.CrossFade(ladderClimbAnimation.name, 0.2f);
			// Speed follows vertical velocity clamped to [-1,1], so the climb clip freezes when
			// still and plays backward going down.
			a[ladderClimbAnimation.name].speed = Mathf.Clamp(controller.velocity.y, -1f, 1f);
		}
		else if (ladderClimbAnimation != null)
		{
			a.Stop(ladderClimbAnimation.name);
		}
		// Sliding starts or ends only while grounded. It zeroes all head-look segments and holds
		// busy until the slide ends.
		if (slidingAnimation != null && cm.IsSliding() && !sliding && grounded)
		{
			a.CrossFade(slidingAnimation.name, 0.2f);
			for (index = 0; index < headLookControl.segments.Length; index++)
			{
				headLookControl.segments[index].effect = 0;
			}
			busy = true;
			sliding = true;
		}
		else if (slidingAnimation != null && !cm.IsSliding() && sliding && grounded)
		{
			a.Stop(slidingAnimation.name);
			busy = false;
			sliding = false;
		}
		if (tpsJumping.doJumping)
		{
			// A double tap released on the jump joystick while aiming drops aim. A double tap held
			// while not aiming jumps once; canJump stays off until the joystick reports no taps
			// and no finger.
			if (aim && tpsMovement.jumpJoystick != null && tpsMovement.jumpJoystick.tapCount == 2 && !tpsMovement.jumpJoystick.IsFingerDown())
			{
				aim = false;
			}
			else if (!aim && tpsJumping.canJump && tpsMovement.jumpJoystick != null && tpsMovement.jumpJoystick.tapCount == 2 && tpsMovement.jumpJoystick.IsFingerDown())
			{
				Jump();
				tpsJumping.canJump = false;
			}
			if (tpsMovement.jumpJoystick != null && tpsMovement.jumpJoystick.tapCount == 0 && !tpsMovement.jumpJoystick.IsFingerDown())
			{
				tpsJumping.canJump = true;
			}
			cm.inputJump = Input.GetButton("Jump") || tpsJumping.doJump;
			// A grounded jump press starts the jump clip from jumpTimeStart. Stepping off an edge
			// only clears grounded, and the fall clip waits for the timer below.
			if (grounded)
			{
				if (Input.GetButtonDown("Jump") || tpsJumping.doJump)
				{
					tpsJumping.doJump = false;
					cm.ladderClimbing = false;
					grounded = false;
					tpsJumping.jump = true;
					if (tpsJumping.jumpingSound != null)
					{
						audio.PlayOneShot(tpsJumping.jumpingSound, vol);
					}
					a.CrossFade(tpsJumping.jumpingAnimation.name, 0.1f);
					a[tpsJumping.jumpingAnimation.name].time = tpsJumping.jumpTimeStart;
					a[tpsJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				}
				else if (grounded && !cm.grounded)
				{
					grounded = false;
				}
			}
			else if (!grounded && cm.grounded)
			{
				// Injury and death flags set during a long fall are paid on landing: half of
				// maximumHitPoints, or twice it (50 or 200 with 100 max). Both are skipped
				// underwater.
				if (tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold)
				{
					if (tpsJumping.landSound)
					{
						if (tpsJumping.landingSound != null && !inWater && !underWater)
						{
							audio.PlayOneShot(tpsJumping.landingSound, vol);
						}
						tpsJumping.landSound = false;
					}
					if (tpsJumping.injured)
					{
						if (!underWater)
						{
							BroadcastMessage("ApplyDamage", new DamageInfo(0.5f * player.playerHealth.maximumHitPoints, controller.velocity, false, false));
						}
						tpsJumping.injured = false;
					}
					if (tpsJumping.dead)
					{
						if (!underWater)
						{
							BroadcastMessage("ApplyDamage", new DamageInfo(2f * player.playerHealth.maximumHitPoints, Vector3.zero, false, false));
						}
						tpsJumping.dead = false;
					}
				}
				// Reduces to "jumped, or fell past the threshold". A short drop never started the
				// clip, so it is not stopped either.
				if (tpsJumping.jump || (!tpsJumping.jump && tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold))
				{
					a.Stop(tpsJumping.jumpingAnimation.name);
				}
				tpsJumping.fallingTimer = 0;
				tpsJumping.jump = false;
				tpsJumping.superJump = false;
				cm.jumping.baseHeight = tpsJumping.currJumpHeight;
				// Landing clears busy only when not on a ladder, since ladder climbing holds busy
				// itself.
				if (!cm.ladderClimbing)
				{
					offLadder = true;
					busy = false;
				}
				grounded = true;
			}
			else if (!grounded && tpsJumping.fallingTimer < tpsJumping.fallTimeThreshold)
			{
				tpsJumping.fallingTimer += Time.deltaTime;
				if (tpsJumping.fallingTimer >= tpsJumping.fallTimeThreshold && !tpsJumping.jump)
				{
					a.CrossFade(tpsJumping.jumpingAnimation.name, 0.2f);
					a[tpsJumping.jumpingAnimation.name].time = tpsJumping.jumpTimeStart;
					a[tpsJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				}
			}
			else if (!grounded && tpsJumping.fallingTimer >= tpsJumping.fallTimeThreshold)
			{
				// Past the threshold the fall keeps being timed. A land sound is armed after 0.5
				// s, and injury or death is armed at their thresholds unless falling damage is off
				// or this is a super jump.
				tpsJumping.fallingTimer += Time.deltaTime;
				if (tpsJumping.fallingTimer > 0.5f)
				{
					tpsJumping.landSound = true;
				}
				if (tpsJumping.fallingTimer > tpsJumping.injuredTimeThreshold && tpsJumping.fallingDamage && !tpsJumping.superJump)
				{
					tpsJumping.injured = true;
				}
				if (tpsJumping.fallingTimer > tpsJumping.deadTimeThreshold && tpsJumping.fallingDamage && !tpsJumping.superJump)
				{
					tpsJumping.dead = true;
				}
			}
		}
		if (tpsIdle.doWaiting)
		{
			// Any movement faster than 0.01, aiming, busy, partial airborne blend, crouch or
			// stopWaiting restarts the idle timer and ends the idle clip.
			if (controller.velocity.magnitude > 0.01f || aim || busy || groundedWeight < 1f || crouch || stopWaiting)
			{
				StopIdle();
			}
			// A new random idle clip starts once the timer threshold passes, or while the intro
			// plays, or when the current clip reaches its length. Its time keeps growing past the
			// length under ClampForever. When idleSounds is not empty it must be at least as long
			// as idleAnimations, since it is indexed the same way.
			if ((!waiting && (LevelStatus.introIsPlaying || Time.time > tpsIdle.idleTimer + tpsIdle.idleTimeThreshold)) || (waiting && !(a[tpsIdle.waitingAnimation].time < a[tpsIdle.waitingAnimation].length)))
			{
				int idleIndex = UnityEngine.Random.Range(0, tpsIdle.idleAnimations.Length);
				tpsIdle.waitingAnimation = a["idleAnimation" + idleIndex].name;
				a[tpsIdle.waitingAnimation].time = 0f;
				a[tpsIdle.waitingAnimation].wrapMode = WrapMode.ClampForever;
				a.CrossFade(tpsIdle.waitingAnimation, 0.3f);
				if (tpsIdle.idleSounds.Length != 0 && tpsIdle.idleSounds[idleIndex] != null && !LevelStatus.introIsPlaying)
				{
					audio.clip = tpsIdle.idleSounds[idleIndex];
					audio.volume = vol;
					audio.Play();
				}
				else
				{
					audio.Stop();
				}
				waiting = true;
			}
		}
		if (crouch)
		{
			// Crouch blends in over 0.3 s. In the air, jumpLandCrouchAmount gives a rate:
			// Time.deltaTime/(1/amount), so an amount of 2 fills in 0.5 s. Otherwise the crouch
			// blend fades out over 0.35 s.
			crouchWeight = CrossFadeUp(crouchWeight, 0.3f);
		}
		else if (!grounded && tpsJumping.jumpLandCrouchAmount > 0f)
		{
			crouchWeight = CrossFadeUp(crouchWeight, 1f / tpsJumping.jumpLandCrouchAmount);
		}
		else
		{
			crouchWeight = CrossFadeDown(crouchWeight, 0.35f);
		}
		float standWeight = 1f - crouchWeight;
		if (shoot)
		{
			// A fade time of 0 divides by zero to infinity, which Clamp01 turns into an instant
			// jump to 1; the down fades with 0 drop straight to 0.
			aimWeight = CrossFadeUp(aimWeight, 0f);
			fireWeight = CrossFadeUp(fireWeight, 0f);
		}
		else if (aim && !CameraAimTargets.tooClose)
		{
			aimWeight = CrossFadeUp(aimWeight, 0.15f);
			fireWeight = CrossFadeDown(fireWeight, 0f);
		}
		else
		{
			aimWeight = CrossFadeDown(aimWeight, 0.3f);
			fireWeight = CrossFadeDown(fireWeight, 0f);
		}
		// fireWeight reaches 1 only together with aimWeight, so aimOnlyWeight is never negative.
		// Standing half-aimed gives normal group 0.5, aim group 0.5 and fire group 0.
		float notAimWeight = 1f - aimWeight;
		float aimOnlyWeight = aimWeight - fireWeight;
		// Jumping, long falls, ladders, slides and heavy hits drop this over 0.2 s. Several checks
		// below, and Crouch, need it to be exactly 1.
		if (tpsJumping.jump || (!tpsJumping.jump && tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold) || cm.ladderClimbing || sliding || tpsDamage.noRepeat)
		{
			groundedWeight = CrossFadeDown(groundedWeight, 0.2f);
		}
		else
		{
			groundedWeight = CrossFadeUp(groundedWeight, 0.1f);
		}
		float locomotionWeight = 1f;
		// The current slot's groups get stance × aim state × grounded weights. Other slots' groups
		// are zeroed unless they share a name with the current slot's group, which would undo the
		// weight just set. Empty crouch names are skipped, so normal groups must exist as states.
		for (index = 0; index < player.weapons.Length; index++)
		{
			if (index == player.currentWeapon)
			{
				a[tpsAnims[index].normalGroup].weight = standWeight * notAimWeight * groundedWeight;
				if (tpsAnims[index].crouchGroup != string.Empty)
				{
					a[tpsAnims[index].crouchGroup].weight = crouchWeight * notAimWeight * groundedWeight;
				}
				if (player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon)
				{
					a[tpsAnims[index].normalAimGroup].weight = standWeight * aimOnlyWeight * groundedWeight;
					if (tpsAnims[index].crouchAimGroup != string.Empty)
					{
						a[tpsAnims[index].crouchAimGroup].weight = crouchWeight * aimOnlyWeight * groundedWeight;
					}
					a[tpsAnims[index].normalFireGroup].weight = standWeight * fireWeight * groundedWeight;
					if (tpsAnims[index].crouchFireGroup != string.Empty)
					{
						a[tpsAnims[index].crouchFireGroup].weight = crouchWeight * fireWeight * groundedWeight;
					}
				}
				if (!noLocomotionOnStops)
				{
					continue;
				}
				if (!crouch)
				{
					// Each noLocomotion clip's weight takes its share from locomotion. For
					// example, stand 0.3 with aim and fire at 0 leaves 0.7.
					locomotionWeight *= 1f - (a[tpsAnims[index].noLocomotionStand.name].weight + a[tpsAnims[index].noLocomotionStandAim.name].weight + a[tpsAnims[index].noLocomotionStandFire.name].weight);
				}
				else
				{
					locomotionWeight *= 1f - (a[tpsAnims[index].noLocomotionCrouch.name].weight + a[tpsAnims[index].noLocomotionCrouchAim.name].weight + a[tpsAnims[index].noLocomotionCrouchFire.name].weight);
				}
			}
			else
			{
				if (player.weapons.Length <= 1)
				{
					continue;
				}
				if (tpsAnims[index].normalGroup != string.Empty && tpsAnims[index].normalGroup != tpsAnims[player.currentWeapon].normalGroup)
				{
					a[tpsAnims[index].normalGroup].weight = 0f;
				}
				if (tpsAnims[index].crouchGroup != string.Empty && tpsAnims[index].crouchGroup != tpsAnims[player.currentWeapon].crouchGroup)
				{
					a[tpsAnims[index].crouchGroup].weight = 0f;
				}
				// When the current slot holds nothing, the other slots' aim and fire groups are
				// left as they are.
				if (player.weapons[player.currentWeapon].weapon == null && !player.weapons[player.currentWeapon].hasWeapon)
				{
					continue;
				}
				if (tpsAnims[index].normalAimGroup != string.Empty && tpsAnims[index].normalAimGroup != tpsAnims[player.currentWeapon].normalAimGroup)
				{
					a[tpsAnims[index].normalAimGroup].weight = 0f;
				}
				if (tpsAnims[index].crouchAimGroup != string.Empty && tpsAnims[index].crouchAimGroup != tpsAnims[player.currentWeapon].crouchAimGroup)
				{
					a[tpsAnims[index].crouchAimGroup].weight = 0f;
				}
				if (tpsAnims[index].normalFireGroup != string.Empty && tpsAnims[index].normalFireGroup != tpsAnims[player.currentWeapon].normalFireGroup)
				{
					a[tpsAnims[index].normalFireGroup].weight = 0f;
				}
				if (tpsAnims[index].crouchFireGroup != string.Empty && tpsAnims[index].crouchFireGroup != tpsAnims[player.currentWeapon].crouchFireGroup)
				{
					a[tpsAnims[index].crouchFireGroup].weight = 0f;
				}
			}
		}
		if (noLocomotionOnStops)
		{
			a["LocomotionSystem"].weight = locomotionWeight;
		}
		if (player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon)
		{
			// Mouse and button input counts only while the cursor is locked.
			if (Screen.lockCursor && Input.GetButtonDown("DropWeapon"))
			{
				player.Drop(player.currentWeapon, true);
			}
			// A Fire2 press starts aiming, and holding Zoom keeps aiming. The press also reopens
			// the down-sight view if inSight remembers it.
			if (Screen.lockCursor && ((Input.GetButtonDown("Fire2") && !aim) || Input.GetButton("Zoom")))
			{
				if (inSight && !Input.GetButton("Zoom"))
				{
					TPSCamera.downSight = true;
				}
				lastFireTime = Time.time;
				aim = true;
			}
			else if (Screen.lockCursor && Input.GetButtonDown("Fire2") && aim && !Input.GetButton("Zoom"))
			{
				// Closing down-sight here records inSight, so the view comes back the next time
				// aim starts.
				if (TPSCamera.downSight)
				{
					TPSCamera.downSight = false;
					inSight = true;
				}
				aim = false;
			}
			bool fireHeld = (Screen.lockCursor && Input.GetButton("Fire1")) || (tpsMovement.fireJoystick != null && tpsMovement.fireJoystick.tapCount >= 2 && tpsMovement.fireJoystick.IsFingerDown());
			// The first Fire1 press, or a released double tap on the fire joystick, only starts
			// aiming. readyToFire stays false so that press does not fire.
			if (!aim && ((Screen.lockCursor && Input.GetButtonDown("Fire1")) || (tpsMovement.fireJoystick != null && tpsMovement.fireJoystick.tapCount >= 2 && !tpsMovement.fireJoystick.IsFingerDown())))
			{
				if (inSight)
				{
					TPSCamera.downSight = true;
				}
				lastFireTime = Time.time;
				readyToFire = false;
				aim = true;
			}
			else if (aim)
			{
				// Firing is broadcast every frame while armed and held. It is blocked while busy,
				// and for a weapon object also while the camera target is too close.
				if (!busy && (player.weapons[player.currentWeapon].weapon == null || !CameraAimTargets.tooClose))
				{
					if (tpsMovement.fireJoystick != null && tpsMovement.fireJoystick.tapCount >= 2 && tpsMovement.fireJoystick.IsFingerDown())
					{
						BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
						lastFireTime = Time.time;
						readyToFire = true;
					}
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
			// With a weapon object, its own shoot flag is mirrored. Otherwise shooting is derived
			// from the armed, not-busy and held inputs.
			shoot = ((player.weapons[player.currentWeapon].weapon == null) ? (readyToFire && !busy && fireHeld) : player.weapons[player.currentWeapon].weapon.shoot);
			if (headLook != null)
			{
				headLook.rotationMultiplier = ((!shoot && !busy) ? headLookRotation : 0f);
			}
			// Fully grounded aiming makes walk the default, so shift runs. The crosshair shows
			// only when CameraAimTargets.aimed is set; down-sight closes while not aimed and
			// reopens from inSight once aimed.
			if (aim && !busy && groundedWeight == 1f)
			{
				if (player.weapons[player.currentWeapon].weapon != null)
				{
					tpsMovement.defaultIsWalk = true;
					if (!CameraAimTargets.aimed)
					{
						if (crosshair != null)
						{
							crosshair.Fade(false);
						}
						if (TPSCamera.downSight)
						{
							TPSCamera.downSight = false;
							inSight = true;
						}
					}
					else if (!TPSCamera.downSight)
					{
						if (crosshair != null)
						{
							crosshair.Fade(true);
						}
						if (inSight)
						{
							TPSCamera.downSight = true;
						}
					}
					if (aimWeapons.Length != 0 && aimWeight == 1f)
					{
						for (int i = 0; i < aimWeapons.Length; i++)
						{
							aimWeapons[i].on = true;
						}
					}
				}
				for (index = 0; index < headLookControl.segments.Length; index++)
				{
					if (headLookControl.segments[index].useForAiming)
					{
						// Aiming segments follow aimWeight and the others follow notAimWeight. The
						// two are swapped when the slot has no weapon object.
						headLookControl.segments[index].effect = ((player.weapons[player.currentWeapon].weapon == null) ? notAimWeight : aimWeight);
					}
					else
					{
						headLookControl.segments[index].effect = ((player.weapons[player.currentWeapon].weapon == null) ? aimWeight : notAimWeight);
					}
				}
				// Started every frame; the coroutine ends at once when walkMultiplier already
				// equals the goal, so it changes anything only during a change.
				StartCoroutine(CrossFadeMaxSpeed(tpsMovement.currWalkMultiplier, 0.3f));
			}
			else
			{
				readyToFire = false;
				// Out of aim, the walk multiplier fades to 1, so the walk scaling has no effect.
				// defaultIsWalk resets once it reaches 1 or while busy.
				if (tpsMovement.walkMultiplier == 1f || busy)
				{
					tpsMovement.defaultIsWalk = false;
				}
				if (crosshair != null)
				{
					crosshair.Fade(false);
				}
				if (aimWeapons.Length != 0)
				{
					for (int i = 0; i < aimWeapons.Length; i++)
					{
						aimWeapons[i].on = false;
					}
				}
				if (!busy && groundedWeight == 1f && !waiting && !deactivate)
				{
					for (index = 0; index < headLookControl.segments.Length; index++)
					{
						if (headLookControl.segments[index].useForAiming)
						{
							headLookControl.segments[index].effect = aimWeight;
						}
						else
						{
							headLookControl.segments[index].effect = notAimWeight;
						}
					}
				}
				else if (!deactivate)
				{
					for (index = 0; index < headLookControl.segments.Length; index++)
					{
						// Busy, airborne or idling fades each head-look segment toward 0 at a rate
						// of 3 per second.
						headLookControl.segments[index].effect = Mathf.Lerp(headLookControl.segments[index].effect, 0f, Time.deltaTime * 3f);
					}
				}
				StartCoroutine(CrossFadeMaxSpeed(1f, 0.3f));
			}
			// aimTime drops aim after that many seconds without firing, but only while moving
			// faster than 0.3 with a weapon object.
			if (aim && aimTime > 0f && Time.time - lastFireTime > aimTime && controller.velocity.magnitude > 0.3f && player.weapons[player.currentWeapon].weapon != null)
			{
				aim = false;
			}
			// The left arm snaps to the weapon's leftArmPos while aiming, or always when not busy
			// if alwaysSnapHandToWeapon is set. It also needs one of: grounded and not idling,
			// airborne with includingJump, or idling with includingIdle.
			if (armIK != null && player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.leftArmPos != null && ((!tpsLeftHand.alwaysSnapHandToWeapon) ? aim : (!busy)) && (((!grounded) ? tpsLeftHand.includingJump : (!waiting)) || (tpsLeftHand.includingIdle && waiting)))
			{
				armIK.arms[0].aimWeapon = player.weapons[player.currentWeapon].weapon.leftArmPos;
				armIK.arms[0].adjustment = 1;
			}
			else if (armIK != null)
			{
				armIK.arms[0].adjustment = 0;
			}
			if (TPSCamera.downSight)
			{
				// Down-sight forces aim, hides the crosshair and clears inSight because the view
				// is open. It refreshes lastFireTime so aimTime cannot end it.
				aim = true;
				if (crosshair != null)
				{
					crosshair.Fade(false);
				}
				inSight = false;
				lastFireTime = Time.time;
			}
		}
		else
		{
			aim = false;
			shoot = false;
			if (!busy && groundedWeight == 1f && !waiting && !deactivate)
			{
				for (index = 0; index < headLookControl.segments.Length; index++)
				{
					if (headLookControl.segments[index].useForAiming)
					{
						headLookControl.segments[index].effect = aimWeight;
					}
					else
					{
						headLookControl.segments[index].effect = notAimWeight;
					}
				}
			}
			else if (!deactivate)
			{
				for (index = 0; index < headLookControl.segments.Length; index++)
				{
					headLookControl.segments[index].effect = Mathf.Lerp(headLookControl.segments[index].effect, 0f, Time.deltaTime * 3f);
				}
			}
		}
		// playerObject moves toward playerObjectPos with a 0.1 s smooth time, easing the height
		// change from Crouch.
		float newPlayerObjectY = Mathf.SmoothDamp(playerObject.localPosition.y, playerObjectPos, ref playerObjectVelocity, 0.1f);
		Vector3 playerObjectPosition = playerObject.localPosition;
		playerObjectPosition.y = newPlayerObjectY;
		playerObject.localPosition = playerObjectPosition;
		// Crouch is read after the blending, so a toggle affects weights from the next frame on.
		if (Input.GetButtonDown("Crouch"))
		{
			Crouch();
		}
	}

	/// <summary>
	/// Directions shorter than 0.1 are ignored. In the air the turn rate is scaled by
	/// maxAirAcceleration/maxGroundAcceleration. The result is flattened onto the plane of t.up
	/// before building the rotation.
	/// </summary>
	public virtual void UpdateFacingDirection(Vector3 facingDirection)
	{
		if (!(facingDirection.sqrMagnitude <= 0.01f))
		{
			float rotationSpeed = ((!cm.grounded) ? (tpsMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration) : tpsMovement.maxRotationSpeed);
			Vector3 forward = ConstantSlerp(t.forward, facingDirection, rotationSpeed * Time.deltaTime);
			forward = ProjectOntoPlane(forward, t.up);
			t.rotation = Quaternion.LookRotation(forward, t.up);
		}
	}

	/// <summary>
	/// Removes the component along normal. For example, (1,1,0) against up gives (1,0,0).
	/// </summary>
	public virtual Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
	{
		return v - Vector3.Project(v, normal);
	}

	/// <summary>
	/// Turns at most angle degrees toward to. Vectors 90° apart with angle 30 give fraction 1/3. If
	/// they are already equal, the zero divisor makes the fraction infinite and Min caps it at 1.
	/// </summary>
	public virtual Vector3 ConstantSlerp(Vector3 from, Vector3 to, float angle)
	{
		float fraction = Mathf.Min(1f, angle / Vector3.Angle(from, to));
		return Vector3.Slerp(from, to, fraction);
	}

	/// <summary>
	/// Linear step, so a full 0 to 1 fade takes fadeTime seconds. At 60 fps with 0.3 s that is
	/// about 0.056 per frame, about 18 frames.
	/// </summary>
	public virtual float CrossFadeUp(float weight, float fadeTime)
	{
		return Mathf.Clamp01(weight + Time.deltaTime / fadeTime);
	}

	public virtual float CrossFadeDown(float weight, float fadeTime)
	{
		return Mathf.Clamp01(weight - Time.deltaTime / fadeTime);
	}

	/// <summary>
	/// Lerps walkMultiplier linearly from its value at start to goalValue over fadeLength seconds,
	/// then sets the goal exactly.
	/// </summary>
	public virtual IEnumerator CrossFadeMaxSpeed(float goalValue, float fadeLength)
	{
		if (tpsMovement.walkMultiplier == goalValue)
		{
			yield break;
		}
		float startTime = Time.time;
		float startValue = tpsMovement.walkMultiplier;
		while (Time.time < startTime + fadeLength)
		{
			tpsMovement.walkMultiplier = Mathf.Lerp(startValue, goalValue, Mathf.InverseLerp(startTime, startTime + fadeLength, Time.time));
			yield return null;
		}
		tpsMovement.walkMultiplier = goalValue;
	}

	/// <summary>
	/// Refused unless fully grounded and the current slot has a crouch group. Otherwise it toggles
	/// the controller height and center and the playerObject target height between crouched and
	/// standing.
	/// </summary>
	public virtual void Crouch()
	{
		if (groundedWeight != 1f || tpsAnims[player.currentWeapon].crouchGroup == string.Empty)
		{
			return;
		}
		if (!crouch)
		{
			controller.height = crouchedControllerHeight;
			Vector3 crouchedCenter = controller.center;
			crouchedCenter.y = crouchedControllerCenterY;
			controller.center = crouchedCenter;
			playerObjectPos = crouchedPlayerObjectY;
			crouch = true;
			return;
		}
		controller.height = currControllerHeight;
		Vector3 standingCenter = controller.center;
		standingCenter.y = currControllerCenterY;
		controller.center = standingCenter;
		playerObjectPos = currPlayerObjectY;
		crouch = false;
	}

	/// <summary>
	/// Audio is stopped only when idle sounds are configured. The timer reset means the idle
	/// threshold counts from now.
	/// </summary>
	public virtual void StopIdle()
	{
		if (waiting)
		{
			a.Stop(tpsIdle.waitingAnimation);
			if (tpsIdle.idleSounds.Length != 0)
			{
				audio.Stop();
			}
		}
		tpsIdle.idleTimer = Time.time;
		waiting = false;
	}

	/// <summary>
	/// Walks the player on the ground plane until it faces within 5° of position and is within
	/// minDistance. It turns each frame, moves along its own forward only while farther than
	/// minDistance, and so turns in place once close.
	/// </summary>
	public virtual IEnumerator MovePlayer(Vector3 position, float minDistance)
	{
		moved = true;
		while (true)
		{
			Vector3 direction = position - t.position;
			direction.y = 0f;
			float angle = Vector3.Angle(t.forward, direction);
			float distance = direction.magnitude;
			if (!(angle >= 5f) && !(distance > minDistance))
			{
				break;
			}
			Vector3 facingDirection = direction;
			if (!(facingDirection.magnitude <= 1f))
			{
				facingDirection = facingDirection.normalized;
			}
			UpdateFacingDirection(facingDirection);
			Vector3 moveDirection = Vector3.forward;
			if (!(moveDirection.magnitude <= 1f))
			{
				moveDirection = moveDirection.normalized;
			}
			if (!(distance <= minDistance))
			{
				cm.inputMoveDirection = t.TransformDirection(moveDirection);
			}
			else
			{
				cm.inputMoveDirection = Vector3.zero;
			}
			yield return null;
		}
		cm.inputMoveDirection = Vector3.zero;
		// During bomb deactivation, moved stays true because DeactivateBomb clears it itself.
		if (!deactivate)
		{
			moved = false;
		}
	}

	/// <summary>
	/// Ignored while busy. It plays the standing reload, or the crouched one when crouching or when
	/// no standing clip exists, for reloadTime seconds. Ladder or slide keep busy raised because
	/// they own it.
	/// </summary>
	public virtual IEnumerator Reloading(float reloadTime)
	{
		if (!busy)
		{
			busy = true;
			if (TPSCamera.downSight)
			{
				TPSCamera.downSight = false;
				inSight = true;
			}
			if (!crouch && a["reload" + player.currentWeapon] != null)
			{
				a.CrossFade("reload" + player.currentWeapon, 0.3f);
			}
			else if (a["creload" + player.currentWeapon] != null)
			{
				a.CrossFade("creload" + player.currentWeapon, 0.3f);
			}
			yield return new WaitForSeconds(reloadTime);
			if (a["reload" + player.currentWeapon] != null && a.IsPlaying("reload" + player.currentWeapon))
			{
				a.Stop("reload" + player.currentWeapon);
			}
			else if (a["creload" + player.currentWeapon] != null)
			{
				a.Stop("creload" + player.currentWeapon);
			}
			if (inSight)
			{
				TPSCamera.downSight = true;
			}
			gunIsEmpty = false;
			if (!cm.ladderClimbing && !sliding)
			{
				busy = false;
			}
		}
	}

	/// <summary>
	/// Runs even while busy. It waits either the fixed timeForChangeWeapon or the stance clip's
	/// length, and then stops whichever clip is playing. During deactivation, aim and busy are left
	/// for DeactivateBomb to restore.
	/// </summary>
	public virtual IEnumerator WeaponChanged()
	{
		busy = true;
		if (TPSCamera.downSight)
		{
			TPSCamera.downSight = false;
			inSight = true;
		}
		if (!crouch)
		{
			a.CrossFade("changeWeapon" + player.currentWeapon, 0.3f);
		}
		else
		{
			a.CrossFade("cchangeWeapon" + player.currentWeapon, 0.3f);
		}
		if (tpsAnims[player.currentWeapon].setTimeForChange)
		{
			yield return new WaitForSeconds(tpsAnims[player.currentWeapon].timeForChangeWeapon);
		}
		else if (!crouch)
		{
			yield return new WaitForSeconds(a["changeWeapon" + player.currentWeapon].length);
		}
		else if (crouch)
		{
			yield return new WaitForSeconds(a["cchangeWeapon" + player.currentWeapon].length);
		}
		if (a.IsPlaying("changeWeapon" + player.currentWeapon))
		{
			a.Stop("changeWeapon" + player.currentWeapon);
		}
		else
		{
			a.Stop("cchangeWeapon" + player.currentWeapon);
		}
		if (!deactivate)
		{
			if (player.weapons[player.currentWeapon].weapon == null)
			{
				aim = true;
			}
			if (inSight)
			{
				TPSCamera.downSight = true;
			}
			gunIsEmpty = false;
			if (!cm.ladderClimbing && !sliding)
			{
				busy = false;
			}
		}
	}

	/// <summary>
	/// Crouches if possible, runs WeaponChanged to completion, hides the weapon and plays the
	/// deactivate clip with only non-aiming head-look segments. It waits out the rest of
	/// deactivateTime, then restores the weapon, stance and flags. For example, 5 s with a 1 s
	/// change waits 4 s more.
	/// </summary>
	public virtual IEnumerator DeactivateBomb(float deactivateTime)
	{
		deactivate = true;
		busy = true;
		moved = true;
		aim = false;
		if (TPSCamera.downSight)
		{
			TPSCamera.downSight = false;
			inSight = true;
		}
		bool wasCrouch = false;
		if (!crouch && tpsAnims[player.currentWeapon].crouchGroup != string.Empty)
		{
			Crouch();
		}
		else
		{
			// Also true when the slot has no crouch group, so the end of the sequence never tries
			// to stand up.
			wasCrouch = true;
		}
		yield return StartCoroutine(WeaponChanged());
		BroadcastMessage("HideCurrentWeapon", SendMessageOptions.DontRequireReceiver);
		a.CrossFade("deactivateUpperBody", 0f);
		for (int i = 0; i < headLookControl.segments.Length; i++)
		{
			headLookControl.segments[i].effect = ((!headLookControl.segments[i].useForAiming) ? 1 : 0);
		}
		if (tpsAnims[player.currentWeapon].setTimeForChange)
		{
			yield return new WaitForSeconds(deactivateTime - tpsAnims[player.currentWeapon].timeForChangeWeapon);
		}
		else
		{
			yield return new WaitForSeconds(deactivateTime - a[(!crouch ? "changeWeapon" : "cchangeWeapon") + player.currentWeapon].length);
		}
		a.Stop("deactivateUpperBody");
		BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
		if (!wasCrouch)
		{
			Crouch();
		}
		if (inSight)
		{
			TPSCamera.downSight = true;
		}
		moved = false;
		busy = false;
		deactivate = false;
	}

	public virtual IEnumerator PlayDamageAnim(DamageInfo damageInfo)
	{
		// Runs on death, or when no heavy hit is already playing. A death needs the death set; a
		// hit needs the light set or the heavy set.
		if (player.playerHealth.hitPoints <= 0 || !tpsDamage.noRepeat)
		{
			bool noAnimations;
			if (player.playerHealth.hitPoints <= 0)
			{
				noAnimations = tpsDamage.deathFront.Length == 0;
			}
			else
			{
				noAnimations = tpsDamage.impactFront.Length == 0;
				if (noAnimations)
				{
					noAnimations = tpsDamage.impactHeavyFront.Length == 0;
				}
			}
			if (!noAnimations)
			{
				bool heavyImpact;
				// Heavy is used when the damage is heavy and heavy clips exist, or when only heavy
				// clips exist. A heavy hit sets noRepeat, which blocks movement input and further
				// hits until it ends.
				if (damageInfo.heavyDamage)
				{
					heavyImpact = tpsDamage.impactHeavyFront.Length != 0;
				}
				else
				{
					heavyImpact = tpsDamage.impactFront.Length == 0;
					if (heavyImpact)
					{
						heavyImpact = tpsDamage.impactHeavyFront.Length != 0;
					}
				}
				if (heavyImpact)
				{
					tpsDamage.noRepeat = true;
				}
				busy = true;
				StopIdle();
				Vector3 hitDirection = -damageInfo.direction;
				hitDirection.y = 0f;
				hitDirection = hitDirection.normalized;
				// Pushes the controller along damageInfo.direction by impactForce, on top of its
				// current velocity step.
				controller.Move(controller.velocity * Time.deltaTime - hitDirection * tpsDamage.impactForce);
				hitDirection = t.InverseTransformDirection(hitDirection);
				if (player.playerHealth.hitPoints <= 0 || tpsDamage.stopOnImpact)
				{
					cm.canControl = false;
				}
				// The local direction picks the set: larger |z| selects Front, or Back when z ≤ 0;
				// otherwise x < 0 selects Left and the rest Right. For example, (0.2,0,-0.9) picks
				// Back.
				if (Mathf.Abs(hitDirection.z) >= Mathf.Abs(hitDirection.x))
				{
					if (hitDirection.z <= 0f)
					{
						if (player.playerHealth.hitPoints <= 0)
						{
							if (tpsDamage.deathFront.Length != 0)
							{
								tpsDamage.damageAnimation = a["deathBack" + UnityEngine.Random.Range(0, tpsDamage.deathBack.Length)].clip;
							}
						}
						else
						{
							tpsDamage.damageAnimation = ((!heavyImpact) ? a["impactBack" + UnityEngine.Random.Range(0, tpsDamage.impactBack.Length)].clip : a["impactHeavyBack" + UnityEngine.Random.Range(0, tpsDamage.impactHeavyBack.Length)].clip);
						}
					}
					else if (player.playerHealth.hitPoints <= 0)
					{
						if (tpsDamage.deathFront.Length != 0)
						{
							tpsDamage.damageAnimation = a["deathFront" + UnityEngine.Random.Range(0, tpsDamage.deathFront.Length)].clip;
						}
					}
					else
					{
						tpsDamage.damageAnimation = ((!heavyImpact) ? a["impactFront" + UnityEngine.Random.Range(0, tpsDamage.impactFront.Length)].clip : a["impactHeavyFront" + UnityEngine.Random.Range(0, tpsDamage.impactHeavyFront.Length)].clip);
					}
				}
				else if (hitDirection.x < 0f)
				{
					if (player.playerHealth.hitPoints <= 0)
					{
						if (tpsDamage.deathFront.Length != 0)
						{
							tpsDamage.damageAnimation = a["deathLeft" + UnityEngine.Random.Range(0, tpsDamage.deathLeft.Length)].clip;
						}
					}
					else
					{
						tpsDamage.damageAnimation = ((!heavyImpact) ? a["impactLeft" + UnityEngine.Random.Range(0, tpsDamage.impactLeft.Length)].clip : a["impactHeavyLeft" + UnityEngine.Random.Range(0, tpsDamage.impactHeavyLeft.Length)].clip);
					}
				}
				else if (player.playerHealth.hitPoints <= 0)
				{
					if (tpsDamage.deathFront.Length != 0)
					{
						tpsDamage.damageAnimation = a["deathRight" + UnityEngine.Random.Range(0, tpsDamage.deathRight.Length)].clip;
					}
				}
				else
				{
					tpsDamage.damageAnimation = ((!heavyImpact) ? a["impactRight" + UnityEngine.Random.Range(0, tpsDamage.impactRight.Length)].clip : a["impactHeavyRight" + UnityEngine.Random.Range(0, tpsDamage.impactHeavyRight.Length)].clip);
				}
				AnimationState animationState = a[tpsDamage.damageAnimation.name];
				// A death records its clip length in player.deathTime; a hit records 0.
				player.deathTime = ((player.playerHealth.hitPoints <= 0) ? animationState.length : 0);
				animationState.time = 0f;
				animationState.wrapMode = WrapMode.ClampForever;
				a.CrossFade(tpsDamage.damageAnimation.name, 0.1f);
				yield return new WaitForSeconds(animationState.length);
				// After a death, busy, noRepeat and canControl stay as they are until IsDead
				// resets them.
				if (!(player.playerHealth.hitPoints <= 0))
				{
					a.Stop(tpsDamage.damageAnimation.name);
					if (tpsDamage.stopOnImpact)
					{
						cm.canControl = true;
					}
					busy = false;
					tpsDamage.noRepeat = false;
				}
			}
		}
	}

	public virtual void GunIsEmpty()
	{
		gunIsEmpty = true;
	}

	public virtual void Run()
	{
		run = !run;
	}

	/// <summary>
	/// Only queues the jump. Update performs it when grounded and clears doJump.
	/// </summary>
	public virtual void Jump()
	{
		if (tpsJumping.doJumping && !tpsJumping.jump)
		{
			tpsJumping.doJump = true;
		}
	}

	/// <summary>
	/// Raises the jump height until landing restores currJumpHeight; the superJump flag also
	/// exempts the fall from damage.
	/// </summary>
	public virtual void SuperJump(float superHeight)
	{
		if (tpsJumping.doJumping && !tpsJumping.superJump)
		{
			cm.jumping.baseHeight = superHeight;
			tpsJumping.superJump = true;
			tpsJumping.doJump = true;
		}
	}

	/// <summary>
	/// Called by Invoke one second after the ladder top is reached. It re-arms ladder entry and
	/// messages the top object again.
	/// </summary>
	public virtual void OffLadder()
	{
		offLadder = true;
		ladderTop.SendMessage("ToggleTop");
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		// Only acts while climbing. It releases the ladder, and offLadder stays false for one
		// second so the Ladder trigger cannot grab again before OffLadder runs.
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

	public virtual void OnTriggerStay(Collider col)
	{
		// The first frame inside a Ladder trigger starts climbing and raises busy. offLadder false
		// then stops repeats, until landing, OffLadder or IsDead sets it again.
		if (col.transform.tag == "Ladder" && offLadder)
		{
			busy = true;
			cm.ladderClimbing = true;
			Debug.Log("Ladder!");
			offLadder = false;
		}
	}

	/// <summary>
	/// Wraps once by 360 when beyond ±360, then clamps. For example, -370 becomes -10 before the
	/// clamp.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360f)
		{
			angle += 360f;
		}
		if (angle > 360f)
		{
			angle -= 360f;
		}
		return Mathf.Clamp(angle, min, max);
	}

	/// <summary>
	/// Returns the controller to a neutral state. Look targets come from the current rotation, and
	/// jump and fall flags, aim, busy, control, down-sight, crouch, ladder, slide and the damage
	/// clip are all cleared.
	/// </summary>
	public virtual void IsDead()
	{
		inputX = t.localRotation.eulerAngles.y;
		inputY = t.localRotation.eulerAngles.x;
		x = inputX;
		y = inputY;
		if (tpsJumping.doJumping)
		{
			tpsJumping.fallingTimer = 0;
			tpsJumping.landSound = false;
			tpsJumping.injured = false;
			tpsJumping.dead = false;
			a.Stop(tpsJumping.jumpingAnimation.name);
		}
		aim = false;
		shoot = false;
		busy = false;
		cm.canControl = true;
		tpsDamage.noRepeat = false;
		TPSCamera.downSight = false;
		// A death in the air or in a heavy hit leaves groundedWeight below 1, where Crouch refuses.
		groundedWeight = 1f;
		if (crouch)
		{
			Crouch();
		}
		if (cm.ladderClimbing)
		{
			if (ladderClimbAnimation != null)
			{
				a.Stop(ladderClimbAnimation.name);
			}
			offLadder = true;
			cm.ladderClimbing = false;
		}
		if (sliding)
		{
			a.Stop(slidingAnimation.name);
			sliding = false;
		}
		if (tpsDamage.damageAnimation != null)
		{
			a.Stop(tpsDamage.damageAnimation.name);
		}
	}
}
