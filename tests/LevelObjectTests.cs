/*
 * Runs level objects through whole simulated frames. Each test restarts with Host.Start or
 * Host.StartLevelWith, where the builder lambda adds objects before the first frame. It then
 * presses inputs or sets static GameStatus and LevelStatus fields, and checks shown text, the
 * engine log or object state. Static counters are shared across tests, so Host clears them at each
 * start, and tests that change Radar.radarScale set it back themselves. Private fields with no
 * accessor are read or written through reflection. AddTrigger and RouteRadar are helpers meant to
 * be called inside a builder.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Triggers, info text, speech, radar, pickups, the level goals and the gate.</summary>
public class LevelObjectTests
{
	/// <summary>
	/// Creates a trigger on a new object half a unit above the floor at (x, z). target stays null
	/// for actions such as GameOver that work on no object.
	/// </summary>
	static Trigger AddTrigger(string name, float x, float z, TriggerType type, ActionType action, GameObject target = null)
	{
		var go = Scenes.Obj(name, null, x, 0.5f, z);
		var trigger = go.AddComponent<Trigger>();
		trigger.triggerType = type;
		trigger.actionType = action;
		trigger.actionObject = target;
		return trigger;
	}

	/// <summary>
	/// The first start expects the level's own action-key trigger to be in reach and in sight from
	/// the spawn point. Moving the player to x = -1 must put it out of reach, so the same press
	/// shows nothing.
	/// </summary>
	[Fact]
	public void ActionKeyTriggerNeedsReachAndSightOfThePlayer()
	{
		Host.Start("Level01");
		Host.Press("Action");
		Assert.True(Host.Shows("text: Reactor offline. Clear the station."));
		// Restarts so the second check begins from a freshly built scene rather than one already
		// showing the message.
		Host.Start("Level01");
		LevelStatus.player.transform.position = new Vector3(-1, 0, 0);
		Host.Press("Action");
		Assert.False(Host.Shows("text: Reactor offline. Clear the station."));
	}

	[Fact]
	public void ActionKeyTriggerIsBlockedByAWallBetween()
	{
		// A thin wall at x = 0.75 must stop the same press that succeeds from the spawn point in
		// the test above.
		Host.StartLevelWith(() => Scenes.Box(Scenes.Obj("Wall", null, 0.75f, 0.5f, 0), new Vector3(0.1f, 3, 3), false));
		Host.Press("Action");
		Assert.False(Host.Shows("text: Reactor offline. Clear the station."));
	}

	[Fact]
	public void ToggleTriggerActsEachTimeUnlessOneTimeUse()
	{
		GameObject door = null;
		Trigger toggle = null;
		Host.StartLevelWith(() =>
		{
			door = Scenes.Obj("Door", null, 0, 0, 30);
			// The switch sits one unit behind the player, within action reach, and the door starts
			// active, so each press flips it.
			toggle = AddTrigger("Switch", 0, -1, TriggerType.ActionKey, ActionType.ActiveInactiveTrigger, door);
		});
		Host.Press("Action");
		Assert.False(door.activeSelf);
		Host.Press("Action");
		Assert.True(door.activeSelf);
		// Trace: active, then off, then on after two presses. With oneTimeUse set, the third press
		// still acts (off) and the fourth is ignored, so the door ends inactive.
		toggle.oneTimeUse = true;
		Host.Press("Action");
		Host.Press("Action");
		Assert.False(door.activeSelf);
	}

	[Fact]
	public void CollideTriggerFiresWhenThePlayerWalksIn()
	{
		GameObject lamp = null;
		Host.StartLevelWith(() =>
		{
			lamp = Scenes.Obj("Lamp", null, 0, 0, 30);
			lamp.SetActive(false);
			Scenes.Box(AddTrigger("Plate", 0, 2, TriggerType.OnCollide, ActionType.SetActive, lamp).gameObject, Vector3.one, true);
		});
		// Standing still for 0.2 s must not fire the plate, so only contact with the player
		// triggers it.
		Host.Wait(0.2f);
		Assert.False(lamp.activeSelf);
		// Walking forward 0.6 s carries the player from the spawn into the one-unit plate centred
		// at z = 2.
		Host.Hold("Vertical", 0.6f);
		Assert.True(lamp.activeSelf);
	}

	[Fact]
	public void DetonateAndItemFoundTriggersFire()
	{
		GameObject bomb = null, crate = null, lamp = null;
		Host.StartLevelWith(() =>
		{
			bomb = Scenes.Obj("Bomb", null, 0, 0, 40);
			crate = Scenes.Obj("Crate", null, 0, 0, 41);
			// Parenting the fuse under the bomb lets the detonate message that the detonator sends
			// to the bomb reach the fuse's trigger, which destroys the crate.
			AddTrigger("Fuse", 0, 40, TriggerType.OnDetonate, ActionType.DestroyObject, crate).transform.parent = bomb.transform;
			AddTrigger("Detonator", 0, -1, TriggerType.ActionKey, ActionType.BroadcastMsgDetonate, bomb);
			lamp = Scenes.Obj("Lamp", null, 0, 0, 30);
			lamp.SetActive(false);
			AddTrigger("Sensor", 0, 30, TriggerType.ItemFound, ActionType.SetActive, lamp);
		});
		Host.Press("Action");
		// One more frame lets the destroy take effect. The crate == null check uses the engine's
		// equality, which reports destroyed objects as null.
		Host.Frame();
		Assert.True(crate == null);
		// The ItemFound sensor reacts to the static itemsFound count, so raising it to 1 fires the
		// lamp on the next frame.
		GameStatus.itemsFound = 1;
		Host.Frame();
		Assert.True(lamp.activeSelf);
	}

	[Fact]
	public void InfoTextStaysThenFadesThenClears()
	{
		Host.Start("Level01");
		var text = Host.Find<TimedFadeText>();
		var gui = text.GetComponent<GUIText>();
		LevelStatus.player.InfoText("Hello");
		// The text is expected at full alpha just before 5 s, partly faded at 6.1 s and blank by
		// 7.1 s. With a 2 s fade, 1.1 s in gives SmoothStep(0, 1, 0.45) ≈ 0.43, inside the 0.3 to
		// 0.6 window.
		Host.Wait(4.9f);
		Assert.Equal("Hello", gui.text);
		Assert.Equal(1f, gui.material.color.a);
		Host.Wait(1.2f);
		Assert.InRange(gui.material.color.a, 0.3f, 0.6f);
		Host.Wait(1f);
		Assert.Equal("", gui.text);
	}

	[Fact]
	public void FadeCurveEasesFromFullToNothing()
	{
		var text = new TimedFadeText();
		text.fadeTime = 2f;
		// time is private, so reflection places the text 0.5 s into its fade without running any
		// frame.
		typeof(TimedFadeText).GetField("time", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(text, 0.5f);
		// With fadeTime 2 and 0.5 s gone, the remaining fraction is 1 − 0.5 / 2 = 0.75, so the
		// expected alpha is SmoothStep(0, 1, 0.75) = 0.84375.
		Assert.Equal(Mathf.SmoothStep(0, 1, 0.75f), text.CalculateAlpha());
	}

	[Fact]
	public void ItemPickupCountsSpeaksAndGoes()
	{
		Host.Start("Level01");
		var item = GameObject.Find("Keycard");
		// One second of walking reaches the level's keycard. The pickup must raise the count and
		// remove the keycard at once.
		Host.Hold("Vertical", 1f);
		Assert.Equal(1, GameStatus.itemsFound);
		Assert.True(item == null);
		// The spoken line is checked only after a further 1.1 s, so it may come with a delay after
		// the pickup.
		Host.Wait(1.1f);
		Assert.Contains("sound: player: got it", Engine.TakeLog());
	}

	[Fact]
	public void SpeechTriggerPlaysItsLineOnce()
	{
		Host.StartLevelWith(() =>
		{
			LevelStatus.playerObject = null;
			var zone = Scenes.Obj("Zone", null, 0, 1, 2);
			Scenes.Box(zone, Vector3.one, true);
			zone.AddComponent<PlayerSpeechTrigger>();
			((PlayerSpeech)Object.FindObjectOfType(typeof(PlayerSpeech))).triggeredSound = new[] { Scenes.Sound("player: what was that") };
		});
		// Clearing the log drops sounds from level start, so the count below covers only the walk.
		Engine.TakeLog();
		// Walks into the zone, backs out and walks in again. Asserting a single entry proves the
		// second entry stays silent.
		Host.Hold("Vertical", 0.6f);
		Host.Hold("Vertical", 1f, -1f);
		Host.Hold("Vertical", 1f);
		Assert.Single(Engine.TakeLog(), l => l == "sound: player: what was that");
	}

	[Fact]
	public void RadarShowsBlipsAndTheFloorMapScaledAndGoesOffWhilePaused()
	{
		Host.StartLevelWith(() =>
		{
			var radar = (Radar)Object.FindObjectOfType(typeof(Radar));
			radar.mapMaterial = new Material();
			// The player stands near y = 0, which is above the −10 floor and below the 3 floor, so
			// the ground floor's texture is expected on the map.
			radar.floors = new[] { new Floors { floorHeight = -10, floorTexture = Scenes.Tex("ground floor") }, new Floors { floorHeight = 3, floorTexture = Scenes.Tex("upper deck") } };
		});
		var radar = Host.Find<Radar>();
		// radarScale is static and Host does not reset it, so the test restores 1 before leaving.
		Radar.radarScale = 2f;
		Host.Wait(1.6f);
		Assert.True(Host.Shows("image: enemy blip"));
		Assert.Equal(60f, radar.radarCamera.GetComponent<Camera>().orthographicSize);
		Assert.Equal("ground floor", radar.mapMaterial.mainTexture.name);
		Radar.radarScale = 1f;
		// Escape pauses the game. The extra frame lets the GUI redraw without the blips.
		Host.Press("escape");
		Host.Frame();
		Assert.False(Host.Shows("image: enemy blip"));
	}

	/// <summary>
	/// Sets up the level's radar to route toward a beacon at (40, 0, 40). The 0.1 s repath interval
	/// makes a route exist within the tests' 0.5 s wait. The child LineRenderer draws the route,
	/// and the arrow needs a Renderer of its own.
	/// </summary>
	static Radar RouteRadar(PathType type)
	{
		var radar = (Radar)Object.FindObjectOfType(typeof(Radar));
		radar.routePathfinding = type;
		radar.repathInterval = 0.1f;
		Scenes.Obj("Route", radar.transform).AddComponent<LineRenderer>();
		radar.target = Scenes.Obj("Beacon", null, 40, 0, 40).transform;
		radar.arrow = Scenes.Obj("Arrow", radar.transform).transform;
		radar.arrow.gameObject.AddComponent<Renderer>();
		return radar;
	}

	[Fact]
	public void RadarDrawsTheRouteToItsTargetByEitherPathfinder()
	{
		Radar radar = null;
		Host.StartLevelWith(() =>
		{
			radar = RouteRadar(PathType.Internal);
			// The Internal pathfinder works through a NavMeshAgent on the player, so one is added
			// here.
			GameObject.FindWithTag("Player").AddComponent<NavMeshAgent>();
		});
		Host.Wait(0.5f);
		var line = radar.GetComponentInChildren<LineRenderer>();
		Assert.True(line.enabled);
		// The line's second point lies over the beacon at a height of 50 rather than at its ground
		// position.
		Assert.Equal(new Vector3(40, 50, 40), line.points[1]);
		Assert.True(radar.arrow.gameObject.activeSelf);
		Host.StartLevelWith(() =>
		{
			radar = RouteRadar(PathType.AStar);
			// The AStar pathfinder uses a RouteFinder on the player and stores the route in
			// player.path, whose second entry is the beacon itself.
			GameObject.FindWithTag("Player").AddComponent<RouteFinder>();
		});
		Host.Wait(0.5f);
		Assert.Equal(new Vector3(40, 0, 40), LevelStatus.player.path[1]);
		Assert.Equal(2, radar.GetComponentInChildren<LineRenderer>().points.Length);
	}

	[Fact]
	public void AudioAndAnimationActionsPlayStopAndToggle()
	{
		GameObject speaker = null, fan = null;
		Host.StartLevelWith(() =>
		{
			speaker = Scenes.Obj("Speaker", null, 0, 0, 30);
			speaker.AddComponent<AudioSource>().clip = Scenes.Sound("alarm", 10);
			fan = Scenes.Obj("Fan", null, 0, 0, 31);
			Scenes.Anim(fan, Scenes.Clip("spin", 10));
			// Both buttons are one unit from the player, so a single Action press is expected to
			// reach both and start both clips. A second press stops both.
			AddTrigger("AlarmButton", 0, -1, TriggerType.ActionKey, ActionType.AudioPlayStopTrigger, speaker);
			AddTrigger("FanButton", 0, 1, TriggerType.ActionKey, ActionType.AnimationPlayStopTrigger, fan);
		});
		Host.Press("Action");
		Assert.True(speaker.GetComponent<AudioSource>().isPlaying);
		Assert.True(fan.GetComponent<Animation>().isPlaying);
		Host.Press("Action");
		Assert.False(speaker.GetComponent<AudioSource>().isPlaying);
		Assert.False(fan.GetComponent<Animation>().isPlaying);
	}

	[Fact]
	public void KeyFlagAndDisableTriggersFire()
	{
		GameObject lamp = null, door = null, hatch = null;
		Trigger onDisable = null, onDeactivate = null;
		Host.StartLevelWith(() =>
		{
			lamp = Scenes.Obj("Lamp", null, 0, 0, 30);
			lamp.SetActive(false);
			// The triggers stand at (5,5), (6,6) and (7,7), away from the player, so only their
			// own conditions can fire them.
			AddTrigger("Lock", 5, 5, TriggerType.PlayerHasFirstKey, ActionType.SetActive, lamp);
			door = Scenes.Obj("Door", null, 0, 0, 31);
			onDisable = AddTrigger("Guard", 6, 6, TriggerType.OnDisable, ActionType.SetInactive, door);
			hatch = Scenes.Obj("Hatch", null, 0, 0, 32);
			onDeactivate = AddTrigger("Sensor", 7, 7, TriggerType.OnDisable, ActionType.SetInactive, hatch);
			onDeactivate.actionDelay = 0.5f;
		});
		Host.Frame();
		// The lamp stays off until hasFirstKey turns true.
		Assert.False(lamp.activeSelf);
		LevelStatus.player.hasFirstKey = true;
		Host.Frame();
		Assert.True(lamp.activeSelf);
		// An OnDisable trigger fires when its component is disabled. It also fires when its whole
		// object is deactivated, which is honoured after the 0.5 s actionDelay; hence the 0.6 s
		// wait.
		onDisable.enabled = false;
		Host.Frame();
		Assert.False(door.activeSelf);
		onDeactivate.gameObject.SetActive(false);
		Host.Wait(0.6f);
		Assert.False(hatch.activeSelf);
	}

	[Fact]
	public void GameOverActionShowsItsTextThenTheGameOverMenu()
	{
		Host.StartLevelWith(() => AddTrigger("Trap", 0, -1, TriggerType.ActionKey, ActionType.GameOver));
		Host.Press("Action");
		Assert.True(Host.Shows("text: MISSION FAILED"));
		// The Game Over menu is expected once the failure text has shown for just over 3 s.
		Host.Wait(3.1f);
		Assert.True(Host.Shows("label: Game Over"));
	}

	[Fact]
	public void NewRadarTargetActionPointsTheRadarAtItsObject()
	{
		GameObject beacon = null;
		Host.StartLevelWith(() =>
		{
			beacon = Scenes.Obj("Beacon", null, 30, 0, 30);
			AddTrigger("Uplink", 0, -1, TriggerType.ActionKey, ActionType.SetNewRadarTarget, beacon);
		});
		Host.Press("Action");
		Assert.Same(beacon.transform, Host.Find<Radar>().target);
	}

	[Fact]
	public void PlayerIsSilentUnderWater()
	{
		Host.StartLevelWith(() => Scenes.Obj("Lake").AddComponent<UnderwaterEffects>().waterLevel = 5);
		// One frame lets the water component act before the log is cleared, so later sounds come
		// only from GetItem.
		Host.Frame();
		Engine.TakeLog();
		GameStatus.itemsFound = 1;
		// In the pickup test GetItem leads to the "got it" line; with the player 5 units below the
		// water level it must stay silent.
		LevelStatus.player.SendMessage("GetItem");
		Host.Wait(2f);
		Assert.DoesNotContain("sound: player: got it", Engine.TakeLog());
	}

	[Fact]
	public void FriendAnswersThePlayersLineAfterIt()
	{
		Host.StartLevelWith(() =>
		{
			((EnemyRespawn)Object.FindObjectOfType(typeof(EnemyRespawn))).enabled = false;
			var friend = Scenes.Obj("Sergeant", null, 2, 0, 0);
			friend.tag = "Friend";
			friend.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
			friend.AddComponent<AudioSource>();
			friend.AddComponent<FriendlyAI>().conversationSound = new[] { Scenes.Sound("friend: copy that") };
			var speech = (PlayerSpeech)Object.FindObjectOfType(typeof(PlayerSpeech));
			speech.conversationSound = new[] { Scenes.Sound("player: status?", 0.5f) };
			// With a 1 s interval the player's line is due within the first 1.2 s. The friend's
			// answer is checked after that line has been taken from the log, so it must come
			// later.
			speech.conversationInterval = 1f;
		});
		Host.Wait(1.2f);
		Assert.Contains("sound: player: status?", Engine.TakeLog());
		Host.Wait(0.6f);
		Assert.Contains("sound: friend: copy that", Engine.TakeLog());
	}

	[Fact]
	public void DestroyingADamageObjectCountsItAndFiresTheDamageTrigger()
	{
		GameObject barrel = null, lamp = null;
		Host.StartLevelWith(() =>
		{
			barrel = Scenes.Obj("Barrel", null, 3, 0, 3);
			barrel.tag = "Damage";
			var receiver = barrel.AddComponent<DamageReceiver>();
			receiver.hitPoints = 20;
			receiver.isEnemy = true;
			lamp = Scenes.Obj("Lamp", null, 0, 0, 30);
			lamp.SetActive(false);
			AddTrigger("Sensor", 5, 5, TriggerType.OnDamage, ActionType.SetActive, lamp);
		});
		// 20 hit points minus 15 leaves 5, so the barrel survives. The second hit drops it to −10,
		// destroys it, and counts one kill because isEnemy is set.
		barrel.SendMessage("ApplyDamage", new DamageInfo(15, Vector3.forward, false, false));
		Host.Frame();
		Assert.True(barrel != null);
		barrel.SendMessage("ApplyDamage", new DamageInfo(15, Vector3.forward, false, false));
		Host.Frame();
		Assert.True(barrel == null);
		Assert.Equal(1, GameStatus.enemiesKilled);
		// The OnDamage sensor fires its lamp within 0.6 s of the destruction.
		Host.Wait(0.6f);
		Assert.True(lamp.activeSelf);
	}

	[Fact]
	public void PlayerSpeaksOnSeeingEnemiesAndTalksNoMoreOftenThanItsInterval()
	{
		Host.StartLevelWith(() =>
		{
			var speech = (PlayerSpeech)Object.FindObjectOfType(typeof(PlayerSpeech));
			// An empty start list keeps level-start speech out of the log. In the first 2.5 s only
			// the detection line plays.
			speech.atLevelStartSound = new AudioClip[0];
			speech.enemyDetectionSound = new[] { Scenes.Sound("player: contact", 0.2f) };
			speech.enemyTalkSound = new[] { Scenes.Sound("player: keep firing", 0.2f) };
			speech.enemyTalkInterval = 4f;
		});
		Host.Wait(2.5f);
		var log = Engine.TakeLog();
		Assert.Single(log, l => l == "sound: player: contact");
		Assert.DoesNotContain("sound: player: keep firing", log);
		Assert.True(LevelStatus.player.GetComponent<PlayerSpeech>().wasDetected);
		// At 6 s total, past the 4 s enemyTalkInterval, exactly one talk line must have played.
		Host.Wait(3.5f);
		Assert.Single(Engine.TakeLog(), l => l == "sound: player: keep firing");
	}

	[Fact]
	public void ExitUnlocksOnlyWhenEveryGoalHolds()
	{
		GameObject reactor = null, gate = null;
		Host.StartLevelWith(() =>
		{
			reactor = Scenes.Obj("Reactor", null, 0, 0, 50);
			gate = Scenes.Obj("Gate", null, 0, 0, 15);
			var goals = (LevelStatus)Object.FindObjectOfType(typeof(LevelStatus));
			goals.gate.gateObject = gate;
			goals.gate.gateType = GateType.AllItemsFound;
			goals.needToFindAllItems = true;
			goals.needToOpenAllDoors = true;
			goals.needToDestroyObjects = true;
			goals.objectsToDestroy = new[] { reactor };
		});
		var level = Host.Find<LevelStatus>();
		var unlocked = typeof(LevelStatus).GetField("unlocked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		Player player = LevelStatus.player;
		// Kills, items and all three keys satisfy every goal except the reactor.
		GameStatus.enemiesKilled = 2;
		GameStatus.itemsFound = 2; // one more than the level needs
		player.firstKeyUsed = player.secondKeyUsed = player.thirdKeyUsed = true;
		Host.Frame();
		// The gate opens (its object goes inactive) from the items alone, while unlocked stays
		// false until the reactor is gone.
		Assert.False((bool)unlocked.GetValue(level));
		Assert.False(gate.activeSelf);
		Object.Destroy(reactor);
		// Two frames: one for the destroy to take effect and one for the goals to be checked
		// again.
		Host.Frame();
		Host.Frame();
		Assert.True((bool)unlocked.GetValue(level));
		Assert.True(GameObject.Find("LevelGoal").activeSelf);
	}

	[Fact]
	public void TalliesComeFromSpawnersAndPickupsWhenTheInspectorCountsAreZero()
	{
		Host.StartLevelWith(() =>
		{
			Scenes.Box(Scenes.Obj("Disk", null, 9, 0, 9), Vector3.one, true).gameObject.AddComponent<Pickup>();
			var boss = Scenes.EnemyPrefab();
			boss.GetComponent<CharacterDamage>().isEnemy = false;
			boss.GetComponent<CharacterDamage>().isBoss = true;
			var lair = Scenes.Obj("Lair", null, 0, 0, 90).AddComponent<EnemyMassRespawn>();
			lair.enemyPrefab = new[] { boss };
			lair.numberOfEnemies = 4;
		});
		// With zero inspector counts, items come from the level's keycard plus the added disk (2).
		// Bosses come from the four the lair spawns. Enemies stay at 2 because the spawned prefab
		// is not an enemy.
		Assert.Equal(2, GameStatus.itemsOnLevel);
		Assert.Equal(4, GameStatus.bossesOnLevel);
		Assert.Equal(2, GameStatus.enemiesOnLevel);
		// A non-zero itemsNeeded replaces the counted total.
		Host.StartLevelWith(() => ((LevelStatus)Object.FindObjectOfType(typeof(LevelStatus))).itemsNeeded = 5);
		Assert.Equal(5, GameStatus.itemsOnLevel);
	}

	[Fact]
	public void GateOpensOnceWithItsTextAndSound()
	{
		GameObject gate = null;
		Host.StartLevelWith(() =>
		{
			gate = Scenes.Obj("Gate", null, 0, 0, 15);
			var level = (LevelStatus)Object.FindObjectOfType(typeof(LevelStatus));
			// needToKillAllEnemies is off, yet an AllEnemiesKilled gate still opens once both
			// enemies count as killed.
			level.needToKillAllEnemies = false;
			level.needToFindAllItems = true;
			level.gate.gateObject = gate;
			level.gate.gateType = GateType.AllEnemiesKilled;
			level.gate.gateText = "Gate open";
			level.gate.gateSound = Scenes.Sound("gate");
		});
		GameStatus.enemiesKilled = 2;
		Host.Frame();
		Assert.False(gate.activeSelf);
		Assert.True(Host.Shows("text: Gate open"));
		Assert.Single(Engine.TakeLog(), l => l == "sound: gate");
		// The following frame must not play the gate sound again, so the gate opens once.
		Host.Frame();
		Assert.DoesNotContain("sound: gate", Engine.TakeLog());
	}

	[Fact]
	public void PositiveScoreUnlocksOnceAndNegativeScoreEndsTheGame()
	{
		Host.Start("Level01");
		var level = Host.Find<LevelStatus>();
		level.scoreNeeded = 100;
		level.negativeScore.negativeScoreNeeded = -50;
		level.negativeScore.gameOverText = "Too many hostages lost";
		level.exitGateway = Scenes.Obj("ExitDoor");
		level.unlockedGateSound = Scenes.Sound("exit unlocked");
		// Two starts of +60 before a frame give 120, past the 100 needed, which unlocks the exit.
		// A further +10 gives 130, and the unlock sound must still be logged once.
		level.StartCoroutine(level.LevelScore(60, true));
		level.StartCoroutine(level.LevelScore(60, true));
		Host.Frame();
		level.StartCoroutine(level.LevelScore(10, true));
		Host.Frame();
		Assert.Equal(130, GameStatus.levelScore);
		Assert.True(GameObject.Find("LevelGoal").activeSelf);
		Assert.Single(Engine.TakeLog(), l => l == "sound: exit unlocked");
		// −30 alone stays above the −50 limit, so the game keeps running. Adding −20 reaches −50
		// and shows the game-over text, then the menu after about 3 s.
		level.StartCoroutine(level.LevelScore(-30, true));
		Assert.Equal(1f, Time.timeScale);
		level.StartCoroutine(level.LevelScore(-20, true));
		Host.Frame();
		Assert.True(Host.Shows("text: Too many hostages lost"));
		Host.Wait(3.1f);
		Assert.True(Host.Shows("label: Game Over"));
	}

	[Fact]
	public void KillsScoreTowardsTheGoalAndHittingAHostageCountsAgainstIt()
	{
		Host.StartLevelWith(() => ((LevelStatus)Object.FindObjectOfType(typeof(LevelStatus))).scoreNeeded = 50);
		Host.Wait(0.5f);
		// Picks the enemy with the lowest z, the nearest ahead of the spawn. Its 50-point kill
		// must meet scoreNeeded 50 and unlock the exit.
		var enemy = GameObject.FindGameObjectsWithTag("Enemy").OrderBy(e => e.transform.position.z).First();
		enemy.SendMessage("ApplyDamage", new DamageInfo(50, Vector3.forward, false, false));
		Host.Frame();
		Assert.Equal(50, GameStatus.levelScore);
		Assert.True(GameObject.Find("LevelGoal").activeSelf);
		var hostage = Scenes.Obj("Hostage").AddComponent<DamageReceiver>();
		hostage.score = -30;
		// A negative score on the receiver goes to GameStatus.negativeScore, not levelScore.
		hostage.ApplyDamage(new DamageInfo(100, Vector3.forward, false, false));
		Assert.Equal(-30, GameStatus.negativeScore);
	}

	[Fact]
	public void FogIsOnWhileTheFollowedCameraIsUnderWater()
	{
		// The water level of 3 is above the player camera, so fog is on. Following a camera at y =
		// 10 must turn fog off.
		Host.StartLevelWith(() => Scenes.Obj("Lake").AddComponent<UnderwaterEffects>().waterLevel = 3);
		Host.Frame();
		Assert.True(RenderSettings.fog);
		var sky = Scenes.Obj("SkyCamera", null, 0, 10, 0);
		sky.AddComponent<Camera>();
		Host.Find<LevelStatus>().ChangeCamera(sky);
		Host.Frame();
		Assert.False(RenderSettings.fog);
	}
}
