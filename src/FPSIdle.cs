/*
 * Holds the idle sounds and threshold as settings, plus idle state that is never serialized.
 */
using UnityEngine;

[System.Serializable]
public class FPSIdle
{	
	public AudioClip[] idleSounds;
	public float idleTimeThreshold = 5f;

	[System.NonSerialized]
	public bool doWaiting;
	[System.NonSerialized]
	public float idleTimer;
	[System.NonSerialized]
	public string waitingAnimation;
}
