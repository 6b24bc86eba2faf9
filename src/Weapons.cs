using UnityEngine;

/// <summary>
/// One weapon slot of the player: whether it is owned, and its weapon object.
/// </summary>
[System.Serializable]
public class Weapons
{
	public bool hasWeapon;
	public Weapon weapon;
}
