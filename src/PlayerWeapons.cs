using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Player/Player Weapons")]
[Serializable]
public class PlayerWeapons : MonoBehaviour
{
	public static void NextWeapon()
	{
		SelectOwned(1);
	}

	public static void PreviousWeapon()
	{
		SelectOwned(-1);
	}

	/// <summary>
	/// Steps from the current slot to the next owned one, wrapping around the slots.
	/// </summary>
	private static void SelectOwned(int step)
	{
		Player player = LevelStatus.player;
		int count = player.weapons.Length;
		for (int i = 1; i < count; i++)
		{
			int index = ((player.currentWeapon + step * i) % count + count) % count;
			if (player.weapons[index].hasWeapon)
			{
				player.BroadcastMessage("SelectCurrentWeapon", index, SendMessageOptions.DontRequireReceiver);
				return;
			}
		}
	}

	public virtual void SelectCurrentWeapon(int index)
	{
		Player player = GetComponent<Player>();
		player.currentWeapon = index;
		for (int i = 0; i < player.weapons.Length; i++)
		{
			if (player.weapons[i].weapon != null)
				player.weapons[i].weapon.gameObject.SetActive(i == index);
		}
		BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void HideCurrentWeapon()
	{
		Player player = GetComponent<Player>();
		if (player.weapons[player.currentWeapon].weapon != null)
			player.weapons[player.currentWeapon].weapon.gameObject.SetActive(false);
	}
}
