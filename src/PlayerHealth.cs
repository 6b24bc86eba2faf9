/*
 * Health settings Player.Die uses: lives, refill amount and GUI hiding.
 */
using UnityEngine;

[System.Serializable]
public class PlayerHealth
{
	public float hitPoints = 100f;
	public float maximumHitPoints = 100f;
	public int lives = 3;
	public bool deathHidesGUI = true;
}
