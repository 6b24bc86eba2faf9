using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Player/Foot Prints")]
[Serializable]
public class FootPrints : MonoBehaviour
{
	public Transform leftFoot;
	public Transform rightFoot;
	public bool alternative;
	/// <summary>
	/// The print left where a foot steps.
	/// </summary>
	public GameObject footPrint;
	[HideInInspector]
	public bool inWater;
	[HideInInspector]
	public bool underWater;

	/// <summary>
	/// Receiver of the animation scripts' "FootPrint": a print at the foot that stepped, none in
	/// water or under water.
	/// </summary>
	public virtual void FootPrint(Transform foot)
	{
		if (footPrint != null && !inWater && !underWater)
			Spawner.Spawn(footPrint, foot.position, foot.rotation);
	}
}
