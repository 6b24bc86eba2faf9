/*
 * Serializable settings for the in-game menu: panel size, GUI style names, and icon textures for
 * view, sight, stance, fire mode, weapon and pause buttons. It holds data only and has no
 * behaviour.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class IngameMenu
{
	public float ingameWidth = 360f;

	public float ingameHeight = 120f;

	public string buttonsGuiStyle = "ingameMenu";

	public string backGuiStyle = "background";

	public Texture fpsView;

	public Texture tpsView;

	public Texture inSight;

	public Texture outOfSight;

	public Texture crouched;

	public Texture standing;

	public Texture singleFireMode;

	public Texture burstFireMode;

	public Texture autoFireMode;

	public Texture privaryMode;

	public Texture secondaryMode;

	public Texture previousWeapon;

	public Texture nextWeapon;

	public Texture dropWeapon;

	public Texture pauseMenu;
}
