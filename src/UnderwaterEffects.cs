using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Underwater Effects")]
[Serializable]
public class UnderwaterEffects : MonoBehaviour
{
	public float waterLevel;
	private GameObject currentCamera;

	public virtual void Start()
	{
		if (currentCamera == null && Camera.main != null)
			currentCamera = Camera.main.gameObject;
	}

	/// <summary>
	/// The underwater look: the scene's fog is on while the camera it follows is below waterLevel.
	/// </summary>
	public virtual void Update()
	{
		if (currentCamera != null)
			RenderSettings.fog = currentCamera.transform.position.y < waterLevel;
	}

	/// <summary>
	/// Follows the camera that LevelStatus switches to.
	/// </summary>
	public virtual void SwitchCamera(GameObject newCamera)
	{
		currentCamera = newCamera;
	}
}
