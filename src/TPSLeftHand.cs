using UnityEngine;

/// <summary>
/// The player's left-hand snapping: the same flags as the AI's.
/// </summary>
[System.Serializable]
public class TPSLeftHand : AILeftHand
{
}
