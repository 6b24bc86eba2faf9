using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Shooter Engine/AI/Character Damage")]
[Serializable]
public class CharacterDamage : MonoBehaviour
{
	public float hitPoints = 100f;
	public bool isEnemy = true;
	public bool isBoss;
	/// <summary>
	/// Added to the level score at its death (negative for a unit that must not be hit).
	/// </summary>
	public int score;
	public bool showScoreInfo = true;
	/// <summary>
	/// Seconds the body stays after death; AIAnimation writes the death clip length here.
	/// </summary>
	[HideInInspector]
	public float deathTime;
	private GameObject spawner;
	private float startHitPoints;

	public virtual void Awake()
	{
		startHitPoints = hitPoints;
	}

	/// <summary>
	/// A dead one that a pool enables again starts with the hit points it was made with.
	/// </summary>
	public virtual void OnEnable()
	{
		if (hitPoints <= 0)
			hitPoints = startHitPoints;
	}

	public virtual void ApplyDamage(DamageInfo damageInfo)
	{
		if (hitPoints <= 0)
			return;
		hitPoints -= damageInfo.damage;
		SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
		if (hitPoints <= 0)
			StartCoroutine(Die());
	}

	public virtual IEnumerator Die()
	{
		Killed(gameObject, isEnemy, isBoss, spawner, score, showScoreInfo);
		yield return new WaitForSeconds(deathTime);
		Spawner.Destroy(gameObject);
	}

	/// <summary>
	/// Counts a death in the level totals and its score. A spawned unit also leaves the alive count
	/// of its side, which only the spawners raise, and its spawner's list.
	/// </summary>
	public static void Killed(GameObject dead, bool isEnemy, bool isBoss, GameObject spawner, int score, bool showScoreInfo)
	{
		if (isEnemy)
			GameStatus.enemiesKilled++;
		if (isBoss)
			GameStatus.bossesKilled++;
		if (score != 0)
		{
			LevelStatus levelStatus = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
			levelStatus.StartCoroutine(levelStatus.LevelScore(score, showScoreInfo));
		}
		if (spawner == null)
			return;
		if (isEnemy || isBoss)
			LevelStatus.enemyAliveCount--;
		else
			LevelStatus.friendAliveCount--;
		spawner.SendMessage("RemoveEnemy", dead, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void SetRespawn(GameObject spawner)
	{
		this.spawner = spawner;
	}
}
