using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Player/Player Weapons")]
[Serializable]
public class PlayerWeapons : MonoBehaviour
{
	private bool scrolled;

	/// <summary>
	/// The weapon keys the credits list: 1 to 3 select the owned weapon in that slot, F switches
	/// primary/secondary as the in-game menu does, and while scrollSelectsWeapons is on the scroll
	/// wheel selects the next or previous owned weapon, one step each time it starts turning.
	/// </summary>
	public virtual void Update()
	{
		if (!Screen.lockCursor)
			return;
		Player player = GetComponent<Player>();
		for (int i = 0; i < 3 && i < player.weapons.Length; i++)
		{
			if (Input.GetKeyDown((i + 1).ToString()) && player.weapons[i].hasWeapon && i != player.currentWeapon)
				BroadcastMessage("SelectCurrentWeapon", i, SendMessageOptions.DontRequireReceiver);
		}
		if (Input.GetKeyDown("f"))
		{
			foreach (SwitchWeapons switcher in player.switchWeapons)
			{
				if (switcher.primaryIndex == player.currentWeapon || switcher.secondaryIndex == player.currentWeapon)
					switcher.SwitchWeapon();
			}
		}
		float scroll = GameStatus.scrollSelectsWeapons ? Input.GetAxis("Mouse ScrollWheel") : 0f;
		if (scroll > 0f && !scrolled)
			NextWeapon();
		else if (scroll < 0f && !scrolled)
			PreviousWeapon();
		scrolled = scroll != 0f;
	}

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
