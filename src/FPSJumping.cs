/*
 * Holds jump and fall settings: sounds, time thresholds and falling damage. The NonSerialized
 * fields are per-run state that is never saved with the component, so they start from their
 * initializers; canJump starts true.
 */
using UnityEngine;

[System.Serializable]
public class FPSJumping
{	
	public AudioClip jumpingSound;
	public AudioClip landingSound;
	
	public float fallTimeThreshold = 0.2f;
	public bool fallingDamage = true;
	public float injuredTimeThreshold = 0.9f;
	public float deadTimeThreshold = 1.2f;
	public float jumpLandCrouchTime;
	
	[System.NonSerialized]
	public float currJumpHeight;
	[System.NonSerialized]
	public bool doJumping;
	[System.NonSerialized]
	public float fallingTimer;
	[System.NonSerialized]
	public bool canJump = true;
	[System.NonSerialized]
	public bool doJump;
	
	// actions states
	[System.NonSerialized]
	public bool jump;
	[System.NonSerialized]
	public bool superJump;
	[System.NonSerialized]
	public bool landSound;
	[System.NonSerialized]
	public bool injured;
	[System.NonSerialized]
	public bool dead;
}
