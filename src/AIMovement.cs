/*
 * Rotation and movement speed limits for an AI, plus water-related speed settings, serialized for
 * the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class AIMovement
{
	public float maxRotationSpeed = 540;
	public float minMovementSpeed = 0.1f;
	public float walkSpeed = 1.6f;
	public float runSpeed = 3.0f;
	
	public float waterMultiplier = 0.6f;
	public float depthToReduceSpeed = 0.6f;
}
