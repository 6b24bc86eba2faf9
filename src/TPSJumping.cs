using UnityEngine;

/// <summary>
/// The AI's jump and fall settings, plus the player's jump sound, landing crouch and jump requests.
/// </summary>
[System.Serializable]
public class TPSJumping : AIJumping
{	
	public AudioClip jumpingSound;
	public float jumpLandCrouchAmount;
	
	[System.NonSerialized]
	public float currJumpHeight;
	[System.NonSerialized]
	public bool canJump = true;
	[System.NonSerialized]
	public bool doJump;
	[System.NonSerialized]
	public bool superJump;
}
