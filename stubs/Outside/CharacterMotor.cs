// Stand-in for the engine's standard-assets character motor script (outside code): plain motion of
// a CharacterController from an input direction, with acceleration, gravity, jumps and ladders.
using System;
using UnityEngine;

[Serializable]
public class CharacterMotorMovement
{
	public float maxForwardSpeed = 6f;
	public float maxGroundAcceleration = 30f;
	public float maxAirAcceleration = 20f;
	public float gravity = 10f;
	public float maxFallSpeed = 20f;
}

[Serializable]
public class CharacterMotorJumping
{
	public float baseHeight = 1f;
}

[RequireComponent(typeof(CharacterController))]
public class CharacterMotor : MonoBehaviour
{
	public bool canControl = true;
	public CharacterMotorMovement movement = new CharacterMotorMovement();
	public CharacterMotorJumping jumping = new CharacterMotorJumping();
	[NonSerialized] public Vector3 inputMoveDirection;
	[NonSerialized] public bool inputJump;
	[NonSerialized] public bool grounded = true;
	[NonSerialized] public bool ladderClimbing;
	private Vector3 velocity;
	private bool jumpWasHeld;

	public void Update()
	{
		CharacterController controller = GetComponent<CharacterController>();
		float dt = Time.deltaTime;
		if (dt <= 0f) return;
		// Every direction uses maxForwardSpeed here, unlike the standard-assets motor, which holds
		// separate sideways and backwards speed limits.
		Vector3 desired = canControl ? inputMoveDirection * movement.maxForwardSpeed : Vector3.zero;
		if (ladderClimbing)
			velocity = desired;
		else
		{
			float acceleration = (grounded ? movement.maxGroundAcceleration : movement.maxAirAcceleration) * dt;
			Vector3 change = new Vector3(desired.x - velocity.x, 0f, desired.z - velocity.z);
			if (change.magnitude > acceleration) change = change.normalized * acceleration;
			velocity += change;
			if (grounded && canControl && inputJump && !jumpWasHeld)
			{
				velocity.y = Mathf.Sqrt(2f * jumping.baseHeight * movement.gravity);
				grounded = false;
			}
			else
				velocity.y = Mathf.Max(velocity.y - movement.gravity * dt, -movement.maxFallSpeed);
		}
		jumpWasHeld = inputJump;
		controller.Move(velocity * dt);
		grounded = controller.isGrounded || ladderClimbing; // a climber stands on the ladder
		if (grounded && velocity.y < 0f) velocity.y = 0f;
	}

	/// <summary>Grounded on ground steeper than the controller's slope limit.</summary>
	public bool IsSliding()
	{
		CharacterController controller = GetComponent<CharacterController>();
		RaycastHit hit;
		return grounded && Physics.Raycast(transform.position + controller.center, -Vector3.up, out hit, controller.height, -1)
			&& Vector3.Angle(hit.normal, Vector3.up) > controller.slopeLimit;
	}
}
