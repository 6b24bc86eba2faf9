/*
 * Spawns waves of units from the prefab list at random respawn points whenever the player comes
 * within spawnRange, subject to a SpawnIf condition. It then keeps them switched on or off by
 * their distance from the main camera. Start validates the prefabs, then schedules CheckEnemies on
 * a repeating timer. Each tick may start a Respawn coroutine, and each coroutine spawns at most
 * one unit, so a wave builds up over several ticks. The shared LevelStatus enemy or friend alive
 * tally is kept equal to the number of this spawner's active units, so it is decremented whenever
 * a unit is deactivated or destroyed while active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Level/Enemy Mass Respawn")]
public class EnemyMassRespawn : MonoBehaviour
{
	public SpawnIf respawnType = SpawnIf.AllCases;
	/// <summary>
	/// Compared for exact equality with GameStatus.itemsFound, so the ItemFound case fires only
	/// while the count equals this number.
	/// </summary>
	public int foundItemNumber = 1;
	public float timeFrom = 0f;
	public float timeTo = 1f;
	public bool oneTimeRespawn = true;
	/// <summary>
	/// Measured from this spawner to the player; it decides when a wave may start.
	/// </summary>
	public float spawnRange = 50f;
	/// <summary>
	/// Measured from each spawned unit to the main camera; beyond it the unit is deactivated.
	/// </summary>
	public float disableRange = 200f;
	/// <summary>
	/// While an enemy or friend cap is set, a reactivated unit must be farther than this from the
	/// camera.
	/// </summary>
	public float enableMinRange = 50f;
	public float updateInterval = 1f;
	public string gizmoName;
	public GameObject[] enemyPrefab;
	public GameObject respawnEffect;
	public AudioClip respawnSound;
	public GameObject[] respawnPoint;
	public float respawnDelayMin = 2f;
	public float respawnDelayMax = 5f;
	/// <summary>
	/// Wave size: once this many units have spawned, the wave ends and the spawner disarms.
	/// </summary>
	public int numberOfEnemies = 12;
	public int startRateEnemies = 6;
	/// <summary>
	/// Base wait in seconds between spawns; see Respawn for how startRateEnemies stretches the
	/// early waits.
	/// </summary>
	public float respawnRate = 3f;
	public bool selectEnemyWeapon = true;
	public int weaponIndex = 0;
	public bool setSightRange = false;
	public float sightRange = 40f;
	public bool setAttackRange = false;
	public float attackRange = 50f;
	public bool setRetreat = false;
	public float retreatProbability = 0.2f;
	public bool setShootRange = false;
	public float shootRange = 30f;
	public bool setBurstIntervalMin = false;
	public float burstIntervalMin = 0.5f;
	public bool setBurstIntervalMax = false;
	public float burstIntervalMax = 1f;
	public bool setBurstTimeMin = false;
	public float burstTimeMin = 0.05f;
	public bool setBurstTimeMax = false;
	public float burstTimeMax = 0.3f;
	public bool setShoot = false;
	public bool shootEnemies = true;
	public bool setMove = false;
	public bool moveTowardsEnemies = true;
	public bool setSearch = false;
	public bool searchForEnemies = true;
	/// <summary>
	/// One entry is picked at random in Start, and every unit from this spawner gets that same
	/// group.
	/// </summary>
	public string[] waypointsGroupName = new string[]{ "Shared" };
	private Transform t;
	private Transform target;
	private Player player;
	/// <summary>
	/// Cleared while Respawn waits between spawns, so coroutines started on later ticks do nothing
	/// until the wait ends.
	/// </summary>
	private bool doRespawn = true;
	/// <summary>
	/// Arms the spawner: waves start only while this is true. It is cleared when a wave completes
	/// and set again only as CheckEnemies allows.
	/// </summary>
	private bool wasOutside = true;
	/// <summary>
	/// Set only by the SpecificTime case; for every other case it stays true, so the destroy step
	/// in CheckEnemies never runs.
	/// </summary>
	private bool timeToRespawn = true;
	/// <summary>
	/// Units spawned in the current wave; zero means the next spawn is the first of a wave and gets
	/// the initial random delay.
	/// </summary>
	private int respawnedEnemies;
	private List<GameObject> spawnedUnits = new List<GameObject>();
	/// <summary>
	/// After Start, positive means the prefabs are enemies or bosses, negative means friends, and
	/// zero means undamageable prefabs with no tally. Its sign picks which LevelStatus counters and
	/// caps apply.
	/// </summary>
	private int counter;
	private int randomNumber;

	public virtual void Start()
	{
		if (enemyPrefab.Length == 0)
		{
			Debug.LogError("Enemy Prefab was not assigned!", transform);
			enabled = false;
			return;
		}
		// Each damageable prefab adds one for enemy or boss and subtracts one otherwise, while
		// prefabs with neither script leave the counter unchanged. For example, two enemies and
		// one friend give a counter of 1 against a length of 3, which is rejected below.
		int damageablePrefabs = 0;
		for (int i = 0; i < enemyPrefab.Length; i++)
		{
			if (enemyPrefab[i] != null)
			{
				CharacterDamage damage = enemyPrefab[i].GetComponent<CharacterDamage>();
				DamageReceiver receiver = enemyPrefab[i].GetComponent<DamageReceiver>();
				if (damage != null)
				{
					damageablePrefabs++;
					if (damage.isEnemy || damage.isBoss) counter++;
					else counter--;
				}
				else if (receiver != null)
				{
					damageablePrefabs++;
					if (receiver.isEnemy || receiver.isBoss) counter++;
					else counter--;
				}
			}
			else
			{
				Debug.LogError("Enemy Prefab was not assigned!", transform);
				enabled = false;
				return;
			}
		}
		// Accepted sets are all enemies (counter equals the length), all friends (counter equals
		// minus the length) or none damageable (both zero); any mix fails one of the two tests.
		if ((counter == 0 && damageablePrefabs != 0) || (counter != 0 && Mathf.Abs(counter) != enemyPrefab.Length))
		{
			Debug.LogError("Use only one of three variants of prefabs - enemies, friends, or without CharacterDamage or DamageReciever scripts", transform);
			enabled = false;
		}
		else
		{
			t = transform;
			target = LevelStatus.playerObject.transform;
			player = LevelStatus.player;
			// Equal values also trigger this; for example, with a disableRange of 200 and an
			// enableMinRange of 250, the minimum becomes 150.
			if (!(enableMinRange < disableRange)) enableMinRange = disableRange * 0.75f;
			CheckEnemies();
			randomNumber = UnityEngine.Random.Range(0, waypointsGroupName.Length);
			// The random first delay staggers the ticks of several spawners that start in the same
			// frame.
			float delay = UnityEngine.Random.Range(0f, updateInterval);
			InvokeRepeating("CheckEnemies", delay, updateInterval);
		}
	}

	public virtual void CheckEnemies()
	{
		float distance = Vector3.Distance(t.position, target.position);
		// The player must be strictly inside spawnRange. This re-runs every tick, and doRespawn
		// and wave progress inside Respawn keep the repeated coroutines from spawning too fast.
		if (wasOutside && !(distance >= spawnRange))
		{
			switch (respawnType)
			{
			case SpawnIf.AllCases:
				StartCoroutine(Respawn());
				break;
			case SpawnIf.PlayerHasFirstKey:
				if (player.hasFirstKey)
					StartCoroutine(Respawn());
				break;
			case SpawnIf.PlayerUsedFirstKey:
				if (player.firstKeyUsed)
					StartCoroutine(Respawn());
				break;
			case SpawnIf.PlayerHasSecondKey:
				if (player.hasSecondKey)
					StartCoroutine(Respawn());
				break;
			case SpawnIf.PlayerUsedSecondKey:
				if (player.secondKeyUsed)
					StartCoroutine(Respawn());
				break;
			case SpawnIf.PlayerHasThirdKey:
				if (player.hasThirdKey)
					StartCoroutine(Respawn());
				break;
			case SpawnIf.PlayerUsedThirdKey:
				if (player.thirdKeyUsed)
					StartCoroutine(Respawn());
				break;
			case SpawnIf.ItemFound:
				if (GameStatus.itemsFound == foundItemNumber)
					StartCoroutine(Respawn());
				break;
			case SpawnIf.SpecificTime:
				// The window is in seconds since the level was loaded.
				timeToRespawn = Time.timeSinceLevelLoad >= timeFrom && Time.timeSinceLevelLoad <= timeTo;
				if (timeToRespawn) StartCoroutine(Respawn());
				break;
			}
		}
		// A null entry, or a unit whose hit points are zero or less, is removed with i-- so the
		// shifted next entry is not skipped. When the list is empty, a spawner that is not
		// one-time re-arms once the player is beyond spawnRange.
		if (spawnedUnits.Count > 0)
		{
			for (int i = 0; i < spawnedUnits.Count; i++)
			{
				if (spawnedUnits[i] != null)
				{
					float camDistance = Vector3.Distance(spawnedUnits[i].transform.position, Camera.main.transform.position);
					CharacterDamage damage = spawnedUnits[i].GetComponent<CharacterDamage>();
					DamageReceiver receiver = spawnedUnits[i].GetComponent<DamageReceiver>();
					bool canEnable = true;
					// An inactive object may always be woken when the matching cap is zero or less;
					// under a cap, only while it is not yet reached.
					if (counter > 0)
						canEnable = LevelStatus.maxEnemies <= 0 || (LevelStatus.enemyAliveCount < LevelStatus.maxEnemies && camDistance > enableMinRange);
					else if (counter < 0)
						canEnable = LevelStatus.maxFriends <= 0 || (LevelStatus.friendAliveCount < LevelStatus.maxFriends && camDistance > enableMinRange);
					// Deactivation and reactivation move the alive tally by one in step with
					// activeSelf. A unit with neither damage script ignores caps and reactivates
					// as soon as it is back within range.
					if (!(camDistance <= disableRange) && spawnedUnits[i].activeSelf)
					{
						spawnedUnits[i].SetActive(false);
						if (counter > 0) LevelStatus.enemyAliveCount--;
						else if (counter < 0) LevelStatus.friendAliveCount--;
					}
					else if (!(camDistance >= disableRange) && !spawnedUnits[i].activeSelf)
					{
						if (damage != null || receiver != null)
						{
							if (canEnable)
							{
								spawnedUnits[i].SetActive(true);
								if (selectEnemyWeapon)
									spawnedUnits[i].BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
								if (counter > 0) LevelStatus.enemyAliveCount++;
								else if (counter < 0) LevelStatus.friendAliveCount++;
							}
						}
						else spawnedUnits[i].SetActive(true);
					}
					// A specific-time spawner checked outside its window destroys its units beyond
					// disableRange.
					if (!(camDistance <= disableRange) && !timeToRespawn) Spawner.Destroy(spawnedUnits[i]);
					if ((damage != null && damage.hitPoints <= 0) || (receiver != null && !(receiver.hitPoints > 0)))
						spawnedUnits.RemoveAt(i--);
				}
				else spawnedUnits.RemoveAt(i--);
			}
		}
		else if (!oneTimeRespawn && !wasOutside && !(distance <= spawnRange)) wasOutside = true;
	}

	/// <summary>
	/// Waits only before the first unit of a wave, then rechecks the cap after the wait, because
	/// other units may have spawned or died in the meantime.
	/// </summary>
	public virtual IEnumerator Respawn()
	{
		if (respawnedEnemies == 0)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(respawnDelayMin, respawnDelayMax));
		}
		bool limitReached = false;
		if (counter > 0)
			limitReached = (LevelStatus.maxEnemies > 0 && LevelStatus.enemyAliveCount >= LevelStatus.maxEnemies);
		else if (counter < 0)
			limitReached = (LevelStatus.maxFriends > 0 && LevelStatus.friendAliveCount >= LevelStatus.maxFriends);
		if (wasOutside && doRespawn && !limitReached)
		{
			if (!(numberOfEnemies <= respawnedEnemies))
			{
				// The respawn point and the prefab are each picked at random for every spawn, and
				// SetRespawn hands the unit a reference to this spawner.
				GameObject point = respawnPoint[UnityEngine.Random.Range(0, respawnPoint.Length)];
				GameObject spawned = Spawner.Spawn(enemyPrefab[UnityEngine.Random.Range(0, enemyPrefab.Length)], point.transform.position, point.transform.rotation);
				spawnedUnits.Add(spawned);
				spawned.SendMessage("SetRespawn", gameObject, SendMessageOptions.DontRequireReceiver);
				respawnedEnemies++;
				if (counter > 0) LevelStatus.enemyAliveCount++;
				else if (counter < 0) LevelStatus.friendAliveCount++;
				SetParams(spawned);
				if (respawnEffect != null)
					Spawner.Spawn(respawnEffect, point.transform.position, point.transform.rotation);
				// The sound plays only if nothing blocks a line from one unit above the point to
				// the camera.
				if (respawnSound != null && !Physics.Linecast(point.transform.position + Vector3.up, Camera.main.transform.position))
					AudioSource.PlayClipAtPoint(respawnSound, point.transform.position);
				doRespawn = false;
				// With startRateEnemies 6 and respawnRate 3, the wait after the first unit is 3 ×
				// (6 − 1) = 15 s, after the fifth it is 3 s, and from the sixth on it is a flat 3
				// s.
				if (respawnedEnemies < startRateEnemies)
				{
					yield return new WaitForSeconds(respawnRate * (startRateEnemies - respawnedEnemies));
				}
				else
				{
					yield return new WaitForSeconds(respawnRate);
				}
				doRespawn = true;
			}
			else
			{
				// Reached on the first tick after the wave is full; this resets the count so the
				// next wave gets its initial delay again, and it disarms the spawner.
				respawnedEnemies = 0;
				wasOutside = false;
			}
		}
	}

	/// <summary>
	/// Only the first matching AI component, tested in the order FriendlyAI, EnemyAI, AnimalAI,
	/// SentryGun, gets the overrides. Each override applies only when its set flag is on, but the
	/// waypoint group is always assigned to the first three.
	/// </summary>
	public virtual void SetParams(GameObject enemy)
	{
		if (selectEnemyWeapon)
			enemy.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		FriendlyAI friendly = enemy.GetComponent<FriendlyAI>();
		EnemyAI enemyAI = enemy.GetComponent<EnemyAI>();
		AnimalAI animal = enemy.GetComponent<AnimalAI>();
		SentryGun sentry = enemy.GetComponent<SentryGun>();
		if (friendly != null)
		{
			if (setAttackRange) friendly.attackRange = attackRange;
			if (setShootRange) friendly.shootRange = shootRange;
			if (setBurstIntervalMin) friendly.burstIntervalMin = burstIntervalMin;
			if (setBurstIntervalMax) friendly.burstIntervalMax = burstIntervalMax;
			if (setBurstTimeMin) friendly.burstTimeMin = burstTimeMin;
			if (setBurstTimeMax) friendly.burstTimeMax = burstTimeMax;
			if (setShoot) friendly.shootEnemies = shootEnemies;
			if (setMove) friendly.moveTowardsEnemies = moveTowardsEnemies;
			if (setSearch) friendly.searchForEnemies = searchForEnemies;
			friendly.waypointsGroupName = waypointsGroupName[randomNumber];
		}
		else if (enemyAI != null)
		{
			if (setAttackRange) enemyAI.attackRange = attackRange;
			if (setShootRange) enemyAI.shootRange = shootRange;
			if (setBurstIntervalMin) enemyAI.burstIntervalMin = burstIntervalMin;
			if (setBurstIntervalMax) enemyAI.burstIntervalMax = burstIntervalMax;
			if (setBurstTimeMin) enemyAI.burstTimeMin = burstTimeMin;
			if (setBurstTimeMax) enemyAI.burstTimeMax = burstTimeMax;
			if (setShoot) enemyAI.shootEnemies = shootEnemies;
			if (setMove) enemyAI.moveTowardsEnemies = moveTowardsEnemies;
			if (setSearch) enemyAI.searchForEnemies = searchForEnemies;
			enemyAI.waypointsGroupName = waypointsGroupName[randomNumber];
		}
		else if (animal != null)
		{
			if (setSightRange) animal.sightRange = sightRange;
			if (setAttackRange) animal.attackRange = attackRange;
			if (setRetreat) animal.retreatProbability = retreatProbability;
			animal.waypointsGroupName = waypointsGroupName[randomNumber];
		}
		else if (sentry != null)
		{
			if (setAttackRange) sentry.attackRange = attackRange;
		}
	}

	/// <summary>
	/// Drops the given unit from tracking without changing any alive tally.
	/// </summary>
	public virtual void RemoveEnemy(GameObject enemy)
	{
		for (int i = 0; i < spawnedUnits.Count; i++)
		{
			if (enemy == spawnedUnits[i]) spawnedUnits.RemoveAt(i);
		}
	}

	/// <summary>
	/// Only active units are subtracted, since inactive ones were already taken off the tally when
	/// they were deactivated.
	/// </summary>
	public virtual void OnDisable()
	{
		if (spawnedUnits.Count > 0)
		{
			for (int i = 0; i < spawnedUnits.Count; i++)
			{
				if (spawnedUnits[i] != null)
				{
					if (spawnedUnits[i].activeSelf)
					{
						if (counter > 0) LevelStatus.enemyAliveCount--;
						else if (counter < 0) LevelStatus.friendAliveCount--;
					}
					Spawner.Destroy(spawnedUnits[i]);
				}
			}
			spawnedUnits.Clear();
		}
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 1, 1, 1);
		// Unity looks up the icon file by name in the project's Gizmos folder.
		Gizmos.DrawIcon(transform.position, gizmoName + ".psd");
	}

	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0, 1, 1);
		Gizmos.DrawWireSphere(transform.position, spawnRange);
		// For each point, a green ray marks its position and a blue ray shows the facing that
		// spawned units take.
		foreach (GameObject point in respawnPoint)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawRay(point.transform.position, Vector3.up * 2);
			Gizmos.color = Color.blue;
			Gizmos.DrawRay(point.transform.position, point.transform.forward);
		}
	}

}

/// <summary>
/// Conditions checked in CheckEnemies before a wave may start; AllCases starts one whenever the
/// player is in range.
/// </summary>
public enum SpawnIf { AllCases, PlayerHasFirstKey, PlayerUsedFirstKey, PlayerHasSecondKey, PlayerUsedSecondKey, PlayerHasThirdKey, PlayerUsedThirdKey, ItemFound, SpecificTime }
