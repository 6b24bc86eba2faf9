using UnityEngine;

[System.Serializable]
public class NegativeScore
{
	/// <summary>
	/// A negative threshold; 0 switches the game-over path off.
	/// </summary>
	public int negativeScoreNeeded;
	public string gameOverText;
	public string scoreInfoText;
}
