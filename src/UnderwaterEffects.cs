using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Underwater Effects")]
[Serializable]
public class UnderwaterEffects : MonoBehaviour
{
	public float waterLevel;
	private GameObject currentCamera;

	/// <summary>
	/// Follows the camera that LevelStatus switches to.
	/// </summary>
	public virtual void SwitchCamera(GameObject newCamera)
	{
		currentCamera = newCamera;
	}
}
