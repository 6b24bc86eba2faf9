using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Damage Receiver")]
[Serializable]
public class DamageReceiver : MonoBehaviour
{
	public float hitPoints = 100f;
	public bool isEnemy;
	public bool isBoss;
	public int score;
	public bool showScoreInfo = true;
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
		if (hitPoints <= 0)
		{
			CharacterDamage.Killed(gameObject, isEnemy, isBoss, spawner, score, showScoreInfo);
			Spawner.Destroy(gameObject);
		}
	}

	public virtual void SetRespawn(GameObject spawner)
	{
		this.spawner = spawner;
	}
}
