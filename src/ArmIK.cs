using System;
using UnityEngine;

/// <summary>
/// Left-arm targets: the animation scripts point an arm at the weapon and set how much it follows.
/// </summary>
[AddComponentMenu("Shooter Engine/Player/Arm IK")]
[Serializable]
public class ArmIK : MonoBehaviour
{
	public IKArm[] arms = new IKArm[1];
}

[Serializable]
public class IKArm
{
	public Transform aimWeapon;
	public float adjustment;
}
