/*
 * Spawns groups of units from a prefab list when the player comes within spawnRange of this object
 * and a chosen game condition holds, then manages those units by camera distance. Start validates
 * the prefabs and fixes the side sign in counter, then calls CheckEnemies at once and on a
 * repeating timer. CheckEnemies starts the Respawn coroutine, which waits, checks the global alive
 * caps, places units in a circle or grid and hands each to SetParams. The same check deactivates
 * far units, reactivates them when room allows, prunes dead or destroyed ones, and rearms a
 * repeatable spawner once its list is empty and the player has left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[AddComponentMenu("Shooter Engine/Level/Enemy Respawn")]
[Serializable]
public class EnemyRespawn : MonoBehaviour
{
	/// <summary>
	/// Chooses which player or game condition CheckEnemies tests before it starts Respawn.
	/// </summary>
	public RespawnIf respawnType = RespawnIf.AllCases;

	/// <summary>
	/// Compared for equality with GameStatus.itemsFound, so ItemFound mode spawns only while
	/// exactly this many items have been found, not at or above it.
	/// </summary>
	public int foundItemNumber = 1;

	/// <summary>
	/// With timeTo, bounds the SpecificTime window; both ends are inclusive.
	/// </summary>
	public float timeFrom;

	public float timeTo = 1f;

	/// <summary>
	/// When true the spawner never rearms after its first successful spawn, because wasOutside
	/// stays false.
	/// </summary>
	public bool oneTimeRespawn = true;

	/// <summary>
	/// Distance from this object to the player's transform that lets a spawn check run.
	/// </summary>
	public float spawnRange = 50f;

	/// <summary>
	/// Camera distance beyond which CheckEnemies deactivates spawned units and lowers the global
	/// alive count.
	/// </summary>
	public float disableRange = 200f;

	/// <summary>
	/// Used only when a positive alive cap applies: an inactive unit then comes back only while the
	/// camera is farther than this but nearer than disableRange. Start lowers it to three quarters
	/// of disableRange if it is not smaller, so 250 with a disableRange of 200 becomes 150.
	/// </summary>
	public float enableMinRange = 150f;

	public float updateInterval = 1f;

	public string gizmoName;

	public GameObject[] enemyPrefab;

	public GameObject respawnEffect;

	public AudioClip respawnSound;

	public GameObject respawnPoint;

	/// <summary>
	/// Respawn waits a random time between these two values before placing units.
	/// </summary>
	public float respawnDelayMin;

	public float respawnDelayMax;

	/// <summary>
	/// Number of units in the circle layout; CheckEnemies also uses it as the group size when
	/// testing the cap for reactivation, even in grid mode.
	/// </summary>
	public int numberOfEnemies = 1;

	public float radius = 5f;

	/// <summary>
	/// When true, Respawn places gridX by gridY units spacing apart instead of the circle.
	/// </summary>
	public bool spawnInGrid;

	public int gridX = 3;

	public int gridY = 2;

	public float spacing = 5f;

	/// <summary>
	/// When true, each unit is sent SelectWeapon with weaponIndex on spawn and again each time it
	/// is reactivated.
	/// </summary>
	public bool selectEnemyWeapon = true;

	public int weaponIndex;

	/// <summary>
	/// Each set flag lets SetParams copy the paired value onto the spawned unit's AI; with the flag
	/// false the unit keeps its prefab value.
	/// </summary>
	public bool setSightRange;

	public float sightRange = 40f;

	public bool setAttackRange;

	public float attackRange = 50f;

	public bool setRetreat;

	public float retreatProbability = 0.2f;

	public bool setShootRange;

	public float shootRange = 30f;

	public bool setBurstIntervalMin;

	public float burstIntervalMin = 0.5f;

	public bool setBurstIntervalMax;

	public float burstIntervalMax = 1f;

	public bool setBurstTimeMin;

	public float burstTimeMin = 0.05f;

	public bool setBurstTimeMax;

	public float burstTimeMax = 0.3f;

	public bool setShoot;

	public bool shootEnemies = true;

	public bool setMove;

	public bool moveTowardsEnemies = true;

	public bool setSearch;

	public bool searchForEnemies = true;

	/// <summary>
	/// One entry is picked at random in Start and given to every unit this spawner creates.
	/// </summary>
	public string[] waypointsGroupName = new string[]
	{
		"Shared"
	};

	private Transform t;

	/// <summary>
	/// The player's transform, measured against this object's position for spawnRange.
	/// </summary>
	private Transform target;

	private Player player;

	/// <summary>
	/// True while the spawner is armed; Respawn clears it after placing units and CheckEnemies sets
	/// it again only for repeatable spawners.
	/// </summary>
	private bool wasOutside = true;

	/// <summary>
	/// Starts true and is recomputed only in SpecificTime mode, so the destroy step in CheckEnemies
	/// fires only in that mode while the time is outside the window.
	/// </summary>
	private bool timeToRespawn = true;

	/// <summary>
	/// Units this spawner created and still tracks; entries may be inactive or already destroyed.
	/// </summary>
	private List<GameObject> spawnedUnits = new List<GameObject>();

	/// <summary>
	/// The sign tells which global count this spawner feeds: positive for enemies, negative for
	/// friends, zero for units with neither damage script, which feed no count.
	/// </summary>
	private int counter;

	private int randomNumber;

	/// <summary>
	/// An empty array, a null entry or mixed sides logs an error and disables the component, so no
	/// checks are scheduled.
	/// </summary>
	public virtual void Start()
	{
		if (enemyPrefab.Length == 0)
		{
			Debug.LogError("Enemy Prefab was not assigned!", transform);
			enabled = false;
		}
		else
		{
			int damageablePrefabs = 0;
			for (int i = 0; i < enemyPrefab.Length; i++)
			{
				if (enemyPrefab[i] == null)
				{
					Debug.LogError("Enemy Prefab was not assigned!", transform);
					enabled = false;
					return;
				}
				// CharacterDamage wins when a prefab has both scripts; DamageReceiver is read only
				// when CharacterDamage is absent.
				CharacterDamage damage = enemyPrefab[i].GetComponent<CharacterDamage>();
				DamageReceiver receiver = enemyPrefab[i].GetComponent<DamageReceiver>();
				if (damage != null)
				{
					damageablePrefabs++;
					if (damage.isEnemy || damage.isBoss)
					{
						this.counter++;
					}
					else
					{
						this.counter--;
					}
				}
				else if (receiver != null)
				{
					damageablePrefabs++;
					if (receiver.isEnemy || receiver.isBoss)
					{
						this.counter++;
					}
					else
					{
						this.counter--;
					}
				}
			}
			// counter gains 1 for each enemy or boss prefab and loses 1 for each friendly one.
			// Prefabs with neither damage script add nothing. Only two mixes pass: no prefab has a
			// script (counter 0, damageablePrefabs 0), or all are on one side (|counter| equals
			// the prefab count). For example, 3 enemies give 3 and pass, while 2 enemies and 1
			// friend give 1 and are rejected.
			if ((this.counter == 0 && damageablePrefabs != 0) || (this.counter != 0 && Mathf.Abs(this.counter) != this.enemyPrefab.Length))
			{
				Debug.LogError("Use only one of three variants of prefabs - enemies, friends, or without CharacterDamage or DamageReciever scripts", transform);
				enabled = false;
			}
			else
			{
				this.t = transform;
				// LevelStatus must already hold the player when this Start runs.
				this.target = LevelStatus.playerObject.transform;
				this.player = LevelStatus.player;
				if (this.enableMinRange >= this.disableRange)
				{
					this.enableMinRange = this.disableRange * 0.75f;
				}
				// One check runs right away so a player already in range does not wait for the
				// first timer tick.
				this.CheckEnemies();
				this.randomNumber = UnityEngine.Random.Range(0, this.waypointsGroupName.Length);
				// A random first delay spreads the checks of several respawners across the
				// interval.
				float time = UnityEngine.Random.Range(0f, this.updateInterval);
				InvokeRepeating("CheckEnemies", time, this.updateInterval);
			}
		}
	}

	public virtual void CheckEnemies()
	{
		float distance = Vector3.Distance(this.t.position, this.target.position);
		// Spawning needs both an armed spawner and the player inside spawnRange; the switch then
		// tests the condition named by respawnType.
		if (this.wasOutside && distance < this.spawnRange)
		{
			RespawnIf respawnIf = this.respawnType;
			switch (respawnIf)
			{
			case RespawnIf.AllCases:
				StartCoroutine(this.Respawn());
				break;
			case RespawnIf.PlayerHasFirstKey:
				if (this.player.hasFirstKey)
				{
					StartCoroutine(this.Respawn());
				}
				break;
			// The remaining conditions are tested in turn; a value matching none of them starts
			// nothing.
			default:
				if (respawnIf != RespawnIf.PlayerUsedFirstKey)
				{
					if (respawnIf != RespawnIf.PlayerHasSecondKey)
					{
						if (respawnIf != RespawnIf.PlayerUsedSecondKey)
						{
							if (respawnIf != RespawnIf.PlayerHasThirdKey)
							{
								if (respawnIf != RespawnIf.PlayerUsedThirdKey)
								{
									if (respawnIf != RespawnIf.ItemFound)
									{
										if (respawnIf == RespawnIf.SpecificTime)
										{
											// The window is in seconds since the level was loaded.
											this.timeToRespawn = Time.timeSinceLevelLoad >= this.timeFrom && Time.timeSinceLevelLoad <= this.timeTo;
											if (this.timeToRespawn)
											{
												StartCoroutine(this.Respawn());
											}
										}
									}
									else if (GameStatus.itemsFound == this.foundItemNumber)
									{
										StartCoroutine(this.Respawn());
									}
								}
								else if (this.player.thirdKeyUsed)
								{
									StartCoroutine(this.Respawn());
								}
							}
							else if (this.player.hasThirdKey)
							{
								StartCoroutine(this.Respawn());
							}
						}
						else if (this.player.secondKeyUsed)
						{
							StartCoroutine(this.Respawn());
						}
					}
					else if (this.player.hasSecondKey)
					{
						StartCoroutine(this.Respawn());
					}
				}
				else if (this.player.firstKeyUsed)
				{
					StartCoroutine(this.Respawn());
				}
				break;
			}
		}
		// Tracked units are managed by their distance to the main camera, not to the player.
		if (this.spawnedUnits.Count > 0)
		{
			for (int i = 0; i < this.spawnedUnits.Count; i++)
			{
				if (this.spawnedUnits[i] != null)
				{
					float camDistance = Vector3.Distance(this.spawnedUnits[i].transform.position, Camera.main.transform.position);
					CharacterDamage damage = this.spawnedUnits[i].GetComponent<CharacterDamage>();
					DamageReceiver receiver = this.spawnedUnits[i].GetComponent<DamageReceiver>();
					bool canEnable = true;
					// With no positive cap canEnable stays true. With one, the unit returns only
					// if the whole group fits and the camera is past enableMinRange; maxEnemies 10
					// with 8 alive and numberOfEnemies 3 gives 11, so it stays off.
					if (this.counter > 0)
					{
						canEnable = (LevelStatus.maxEnemies <= 0 || (LevelStatus.enemyAliveCount + this.numberOfEnemies <= LevelStatus.maxEnemies && camDistance > this.enableMinRange));
					}
					else if (this.counter < 0)
					{
						canEnable = (LevelStatus.maxFriends <= 0 || (LevelStatus.friendAliveCount + this.numberOfEnemies <= LevelStatus.maxFriends && camDistance > this.enableMinRange));
					}
					// Deactivated units leave the alive count so they hold no cap room; the
					// activeSelf test keeps the count from dropping twice.
					if (camDistance > this.disableRange && this.spawnedUnits[i].activeSelf)
					{
						this.spawnedUnits[i].SetActive(false);
						if (this.counter > 0)
						{
							LevelStatus.enemyAliveCount--;
						}
						else if (this.counter < 0)
						{
							LevelStatus.friendAliveCount--;
						}
					}
					else if (camDistance < this.disableRange && !this.spawnedUnits[i].activeSelf)
					{
						// Units with neither damage script skip the cap and come back as soon as
						// the camera is within disableRange.
						if (damage != null || receiver != null)
						{
							if (canEnable)
							{
								this.spawnedUnits[i].SetActive(true);
								if (this.selectEnemyWeapon)
								{
									this.spawnedUnits[i].BroadcastMessage("SelectWeapon", this.weaponIndex, SendMessageOptions.DontRequireReceiver);
								}
								if (this.counter > 0)
								{
									LevelStatus.enemyAliveCount++;
								}
								else if (this.counter < 0)
								{
									LevelStatus.friendAliveCount++;
								}
							}
						}
						else
						{
							this.spawnedUnits[i].SetActive(true);
						}
					}
					if (camDistance > this.disableRange && !this.timeToRespawn)
					{
						Spawner.Destroy(this.spawnedUnits[i]);
					}
					// Dead units leave the list; decrementing i makes the loop re-read the entry
					// that slides into this index.
					if ((damage != null && damage.hitPoints <= 0) || (receiver != null && receiver.hitPoints <= 0))
					{
						this.spawnedUnits.RemoveAt(i--);
					}
				}
				else
				{
					// Entries that compare equal to null, such as destroyed objects, are dropped
					// the same way.
					this.spawnedUnits.RemoveAt(i--);
				}
			}
		}
		else if (!this.oneTimeRespawn && !this.wasOutside && distance > this.spawnRange)
		{
			this.wasOutside = true;
		}
	}

	/// <summary>
	/// Conditions are read again after the delay, since the player and the alive counts may have
	/// changed while waiting.
	/// </summary>
	public virtual IEnumerator Respawn()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(this.respawnDelayMin, this.respawnDelayMax));
		bool limitReached = false;
		// A grid is gridX times gridY units, whatever numberOfEnemies says.
		int group = this.spawnInGrid ? this.gridX * this.gridY : this.numberOfEnemies;
		if (this.counter > 0)
		{
			limitReached = (LevelStatus.maxEnemies > 0 && LevelStatus.enemyAliveCount + group > LevelStatus.maxEnemies);
		}
		else if (this.counter < 0)
		{
			limitReached = (LevelStatus.maxFriends > 0 && LevelStatus.friendAliveCount + group > LevelStatus.maxFriends);
		}
		// Stops if the spawner was disarmed during the wait or the group would exceed the cap.
		if (!(this.wasOutside && !limitReached))
		{
			yield break;
		}
		if (!this.spawnInGrid)
		{
			for (int i = 0; i < this.numberOfEnemies; i++)
			{
				// Units are spread evenly on a circle: 4 units with radius 5 get angles 0, 90, 180
				// and 270 degrees, giving offsets (5,0,0), (0,0,5), (-5,0,0) and (0,0,-5).
				float angle = i * Mathf.PI * 2f / this.numberOfEnemies;
				Vector3 offset = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * this.radius;
				Vector3 position = offset + this.respawnPoint.transform.position;
				// Each unit draws its own random prefab, so one group may mix prefabs from the
				// list.
				GameObject enemy = Spawner.Spawn(this.enemyPrefab[UnityEngine.Random.Range(0, this.enemyPrefab.Length)], position, this.respawnPoint.transform.rotation);
				this.spawnedUnits.Add(enemy);
				// Passes this spawner's GameObject to the unit; a unit without a SetRespawn
				// handler ignores it.
				enemy.SendMessage("SetRespawn", gameObject, SendMessageOptions.DontRequireReceiver);
				if (this.counter > 0)
				{
					LevelStatus.enemyAliveCount++;
				}
				else if (this.counter < 0)
				{
					LevelStatus.friendAliveCount++;
				}
				this.SetParams(enemy);
				if (this.respawnEffect != null)
				{
					Spawner.Spawn(this.respawnEffect, position, this.respawnPoint.transform.rotation);
				}
				// The sound plays only when nothing blocks a line from one unit above the spawn
				// point to the camera.
				if (this.respawnSound != null && !Physics.Linecast(position + Vector3.up, Camera.main.transform.position))
				{
					AudioSource.PlayClipAtPoint(this.respawnSound, position);
				}
			}
		}
		else
		{
			for (int j = 0; j < this.gridY; j++)
			{
				for (int k = 0; k < this.gridX; k++)
				{
					// Grid offsets run along world X and Z, not rotated by respawnPoint: a 3 by 2
					// grid with spacing 5 fills x 0, 5, 10 and z 0, 5.
					Vector3 offset = new Vector3(k, 0f, j) * this.spacing;
					Vector3 position = offset + this.respawnPoint.transform.position;
					// The integer overload of Random.Range gives each grid unit a whole-degree yaw
					// from 0 to 359.
					GameObject enemy = Spawner.Spawn(this.enemyPrefab[UnityEngine.Random.Range(0, this.enemyPrefab.Length)], position, Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), Vector3.up));
					this.spawnedUnits.Add(enemy);
					enemy.SendMessage("SetRespawn", gameObject, SendMessageOptions.DontRequireReceiver);
					if (this.counter > 0)
					{
						LevelStatus.enemyAliveCount++;
					}
					else if (this.counter < 0)
					{
						LevelStatus.friendAliveCount++;
					}
					this.SetParams(enemy);
					if (this.respawnEffect != null)
					{
						Spawner.Spawn(this.respawnEffect, position, this.respawnPoint.transform.rotation);
					}
					if (this.respawnSound != null && !Physics.Linecast(position + Vector3.up, Camera.main.transform.position))
					{
						AudioSource.PlayClipAtPoint(this.respawnSound, position);
					}
				}
			}
		}
		// Disarms the spawner until CheckEnemies rearms it.
		this.wasOutside = false;
	}

	/// <summary>
	/// Tests component types in a fixed order and configures only the first present: FriendlyAI,
	/// then EnemyAI, then AnimalAI, then SentryGun. Sight range and retreat apply only to animals;
	/// sentries take only attack range.
	/// </summary>
	public virtual void SetParams(GameObject enemy)
	{
		if (this.selectEnemyWeapon)
		{
			enemy.BroadcastMessage("SelectWeapon", this.weaponIndex, SendMessageOptions.DontRequireReceiver);
		}
		FriendlyAI friendly = enemy.GetComponent<FriendlyAI>();
		EnemyAI enemyAI = enemy.GetComponent<EnemyAI>();
		AnimalAI animal = enemy.GetComponent<AnimalAI>();
		SentryGun sentry = enemy.GetComponent<SentryGun>();
		if (friendly != null)
		{
			if (this.setAttackRange)
			{
				friendly.attackRange = this.attackRange;
			}
			if (this.setShootRange)
			{
				friendly.shootRange = this.shootRange;
			}
			if (this.setBurstIntervalMin)
			{
				friendly.burstIntervalMin = this.burstIntervalMin;
			}
			if (this.setBurstIntervalMax)
			{
				friendly.burstIntervalMax = this.burstIntervalMax;
			}
			if (this.setBurstTimeMin)
			{
				friendly.burstTimeMin = this.burstTimeMin;
			}
			if (this.setBurstTimeMax)
			{
				friendly.burstTimeMax = this.burstTimeMax;
			}
			if (this.setShoot)
			{
				friendly.shootEnemies = this.shootEnemies;
			}
			if (this.setMove)
			{
				friendly.moveTowardsEnemies = this.moveTowardsEnemies;
			}
			if (this.setSearch)
			{
				friendly.searchForEnemies = this.searchForEnemies;
			}
			// The waypoint group is set whether or not any flag is on.
			friendly.waypointsGroupName = this.waypointsGroupName[this.randomNumber];
		}
		else if (enemyAI != null)
		{
			if (this.setAttackRange)
			{
				enemyAI.attackRange = this.attackRange;
			}
			if (this.setShootRange)
			{
				enemyAI.shootRange = this.shootRange;
			}
			if (this.setBurstIntervalMin)
			{
				enemyAI.burstIntervalMin = this.burstIntervalMin;
			}
			if (this.setBurstIntervalMax)
			{
				enemyAI.burstIntervalMax = this.burstIntervalMax;
			}
			if (this.setBurstTimeMin)
			{
				enemyAI.burstTimeMin = this.burstTimeMin;
			}
			if (this.setBurstTimeMax)
			{
				enemyAI.burstTimeMax = this.burstTimeMax;
			}
			if (this.setShoot)
			{
				enemyAI.shootEnemies = this.shootEnemies;
			}
			if (this.setMove)
			{
				enemyAI.moveTowardsEnemies = this.moveTowardsEnemies;
			}
			if (this.setSearch)
			{
				enemyAI.searchForEnemies = this.searchForEnemies;
			}
			enemyAI.waypointsGroupName = this.waypointsGroupName[this.randomNumber];
		}
		else if (animal != null)
		{
			if (this.setSightRange)
			{
				animal.sightRange = this.sightRange;
			}
			if (this.setAttackRange)
			{
				animal.attackRange = this.attackRange;
			}
			if (this.setRetreat)
			{
				animal.retreatProbability = this.retreatProbability;
			}
			animal.waypointsGroupName = this.waypointsGroupName[this.randomNumber];
		}
		else if (sentry != null && this.setAttackRange)
		{
			sentry.attackRange = this.attackRange;
		}
	}

	/// <summary>
	/// Removes matching entries from the tracked list only; the unit itself and the alive counts
	/// are left as they are.
	/// </summary>
	public virtual void RemoveEnemy(GameObject enemy)
	{
		for (int i = 0; i < this.spawnedUnits.Count; i++)
		{
			if (enemy == this.spawnedUnits[i])
			{
				this.spawnedUnits.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Destroys every tracked unit when this component is disabled. Only active units are
	/// subtracted from the alive counts, because CheckEnemies already subtracted the ones it
	/// deactivated.
	/// </summary>
	public virtual void OnDisable()
	{
		if (this.spawnedUnits.Count > 0)
		{
			for (int i = 0; i < this.spawnedUnits.Count; i++)
			{
				if (this.spawnedUnits[i] != null)
				{
					if (this.spawnedUnits[i].activeSelf)
					{
						if (this.counter > 0)
						{
							LevelStatus.enemyAliveCount--;
						}
						else if (this.counter < 0)
						{
							LevelStatus.friendAliveCount--;
						}
					}
					Spawner.Destroy(this.spawnedUnits[i]);
				}
			}
			this.spawnedUnits.Clear();
		}
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 1f, 1f, 1f);
		// The icon is looked up by file name: gizmoName plus the .psd extension.
		Gizmos.DrawIcon(transform.position, this.gizmoName + ".psd");
	}

	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0f, 1f, 1f);
		// Shows spawnRange around this object and, at respawnPoint, a short upward marker and its
		// forward direction.
		Gizmos.DrawWireSphere(transform.position, this.spawnRange);
		Gizmos.color = Color.yellow;
		Gizmos.DrawRay(this.respawnPoint.transform.position, Vector3.up * 2f);
		Gizmos.color = Color.blue;
		Gizmos.DrawRay(this.respawnPoint.transform.position, this.respawnPoint.transform.forward);
	}
}

/// <summary>
/// Conditions CheckEnemies tests before spawning; AllCases adds no extra condition.
/// </summary>
public enum RespawnIf { AllCases, PlayerHasFirstKey, PlayerUsedFirstKey, PlayerHasSecondKey, PlayerUsedSecondKey, PlayerHasThirdKey, PlayerUsedThirdKey, ItemFound, SpecificTime }
