/*
 * Shows a centred Game Over title and, on the first key press or touch, resets the shared
 * GameStatus and loads its main menu level. isLoading blocks repeated loads and hides the title
 * once loading has begun.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[AddComponentMenu("Shooter Engine/Level/Game Over")]
[Serializable]
public class GameOver : MonoBehaviour
{
	public float textScale = 1f;

	private GameStatus gameStatus;

	private bool isLoading;

	public virtual void Start()
	{
		// Releases any cursor lock for this screen.
		Screen.lockCursor = false;
		// A GameStatus must exist in the scene; its mainMenu settings style the label.
		this.gameStatus = (GameStatus)UnityEngine.Object.FindObjectOfType(typeof(GameStatus));
	}

	public virtual void Update()
	{
		if ((Input.anyKeyDown || Input.touchCount > 0) && !this.isLoading)
		{
			this.gameStatus.ResetGame();
			Application.LoadLevel(this.gameStatus.mainMenuLevel);
			this.isLoading = true;
		}
	}

	public virtual void OnGUI()
	{
		if (this.isLoading)
		{
			return;
		}
		if (this.gameStatus.mainMenu.guiSkin != null)
		{
			GUI.skin = this.gameStatus.mainMenu.guiSkin;
		}
		GUI.color = this.gameStatus.mainMenu.guiColor;
		// Scales the whole GUI, including the label's rectangle, by textScale.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0f, 0f, 0f), Quaternion.identity, Vector3.one * this.textScale);
		GUI.Label(new Rect(0f, Screen.height * 0.5f - Screen.height * 0.05f, Screen.width, Screen.height * 0.1f), "Game Over", this.gameStatus.mainMenu.titlesGuiStyle);
	}
}
