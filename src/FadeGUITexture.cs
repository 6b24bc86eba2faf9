using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/GUI/Fade GUI Texture")]
[RequireComponent(typeof(GUITexture))]
[Serializable]
public class FadeGUITexture : MonoBehaviour
{
	public float fadeSpeed = 5f;
	private GUITexture gui;
	private float targetAlpha = 1f;

	public virtual void Awake()
	{
		gui = GetComponent<GUITexture>();
	}

	/// <summary>
	/// Called every frame with the wanted state; the alpha eases toward it.
	/// </summary>
	public virtual void Fade(bool fadeIn)
	{
		targetAlpha = fadeIn ? 1f : 0f;
	}

	public virtual void Update()
	{
		Color color = gui.color;
		color.a = Mathf.MoveTowards(color.a, targetAlpha, fadeSpeed * Time.deltaTime);
		gui.color = color;
	}
}
