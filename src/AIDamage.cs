/*
 * Holds directional hit-reaction and death clip sets for an AI, with separate heavy-impact sets,
 * plus two runtime-only fields that Unity skips when saving; stopOnImpact defaults to true and
 * impactForce to 0.02.
 */
using UnityEngine;

[System.Serializable]
public class AIDamage
{
	public AnimationClip[] impactFront;
	public AnimationClip[] impactBack;
	public AnimationClip[] impactLeft;
	public AnimationClip[] impactRight;
	
	// restricted for issues with low endurance and to avoid repeating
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
