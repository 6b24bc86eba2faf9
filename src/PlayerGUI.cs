/*
 * Holds the crosshair texture that Player.HideGUI switches on and off.
 */
using UnityEngine;

[System.Serializable]
public class PlayerGUI
{
	public GUITexture crosshairGUI;
}
