using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Player/Foot Prints")]
[Serializable]
public class FootPrints : MonoBehaviour
{
	public Transform leftFoot;
	public Transform rightFoot;
	public bool alternative;
	[HideInInspector]
	public bool inWater;
	[HideInInspector]
	public bool underWater;
}
