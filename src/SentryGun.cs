using System;
using UnityEngine;

/// <summary>
/// Holds what the spawners set on a sentry gun; its aiming logic is not part of this project.
/// </summary>
[AddComponentMenu("Shooter Engine/AI/Sentry Gun")]
[Serializable]
public class SentryGun : MonoBehaviour
{
	public float attackRange = 50f;
}
