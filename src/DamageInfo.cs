using UnityEngine;

/// <summary>
/// What a hit or a fall does: the damage, the direction it came from, and whether it is heavy.
/// </summary>
public class DamageInfo
{
	public float damage;
	public Vector3 direction;
	public bool heavyDamage;

	/// <summary>
	/// Every caller passes false as the last argument; it is kept as the callers write it.
	/// </summary>
	public DamageInfo(float damage, Vector3 direction, bool heavyDamage, bool reserved)
	{
		this.damage = damage;
		this.direction = direction;
		this.heavyDamage = heavyDamage;
	}
}
