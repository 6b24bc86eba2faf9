using UnityEngine;

[System.Serializable]
public class FPSAnims
{
	public Animation animatedMesh;
	public AnimationClip standAnim;
	public AnimationClip standAimAnim;
	public AnimationClip standShootAnim;
	public AnimationClip walkAnim;
	public AnimationClip walkAimAnim;
	public AnimationClip walkShootAnim;
	public AnimationClip runAnim;
	public AnimationClip runAimAnim;
	public AnimationClip runShootAnim;
	public AnimationClip reloadAnim;
	public AnimationClip changeWeaponAnim;
	public AnimationClip deactivateAnimation;
	public AnimationClip jumpingAnimation;
	public AnimationClip[] idleAnimations;
	
	/// <summary>
	/// When set, a weapon change takes timeForChangeWeapon seconds instead of the clip length.
	/// </summary>
	public bool setTimeForChange;
	public float timeForChangeWeapon;
}
