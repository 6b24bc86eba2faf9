using UnityEngine;

[System.Serializable]
public class TPSAnims
{
	public AnimationClip reloadAnim;
	public AnimationClip crouchReloadAnim;
	public AnimationClip changeWeaponAnim;
	public AnimationClip crouchChangeWeapon;
	
	// used when the character stands still and aims or fires
	public AnimationClip noLocomotionStand;
	public AnimationClip noLocomotionStandAim;
	public AnimationClip noLocomotionStandFire;
	public AnimationClip noLocomotionCrouch;
	public AnimationClip noLocomotionCrouchAim;
	public AnimationClip noLocomotionCrouchFire;
	
	/// <summary>
	/// Animation state names of the locomotion groups; an empty string means none.
	/// </summary>
	public string normalGroup;
	public string crouchGroup;
	public string normalAimGroup;
	public string crouchAimGroup;
	public string normalFireGroup;
	public string crouchFireGroup;
	
	public bool setTimeForChange;
	public float timeForChangeWeapon;
}
