using System;
using UnityEngine;

/// <summary>
/// On a child of a character: how deep its root stands below the scene's water level.
/// </summary>
[AddComponentMenu("Shooter Engine/Level/Water Interactions")]
[Serializable]
public class WaterInteractions : MonoBehaviour
{
	[HideInInspector]
	public bool inWater;
	[HideInInspector]
	public Vector3 raycastPos;
	[HideInInspector]
	public float waterDepth;
	private UnderwaterEffects water;

	public virtual void Start()
	{
		water = (UnderwaterEffects)FindObjectOfType(typeof(UnderwaterEffects));
	}

	public virtual void Update()
	{
		raycastPos = transform.position;
		waterDepth = water != null ? water.waterLevel - transform.root.position.y : 0f;
		inWater = waterDepth > 0f;
	}
}
