/*
 * These xUnit tests drive a Unity level through the Host helpers and check spawning behaviour from
 * outside. Each test configures level objects inside the StartLevelWith callback, then advances
 * simulated time with Wait or Frame and asserts on tagged enemies and on the static tallies in
 * GameStatus and LevelStatus. The tallies are read right after a level starts, so each test
 * depends on its own setup only. The Crate and Wave helpers build throwaway prefabs and mass
 * respawners that several tests share.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Spawning, pooling, dropping and the level's enemy tallies.</summary>
public class SpawningTests
{
	/// <summary>
	/// Builds a plain boxed prefab with no damage component, so it can be pooled or destroyed
	/// without reacting to hits.
	/// </summary>
	static GameObject Crate() => Engine.Prefab(() =>
	{
		var crate = new GameObject("Crate");
		Scenes.Box(crate, Vector3.one, false);
		return crate;
	});

	/// <summary>A mass respawner of example enemies at its own point, checking ten times a second.</summary>
	static EnemyMassRespawn Wave(float z)
	{
		// The wave uses its own object as its respawn point, so the z passed in decides how far
		// its units appear from the player at the origin.
		var mass = Scenes.Obj("Wave", null, 0, 0, z).AddComponent<EnemyMassRespawn>();
		mass.enemyPrefab = new[] { Scenes.EnemyPrefab() };
		mass.respawnPoint = new[] { mass.gameObject };
		mass.updateInterval = 0.1f;
		return mass;
	}

	[Fact]
	public void PooledPrefabsAreHandedOutInTurnAndReusedAfterDestroy()
	{
		GameObject prefab = null;
		Host.StartLevelWith(() =>
		{
			prefab = Crate();
			((Spawner)Object.FindObjectOfType(typeof(Spawner))).caches = new[] { new ObjectCache { prefab = prefab, cacheSize = 2 } };
		});
		var first = Spawner.Spawn(prefab, new Vector3(1, 0, 0), Quaternion.identity);
		var second = Spawner.Spawn(prefab, new Vector3(2, 0, 0), Quaternion.identity);
		Assert.NotSame(first, second);
		Assert.True(first.activeSelf);
		Assert.Equal(2f, second.transform.position.x);
		// A pooled object is only deactivated, so the reference stays valid and the next spawn
		// hands the same instance back.
		Spawner.Destroy(first);
		Assert.False(first.activeSelf);
		Assert.Same(first, Spawner.Spawn(prefab, Vector3.zero, Quaternion.identity));
		// Both instances are free again at this point, so two back-to-back spawns still get
		// distinct ones.
		Assert.NotSame(Spawner.Spawn(prefab, Vector3.zero, Quaternion.identity), Spawner.Spawn(prefab, Vector3.zero, Quaternion.identity));
		// This crate is a fresh prefab with no cache, so Destroy removes it for real. The Unity
		// null check only turns true after the frame ends.
		var free = Spawner.Spawn(Crate(), Vector3.zero, Quaternion.identity);
		Spawner.Destroy(free);
		Host.Frame();
		Assert.True(free == null);
	}

	[Fact]
	public void PooledUnitsComeBackWithTheirHitPointsWhileWoundedOnesKeepTheirs()
	{
		GameObject enemy = null, crate = null;
		Host.StartLevelWith(() =>
		{
			enemy = Scenes.EnemyPrefab();
			crate = Crate();
			crate.AddComponent<DamageReceiver>().hitPoints = 5;
			((Spawner)Object.FindObjectOfType(typeof(Spawner))).caches = new[] { new ObjectCache { prefab = enemy, cacheSize = 1 }, new ObjectCache { prefab = crate, cacheSize = 1 } };
		});
		var unit = Spawner.Spawn(enemy, new Vector3(5, 0, 5), Quaternion.identity);
		var box = Spawner.Spawn(crate, new Vector3(-5, 0, 5), Quaternion.identity);
		// The enemy starts at 30 hit points, as the last assertion shows. Taking 20 leaves 10, and
		// toggling it active by hand does not restore them.
		unit.SendMessage("ApplyDamage", new DamageInfo(20, Vector3.forward, false, false));
		unit.SetActive(false);
		unit.SetActive(true);
		Assert.Equal(10f, unit.GetComponent<CharacterDamage>().hitPoints);
		// A second 20 takes the enemy to -10, and 20 on the 5-point crate kills it too. After two
		// seconds both are back in the pool, inactive.
		unit.SendMessage("ApplyDamage", new DamageInfo(20, Vector3.forward, false, false));
		box.SendMessage("ApplyDamage", new DamageInfo(20, Vector3.forward, false, false));
		Host.Wait(2f);
		Assert.False(unit.activeSelf || box.activeSelf);
		// Spawning from the pool restores the full 30 and 5 rather than the values the objects
		// died with.
		Assert.Equal(30f, Spawner.Spawn(enemy, Vector3.zero, Quaternion.identity).GetComponent<CharacterDamage>().hitPoints);
		Assert.Equal(5f, Spawner.Spawn(crate, Vector3.zero, Quaternion.identity).GetComponent<DamageReceiver>().hitPoints);
	}

	[Fact]
	public void RespawnerSpawnsItsWholeGridWhateverItsNumberWhenThePlayerComesNear()
	{
		Host.StartLevelWith(() => ((EnemyRespawn)Object.FindObjectOfType(typeof(EnemyRespawn))).numberOfEnemies = 5);
		Host.Wait(0.5f);
		var enemies = GameObject.FindGameObjectsWithTag("Enemy");
		// Only the two grid units, at z 20 and 25, spawn. The level tally still adds the
		// configured 5, while the alive count adds the 2.
		Assert.Equal(new[] { 20f, 25f }, enemies.Select(e => e.transform.position.z).OrderBy(z => z));
		Assert.Equal(5, GameStatus.enemiesOnLevel);
		Assert.Equal(2, LevelStatus.enemyAliveCount);
	}

	[Fact]
	public void RespawnerSkipsAGroupThatDoesNotFitTheAliveCap()
	{
		Host.StartLevelWith(() => ((LevelStatus)Object.FindObjectOfType(typeof(LevelStatus))).maxEnemiesOnLevel = 1);
		Host.Wait(2f);
		// A cap of 1 cannot fit the two-unit group, so nothing spawns.
		Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
		// the group is the grid of two, not numberOfEnemies
		Host.StartLevelWith(() =>
		{
			((LevelStatus)Object.FindObjectOfType(typeof(LevelStatus))).maxEnemiesOnLevel = 1;
			((EnemyRespawn)Object.FindObjectOfType(typeof(EnemyRespawn))).numberOfEnemies = 1;
		});
		Host.Wait(2f);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
	}

	[Fact]
	public void RespawnerRefusesMixedEnemyAndFriendPrefabs()
	{
		Host.StartLevelWith(() =>
		{
			var friend = Scenes.EnemyPrefab();
			friend.GetComponent<CharacterDamage>().isEnemy = false;
			var respawn = (EnemyRespawn)Object.FindObjectOfType(typeof(EnemyRespawn));
			respawn.enemyPrefab = new[] { respawn.enemyPrefab[0], friend };
		});
		Host.Frame();
		// Mixing an enemy prefab with a friend prefab logs an error, and the respawner no longer
		// exists a frame later.
		Assert.Contains(Engine.TakeLog(), l => l.StartsWith("error: Use only one of three variants"));
		Assert.False(Host.Find<EnemyRespawn>() != null);
	}

	[Fact]
	public void DisablingTheRespawnerRemovesItsUnitsAndTheirAliveCount()
	{
		Host.Start("Level01");
		Host.Wait(0.5f);
		var respawn = Host.Find<EnemyRespawn>();
		respawn.enabled = false;
		Host.Frame();
		Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
		// Disabling the respawner removes its units and takes them off the alive count within one
		// frame.
		Assert.Equal(0, LevelStatus.enemyAliveCount);
	}

	[Fact]
	public void KilledUnitCountsLeavesItsSpawnerAndGoesAfterItsDeathClip()
	{
		Host.Start("Level01");
		Host.Wait(0.5f);
		// The unit nearest the player is the one at z 20.
		var enemy = GameObject.FindGameObjectsWithTag("Enemy").OrderBy(e => e.transform.position.z).First();
		// A 50 damage hit kills it at once: the kill count rises and the alive count drops from 2
		// to 1 without waiting a frame.
		enemy.SendMessage("ApplyDamage", new DamageInfo(50, Vector3.forward, false, false));
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.Equal(1, LevelStatus.enemyAliveCount);
		Host.Frame();
		Assert.Equal(1.5f, enemy.GetComponent<CharacterDamage>().deathTime);
		// A hit on a unit that is already dead must not count a second kill.
		enemy.SendMessage("ApplyDamage", new DamageInfo(50, Vector3.forward, false, false));
		Assert.Equal(1, GameStatus.enemiesKilled);
		Host.Wait(1.6f);
		// After 1.6 seconds, which is past the 1.5 second death time, the object is destroyed.
		Assert.True(enemy == null);
	}

	[Fact]
	public void DroppableDropsItsPrefabWhichLandsOnTheFloor()
	{
		Host.StartLevelWith(() =>
		{
			var box = Scenes.Obj("Barrel", null, 5, 0, 0).AddComponent<Droppable>();
			box.delay = 0.5f;
			box.dropPrefab = Engine.Prefab(() => new GameObject("Medkit")).AddComponent<DroppableMover>();
		});
		Host.Wait(0.4f);
		// At 0.4 seconds the 0.5 second delay has not run out, so Unity's "(Clone)" copy does not
		// exist yet.
		Assert.Null(GameObject.Find("Medkit(Clone)"));
		Host.Wait(3f);
		var dropped = GameObject.Find("Medkit(Clone)");
		// Three seconds later the dropped copy rests at floor height, within three decimals.
		Assert.Equal(0f, dropped.transform.position.y, 3);
	}
	[Fact]
	public void RespawnerHidesUnitsFarFromTheCameraAndShowsThemAgain()
	{
		Host.StartLevelWith(() => ((EnemyRespawn)Object.FindObjectOfType(typeof(EnemyRespawn))).disableRange = 10);
		Host.Wait(2.2f);
		// With the player at the origin, both units at z 20 and 25 lie beyond the range of 10, so
		// none are shown or counted.
		Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
		Assert.Equal(0, LevelStatus.enemyAliveCount);
		// At z 12 the unit at 20 is 8 away and comes back, while the one at 25 stays 13 away and
		// hidden.
		LevelStatus.player.transform.position = new Vector3(0, 0, 12);
		Host.Wait(1.1f);
		Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
		Assert.Equal(1, LevelStatus.enemyAliveCount);
	}

	[Fact]
	public void RespawnerWaitsForItsConditionAndSetsTheUnitsAi()
	{
		Host.StartLevelWith(() =>
		{
			var respawn = (EnemyRespawn)Object.FindObjectOfType(typeof(EnemyRespawn));
			respawn.respawnType = RespawnIf.PlayerHasFirstKey;
			respawn.setAttackRange = true;
			respawn.attackRange = 77;
			respawn.setShootRange = true;
			respawn.shootRange = 12;
		});
		Host.Wait(1.5f);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
		// Nothing spawns until the player holds the first key. Within 1.1 seconds of getting it,
		// both units appear carrying the configured ranges.
		LevelStatus.player.hasFirstKey = true;
		Host.Wait(1.1f);
		var enemies = GameObject.FindGameObjectsWithTag("Enemy");
		Assert.Equal(2, enemies.Length);
		Assert.All(enemies, e => Assert.Equal(77f, e.GetComponent<EnemyAI>().attackRange));
		Assert.All(enemies, e => Assert.Equal(12f, e.GetComponent<EnemyAI>().shootRange));
	}

	[Fact]
	public void SpawnersAtASpecificTimeSpawnOnlyWithinTheirWindow()
	{
		Host.StartLevelWith(() =>
		{
			var respawn = (EnemyRespawn)Object.FindObjectOfType(typeof(EnemyRespawn));
			respawn.respawnType = RespawnIf.SpecificTime;
			respawn.timeFrom = 2;
			respawn.timeTo = 4;
			var mass = Wave(-20);
			mass.respawnType = SpawnIf.SpecificTime;
			mass.timeFrom = 10;
			mass.timeTo = 20;
			mass.respawnDelayMin = mass.respawnDelayMax = 0f;
		});
		// Windows are 2–4 s for the grid and 10–20 s for the wave. So there are 0 units at 1.5 s,
		// 2 at 4.5 s, still 2 at 9.5 s and 3 at 10.5 s.
		System.Func<int> alive = () => GameObject.FindGameObjectsWithTag("Enemy").Length;
		Host.Wait(1.5f);
		Assert.Equal(0, alive());
		Host.Wait(3f);
		Assert.Equal(2, alive());
		Host.Wait(5f);
		Assert.Equal(2, alive());
		Host.Wait(1f);
		Assert.Equal(3, alive());
	}
	[Fact]
	public void MassWaveSpawnsSlowerAtFirstClosesAndReopensAfterThePlayerLeaves()
	{
		EnemyMassRespawn mass = null;
		Host.StartLevelWith(() =>
		{
			((EnemyRespawn)Object.FindObjectOfType(typeof(EnemyRespawn))).enabled = false;
			mass = Wave(-20);
			mass.numberOfEnemies = 3;
			mass.startRateEnemies = 3;
			mass.respawnRate = 1f;
			mass.respawnDelayMin = mass.respawnDelayMax = 0.5f;
			mass.oneTimeRespawn = false;
		});
		System.Func<int> alive = () => GameObject.FindGameObjectsWithTag("Enemy").Length;
		// The wave's three units count toward the level tally as soon as the level starts, before
		// any of them exists.
		Assert.Equal(3, GameStatus.enemiesOnLevel);
		Host.Wait(2f);
		Assert.Equal(1, alive());
		Host.Wait(1f);
		Assert.Equal(2, alive());
		Host.Wait(1.5f);
		Assert.Equal(3, alive());
		Host.Wait(3f);
		// With three units alive the wave has reached its count and adds no more.
		Assert.Equal(3, alive());
		foreach (var enemy in GameObject.FindGameObjectsWithTag("Enemy"))
			enemy.SendMessage("ApplyDamage", new DamageInfo(100, Vector3.forward, false, false));
		Host.Wait(2f);
		Assert.Equal(0, alive());
		// Sending the player 60 units away and back reopens the wave, which then spawns a new unit
		// within a second.
		LevelStatus.player.transform.position = new Vector3(0, 0, 60);
		Host.Wait(0.5f);
		LevelStatus.player.transform.position = Vector3.zero;
		Host.Wait(1f);
		Assert.Equal(1, alive());
	}

	[Fact]
	public void MassWaveUnitsHiddenByDistanceComeBackWithoutACap()
	{
		Host.StartLevelWith(() =>
		{
			((EnemyRespawn)Object.FindObjectOfType(typeof(EnemyRespawn))).enabled = false;
			var mass = Wave(20);
			mass.numberOfEnemies = 1;
			mass.respawnDelayMin = mass.respawnDelayMax = 0f;
			mass.disableRange = 30;
		});
		Host.Wait(0.5f);
		Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
		// From z -40 the wave point at 20 is 60 away, beyond its range of 30, so its unit is
		// hidden. From the origin it is 20 away, so the unit returns and is counted alive again.
		LevelStatus.player.transform.position = new Vector3(0, 0, -40);
		Host.Wait(0.3f);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
		LevelStatus.player.transform.position = Vector3.zero;
		Host.Wait(0.3f);
		Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
		Assert.Equal(1, LevelStatus.enemyAliveCount);
	}
}
