using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the screen to a texture, loads a level, and fades back in. The fade object is kept across
/// the load and removes itself at the end. GameStatus.fade is true while it runs.
/// </summary>
[Serializable]
public class LevelLoadFade : MonoBehaviour
{
	private Texture2D fadeTexture;
	private float alpha;

	public static void FadeAndLoadLevel(string level, Texture2D fadeTexture, float fadeLength)
	{
		GameObject fade = new GameObject("Fade");
		DontDestroyOnLoad(fade);
		LevelLoadFade fader = fade.AddComponent<LevelLoadFade>();
		fader.fadeTexture = fadeTexture;
		fader.StartCoroutine(fader.DoFade(level, fadeLength));
	}

	public static void FadeAndLoadLevel(string level, Color color, float fadeLength)
	{
		Texture2D fadeTexture = new Texture2D(1, 1);
		fadeTexture.SetPixel(0, 0, color);
		fadeTexture.Apply();
		FadeAndLoadLevel(level, fadeTexture, fadeLength);
	}

	public virtual IEnumerator DoFade(string level, float fadeLength)
	{
		GameStatus.fade = true;
		for (float time = 0; time < fadeLength; time += Time.deltaTime)
		{
			alpha = time / fadeLength;
			yield return null;
		}
		alpha = 1;
		Application.LoadLevel(level);
		yield return null;
		for (float time = 0; time < fadeLength; time += Time.deltaTime)
		{
			alpha = 1 - time / fadeLength;
			yield return null;
		}
		GameStatus.fade = false;
		Destroy(gameObject);
	}

	public virtual void OnGUI()
	{
		GUI.color = new Color(1, 1, 1, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
	}
}
