using System;
using UnityEngine;

/// <summary>
/// Holds what the spawners set on an animal; its movement logic is not part of this project.
/// </summary>
[AddComponentMenu("Shooter Engine/AI/Animal AI")]
[Serializable]
public class AnimalAI : MonoBehaviour
{
	public float sightRange = 40f;
	public float attackRange = 50f;
	public float retreatProbability = 0.2f;
	public string waypointsGroupName = "Shared";
}
