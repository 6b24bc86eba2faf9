using UnityEngine;

[System.Serializable]
public class AIAnims  
{
	// animations for aiming/shooting/reloading
	public AnimationClip aimingAnim;
	public AnimationClip shootAnim;
	public AnimationClip reloadAnim;
 
	// animation for body movement
	public string locomotionAnim;

	// used in case the AI is not moving and aiming (when target goes beyond the aggressive/engage ranges)
	public AnimationClip noLocomotionStand;
	public AnimationClip noLocomotionWalk;
	public AnimationClip noLocomotionRun;
}
