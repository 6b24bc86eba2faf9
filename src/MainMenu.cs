/*
 * Serializable settings for the menu screens: GUI skin and colours, fading, menu size, style
 * names, progress bar prefab, game-over behaviour and credit lines. GameOver reads its skin,
 * colour and title style from here.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class MainMenu
{
	public GUISkin guiSkin;

	public Color guiColor = Color.white;

	public Color fadeColor = Color.black;

	public Texture2D fadeTexture;

	public float fadeTime = 1f;

	public float menuWidth = 300f;

	public float menuHeight = 300f;

	public string gameTitle = "Shooter Engine 2.4";

	public string titlesGuiStyle = "mainMenuTitle";

	public string textGuiStyle = "menuText";

	public string backGuiStyle = "background";

	public string loadingTextGuiStyle = "loadingText";

	public GameObject progressBarPrefab;

	public string pauseFilterEffect = "PauseMenuEffect";

	public Texture2D alternateBackground;

	public WhenGameOver whenGameOver = WhenGameOver.RestartLevelMenu;

	public string[] credits = new string[]
	{
		"Shooter Engine 2.4",
		string.Empty,
		"Controls:",
		"WASD, Arrows - move; LMB - Fire/Aim;",
		"RMB - View down iron sight/optical scope;",
		"MMB - Zoom; Space - Jump; E - Action;",
		"1 - 3 - Select weapons/Switch primary/secondary;",
		"F - Switch primary/secondary; T - Burst Mode;",
		"R - Reloading; V - Stop aiming; X - Sit/Stand;",
		"Num+ - Num- - Time control; 0 - Show FPS"
	};

	public Texture[] creditIcons;

	/// <summary>
	/// These three fields are excluded from serialization, so they hold only values set at run time
	/// and are not saved with the object.
	/// </summary>
	[NonSerialized]
	public GameObject progressBar;

	[NonSerialized]
	public GUITexture progressBarGUI;

	[NonSerialized]
	public Rect originalPixelRect;
}

/// <summary>
/// Options for the whenGameOver field above.
/// </summary>
public enum WhenGameOver { RestartLevelMenu, GameOverMenu }
