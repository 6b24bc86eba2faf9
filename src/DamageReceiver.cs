using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Damage Receiver")]
[Serializable]
public class DamageReceiver : MonoBehaviour
{
	public float hitPoints = 100f;
	public bool isEnemy;
	public bool isBoss;
	private GameObject spawner;

	public virtual void ApplyDamage(DamageInfo damageInfo)
	{
		if (hitPoints <= 0)
			return;
		hitPoints -= damageInfo.damage;
		if (hitPoints <= 0)
		{
			CharacterDamage.Killed(gameObject, isEnemy, isBoss, spawner);
			Spawner.Destroy(gameObject);
		}
	}

	public virtual void SetRespawn(GameObject spawner)
	{
		this.spawner = spawner;
	}
}
