/*
 * Settings for moving an AI without locomotion clips: a speed multiplier, foot transforms and
 * runtime footstep state.
 */
using UnityEngine;

[System.Serializable]
public class AINoLocomotion 
{
	public bool hasNoLocomotion;
	
	public float speedMultiplier = 1f;
	
	public Transform leftFoot;
	public Transform rightFoot;
	
	// used for footstep system
	public bool swapFoot;
	[System.NonSerialized]
	public float footstepTimer;
}
