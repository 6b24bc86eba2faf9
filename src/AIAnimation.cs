/*
 * Drives an enemy's legacy Animation component from its CharacterMotor and CharacterController
 * state. Start registers per-weapon aiming, shoot and reload clips, directional impact and death
 * clips, and jump and idle clips under generated names such as "shoot0" or "deathLeft2", and sets
 * their layers and wrap modes. Each Update turns the body toward facingDirection, tracks water
 * state, and runs a jump and fall state machine that can apply landing damage. It also cycles
 * random idle clips, sets the left-hand IK weight and, for units without leg locomotion,
 * cross-fades stand, walk and run clips and emits footsteps. The public movement methods write the
 * motor's input, while the Reloading and PlayDamageAnim coroutines hold the shared busy flag as
 * they play, and IsDead resets that state on enable.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AI Animation")]
public class AIAnimation : MonoBehaviour
{
	/// <summary>
	/// When true, Start registers weapon clips for each aiAnims entry and clip sets are chosen by
	/// aiWeapons.weaponIndex; when false, entry 0 is always used.
	/// </summary>
	public bool hasWeapon = true;
	public AIMovement aiMovement = new AIMovement();
	public AINoLocomotion aiNoLocomotion = new AINoLocomotion();
	public Transform spine;
	/// <summary>
	/// One clip set per weapon index, which aiWeapons.weaponIndex selects.
	/// </summary>
	public AIAnims[] aiAnims = new AIAnims[1];
	public AIDamage aiDamage = new AIDamage();
	public AIJumping aiJumping = new AIJumping();
	public AIIdle aiIdle = new AIIdle();
	public AILeftHand aiLeftHand = new AILeftHand();
	/// <summary>
	/// Gates left-hand snapping in Update while alwaysSnapHandToWeapon is off.
	/// </summary>
	[HideInInspector]
	public bool aim;
	/// <summary>
	/// Held true while Reloading or PlayDamageAnim runs; with alwaysSnapHandToWeapon it releases
	/// the left hand.
	/// </summary>
	[HideInInspector]
	public bool busy;
	/// <summary>
	/// While true, Update cancels any idle clip every frame.
	/// </summary>
	[HideInInspector]
	public bool stopWaiting;
	/// <summary>
	/// Target heading; UpdateFacingDirection ignores it when its squared length is 0.01 or less.
	/// </summary>
	[HideInInspector]
	public Vector3 facingDirection;
	[HideInInspector]
	public bool inWater;
	[HideInInspector]
	public bool underWater;
	private Transform t;
	private Animation a;
	private CharacterController controller;
	private CharacterMotor cm;
	private CharacterDamage cd;
	private AIWeapons aiWeapons;
	private WaterInteractions waterScript;
	private UnderwaterEffects underwaterScript;
	private FootPrints footprintsScript;
	private LegAnimator la;
	private ArmIK armIK;
	private float velocityMagnitude;
	/// <summary>
	/// This script's own grounded view, compared with cm.grounded to detect takeoff and landing.
	/// </summary>
	private bool grounded = true;
	/// <summary>
	/// True while an idle clip is playing.
	/// </summary>
	private bool waiting;
	/// <summary>
	/// Audio volume captured once, because idle playback rewrites audio.volume.
	/// </summary>
	private float vol;
	public virtual void Start()
	{
		t = transform;
		a = animation;
		controller = GetComponent<CharacterController>();
		cm = GetComponent<CharacterMotor>();
		cd = GetComponent<CharacterDamage>();
		aiWeapons = GetComponent<AIWeapons>();
		waterScript = GetComponentInChildren<WaterInteractions>();
		underwaterScript = (UnderwaterEffects) FindObjectOfType(typeof(UnderwaterEffects));
		footprintsScript = GetComponentInChildren<FootPrints>();
		armIK = GetComponent<ArmIK>();
		// Update sends FootPrint with these same foot transforms, so the footprint script gets
		// them here.
		if (aiNoLocomotion.hasNoLocomotion && footprintsScript != null)
		{
			footprintsScript.leftFoot = aiNoLocomotion.leftFoot;
			footprintsScript.rightFoot = aiNoLocomotion.rightFoot;
			footprintsScript.alternative = false;
		}
		vol = audio.volume;
		int i = 0;
		if (hasWeapon)
		{
			for (; i < aiAnims.Length; i++)
			{
				// Weapon clips play from the spine down on layers 2 to 4, e.g. weapon 1 becomes
				// "aiming1", "shoot1" and "reload1"; Reloading and IsDead look them up by
				// weaponIndex.
				SetupAnimation(aiAnims[i].aimingAnim, "aiming" + i, 2, spine);
				SetupAnimation(aiAnims[i].shootAnim, "shoot" + i, 3, spine);
				SetupAnimation(aiAnims[i].reloadAnim, "reload" + i, 4, spine);
			}
		}
		// A directional set is kept only if all four directions have clips; an emptied front array
		// is the marker that Start and PlayDamageAnim check.
		if (aiDamage.impactBack.Length == 0 || aiDamage.impactLeft.Length == 0 || aiDamage.impactRight.Length == 0) aiDamage.impactFront = new AnimationClip[0];
		if (aiDamage.impactHeavyBack.Length == 0 || aiDamage.impactHeavyLeft.Length == 0 || aiDamage.impactHeavyRight.Length == 0) aiDamage.impactHeavyFront = new AnimationClip[0];
		if (aiDamage.deathBack.Length == 0 || aiDamage.deathLeft.Length == 0 || aiDamage.deathRight.Length == 0) aiDamage.deathFront = new AnimationClip[0];
		if (aiDamage.impactFront.Length != 0)
		{
			SetupAnimations(aiDamage.impactFront, "impactFront", false);
			SetupAnimations(aiDamage.impactBack, "impactBack", false);
			SetupAnimations(aiDamage.impactLeft, "impactLeft", false);
			SetupAnimations(aiDamage.impactRight, "impactRight", false);
		}
		if (aiDamage.impactHeavyFront.Length != 0)
		{
			SetupAnimations(aiDamage.impactHeavyFront, "impactHeavyFront", false);
			SetupAnimations(aiDamage.impactHeavyBack, "impactHeavyBack", false);
			SetupAnimations(aiDamage.impactHeavyLeft, "impactHeavyLeft", false);
			SetupAnimations(aiDamage.impactHeavyRight, "impactHeavyRight", false);
		}
		if (aiDamage.deathFront.Length != 0)
		{
			SetupAnimations(aiDamage.deathFront, "deathFront", false);
			SetupAnimations(aiDamage.deathBack, "deathBack", false);
			SetupAnimations(aiDamage.deathLeft, "deathLeft", false);
			SetupAnimations(aiDamage.deathRight, "deathRight", false);
		}
		if (aiJumping.jumpingAnimation != null)
		{
			// ClampForever holds the last frame for the whole time the unit is airborne.
			a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
			if (aiNoLocomotion.hasNoLocomotion) a[aiJumping.jumpingAnimation.name].layer = 1;
			aiJumping.doJumping = true;
			// Starting ungrounded makes the first grounded frame take the landing branch, which
			// only resets timers here because fallingTimer is 0.
			grounded = false;
		}
		if (aiIdle.idleAnimations.Length != 0)
		{
			for (i = 0; i < aiIdle.idleAnimations.Length; i++) if (aiIdle.idleAnimations[i] != null)
			{
				a.AddClip(aiIdle.idleAnimations[i], "idleAnimation" + i);
				if (aiIdle.idleAnimSpine != null)
				{
					// With a spine transform the idle clip plays on layer 2 from the spine down
					// only.
					a["idleAnimation" + i].AddMixingTransform(aiIdle.idleAnimSpine);
					a["idleAnimation" + i].layer = 2;
				}
				else if (aiNoLocomotion.hasNoLocomotion) a["idleAnimation" + i].layer = 1;
				a["idleAnimation" + i].wrapMode = WrapMode.ClampForever;
			}
			aiIdle.doWaiting = true;
		}
		// Nothing plays until this script calls Play or CrossFade.
		a.playAutomatically = false;
		if (aiNoLocomotion.hasNoLocomotion)
		{
			for (i = 0; i < aiAnims.Length; i++)
			{
				// Stand, walk and run clips must already exist on the Animation component; they
				// loop for every weapon set.
				a[aiAnims[i].noLocomotionStand.name].wrapMode = WrapMode.Loop;
				a[aiAnims[i].noLocomotionWalk.name].wrapMode = WrapMode.Loop;
				a[aiAnims[i].noLocomotionRun.name].wrapMode = WrapMode.Loop;
			}
		}
		else
		{
			// Units with locomotion rely on a LegAnimator on the same object.
			la = GetComponent<LegAnimator>();
			la.startAutomatically = true;
		}
	}
	/// <summary>
	/// Adds a looping clip under newName, optionally limited to the animSpine hierarchy; a null
	/// clip registers nothing, so that name has no state.
	/// </summary>
	public virtual void SetupAnimation(AnimationClip animationClip, string newName, int animLayer, Transform animSpine)
	{
		if (animationClip != null)
		{
			a.AddClip(animationClip, newName);
			if (animSpine != null) a[newName].AddMixingTransform(animSpine);
			a[newName].wrapMode = WrapMode.Loop;
			a[newName].layer = animLayer;
		}
	}
	/// <summary>
	/// Registers each clip as newName plus its index, clamped on its last frame; for units without
	/// locomotion, layer 100 puts it above every other layer.
	/// </summary>
	public virtual void SetupAnimations(AnimationClip[] damageAnimations, string newName, bool additive)
	{
		for (int i = 0; i < damageAnimations.Length; i++)
		{
			a.AddClip(damageAnimations[i], newName + i);
			a[newName + i].wrapMode = WrapMode.ClampForever;
			if (additive) a[newName + i].blendMode = AnimationBlendMode.Additive;
			if (aiNoLocomotion.hasNoLocomotion) a[newName + i].layer = 100;
		}
	}
	/// <summary>
	/// OnEnable runs before Start on the first enable, which is why IsDead guards the references
	/// Start assigns.
	/// </summary>
	public virtual void OnEnable()
	{
		IsDead();
	}
	public virtual void Update()
	{
		UpdateFacingDirection();
		// Cached speed drives idle cancelling and the stand, walk or run choice.
		velocityMagnitude = controller.velocity.magnitude;
		if (waterScript != null)
		{
			inWater = waterScript.inWater;
			if (footprintsScript != null) footprintsScript.inWater = inWater;
		}
		if (underwaterScript != null)
		{
			// Without WaterInteractions, the top of the capsule is tested: position y 0, height 2
			// and center y 1 give a top at 2.
			if (waterScript != null) underWater = waterScript.raycastPos.y < underwaterScript.waterLevel; else underWater = t.position.y + controller.height * 0.5f + controller.center.y < underwaterScript.waterLevel;
			if (footprintsScript != null) footprintsScript.underWater = underWater;
		}
		if (aiJumping.doJumping)
		{
			// The motor's jump request is consumed here and the jump clip restarts at
			// jumpTimeStart.
			if (cm.inputJump)
			{
				cm.inputJump = false;
				grounded = false;
				aiJumping.jump = true;
				a.CrossFade(aiJumping.jumpingAnimation.name, 0.1f);
				a[aiJumping.jumpingAnimation.name].time = aiJumping.jumpTimeStart;
				a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
			}
			else if (grounded && !cm.grounded)
			{
				// Walked off an edge; fall timing begins on the next frames.
				grounded = false;
			}
			else if (!grounded && cm.grounded)
			{
				// Only falls longer than fallTimeThreshold play the landing sound and apply damage
				// armed during the fall; both flags can apply, for 50 and then 150, and neither
				// applies underwater.
				if (aiJumping.fallingTimer > aiJumping.fallTimeThreshold)
				{
					if (aiJumping.landSound)
					{
						if (aiJumping.landingSound != null && !inWater && !underWater) audio.PlayOneShot(aiJumping.landingSound, vol);
						aiJumping.landSound = false;
					}
					if (aiJumping.injured)
					{
						if (!underWater) BroadcastMessage("ApplyDamage", new DamageInfo(50, controller.velocity, false, false));
						aiJumping.injured = false;
					}
					if (aiJumping.dead)
					{
						if (!underWater) BroadcastMessage("ApplyDamage", new DamageInfo(150, Vector3.zero, false, false));
						aiJumping.dead = false;
					}
				}
				// Reduces to jump or a long fall, so short drops that never started the fall clip
				// leave the animation alone.
				if (aiJumping.jump || (!aiJumping.jump && aiJumping.fallingTimer > aiJumping.fallTimeThreshold))
				{
					if (!aiNoLocomotion.hasNoLocomotion)
					{
						if (!hasWeapon) a.CrossFade(aiAnims[0].locomotionAnim, 0.1f); else a.CrossFade(aiAnims[aiWeapons.weaponIndex].locomotionAnim, 0.1f);
					}
					else
					{
						a.Stop(aiJumping.jumpingAnimation.name);
					}
				}
				aiJumping.fallingTimer = 0;
				aiJumping.jump = false;
				grounded = true;
			}
			else if (!grounded && aiJumping.fallingTimer < aiJumping.fallTimeThreshold)
			{
				// Short-fall phase; once the threshold is reached without a jump, the jump clip is
				// used as the falling pose.
				aiJumping.fallingTimer = aiJumping.fallingTimer + Time.deltaTime;
				if (aiJumping.fallingTimer >= aiJumping.fallTimeThreshold && !aiJumping.jump)
				{
					a.CrossFade(aiJumping.jumpingAnimation.name, 0.2f);
					a[aiJumping.jumpingAnimation.name].time = aiJumping.jumpTimeStart;
					a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				}
			}
			else if (!grounded && aiJumping.fallingTimer >= aiJumping.fallTimeThreshold)
			{
				// Long-fall phase: with injuredTimeThreshold 1 and deadTimeThreshold 2, a 1.5 s
				// fall arms only the injury, so landing broadcasts ApplyDamage with 50.
				aiJumping.fallingTimer = aiJumping.fallingTimer + Time.deltaTime;
				if (aiJumping.fallingTimer > 0.5f)
				{
					aiJumping.landSound = true;
				}
				if (aiJumping.fallingTimer > aiJumping.injuredTimeThreshold && aiJumping.fallingDamage)
				{
					aiJumping.injured = true;
				}
				if (aiJumping.fallingTimer > aiJumping.deadTimeThreshold && aiJumping.fallingDamage)
				{
					aiJumping.dead = true;
				}
			}
		}
		if (aiIdle.doWaiting)
		{
			// Moving, being airborne or stopWaiting restarts idleTimer, so idling begins only
			// after idleTimeThreshold seconds standing still.
			if (velocityMagnitude > 0.01f || !grounded || stopWaiting) StopIdle();
			// A new idle starts when the timer runs out, or when the current clamped clip passes
			// its length; the integer Random.Range never returns the upper bound.
			if ((!waiting && Time.time > aiIdle.idleTimer + aiIdle.idleTimeThreshold) || (waiting && a[aiIdle.waitingAnimation].time >= a[aiIdle.waitingAnimation].length))
			{
				int idleIndex = UnityEngine.Random.Range(0, aiIdle.idleAnimations.Length);
				aiIdle.waitingAnimation = a["idleAnimation" + idleIndex].name;
				a[aiIdle.waitingAnimation].time = 0;
				a.CrossFade(aiIdle.waitingAnimation, 0.3f);
				// Sounds pair with idle clips by index; a missing one stops the audio.
				if (idleIndex < aiIdle.idleSounds.Length && aiIdle.idleSounds[idleIndex] != null)
				{
					audio.clip = aiIdle.idleSounds[idleIndex];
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
		// The hand snaps only if the first arm has an aim weapon and the unit is aiming, or not
		// busy with alwaysSnapHandToWeapon; on ground it also needs no idle unless includingIdle,
		// and in the air includingJump.
		if (armIK != null && armIK.arms[0].aimWeapon != null && (!aiLeftHand.alwaysSnapHandToWeapon ? aim : !busy) && ((!grounded ? aiLeftHand.includingJump : !waiting) || (aiLeftHand.includingIdle && waiting)))
		{
			armIK.arms[0].adjustment = 1;
		}
		else if (armIK != null) armIK.arms[0].adjustment = 0;
		Vector3 localVelocity;
		if (aiNoLocomotion.hasNoLocomotion)
		{
			// A unit without a weapon has no AIWeapons and uses the first set, as locomotion does.
			int weaponIndex = !hasWeapon ? 0 : aiWeapons.weaponIndex;
			// The sign of the local z velocity makes the clip play in reverse when the unit backs
			// up.
			localVelocity = t.InverseTransformDirection(controller.velocity);
			// Stand at or below minMovementSpeed; otherwise walk or run is chosen by the motor's
			// maxForwardSpeed, not the actual speed.
			if (velocityMagnitude <= aiMovement.minMovementSpeed)
			{
				a.CrossFade(aiAnims[weaponIndex].noLocomotionStand.name, 0.3f);
			}
			else if (cm.movement.maxForwardSpeed <= aiMovement.walkSpeed)
			{
				a.CrossFade(aiAnims[weaponIndex].noLocomotionWalk.name, 0.3f);
				// With walkSpeed 2, a velocity of 1 gives 0.5, and a velocity of 5 is clamped to
				// 2, before speedMultiplier and the sign are applied.
				a[aiAnims[weaponIndex].noLocomotionWalk.name].speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.walkSpeed, 0.5f, 2f) * Mathf.Sign(localVelocity.z);
				if (grounded && Time.time > aiNoLocomotion.footstepTimer)
				{
					// swapFoot alternates feet; with no left foot, every step uses the right one.
					if (aiNoLocomotion.leftFoot != null && aiNoLocomotion.swapFoot)
					{
						BroadcastMessage("FootPrint", aiNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
						aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
					}
					else if (aiNoLocomotion.rightFoot != null)
					{
						BroadcastMessage("FootPrint", aiNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
						aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
					}
					BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
					// The next step comes after half a cycle at the current speed: a 1.2 s clip at
					// speed 1.5 gives 0.4 s.
					aiNoLocomotion.footstepTimer = Time.time + 0.5f * a[aiAnims[weaponIndex].noLocomotionWalk.name].length / Mathf.Abs(a[aiAnims[weaponIndex].noLocomotionWalk.name].speed);
				}
			}
			else if (cm.movement.maxForwardSpeed > aiMovement.walkSpeed)
			{
				a.CrossFade(aiAnims[weaponIndex].noLocomotionRun.name, 0.3f);
				// Same scaling as walking, measured against runSpeed.
				a[aiAnims[weaponIndex].noLocomotionRun.name].speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.runSpeed, 0.5f, 2f) * Mathf.Sign(localVelocity.z);
				if (grounded && Time.time > aiNoLocomotion.footstepTimer)
				{
					if (aiNoLocomotion.leftFoot != null && aiNoLocomotion.swapFoot)
					{
						BroadcastMessage("FootPrint", aiNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
						aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
					}
					else if (aiNoLocomotion.rightFoot != null)
					{
						BroadcastMessage("FootPrint", aiNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
						aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
					}
					BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
					aiNoLocomotion.footstepTimer = Time.time + 0.5f * a[aiAnims[weaponIndex].noLocomotionRun.name].length / Mathf.Abs(a[aiAnims[weaponIndex].noLocomotionRun.name].speed);
				}
			}
		}
	}
	/// <summary>
	/// Skips turning while the motor has no control or a heavy impact plays; in the air the rate
	/// scales by air over ground acceleration, e.g. 360, 3 and 30 give 36 degrees per second;
	/// projecting onto the up plane keeps the body upright.
	/// </summary>
	public virtual void UpdateFacingDirection()
	{
		if (!cm.canControl || aiDamage.noRepeat) return;
		if (facingDirection.sqrMagnitude > 0.01f)
		{
			float rotationSpeed = !cm.grounded ? aiMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration : aiMovement.maxRotationSpeed;
			Vector3 forward = ConstantSlerp(t.forward, facingDirection, rotationSpeed * Time.deltaTime);
			forward = ProjectOntoPlane(forward, t.up);
			t.rotation = Quaternion.LookRotation(forward, t.up);
		}
	}
	/// <summary>
	/// Removes the part of v along normal.
	/// </summary>
	public virtual Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
	{
		return v - Vector3.Project(v, normal);
	}
	/// <summary>
	/// Steps at most angle degrees toward to: 90 degrees apart with a 6-degree step gives t = 1/15;
	/// equal vectors with a positive step give t = 1.
	/// </summary>
	public virtual Vector3 ConstantSlerp(Vector3 from, Vector3 to, float angle)
	{
		float t = Mathf.Min(1f, angle / Vector3.Angle(from, to));
		return Vector3.Slerp(from, to, t);
	}
	/// <summary>
	/// An idle clip on its own layer is stopped; otherwise the unit fades back to locomotion only
	/// when grounded; idleTimer always restarts.
	/// </summary>
	public virtual void StopIdle()
	{
		if (waiting)
		{
			if (aiIdle.idleAnimSpine != null || aiNoLocomotion.hasNoLocomotion) a.Stop(aiIdle.waitingAnimation); else if (grounded && !hasWeapon) a.CrossFade(aiAnims[0].locomotionAnim, 0.3f); else if (grounded && hasWeapon) a.CrossFade(aiAnims[aiWeapons.weaponIndex].locomotionAnim, 0.3f);
			if (aiIdle.idleSounds.Length != 0) audio.Stop();
		}
		aiIdle.idleTimer = Time.time;
		waiting = false;
	}
	/// <summary>
	/// At or below minMovementSpeed only the input is zeroed; because &amp;&amp; binds tighter than
	/// ||, being underwater alone also applies waterMultiplier.
	/// </summary>
	public virtual void SetSpeed(float speed)
	{
		if (cm == null) return;
		if (speed <= aiMovement.minMovementSpeed)
		{
			cm.inputMoveDirection = Vector3.zero;
		}
		else if (waterScript != null && waterScript.waterDepth > aiMovement.depthToReduceSpeed || underWater)
		{
			cm.movement.maxForwardSpeed = speed * aiMovement.waterMultiplier;
		}
		else
		{
			cm.movement.maxForwardSpeed = speed;
		}
	}
	/// <summary>
	/// Vectors longer than 1 are normalized; shorter ones stay as they are, so lengths under 0.1
	/// leave the body unturned.
	/// </summary>
	public virtual void RotateTowards(Vector3 direction)
	{
		facingDirection = direction;
		if (facingDirection.magnitude > 1) facingDirection = facingDirection.normalized;
	}
	/// <summary>
	/// Movement is always along local forward while facingDirection turns the body; the speed
	/// scales by the cosine to the target, so 60 degrees off halves it, and repeated calls multiply
	/// it again.
	/// </summary>
	public virtual void MoveTowards(Vector3 direction)
	{
		if (aiDamage.noRepeat) return;
		facingDirection = direction;
		if (facingDirection.magnitude > 1) facingDirection = facingDirection.normalized;
		if (aiMovement.minMovementSpeed > 0)
		{
			Vector3 forward = t.TransformDirection(Vector3.forward);
			float speedFactor = Vector3.Dot(forward, direction.normalized);
			speedFactor = Mathf.Clamp01(speedFactor);
			cm.movement.maxForwardSpeed = cm.movement.maxForwardSpeed * speedFactor;
		}
		Vector3 moveDirection = Vector3.forward;
		if (moveDirection.magnitude > 1) moveDirection = moveDirection.normalized;
		if (cm.movement.maxForwardSpeed < aiMovement.minMovementSpeed)
		{
			cm.inputMoveDirection = Vector3.zero;
		}
		else
		{
			cm.inputMoveDirection = t.TransformDirection(moveDirection);
		}
	}
	/// <summary>
	/// Drives along local backward at the current maxForwardSpeed, without turning.
	/// </summary>
	public virtual void MoveBackwards(Vector3 direction)
	{
		if (aiDamage.noRepeat) return;
		Vector3 moveDirection = -Vector3.forward;
		if (moveDirection.magnitude > 1) moveDirection = moveDirection.normalized;
		cm.inputMoveDirection = t.TransformDirection(moveDirection);
	}
	/// <summary>
	/// The indexer gives null for a reload name never registered, so weapons without a reload clip
	/// only set busy for reloadTime.
	/// </summary>
	public virtual IEnumerator Reloading(float reloadTime)
	{
		busy = true;
		if (a["reload" + aiWeapons.weaponIndex] != null) a.CrossFade("reload" + aiWeapons.weaponIndex, 0.3f);
		yield return new WaitForSeconds(reloadTime);
		if (a["reload" + aiWeapons.weaponIndex] != null) a.Stop("reload" + aiWeapons.weaponIndex);
		busy = false;
	}
	/// <summary>
	/// Exits for a living unit already in a heavy impact or with no clips for its alive or dead
	/// case; light hits fall back to the heavy set only when the light set is empty, and heavy hits
	/// set noRepeat to block movement, turning and further impacts.
	/// </summary>
	public virtual IEnumerator PlayDamageAnim(DamageInfo damageInfo)
	{
		if (cd == null) yield break;
		if (cd.hitPoints > 0 && aiDamage.noRepeat) yield break;
		bool noAnimations;
		if (cd.hitPoints > 0) noAnimations = aiDamage.impactFront.Length == 0 && aiDamage.impactHeavyFront.Length == 0; else noAnimations = aiDamage.deathFront.Length == 0;
		if (noAnimations) yield break;
		bool heavy;
		heavy = damageInfo.heavyDamage ? aiDamage.impactHeavyFront.Length != 0 : aiDamage.impactFront.Length == 0 ? aiDamage.impactHeavyFront.Length != 0 : false;
		if (heavy) aiDamage.noRepeat = true;
		busy = true;
		StopIdle();
		Vector3 localDisplacement;
		// Points toward the hit's source, flattened; the Move call pushes the body along the hit
		// direction by impactForce.
		localDisplacement = -damageInfo.direction;
		localDisplacement.y = 0;
		localDisplacement = localDisplacement.normalized;
		controller.Move(controller.velocity * Time.deltaTime - localDisplacement * aiDamage.impactForce);
		localDisplacement = t.InverseTransformDirection(localDisplacement);
		if (cd.hitPoints <= 0 || aiDamage.stopOnImpact) cm.canControl = false;
		// The dominant local axis picks the set: (-0.8, 0, 0.6) has |x| greater than |z| and x
		// below 0, so a left clip plays.
		if (Mathf.Abs(localDisplacement.z) >= Mathf.Abs(localDisplacement.x))
		{
			if (localDisplacement.z > 0)
			{
				if (cd.hitPoints > 0) aiDamage.damageAnimation = heavy ? a["impactHeavyFront" + UnityEngine.Random.Range(0, aiDamage.impactHeavyFront.Length)].clip : a["impactFront" + UnityEngine.Random.Range(0, aiDamage.impactFront.Length)].clip; else if (aiDamage.deathFront.Length != 0) aiDamage.damageAnimation = a["deathFront" + UnityEngine.Random.Range(0, aiDamage.deathFront.Length)].clip;
			}
			else
			{
				if (cd.hitPoints > 0) aiDamage.damageAnimation = heavy ? a["impactHeavyBack" + UnityEngine.Random.Range(0, aiDamage.impactHeavyBack.Length)].clip : a["impactBack" + UnityEngine.Random.Range(0, aiDamage.impactBack.Length)].clip; else if (aiDamage.deathFront.Length != 0) aiDamage.damageAnimation = a["deathBack" + UnityEngine.Random.Range(0, aiDamage.deathBack.Length)].clip;
			}
		}
		else if (localDisplacement.x < 0)
		{
			if (cd.hitPoints > 0) aiDamage.damageAnimation = heavy ? a["impactHeavyLeft" + UnityEngine.Random.Range(0, aiDamage.impactHeavyLeft.Length)].clip : a["impactLeft" + UnityEngine.Random.Range(0, aiDamage.impactLeft.Length)].clip; else if (aiDamage.deathFront.Length != 0) aiDamage.damageAnimation = a["deathLeft" + UnityEngine.Random.Range(0, aiDamage.deathLeft.Length)].clip;
		}
		else
		{
			if (cd.hitPoints > 0) aiDamage.damageAnimation = heavy ? a["impactHeavyRight" + UnityEngine.Random.Range(0, aiDamage.impactHeavyRight.Length)].clip : a["impactRight" + UnityEngine.Random.Range(0, aiDamage.impactRight.Length)].clip; else if (aiDamage.deathFront.Length != 0) aiDamage.damageAnimation = a["deathRight" + UnityEngine.Random.Range(0, aiDamage.deathRight.Length)].clip;
		}
		AnimationState animState = a[aiDamage.damageAnimation.name];
		// A dead unit gets the clip length as deathTime, a living one 0.
		cd.deathTime = cd.hitPoints <= 0 ? animState.length : 0;
		animState.time = 0;
		animState.wrapMode = WrapMode.ClampForever;
		a.CrossFade(aiDamage.damageAnimation.name, 0.1f);
		// A dead unit stays on the clamped last frame because nothing below runs for it.
		yield return new WaitForSeconds(animState.length);
		if (cd.hitPoints > 0)
		{
			if (aiNoLocomotion.hasNoLocomotion) a.Stop(aiDamage.damageAnimation.name);
			else if (grounded)
			{
				if (!hasWeapon) a.CrossFade(aiAnims[0].locomotionAnim, 0.1f); else a.CrossFade(aiAnims[aiWeapons.weaponIndex].locomotionAnim, 0.1f);
			}
			if (aiDamage.stopOnImpact) cm.canControl = true;
			busy = false;
			aiDamage.noRepeat = false;
		}
	}
	/// <summary>
	/// Resets combat, jump and idle state, returns control, notifies WeaponChanged, stops the
	/// current weapon and damage clips, then plays the locomotion clip; grounded is cleared, so the
	/// next grounded frame is treated as a landing.
	/// </summary>
	public virtual void IsDead()
	{
		aim = false;
		busy = false;
		aiDamage.noRepeat = false;
		if (aiJumping.doJumping)
		{
			grounded = false;
			aiJumping.landSound = false;
			aiJumping.injured = false;
			aiJumping.dead = false;
		}
		StopIdle();
		if (cm != null) cm.canControl = true;
		if (a != null && hasWeapon)
		{
			BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
			a.Stop("aiming" + aiWeapons.weaponIndex);
			a.Stop("shoot" + aiWeapons.weaponIndex);
			a.Stop("reload" + aiWeapons.weaponIndex);
		}
		if (aiDamage.damageAnimation != null) a.Stop(aiDamage.damageAnimation.name);
		if (a != null && !aiNoLocomotion.hasNoLocomotion) if (!hasWeapon) a.Play(aiAnims[0].locomotionAnim); else a.Play(aiAnims[aiWeapons.weaponIndex].locomotionAnim);
	}
}
