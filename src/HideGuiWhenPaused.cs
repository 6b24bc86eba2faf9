/*
 * Enables or disables this object's GUITexture and GUIText, whichever are present, from the pause
 * flag passed to DidPause.
 */
using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/GUI/Hide GUI When Paused")]
[Serializable]
public class HideGuiWhenPaused : MonoBehaviour
{
	public virtual void DidPause(bool paused)
	{
		if (GetComponent<GUITexture>() != null)
			GetComponent<GUITexture>().enabled = !paused;
		if (GetComponent<GUIText>() != null)
			GetComponent<GUIText>().enabled = !paused;
	}
}
