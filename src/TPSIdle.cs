using UnityEngine;

/// <summary>
/// The player's idle clips and sounds: the same set as the AI's.
/// </summary>
[System.Serializable]
public class TPSIdle : AIIdle
{
}
