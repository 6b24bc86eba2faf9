using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/AI/AI Weapons")]
[Serializable]
public class AIWeapons : MonoBehaviour
{
	/// <summary>
	/// Index of the weapon in use; AIAnimation picks the matching AIAnims entry.
	/// </summary>
	public int weaponIndex;

	public virtual void SelectWeapon(int index)
	{
		weaponIndex = index;
	}
}
