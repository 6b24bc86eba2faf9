/*
 * Holds movement settings: keyboard or joystick input, speed multipliers for walking, crouching
 * and water, and a cap on rotation speed.
 */
using UnityEngine;

[System.Serializable]
public class FPSMovement
{
	public bool useKeyboard = true;
	public bool defaultIsWalk;
	public Joystick movementJoystick;
	public Joystick jumpJoystick;
	public Joystick fireJoystick;
	public float walkMultiplier = 0.5f;
	public float crouchMultiplier = 0.5f;
	public float maxRotationSpeed = 540;
	
	public float waterMultiplier = 0.6f;
	public float depthToReduceSpeed = 0.6f;
}
