using System;
using UnityEngine;

/// <summary>
/// A dropped object: thrown with a velocity, it falls until it lands on the first collider below.
/// </summary>
[AddComponentMenu("Shooter Engine/Level/Droppable Mover")]
[Serializable]
public class DroppableMover : MonoBehaviour
{
	public float gravity = 10f;
	private Vector3 velocity;
	private bool moving;

	public virtual void Bounce(Vector3 force)
	{
		velocity = force;
		moving = true;
	}

	public virtual void Update()
	{
		if (!moving)
			return;
		velocity += -Vector3.up * gravity * Time.deltaTime;
		Vector3 step = velocity * Time.deltaTime;
		RaycastHit hit;
		if (step.y < 0 && Physics.Raycast(transform.position, -Vector3.up, out hit, -step.y, -1))
		{
			transform.position = hit.point;
			moving = false;
		}
		else
			transform.position += step;
	}
}
