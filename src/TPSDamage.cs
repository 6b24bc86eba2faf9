using UnityEngine;

[System.Serializable]
public class TPSDamage
{
	public AnimationClip[] impactFront;
	public AnimationClip[] impactBack;
	public AnimationClip[] impactLeft;
	public AnimationClip[] impactRight;
	
	public AnimationClip[] impactHeavyFront;
	public AnimationClip[] impactHeavyBack;
	public AnimationClip[] impactHeavyLeft;
	public AnimationClip[] impactHeavyRight;
	
	[System.NonSerialized]
	public bool noRepeat;
	[System.NonSerialized]
	public AnimationClip damageAnimation;
	
	public bool stopOnImpact = true;
	public float impactForce = 0.02f;
	
	public AnimationClip[] deathFront;
	public AnimationClip[] deathBack;
	public AnimationClip[] deathLeft;
	public AnimationClip[] deathRight;
}
