using UnityEngine;

/// <summary>
/// The player's hit and death clips: the same set as the AI's.
/// </summary>
[System.Serializable]
public class TPSDamage : AIDamage
{
}
