using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Weapons/Aim Weapons")]
[Serializable]
public class AimWeapons : MonoBehaviour
{
	/// <summary>
	/// Set by the animation scripts while the weapon is raised.
	/// </summary>
	public bool on;
}
