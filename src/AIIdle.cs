/*
 * Idle settings for an AI: clips, sounds, a spine transform and a 5-second threshold, plus
 * runtime-only waiting state.
 */
using UnityEngine;

[System.Serializable]
public class AIIdle
{	
	public AnimationClip[] idleAnimations;
	public Transform idleAnimSpine;
	public AudioClip[] idleSounds;
	
	public float idleTimeThreshold = 5f;

	[System.NonSerialized]
	public bool doWaiting;

	[System.NonSerialized]
	public float idleTimer;
	
	[System.NonSerialized]
	public string waitingAnimation;
}
