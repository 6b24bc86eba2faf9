using UnityEngine;

/// <summary>
/// The first-person movement settings, plus the walk factor in use.
/// </summary>
[System.Serializable]
public class TPSMovement : FPSMovement
{
	[System.NonSerialized]
	public float currWalkMultiplier;
}
