using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Weapons/Switch Weapons")]
[Serializable]
public class SwitchWeapons : MonoBehaviour
{
	public int primaryIndex;
	public int secondaryIndex = 1;

	/// <summary>
	/// Toggles the player between the primary and the secondary slot.
	/// </summary>
	public virtual void SwitchWeapon()
	{
		Player player = transform.root.GetComponent<Player>();
		player.BroadcastMessage("SelectCurrentWeapon", player.currentWeapon == primaryIndex ? secondaryIndex : primaryIndex, SendMessageOptions.DontRequireReceiver);
		player.primary = player.currentWeapon == primaryIndex;
	}
}
