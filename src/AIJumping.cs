/*
 * Jump and fall settings for an AI: jump clip and start time, landing sound, and fall, injury and
 * death time thresholds defaulting to 0.2, 0.9 and 1.2, plus runtime-only action flags.
 */
using UnityEngine;

[System.Serializable]
public class AIJumping
{	
	public AnimationClip jumpingAnimation;
	public float jumpTimeStart;
	public AudioClip landingSound;
	
	public float fallTimeThreshold = 0.2f;
	public bool fallingDamage = true;
	public float injuredTimeThreshold = 0.9f;
	public float deadTimeThreshold = 1.2f;
	
	[System.NonSerialized]
	public bool doJumping;
	[System.NonSerialized]
	public float fallingTimer;
	
	// actions states
	[System.NonSerialized]
	public bool landSound;
	[System.NonSerialized]
	public bool jump;
	[System.NonSerialized]
	public bool injured;
	[System.NonSerialized]
	public bool dead;
}
