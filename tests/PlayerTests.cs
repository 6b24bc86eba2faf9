/*
 * Drives the player, its weapons and cameras, and enemy AI animation through simulated input and
 * frames. StartFps loads the first-person level and waits half a second before returning its
 * player; third-person tests load Level02 the same way. Checks read positions, controller sizes,
 * health, ammo and playing clips after inputs held for set times, so many use ranges rather than
 * exact values. AI tests instantiate copies of the enemy prefab, some fitted by SidedEnemy with
 * per-side hit and death clips set through reflection. The small nested behaviours act as effect
 * and footstep listeners.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player, its weapons and cameras, and the AI animation.</summary>
public class PlayerTests
{
	static Player StartFps()
	{
		Host.Start("Level01");
		Host.Wait(0.5f);
		return LevelStatus.player;
	}

	/// <summary>
	/// The first weapon slot, whose magazine the tests expect to hold 30 rounds.
	/// </summary>
	static Weapon Rifle(Player player) => player.weapons[0].weapon;

	[Fact]
	public void FirstPersonPlayerRunsFasterThanHeWalks()
	{
		Player player = StartFps();
		Host.Hold("Vertical", 1f);
		float run = player.transform.position.z;
		// Waits for the player to stop before putting it back at the origin for the walking run.
		Host.Wait(0.5f);
		player.transform.position = Vector3.zero;
		Input.Hold("left shift");
		Host.Hold("Vertical", 1f);
		Input.Release("left shift");
		float walk = player.transform.position.z;
		// Running is the default here and left shift walks. One second of running must cover 3 to
		// 6.5 units, and walking at most 60% of that.
		Assert.InRange(run, 3f, 6.5f);
		Assert.InRange(walk, 1f, run * 0.6f);
	}

	[Fact]
	public void StickInputIsSquaredAndDiagonalsCapped()
	{
		Player player = StartFps();
		Input.Hold("Vertical", 0.5f);
		Host.Frame();
		// Stick input is squared, so 0.5 becomes 0.25.
		Assert.Equal(0.25f, player.fpsAnim.directionVector.z, 3);
		Input.Hold("Horizontal", 1f);
		Input.Hold("Vertical", 1f);
		Host.Frame();
		// A full diagonal (1, 1) would have length √2 ≈ 1.41, and it must be capped to 1.
		Assert.Equal(1f, player.fpsAnim.directionVector.magnitude, 3);
	}

	[Fact]
	public void CrouchShrinksTheControllerAndSlowsThePlayerAndStandingRestoresIt()
	{
		Player player = StartFps();
		var controller = player.GetComponent<CharacterController>();
		Host.Press("Crouch");
		// Crouching changes the controller from height 2 and centre 1 to 0.9 and 0.47 at once. The
		// view object sinks to 0.8 over the following second.
		Assert.Equal(0.9f, controller.height);
		Assert.Equal(0.47f, controller.center.y);
		Host.Wait(1f);
		Assert.Equal(0.8f, player.fpsAnim.playerObject.localPosition.y, 2);
		Host.Hold("Vertical", 1f);
		// One second of crouched walking must cover only 1 to 3 units.
		Assert.InRange(player.transform.position.z, 1f, 3f);
		Host.Press("Crouch");
		Assert.Equal(2f, controller.height);
		Assert.Equal(1f, controller.center.y);
	}

	[Fact]
	public void JumpLeavesTheGroundAndLands()
	{
		Player player = StartFps();
		Host.Press("Jump");
		Host.Wait(0.2f);
		// Above 0.3 units after 0.2 s, and back on the ground at y = 0 by 1.2 s.
		Assert.True(player.transform.position.y > 0.3f);
		Host.Wait(1f);
		Assert.Equal(0f, player.transform.position.y, 3);
		Assert.True(player.fpsAnim.grounded);
	}

	[Fact]
	public void LongFallsInjureAndVeryLongFallsKill()
	{
		Player player = StartFps();
		// A 4-unit fall does no harm. A 5-unit fall halves health from 100 to 50. An 8-unit fall
		// kills, counting one death and leaving 2 lives.
		player.transform.position = new Vector3(0, 4, 0);
		Host.Wait(2f);
		Assert.Equal(100f, player.playerHealth.hitPoints);
		player.transform.position = new Vector3(0, 5f, 0);
		Host.Wait(2f);
		Assert.Equal(50f, player.playerHealth.hitPoints);
		player.transform.position = new Vector3(0, 8f, 0);
		Host.Wait(2f);
		Assert.Equal(1, GameStatus.playerDeaths);
		Assert.Equal(2, player.playerHealth.lives);
	}

	[Fact]
	public void DeathWithLivesLeftRespawnsAndWithoutEndsTheGame()
	{
		Player player = StartFps();
		player.transform.position = new Vector3(3, 0, 3);
		player.ApplyDamage(new DamageInfo(30, Vector3.forward, false, false));
		Assert.Equal(70f, player.playerHealth.hitPoints);
		// 70 hit points minus 100 kills the player and hides the crosshair.
		player.ApplyDamage(new DamageInfo(100, Vector3.forward, false, false));
		Assert.True(player.isDead);
		Assert.False(player.playerGUI.crosshairGUI.enabled);
		// Damage taken while already dead does not count a second death. After a frame the player
		// is back at the origin with full health.
		player.ApplyDamage(new DamageInfo(100, Vector3.forward, false, false));
		Host.Frame();
		Assert.False(player.isDead);
		Assert.Equal(100f, player.playerHealth.hitPoints);
		Assert.Equal(Vector3.zero, player.transform.position);
		Assert.Equal(2, player.playerHealth.lives);
		Assert.Equal(1, GameStatus.playerDeaths);
		// With one life left, the next death ends the game.
		player.playerHealth.lives = 1;
		player.ApplyDamage(new DamageInfo(100, Vector3.forward, false, false));
		Host.Frame();
		Assert.True(Host.Shows("label: Game Over"));
	}

	[Fact]
	public void MouseLookTurnsThePlayerAndStopsAtTheLimits()
	{
		Player player = StartFps();
		// Half a second of Mouse X at 0.5 must turn the player between 30° and 62°. Two seconds of
		// Mouse Y at −1 must drive fpsCam.y to its limit of 60.
		Host.Hold("Mouse X", 0.5f, 0.5f);
		Assert.InRange(player.transform.eulerAngles.y, 30f, 62f);
		Host.Hold("Mouse Y", 2f, -1f);
		Assert.Equal(60f, player.fpsCam.y);
		// −420 is below −360, so it gains 360 to become −60, which is already at the lower limit.
		Assert.Equal(-60f, FPSCamera.ClampAngle(-420f, -60f, 60f));
	}

	[Fact]
	public void FirstFirePressRaisesTheWeaponAndTheNextFires()
	{
		Player player = StartFps();
		// The first press only raises the weapon and fires nothing. The following short hold fires
		// one round.
		Host.Press("Fire1");
		Assert.True(player.fpsAnim.aim);
		Assert.Equal(30, Rifle(player).bulletsLeft);
		Host.Hold("Fire1", 0.05f);
		Assert.Equal(29, Rifle(player).bulletsLeft);
	}

	[Fact]
	public void RaisedWeaponLowersItselfWhileRunningWithoutShooting()
	{
		Player player = StartFps();
		Host.Press("Fire1");
		// After 1.5 s of running the weapon is still raised. By 2.5 s without a shot it has
		// lowered.
		Host.Hold("Vertical", 1.5f);
		Assert.True(player.fpsAnim.aim);
		Host.Hold("Vertical", 1f);
		Assert.False(player.fpsAnim.aim);
	}

	[Fact]
	public void FireModesShootAutoSingleAndBurst()
	{
		Player player = StartFps();
		Weapon rifle = Rifle(player);
		Host.Press("Fire1");
		// Automatic fire for 0.5 s spends 4 to 6 rounds.
		Host.Hold("Fire1", 0.5f);
		Assert.InRange(30 - rifle.bulletsLeft, 4, 6);
		rifle.bulletsLeft = 30;
		rifle.burstMode = BurstMode.Single;
		// A frame after each mode change lets the new mode take effect. Single then fires one
		// round per hold (30 to 29), and burst fires three (29 to 26).
		Host.Frame();
		Host.Hold("Fire1", 0.5f);
		Assert.Equal(29, rifle.bulletsLeft);
		rifle.burstMode = BurstMode.Burst;
		Host.Frame();
		Host.Hold("Fire1", 0.5f);
		Assert.Equal(26, rifle.bulletsLeft);
	}

	[Fact]
	public void EmptyWeaponReloadsFromItsClipsThenReportsEmpty()
	{
		Player player = StartFps();
		Weapon rifle = Rifle(player);
		rifle.bulletsLeft = 0;
		rifle.clips = 1;
		// An empty magazine with one clip makes the fire press start a reload, marked by busy,
		// which finishes within 2.1 s. With no clips left, the empty state is reported instead.
		Host.Press("Fire1");
		Host.Hold("Fire1", 0.05f);
		Assert.True(FPSAnimation.busy);
		Host.Wait(2.1f);
		Assert.Equal(0, rifle.clips);
		Assert.Equal(30, rifle.bulletsLeft);
		Assert.False(FPSAnimation.busy);
		rifle.bulletsLeft = 0;
		Host.Hold("Fire1", 0.05f);
		Assert.True(player.fpsAnim.gunIsEmpty);
	}

	[Fact]
	public void ReloadCutShortBySwitchingAwayStartsAgainOnReturn()
	{
		Player player = StartFps();
		Weapon rifle = Rifle(player);
		rifle.bulletsLeft = 0;
		Host.Press("Fire1");
		Host.Hold("Fire1", 0.05f);
		// Switching away mid-reload and back must not spend a clip for the interrupted reload. The
		// test ends with 4 clips, one below the 5 the rifle has in the weapon-key test.
		PlayerWeapons.NextWeapon();
		Host.Wait(1f);
		PlayerWeapons.NextWeapon();
		Host.Wait(3f);
		Host.Hold("Fire1", 2.5f);
		Assert.Equal(4, rifle.clips);
	}

	[Fact]
	public void ShotsDamageWhatTheyHit()
	{
		Player player = StartFps();
		var enemy = GameObject.FindGameObjectsWithTag("Enemy").OrderBy(e => e.transform.position.z).First();
		Host.Press("Fire1");
		Host.Hold("Fire1", 0.05f);
		// The nearest enemy must be down to 20 hit points after one round.
		Assert.Equal(20f, enemy.GetComponent<CharacterDamage>().hitPoints);
	}

	[Fact]
	public void SwitchingBetweenPrimaryAndSecondaryChangesTheShownWeaponIfOwned()
	{
		Player player = StartFps();
		var switcher = player.switchWeapons[0];
		// The switcher toggles between the primary and secondary slot. It shows only the selected
		// weapon and sets busy while changing.
		switcher.SwitchWeapon();
		Assert.Equal(1, player.currentWeapon);
		Assert.False(player.primary);
		Assert.False(Rifle(player).gameObject.activeSelf);
		Assert.True(player.weapons[1].weapon.gameObject.activeSelf);
		Assert.True(FPSAnimation.busy);
		switcher.SwitchWeapon();
		Assert.True(player.primary);
		// With slot 1 dropped, switching stays on slot 0 and its weapon stays hidden.
		player.Drop(1, false);
		switcher.SwitchWeapon();
		Assert.Equal(0, player.currentWeapon);
		Assert.False(player.weapons[1].weapon.gameObject.activeSelf);
	}

	[Fact]
	public void WeaponKeysSelectSwitchStepTheFireModeAndReload()
	{
		Player player = StartFps();
		Weapon rifle = Rifle(player);
		// "2" selects slot 1 and "f" switches back. The 1 s waits let each change finish before
		// the next key.
		Host.Press("2");
		Assert.Equal(1, player.currentWeapon);
		Host.Wait(1f);
		Host.Press("f");
		Assert.Equal(0, player.currentWeapon);
		Host.Wait(1f);
		// Scrolling changes weapons only while scrollSelectsWeapons is set. The static is left
		// true, as at start.
		GameStatus.scrollSelectsWeapons = false;
		Host.Hold("Mouse ScrollWheel", 0.5f);
		Assert.Equal(0, player.currentWeapon);
		GameStatus.scrollSelectsWeapons = true;
		Host.Hold("Mouse ScrollWheel", 0.5f);
		Assert.Equal(1, player.currentWeapon);
		Host.Press("1");
		Host.Wait(1f);
		// "t" steps the fire mode from automatic to single.
		Host.Press("t");
		Assert.Equal(BurstMode.Single, rifle.burstMode);
		// "r" with a full magazine spends no clip. With 20 rounds left it spends one (5 to 4) and
		// refills to 30.
		Host.Press("r");
		Host.Wait(2.1f);
		Assert.Equal(5, rifle.clips);
		rifle.bulletsLeft = 20;
		Host.Press("r");
		Host.Wait(2.1f);
		Assert.Equal(4, rifle.clips);
		Assert.Equal(30, rifle.bulletsLeft);
	}

	[Fact]
	public void DownSightZoomsToTheScopeAndShowsOptics()
	{
		Player player = StartFps();
		Rifle(player).scopeTexture = Scenes.Tex("scope");
		Input.Hold("Fire2");
		// Holding Fire2 for 1.5 s brings the sight down into the scope at a field of view of 20.
		// Releasing it returns toward 60.
		Host.Wait(1.5f);
		Assert.True(FPSCamera.downSight);
		Assert.True(Rifle(player).inScope);
		Assert.Equal(20f, player.fpsCam.GetComponent<Camera>().fieldOfView);
		Input.Release("Fire2");
		Host.Wait(1.5f);
		Assert.False(Rifle(player).inScope);
		Assert.InRange(player.fpsCam.GetComponent<Camera>().fieldOfView, 58f, 60f);
	}

	[Fact]
	public void ZoomNarrowsTheViewAndScalesTheLook()
	{
		Player player = StartFps();
		Host.Hold("Zoom", 1f);
		Assert.InRange(player.fpsCam.GetComponent<Camera>().fieldOfView, 40f, 41f);
		Host.Frame();
		// The look multiplier follows the zoom: a 40° view against 60° gives 40 / 60 ≈ 0.67.
		Assert.InRange(FPSCamera.fovMultiplier, 0.66f, 0.7f);
	}

	[Fact]
	public void ThirdPersonPlayerShootsAndSwitchesToFirstPersonView()
	{
		Host.Start("Level02");
		Host.Wait(1f);
		Player player = LevelStatus.player;
		// KillEnemies shoots straight ahead, which must kill both enemies in Level02.
		Host.KillEnemies();
		Assert.Equal(2, GameStatus.enemiesKilled);
		Host.Hold("Vertical", 1f);
		Assert.True(player.transform.position.z > 1f);
		// The Camera button leaves third person and parents the camera to fstTarget.
		Host.Press("Camera");
		Host.Frame();
		Assert.False(player.tpsCam.startThirdPerson);
		Assert.Same(player.tpsCam.fstTarget, player.tpsCam.transform.parent);
	}

	[Fact]
	public void ThirdPersonPlayerRunsAgainAfterAimingAndLoweringTheWeapon()
	{
		Host.Start("Level02");
		Host.Wait(1f);
		Player player = LevelStatus.player;
		Host.Hold("Vertical", 1f);
		float run = player.transform.position.z;
		// Two Fire2 presses raise and then lower the weapon. Afterwards one second of running must
		// cover within 10% of the distance run before aiming.
		Host.Press("Fire2");
		Host.Wait(0.5f);
		Host.Press("Fire2");
		Host.Wait(1f);
		player.transform.position = Vector3.zero;
		Host.Hold("Vertical", 1f);
		Assert.InRange(player.transform.position.z, run * 0.9f, run * 1.1f);
	}

	[Fact]
	public void ThirdPersonCameraIsPulledInByAWallBehind()
	{
		Host.Start("Level02");
		Host.Wait(1f);
		float free = LevelStatus.player.tpsCam.currentDistance;
		// A wall 0.8 units behind the player must pull the camera in by more than half a unit.
		Host.Start("Level02", () => Engine.RegisterScene("Level02", () =>
		{
			Scenes.Level(true);
			Scenes.Box(Scenes.Obj("Wall", null, 0, 1, -0.8f), new Vector3(10, 4, 0.1f), false);
		}));
		Host.Wait(1f);
		Assert.True(LevelStatus.player.tpsCam.currentDistance < free - 0.5f);
		// a wall nearer than closerRadius keeps the camera at the pivot, not in front of it
		Host.Start("Level02", () => Engine.RegisterScene("Level02", () =>
		{
			Scenes.Level(true);
			Scenes.Box(Scenes.Obj("Wall", null, 0, 1, -0.1f), new Vector3(10, 4, 0.05f), false);
		}));
		Host.Wait(1f);
		Assert.Equal(0f, LevelStatus.player.tpsCam.currentDistance);
	}

	[Fact]
	public void ThirdPersonCrouchShrinksTheController()
	{
		Host.Start("Level02");
		Host.Wait(1f);
		Player player = LevelStatus.player;
		Host.Press("Crouch");
		Assert.True(player.tpsAnim.crouch);
		Assert.Equal(0.9f, player.GetComponent<CharacterController>().height);
	}

	[Fact]
	public void OrbitCameraFramesTheTaggedObjectsAndOrbitsWithSpace()
	{
		Host.Start("StartMenu");
		Host.Wait(3f);
		var cam = Camera.main.transform;
		// The start-menu camera must look at the origin within 1°. Mouse X alone must leave its
		// yaw unchanged, while holding space must orbit it.
		Assert.InRange(Vector3.Angle(cam.forward, -cam.position), 0f, 1f);
		float yaw = cam.eulerAngles.y;
		Input.Hold("Mouse X", 1f);
		Host.Wait(0.2f);
		Assert.Equal(yaw, cam.eulerAngles.y, 3);
		Host.Hold("space", 0.2f);
		Assert.NotEqual(yaw, cam.eulerAngles.y);
	}

	/// <summary>
	/// A bare component added to both cameras so that its enabled state can be compared.
	/// </summary>
	public class MobileBloom : MonoBehaviour { }

	[Fact]
	public void RagdollCameraTakesTheEffectStatesOfThePlayerCamera()
	{
		Player player = StartFps();
		player.fpsCam.gameObject.AddComponent<MobileBloom>().enabled = false;
		var ragdoll = Scenes.Obj("RagdollCamera");
		ragdoll.AddComponent<MobileBloom>();
		ragdoll.AddComponent<InheritedRagdollCameraEffects>();
		// After a frame, the ragdoll camera's copy must be disabled like the player camera's.
		Host.Frame();
		Assert.False(ragdoll.GetComponent<MobileBloom>().enabled);
	}

	/// <summary>
	/// Gives the enemy prefab one clip per side, set through reflection on fields named by side:
	/// hit clips go under impact, or impactHeavy when heavyOnly is set, and death clips go under
	/// death. The 2 given to the death clips is what deathTime reports in the tests.
	/// </summary>
	static GameObject SidedEnemy(bool heavyOnly)
	{
		var prefab = Scenes.EnemyPrefab();
		var ai = prefab.GetComponent<AIAnimation>();
		foreach (var side in new[] { "Front", "Back", "Left", "Right" })
		{
			var clip = new[] { Scenes.Clip("hit " + side, 0.5f) };
			typeof(AIDamage).GetField((heavyOnly ? "impactHeavy" : "impact") + side).SetValue(ai.aiDamage, clip);
			typeof(AIDamage).GetField("death" + side).SetValue(ai.aiDamage, new[] { Scenes.Clip("death " + side, 2f) });
		}
		return prefab;
	}

	[Fact]
	public void DeathShowsTheRagdollsCameraUntilThePlayerComesBack()
	{
		Host.Start("Level02");
		Host.Wait(1f);
		Player player = LevelStatus.player;
		// Death swaps the main camera to the one on the spawned ragdoll. Two frames later the
		// player has respawned, the main camera is the player's again and the ragdoll is gone.
		player.ApplyDamage(new DamageInfo(100, Vector3.forward, false, false));
		Assert.Equal("Ragdoll(Clone)", Camera.main.transform.root.gameObject.name);
		Assert.True(Camera.main.GetComponent<TPSCamera>().ragdollCamera);
		Host.Frame();
		Host.Frame();
		Assert.False(player.isDead);
		Assert.Same(player.tpsCam.gameObject, Camera.main.gameObject);
		Assert.Null(GameObject.Find("Ragdoll(Clone)"));
	}

	[Fact]
	public void AiPlaysTheHitAndDeathClipOfTheSideItWasHitFrom()
	{
		Host.Start("Level01");
		var enemy = (GameObject)Object.Instantiate(SidedEnemy(false), new Vector3(10, 0, 10), Quaternion.identity);
		Host.Frame();
		var ai = enemy.GetComponent<AIAnimation>();
		// Damage travelling along +x is expected to play the Left impact clip, and damage along +z
		// the Back death clip. Played clip names carry the field's suffix and an index of 0.
		enemy.SendMessage("ApplyDamage", new DamageInfo(10, Vector3.right, false, false));
		Host.Frame();
		Assert.True(enemy.GetComponent<Animation>().IsPlaying("impactLeft0"));
		Host.Wait(0.6f);
		Assert.False(ai.busy);
		enemy.SendMessage("ApplyDamage", new DamageInfo(100, Vector3.forward, false, false));
		Host.Frame();
		Assert.True(enemy.GetComponent<Animation>().IsPlaying("deathBack0"));
		Assert.Equal(2f, enemy.GetComponent<CharacterDamage>().deathTime);
	}

	[Fact]
	public void AiFallsBackToHeavyHitsWhenOnlyThoseExist()
	{
		Host.Start("Level01");
		var enemy = (GameObject)Object.Instantiate(SidedEnemy(true), new Vector3(10, 0, 10), Quaternion.identity);
		Host.Frame();
		// With only heavy clips present, a light hit from −z plays impactHeavyFront0 and sets
		// noRepeat.
		enemy.SendMessage("ApplyDamage", new DamageInfo(10, -Vector3.forward, false, false));
		Host.Frame();
		Assert.True(enemy.GetComponent<Animation>().IsPlaying("impactHeavyFront0"));
		Assert.True(enemy.GetComponent<AIAnimation>().aiDamage.noRepeat);
	}
	[Fact]
	public void ThirdPersonPlayerPlaysHitAndDeathClipsOfTheHitSide()
	{
		Host.Start("Level02", () => Engine.RegisterScene("Level02", () =>
		{
			Scenes.Level(true);
			var damage = ((TPSAnimation)Object.FindObjectOfType(typeof(TPSAnimation))).tpsDamage;
			foreach (var side in new[] { "Front", "Back", "Left", "Right" })
			{
				typeof(TPSDamage).GetField("impact" + side).SetValue(damage, new[] { Scenes.Clip("hit " + side, 0.5f) });
				typeof(TPSDamage).GetField("death" + side).SetValue(damage, new[] { Scenes.Clip("fall " + side, 2f) });
			}
		}));
		Host.Wait(1f);
		Player player = LevelStatus.player;
		var animation = player.GetComponent<Animation>();
		// Uses the same side mapping as the AI: +x plays the Left impact and +z the Back death. At
		// 1.5 s into the 2 s death the player is still dead; by 2.1 s it has respawned.
		player.ApplyDamage(new DamageInfo(10, Vector3.right, false, false));
		Host.Frame();
		Assert.True(animation.IsPlaying("impactLeft0"));
		Host.Wait(0.6f);
		player.ApplyDamage(new DamageInfo(100, Vector3.forward, false, false));
		Host.Frame();
		Assert.True(animation.IsPlaying("deathBack0"));
		Assert.Equal(2f, player.deathTime);
		Host.Wait(1.5f);
		Assert.True(player.isDead);
		Host.Wait(0.6f);
		Assert.False(player.isDead);
	}

	[Fact]
	public void IdleClipPlaysAfterTheIdleTimeWithNoEnemyInSight()
	{
		Host.StartLevelWith(() => ((EnemyRespawn)Object.FindObjectOfType(typeof(EnemyRespawn))).enabled = false);
		Host.Wait(0.5f);
		Player player = LevelStatus.player;
		var arms = player.fpsAnim.fpsAnims[0].animatedMesh;
		// Idle must not have started by 4.5 s, must be playing by 6.1 s, and must stop once the
		// player moves.
		Host.Wait(4f);
		Assert.False(arms.IsPlaying("idle"));
		Host.Wait(1.6f);
		Assert.True(arms.IsPlaying("idle"));
		Host.Hold("Vertical", 0.2f);
		Assert.False(arms.IsPlaying("idle"));
	}

	[Fact]
	public void LadderIsClimbedAndItsTopLetsThePlayerOff()
	{
		GameObject top = null;
		Host.StartLevelWith(() =>
		{
			// The ladder is a trigger box 10 high just ahead of the player. Its top trigger sits
			// above the 10-unit platform.
			var ladder = Scenes.Obj("Ladder", null, 0, 5, 0.9f);
			ladder.tag = "Ladder";
			Scenes.Box(ladder, new Vector3(1, 10, 1), true);
			top = Scenes.Obj("LadderTop", null, 0, 10.6f, 0.9f);
			top.tag = "TopLadder";
			Scenes.Box(top, new Vector3(1, 0.2f, 1), true);
			top.AddComponent<LadderTop>();
			Scenes.Box(Scenes.Obj("Platform", null, 0, 9.5f, 5), new Vector3(4, 1, 6), false);
		});
		Player player = LevelStatus.player;
		Host.Frame();
		// Touching the ladder logs "Ladder!". At the top "OffLadder!" is logged and the top
		// collider turns solid, so the player stands at y = 10 with no fall damage.
		Assert.Contains("Ladder!", Engine.TakeLog());
		Host.Hold("Vertical", 0.6f);
		Assert.True(player.transform.position.y > 2.5f);
		Host.Hold("Vertical", 1.8f);
		Assert.Contains("OffLadder!", Engine.TakeLog());
		Assert.False(top.GetComponent<Collider>().isTrigger);
		Assert.Equal(10f, player.transform.position.y, 1);
		Assert.Equal(100f, player.playerHealth.hitPoints);
	}

	[Fact]
	public void MovePlayerWalksThePlayerToARaisedPoint()
	{
		Player player = StartFps();
		// moved stays true while the coroutine walks the player and clears on arrival near z = 5.
		// The third-person version must leave no input direction behind.
		player.fpsAnim.StartCoroutine(player.fpsAnim.MovePlayer(new Vector3(0, 1, 5), 0.5f));
		Assert.True(player.fpsAnim.moved);
		Host.Wait(3f);
		Assert.False(player.fpsAnim.moved);
		Assert.InRange(player.transform.position.z, 4.3f, 5.5f);
		Host.Start("Level02");
		player = LevelStatus.player;
		player.tpsAnim.StartCoroutine(player.tpsAnim.MovePlayer(new Vector3(0, 1, 5), 0.5f));
		Host.Wait(3f);
		Assert.InRange(player.transform.position.z, 4.3f, 5.5f);
		Assert.Equal(Vector3.zero, player.GetComponent<CharacterMotor>().inputMoveDirection);
	}

	[Fact]
	public void WeaponEntryWithoutChangeAndAimWalkClipsSwitchesAndWalks()
	{
		Host.StartLevelWith(() =>
		{
			// Clearing the change and aim-walk clips on every entry must let the weapon switch
			// without setting busy, and walking and running must still strike footsteps without
			// logged exceptions.
			foreach (var entry in ((FPSAnimation)Object.FindObjectOfType(typeof(FPSAnimation))).fpsAnims)
				entry.changeWeaponAnim = entry.walkAimAnim = entry.runAimAnim = null;
		});
		Player player = LevelStatus.player;
		var steps = player.gameObject.AddComponent<Steps>();
		Host.Press("2");
		Host.Frame();
		Assert.False(FPSAnimation.busy);
		Host.Hold("Vertical", 1.5f);
		Assert.InRange(steps.count, 3, 12);
		steps.count = 0;
		Input.Hold("left shift");
		Host.Hold("Vertical", 1.5f);
		Input.Release("left shift");
		Assert.InRange(steps.count, 2, 12);
		Assert.DoesNotContain(Engine.TakeLog(), l => l.StartsWith("exception"));
	}

	[Fact]
	public void DefusingCrouchesHidesTheWeaponAndRestoresBoth()
	{
		Player player = StartFps();
		// Defusing for 2 s crouches the player and hides the weapon. Both are restored, and busy
		// clears, once the time has passed.
		player.SendMessage("DeactivateBomb", 2f);
		Host.Wait(0.6f);
		Assert.True(player.fpsAnim.crouch);
		Assert.False(Rifle(player).gameObject.activeSelf);
		Host.Wait(2f);
		Assert.False(player.fpsAnim.crouch);
		Assert.True(Rifle(player).gameObject.activeSelf);
		Assert.False(FPSAnimation.busy);
		// a third-person player who cannot crouch defuses standing, for the whole time given
		Host.Start("Level02", () => Engine.RegisterScene("Level02", () =>
		{
			Scenes.Level(true);
			var entry = ((TPSAnimation)Object.FindObjectOfType(typeof(TPSAnimation))).tpsAnims[0];
			// An empty crouch group leaves the third-person player standing. busy is still set at
			// 1.5 s and clear by 2.2 s, just after the 2 s given.
			entry.crouchGroup = "";
			entry.crouchChangeWeapon = Scenes.Clip("slow crouch change", 1.5f);
		}));
		Host.Wait(1f);
		LevelStatus.player.SendMessage("DeactivateBomb", 2f);
		Host.Wait(1.5f);
		Assert.False(LevelStatus.player.tpsAnim.crouch);
		Assert.True(TPSAnimation.busy);
		Host.Wait(0.7f);
		Assert.False(TPSAnimation.busy);
	}

	/// <summary>
	/// Counts the OnFootStrike messages sent to the player's object.
	/// </summary>
	public class Steps : MonoBehaviour
	{
		public int count;
		public void OnFootStrike() { count++; }
	}

	[Fact]
	public void WalkingStrikesFootsteps()
	{
		Player player = StartFps();
		var steps = player.gameObject.AddComponent<Steps>();
		Host.Hold("Vertical", 1.5f);
		Assert.InRange(steps.count, 3, 12);
	}

	[Fact]
	public void FootstepsLeavePrintsButNoneInWater()
	{
		UnderwaterEffects water = null;
		Host.StartLevelWith(() =>
		{
			var anim = (FPSAnimation)Object.FindObjectOfType(typeof(FPSAnimation));
			// Feet at x = −0.1 and +0.1, so prints on both sides of the path prove both feet leave
			// them.
			anim.leftFoot = Scenes.Obj("LeftFoot", anim.transform, -0.1f).transform;
			anim.rightFoot = Scenes.Obj("RightFoot", anim.transform, 0.1f).transform;
			anim.gameObject.AddComponent<FootPrints>().footPrint = Engine.Prefab(() => new GameObject("Print") { tag = "Print" });
			water = Scenes.Obj("Lake").AddComponent<UnderwaterEffects>();
			water.waterLevel = -5;
		});
		Host.Hold("Vertical", 1.5f);
		var prints = GameObject.FindGameObjectsWithTag("Print");
		Assert.InRange(prints.Length, 3, 12);
		Assert.Contains(prints, p => p.transform.position.x < 0);
		Assert.Contains(prints, p => p.transform.position.x > 0);
		// Raising the water to 5 covers the player, so the second walk must add no prints.
		water.waterLevel = 5;
		Host.Hold("Vertical", 1.5f);
		Assert.Equal(prints.Length, GameObject.FindGameObjectsWithTag("Print").Length);
	}

	[Fact]
	public void AiTurnsTowardItsFacingDirectionAtItsTurnRate()
	{
		Host.Start("Level01");
		var enemy = (GameObject)Object.Instantiate(Scenes.EnemyPrefab(), new Vector3(10, 0, 10), Quaternion.identity);
		Host.Frame();
		// 0.1 s in, the enemy has turned 50° to 58°, about 500° to 580° per second, and by 0.3 s
		// it faces +x at 90°.
		enemy.GetComponent<AIAnimation>().RotateTowards(Vector3.right);
		Host.Wait(0.1f);
		Assert.InRange(enemy.transform.eulerAngles.y, 50f, 58f);
		Host.Wait(0.2f);
		Assert.Equal(90f, enemy.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void AiWalksWithItsNoLocomotionWalkClip()
	{
		Host.Start("Level01");
		var enemy = (GameObject)Object.Instantiate(Scenes.EnemyPrefab(), new Vector3(10, 0, 10), Quaternion.identity);
		Host.Frame();
		var ai = enemy.GetComponent<AIAnimation>();
		// Sixty frames of one-sixtieth of a second make 1 s at speed 1.6, which must move the
		// enemy 1 to 1.7 units from z = 10 while playing the walk clip.
		ai.SetSpeed(1.6f);
		for (int i = 0; i < 60; i++)
		{
			ai.MoveTowards(Vector3.forward);
			Host.Frame();
		}
		Assert.InRange(enemy.transform.position.z, 11f, 11.7f);
		Assert.True(enemy.GetComponent<Animation>().IsPlaying("enemy walk"));
		// an unarmed unit has no AIWeapons and plays the first set
		var unarmed = Scenes.EnemyPrefab();
		unarmed.GetComponent<AIAnimation>().hasWeapon = false;
		Object.Destroy(unarmed.GetComponent<AIWeapons>());
		// The frame lets the destroy take effect, so the copy is made without AIWeapons.
		Host.Frame();
		var other = (GameObject)Object.Instantiate(unarmed, new Vector3(-10, 0, 10), Quaternion.identity);
		Host.Wait(0.5f);
		Assert.True(other.GetComponent<Animation>().IsPlaying("enemy stand"));
	}

	[Fact]
	public void AiStateIsResetWhenItIsEnabledAgain()
	{
		Host.Start("Level01");
		var enemy = (GameObject)Object.Instantiate(SidedEnemy(true), new Vector3(10, 0, 10), Quaternion.identity);
		Host.Frame();
		var ai = enemy.GetComponent<AIAnimation>();
		// A heavy hit sets busy and noRepeat. Deactivating and reactivating the object must clear
		// both.
		enemy.SendMessage("ApplyDamage", new DamageInfo(10, Vector3.forward, true, false));
		Assert.True(ai.busy && ai.aiDamage.noRepeat);
		enemy.SetActive(false);
		enemy.SetActive(true);
		Assert.False(ai.busy || ai.aiDamage.noRepeat);
	}
	[Fact]
	public void ScrollZoomsTheThirdPersonCameraWithinItsLimitsWhenItDoesNotSelectWeapons()
	{
		Host.Start("Level02");
		GameStatus.scrollSelectsWeapons = false;
		// Scrolling in for 2 s stops at the minimum distance of 0.35 and scrolling out at 2.4. The
		// static flag is set back to true afterwards.
		Host.Hold("Mouse ScrollWheel", 2f);
		Assert.Equal(0.35f, LevelStatus.player.tpsCam.currentDistance, 2);
		Host.Hold("Mouse ScrollWheel", 2f, -1f);
		Assert.Equal(2.4f, LevelStatus.player.tpsCam.currentDistance, 1);
		GameStatus.scrollSelectsWeapons = true;
	}

	[Fact]
	public void StickyDownSightRequestHoldsTheSightWithoutTheButton()
	{
		Player player = StartFps();
		// Each DownSight call toggles the sight without the button being held.
		player.fpsCam.DownSight();
		Host.Frame();
		Assert.True(FPSCamera.downSight);
		player.fpsCam.DownSight();
		Host.Frame();
		Assert.False(FPSCamera.downSight);
	}

	[Fact]
	public void HeadBobsWhileMovingAndSettlesWhenStill()
	{
		Player player = StartFps();
		var camera = player.fpsAnim.playerObject;
		Vector3 rest = camera.localPosition;
		Input.Hold("Vertical");
		Host.Wait(0.4f);
		// Moving must shift the view object by more than 0.01, and two still seconds must settle
		// it back within 0.01.
		Assert.True((camera.localPosition - rest).magnitude > 0.01f);
		Input.Release("Vertical");
		Host.Wait(2f);
		Assert.True((camera.localPosition - rest).magnitude < 0.01f);
		// with no head-bob object the camera bobs itself and still looks where the mouse turned it
		Host.StartLevelWith(() => ((FPSCamera)Object.FindObjectOfType(typeof(FPSCamera))).headBobObject = null);
		FPSCamera look = LevelStatus.player.fpsCam;
		Host.Hold("Mouse Y", 0.2f, 0.5f);
		Host.Wait(1f);
		Assert.True(Mathf.Abs(look.inertialY) > 1f);
		// DeltaAngle compares across the 0/360 wrap, so −10 and 350 count as equal.
		Assert.Equal(0f, Mathf.DeltaAngle(look.inertialY, look.transform.eulerAngles.x), 1);
	}

	[Fact]
	public void ThirdPersonAndAiFallsDamageAtTheDefaultThreshold()
	{
		Host.Start("Level02");
		Host.Wait(1f);
		Player player = LevelStatus.player;
		player.transform.position = new Vector3(0, 5f, 0);
		var prefab = Scenes.EnemyPrefab();
		var jump = Scenes.Clip("enemy jump");
		prefab.GetComponent<Animation>().AddClip(jump, jump.name);
		prefab.GetComponent<AIAnimation>().aiJumping.jumpingAnimation = jump;
		var enemy = (GameObject)Object.Instantiate(prefab, new Vector3(10, 5, 10), Quaternion.identity);
		var damage = enemy.GetComponent<CharacterDamage>();
		// The same 5-unit fall that halves the player's 100 hit points takes the enemy from 60 to
		// 10, so both lose 50. An 8-unit fall then kills the player.
		damage.hitPoints = 60;
		Host.Wait(2f);
		Assert.Equal(50f, player.playerHealth.hitPoints);
		Assert.Equal(10f, damage.hitPoints);
		player.transform.position = new Vector3(0, 8f, 0);
		Host.Wait(2f);
		Assert.Equal(1, GameStatus.playerDeaths);
	}

	[Fact]
	public void AiReloadsForTheGivenTime()
	{
		Host.Start("Level01");
		var prefab = Scenes.EnemyPrefab();
		prefab.GetComponent<AIAnimation>().aiAnims[0].reloadAnim = Scenes.Clip("enemy reload");
		var enemy = (GameObject)Object.Instantiate(prefab, new Vector3(10, 0, 10), Quaternion.identity);
		Host.Frame();
		var ai = enemy.GetComponent<AIAnimation>();
		// The Reloading message keeps the enemy busy, playing reload0, for the 1 s given.
		enemy.SendMessage("Reloading", 1f);
		Assert.True(ai.busy);
		Assert.True(enemy.GetComponent<Animation>().IsPlaying("reload0"));
		Host.Wait(1.1f);
		Assert.False(ai.busy);
		Assert.False(enemy.GetComponent<Animation>().IsPlaying("reload0"));
	}
}
