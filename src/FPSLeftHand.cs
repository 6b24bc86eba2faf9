using UnityEngine;

[System.Serializable]
public class FPSLeftHand
{
	/// <summary>
	/// Keeps the left hand on the weapon; the other flags extend this to jumps and idles.
	/// </summary>
	public bool alwaysSnapHandToWeapon;
	public bool includingJump = true;
	public bool includingIdle = true;
}
