/*
 * Holds a single tunable rotation multiplier, 1 by default, and has no behaviour.
 */
using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Player/Head Look")]
[Serializable]
public class HeadLook : MonoBehaviour
{
	public float rotationMultiplier = 1f;
}
