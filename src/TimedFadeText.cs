/*
 * Shows a string passed to Fade and keeps it for liveTime seconds, then fades the GUIText
 * material's alpha to zero over fadeTime. After that it clears the text and restores the starting
 * alpha.
 */
using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/GUI/Timed Fade Text")]
[RequireComponent(typeof(GUIText))]
[Serializable]
public class TimedFadeText : MonoBehaviour
{
	public float liveTime;
	public float fadeTime;
	private GUIText gui;
	private float time;
	private float startAlpha;
	private bool isFading;
	private bool fade;

	public TimedFadeText()
	{
		liveTime = 5f;
		fadeTime = 2f;
		startAlpha = 1f;
	}

	public virtual void Awake()
	{
		gui = GetComponent<GUIText>();
		if (!gui.material)
		{
			Debug.Log("TimedFadeText script requires a material assigned to GUIText component!");
			enabled = false;
		}
		else
		{
			// The material's own alpha becomes the value the fade starts from and returns to.
			startAlpha = gui.material.color.a;
		}
	}

	public virtual void Update()
	{
		// The clock only runs after Fade, so text set any other way is never timed out.
		if (fade)
		{
			time += Time.deltaTime;
		}
		if (isFading)
		{
			if (time >= fadeTime)
			{
				// When the fade ends, the text is cleared and reset; the alpha computed below then
				// uses time 0 and gives startAlpha.
				ResetText();
			}
			float alpha = CalculateAlpha();
			Color color = gui.material.color;
			color.a = alpha;
			gui.material.color = color;
		}
		else if (time >= liveTime)
		{
			isFading = true;
			time = 0f;
		}
	}

	public virtual void Fade(string textToDisplay)
	{
		ResetText();
		gui.text = textToDisplay;
		fade = true;
	}

	public virtual void ResetText()
	{
		gui.text = string.Empty;
		float alpha = startAlpha;
		Color color = gui.material.color;
		color.a = alpha;
		gui.material.color = color;
		fade = false;
		time = 0f;
		isFading = false;
	}

	public virtual float CalculateAlpha()
	{
		// With fadeTime 2 and time 0.5, value is 0.75 and SmoothStep gives 0.84375 of startAlpha.
		float value = Mathf.Clamp01((fadeTime - time) / fadeTime);
		return Mathf.SmoothStep(0f, startAlpha, value);
	}
}
