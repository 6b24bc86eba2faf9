using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Weapons/Switch Weapons")]
[Serializable]
public class SwitchWeapons : MonoBehaviour
{
	public int primaryIndex;
	public int secondaryIndex = 1;

	/// <summary>
	/// Toggles the player between the primary and the secondary slot, when he owns the other one.
	/// </summary>
	public virtual void SwitchWeapon()
	{
		Player player = transform.root.GetComponent<Player>();
		int index = player.currentWeapon == primaryIndex ? secondaryIndex : primaryIndex;
		if (!player.weapons[index].hasWeapon)
			return;
		player.BroadcastMessage("SelectCurrentWeapon", index, SendMessageOptions.DontRequireReceiver);
		player.primary = player.currentWeapon == primaryIndex;
	}
}
