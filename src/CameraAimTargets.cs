using System;
using UnityEngine;

/// <summary>
/// On the player camera: whether the view ray meets something too close to aim at.
/// </summary>
[AddComponentMenu("Shooter Engine/Camera/Camera Aim Targets")]
[Serializable]
public class CameraAimTargets : MonoBehaviour
{
	public float minDistance = 1f;
	public float maxDistance = 1000f;
	/// <summary>
	/// Layers the view ray can meet; leave out the player's own layer for a third-person camera.
	/// </summary>
	public LayerMask layerMask = -1;
	[NonSerialized]
	public static bool aimed;
	[NonSerialized]
	public static bool tooClose;

	/// <summary>
	/// The aim point is what the view ray hits, or its end when it hits nothing.
	/// </summary>
	public virtual void Update()
	{
		RaycastHit hit;
		tooClose = Physics.Raycast(transform.position, transform.forward, out hit, maxDistance, layerMask.value) && hit.distance < minDistance;
		aimed = !tooClose;
	}
}
