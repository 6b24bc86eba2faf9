// The scenes the game loads by name, built in code from the project's components, as the engine
// would load them from its scene files. Clips, sounds and textures are blank placeholders.
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Registers five scene builders by name; Program registers them before loading "StartMenu", so
	/// any name passed to LoadScene must appear here. Level01 and Level02 share Level and differ
	/// only in the player's view.
	/// </summary>
	public static void RegisterAll()
	{
		Engine.RegisterScene("StartMenu", StartMenu);
		Engine.RegisterScene("Level01", () => Level(false));
		Engine.RegisterScene("Level02", () => Level(true));
		Engine.RegisterScene("Score", Score);
		Engine.RegisterScene("GameOver", GameOverScene);
	}

	/// <summary>
	/// Placeholder assets carry only a name and length; Anim registers each clip under its name, so
	/// the name is also the lookup key, as in animation["deactivate"].
	/// </summary>
	public static AnimationClip Clip(string name, float length = 1f) => new AnimationClip { name = name, length = length };
	public static AudioClip Sound(string name, float length = 1f) => new AudioClip { name = name, length = length };
	public static Texture2D Tex(string name) => new Texture2D(16, 16) { name = name };

	/// <summary>
	/// The parent is set before localPosition, so x, y and z are relative to the parent; with no
	/// parent they are world coordinates. For example, Head at y 1.6 sits 1.6 above Player.
	/// </summary>
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// A trigger box (goal, keycard) reports contacts without blocking; a solid one (floor,
	/// third-person model) blocks movement.
	/// </summary>
	public static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
	{
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	public static Animation Anim(GameObject go, params AnimationClip[] clips)
	{
		var anim = go.AddComponent<Animation>();
		foreach (var c in clips) anim.AddClip(c, c.name);
		return anim;
	}

	/// <summary>
	/// Every scene builds a GameStatus first. Its levels pair scene names registered above with the
	/// names shown for them.
	/// </summary>
	public static GameStatus Status()
	{
		var status = Obj("GameStatus").AddComponent<GameStatus>();
		status.levels = new[]
		{
			new Levels { level = "Level01", levelDescription = "Tiberius Station" },
			new Levels { level = "Level02", levelDescription = "Outer Docks" },
		};
		status.ingameMenu = new IngameMenu
		{
			fpsView = Tex("first person"), tpsView = Tex("third person"), inSight = Tex("sight in"), outOfSight = Tex("sight out"),
			crouched = Tex("crouch"), standing = Tex("stand up"), singleFireMode = Tex("single fire"), burstFireMode = Tex("burst fire"),
			autoFireMode = Tex("auto fire"), privaryMode = Tex("primary"), secondaryMode = Tex("secondary"), previousWeapon = Tex("previous weapon"),
			nextWeapon = Tex("next weapon"), dropWeapon = Tex("drop weapon"), pauseMenu = Tex("pause"),
		};
		return status;
	}

	public static GameObject MainCamera(string name, float x, float y, float z)
	{
		var cam = Obj(name, null, x, y, z);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		return cam;
	}

	/// <summary>
	/// The main menu scene needs a menu flagged as the main menu, an orbiting camera and a station
	/// tagged "InCamera".
	/// </summary>
	public static void StartMenu()
	{
		Status();
		Obj("Menu").AddComponent<PauseMenuGUI>().isMainMenu = true;
		MainCamera("Camera", 0, 3, -10).AddComponent<MouseOrbitZoom>().minDistance = 10; // keeps the station in view
		Obj("Station", null, 0, 0, 0).tag = "InCamera";
	}

	/// <summary>
	/// Two cameras: the tagged main camera, and ScoreCamera, which is handed to LevelStatus as the
	/// intro camera. It is an intro level that runs its intro at start with a fixed 3 seconds.
	/// </summary>
	public static void Score()
	{
		Status();
		MainCamera("Camera", 0, 2, -5);
		var introCamera = Obj("ScoreCamera", null, 0, 5, -5);
		introCamera.AddComponent<Camera>();
		var level = Obj("LevelStatus").AddComponent<LevelStatus>();
		level.intro.introType = IntroType.IntroCamera;
		level.intro.isIntroLevel = true;
		level.intro.introOnLevelStart = true;
		level.intro.introCamera = introCamera;
		level.intro.introTime = 3f;
	}

	/// <summary>
	/// Only a GameStatus, a main camera and the GameOver component.
	/// </summary>
	public static void GameOverScene()
	{
		Status();
		MainCamera("Camera", 0, 2, -5);
		Obj("GameOver").AddComponent<GameOver>();
	}

	/// <summary>A level: floor, player, two enemies to kill, an item, a terminal and the exit.</summary>
	public static void Level(bool thirdPerson)
	{
		Status();
		// The floor's centre is at y -0.5 and it is 1 high, so its top lies at -0.5 + 0.5 = 0,
		// where the player and items stand. It is 200 by 200 and solid.
		Box(Obj("Floor", null, 0, -0.5f, 0), new Vector3(200, 1, 200), false);
		Player player = thirdPerson ? TpsPlayer() : FpsPlayer();

		// The info text line, with a fade component, is hidden with the other GUI while paused.
		var infoText = Obj("InfoText");
		infoText.AddComponent<GUIText>().material = new Material();
		infoText.AddComponent<TimedFadeText>();
		infoText.AddComponent<HideGuiWhenPaused>();

		var crosshair = Obj("Crosshair");
		crosshair.AddComponent<GUITexture>().texture = Tex("crosshair");
		crosshair.AddComponent<FadeGUITexture>();
		crosshair.AddComponent<HideGuiWhenPaused>();
		// The player is given the crosshair's GUITexture directly, so the crosshair must be built
		// before this line.
		player.playerGUI.crosshairGUI = crosshair.GetComponent<GUITexture>();

		// The exit is a 4 by 2 by 1 trigger box 12 units ahead. Touching it fires LevelCompleted.
		var goal = Obj("LevelGoal", null, 0, 1, 12);
		Box(goal, new Vector3(4, 2, 1), true);
		var goalTrigger = goal.AddComponent<Trigger>();
		goalTrigger.triggerType = TriggerType.OnCollide;
		goalTrigger.actionType = ActionType.LevelCompleted;

		// Completion also requires all enemies dead, so the two spawned enemies must be killed as
		// well as the goal reached.
		var level = Obj("LevelStatus").AddComponent<LevelStatus>();
		level.levelNameToShow = thirdPerson ? "Outer Docks" : "Tiberius Station";
		level.needToKillAllEnemies = true;
		level.levelGoal = goal;

		Obj("PauseMenu").AddComponent<PauseMenuGUI>();

		// The radar sits 50 units up, and its camera is a child at local zero, so it is also at
		// height 50. An orthographic size of 30 shows 60 units from top to bottom.
		var radar = Obj("Radar", null, 0, 50, 0).AddComponent<Radar>();
		radar.radarCamera = Obj("RadarCamera", radar.transform).transform;
		var radarCam = radar.radarCamera.gameObject.AddComponent<Camera>();
		radarCam.orthographic = true;
		radarCam.orthographicSize = 30;
		radar.friendsTexture = Tex("friend blip");
		radar.enemiesTexture = Tex("enemy blip");

		Obj("Spawner").AddComponent<Spawner>();

		// Enemies respawn at this object's own position, 20 units ahead. The grid is 1 by 2,
		// giving 1 × 2 = 2 cells for the two enemies.
		var respawn = Obj("EnemyRespawn", null, 0, 0, 20).AddComponent<EnemyRespawn>();
		respawn.respawnPoint = respawn.gameObject;
		respawn.enemyPrefab = new[] { EnemyPrefab() };
		respawn.numberOfEnemies = 2;
		respawn.spawnInGrid = true;
		respawn.gridX = 1;
		respawn.gridY = 2;
		respawn.spawnRange = 30;
		respawn.respawnSound = Sound("enemy teleport");

		// The keycard is a 1-unit trigger box 4 units ahead of the start, with a Pickup component.
		var item = Obj("Keycard", null, 0, 0.5f, 4);
		Box(item, Vector3.one, true);
		item.AddComponent<Pickup>();

		// Pressing the action key shows the terminal's info text with no delay.
		var terminal = Obj("Terminal", null, 1, 0.5f, 0);
		var terminalTrigger = terminal.AddComponent<Trigger>();
		terminalTrigger.triggerType = TriggerType.ActionKey;
		terminalTrigger.actionType = ActionType.InfoText;
		terminalTrigger.actionDelay = 0;
		terminalTrigger.infoText = "Reactor offline. Clear the station.";
	}

	/// <summary>
	/// Each gun gets Sight and LeftHand children as targets. Only the first gun in each player's
	/// list is active at start: Rifle is active, Pistol is not.
	/// </summary>
	static Weapon Gun(string name, Transform parent, BurstMode mode, bool active)
	{
		var go = Obj(name, parent);
		var weapon = go.AddComponent<Weapon>();
		weapon.burstMode = mode;
		weapon.sightTarget = Obj("Sight", go.transform).transform;
		weapon.leftArmPos = Obj("LeftHand", go.transform).transform;
		go.SetActive(active);
		return weapon;
	}

	/// <summary>
	/// TpsPlayer clears this layer from its aim ray: ~(1 &lt;&lt; 8) keeps every layer except 8.
	/// </summary>
	const int PlayerLayer = 8;

	/// <summary>
	/// The shared body for both views. The controller's centre one unit up puts the capsule above
	/// the root's feet. The root starts tagged Player; TpsPlayer moves the tag. The root is
	/// returned through out so callers can add view-specific parts.
	/// </summary>
	static Player PlayerRoot(out GameObject root)
	{
		root = Obj("Player");
		root.tag = "Player";
		var controller = root.AddComponent<CharacterController>();
		controller.center = new Vector3(0, 1, 0);
		root.AddComponent<CharacterMotor>();
		root.AddComponent<AudioSource>();
		var player = root.AddComponent<Player>();
		root.AddComponent<PlayerWeapons>();
		player.switchWeapons = new[] { root.AddComponent<SwitchWeapons>() };
		root.layer = PlayerLayer;
		var speech = root.AddComponent<PlayerSpeech>();
		speech.getItemSound = new[] { Sound("player: got it") };
		speech.atLevelStartSound = new[] { Sound("player: let's go") };
		return player;
	}

	static Player FpsPlayer()
	{
		Player player = PlayerRoot(out GameObject root);
		// the head carries the view: it bobs while walking and lowers when crouching
		var head = Obj("Head", root.transform, 0, 1.6f, 0);
		var camera = Obj("PlayerCamera", head.transform);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraAimTargets>();
		var fpsCam = camera.AddComponent<FPSCamera>();
		fpsCam.headBobObject = head.transform;
		var arms = Obj("Arms", camera.transform);
		var holder = Obj("WeaponHolder", arms.transform);
		fpsCam.downSightObject = holder.transform;
		// The order of these eleven names fixes the c[0] to c[10] mapping below; reordering them
		// would pair clips with the wrong fields.
		string[] names = { "stand", "standAim", "standShoot", "walk", "walkAim", "walkShoot", "run", "runAim", "runShoot", "reload", "changeWeapon" };
		var jump = Clip("jump", 1f);
		var idle = Clip("idle", 2f);
		// The arms' Animation holds jump, idle and "deactivate"; the last is read back by name for
		// deactivateAnimation.
		var animation = Anim(arms.gameObject, jump, idle, Clip("deactivate"));
		player.weapons = new[]
		{
			new Weapons { hasWeapon = true, weapon = Gun("Rifle", holder.transform, BurstMode.Auto, true) },
			new Weapons { hasWeapon = true, weapon = Gun("Pistol", holder.transform, BurstMode.Single, false) },
		};
		var anim = root.AddComponent<FPSAnimation>();
		anim.playerObject = head.transform;
		// There is one FPSAnims entry per weapon, in player.weapons order: 0 is Rifle, 1 is
		// Pistol. The suffix keeps clip names distinct, for example "reload pistol". Each clip is
		// 0.5 long.
		anim.fpsAnims = new FPSAnims[2];
		for (int i = 0; i < 2; i++)
		{
			var c = new AnimationClip[names.Length];
			for (int n = 0; n < names.Length; n++) c[n] = Clip(names[n] + (i == 0 ? " rifle" : " pistol"), 0.5f);
			anim.fpsAnims[i] = new FPSAnims
			{
				animatedMesh = animation, standAnim = c[0], standAimAnim = c[1], standShootAnim = c[2], walkAnim = c[3], walkAimAnim = c[4],
				walkShootAnim = c[5], runAnim = c[6], runAimAnim = c[7], runShootAnim = c[8], reloadAnim = c[9], changeWeaponAnim = c[10],
				jumpingAnimation = jump, idleAnimations = new[] { idle }, deactivateAnimation = animation["deactivate"].clip,
			};
		}
		player.fpsCam = fpsCam;
		player.fpsAnim = anim;
		return player;
	}

	static Player TpsPlayer()
	{
		Player player = PlayerRoot(out GameObject root);
		// The third-person scripts move the object tagged Player up and down (crouch, landing), so
		// the tag is on the model under the controller, which is what sight lines hit.
		root.tag = "Untagged";
		var model = Obj("Model", root.transform);
		model.tag = "Player";
		model.layer = PlayerLayer;
		Box(model, new Vector3(1.1f, 2, 1.1f), false).center = new Vector3(0, 1, 0);
		// The root's Animation holds clips named after the groups the TPSAnims entries use by
		// string ("normal", "crouchAim" and so on), plus "jump", which is read back below.
		Anim(root, Clip("LocomotionSystem"), Clip("normal"), Clip("normalAim"), Clip("normalFire"), Clip("crouch"), Clip("crouchAim"), Clip("crouchFire"), Clip("jump"));
		root.AddComponent<LegAnimator>();
		root.AddComponent<HeadLookController>();
		var fstTarget = Obj("HeadTarget", root.transform, 0, 1.7f, 0.2f);
		var thdTarget = Obj("ShoulderTarget", root.transform, 0, 1.6f, 0);
		var camera = Obj("PlayerCamera", root.transform, 0.5f, 1.6f, -2.4f);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// The aim ray skips the player layer, so it is not stopped by the player's own model in
		// front of the shoulder camera.
		camera.AddComponent<CameraAimTargets>().layerMask = ~(1 << PlayerLayer);
		var tpsCam = camera.AddComponent<TPSCamera>();
		tpsCam.fstTarget = fstTarget.transform;
		tpsCam.thdTarget = thdTarget.transform;
		var hands = Obj("Hands", root.transform, 0.3f, 1.4f, 0.4f);
		player.weapons = new[]
		{
			new Weapons { hasWeapon = true, weapon = Gun("Rifle", hands.transform, BurstMode.Auto, true) },
			new Weapons { hasWeapon = true, weapon = Gun("Pistol", hands.transform, BurstMode.Single, false) },
		};
		var anim = root.AddComponent<TPSAnimation>();
		anim.crouchedPlayerObjectY = -0.8f; // crouching lowers the model (standing at 0)
		anim.tpsJumping.jumpingAnimation = root.GetComponent<Animation>()["jump"].clip;
		// Both weapons use the same group names; each entry makes its own reload and change clips,
		// and the change clips are 0.5 long.
		anim.tpsAnims = new TPSAnims[2];
		for (int i = 0; i < 2; i++)
			anim.tpsAnims[i] = new TPSAnims
			{
				normalGroup = "normal", normalAimGroup = "normalAim", normalFireGroup = "normalFire", reloadAnim = Clip("reload"),
				crouchGroup = "crouch", crouchAimGroup = "crouchAim", crouchFireGroup = "crouchFire",
				crouchReloadAnim = Clip("crouch reload"), changeWeaponAnim = Clip("change weapon", 0.5f), crouchChangeWeapon = Clip("crouch change weapon", 0.5f),
			};
		player.tpsCam = tpsCam;
		player.tpsAnim = anim;
		// dying puts this ragdoll in the player's place and looks through its camera
		player.ragdoll = Engine.Prefab(() =>
		{
			var body = new GameObject("Ragdoll");
			var view = Obj("RagdollCamera", body.transform, 0.5f, 1.6f, -2.4f);
			view.AddComponent<Camera>();
			var ragdollCam = view.AddComponent<TPSCamera>();
			ragdollCam.ragdollCamera = true;
			// On the ragdoll, both camera targets are the chest, 1 unit up, so first and third
			// person look at the same point.
			ragdollCam.fstTarget = ragdollCam.thdTarget = Obj("Chest", body.transform, 0, 1, 0).transform;
			view.AddComponent<InheritedRagdollCameraEffects>();
			return body;
		});
		return player;
	}

	/// <summary>An enemy as the respawner copies it: tagged Enemy, 30 hit points, 50 points of score.</summary>
	public static GameObject EnemyPrefab()
	{
		return Engine.Prefab(() =>
		{
			var enemy = new GameObject("Enemy");
			enemy.tag = "Enemy";
			var controller = enemy.AddComponent<CharacterController>();
			controller.center = new Vector3(0, 1, 0);
			enemy.AddComponent<CharacterMotor>();
			enemy.AddComponent<AudioSource>();
			var damage = enemy.AddComponent<CharacterDamage>();
			damage.hitPoints = 30;
			damage.score = 50;
			enemy.AddComponent<EnemyAI>();
			enemy.AddComponent<AIWeapons>();
			var stand = Clip("enemy stand");
			var walk = Clip("enemy walk");
			var run = Clip("enemy run");
			// One 1.5-long death clip serves all four hit directions.
			var death = new[] { Clip("enemy death", 1.5f) };
			Anim(enemy, stand, walk, run);
			var ai = enemy.AddComponent<AIAnimation>();
			// With no locomotion, the stand, walk and run clips added to the enemy's Animation
			// above are the ones the AI plays.
			ai.aiNoLocomotion.hasNoLocomotion = true;
			ai.aiAnims = new[] { new AIAnims { noLocomotionStand = stand, noLocomotionWalk = walk, noLocomotionRun = run, locomotionAnim = "" } };
			ai.aiDamage.deathFront = death;
			ai.aiDamage.deathBack = death;
			ai.aiDamage.deathLeft = death;
			ai.aiDamage.deathRight = death;
			return enemy;
		});
	}
}
