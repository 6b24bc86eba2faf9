using System;
using UnityEngine;

/// <summary>
/// Holds what the spawners set on an enemy unit; its movement logic is not part of this project.
/// </summary>
[AddComponentMenu("Shooter Engine/AI/Enemy AI")]
[Serializable]
public class EnemyAI : MonoBehaviour
{
	public float attackRange = 50f;
	public float shootRange = 30f;
	public float burstIntervalMin = 0.5f;
	public float burstIntervalMax = 1f;
	public float burstTimeMin = 0.05f;
	public float burstTimeMax = 0.3f;
	public bool shootEnemies = true;
	public bool moveTowardsEnemies = true;
	public bool searchForEnemies = true;
	public string waypointsGroupName = "Shared";
}
