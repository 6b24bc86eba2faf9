/*
 * When the scene starts, each effect named in inheritedEffects takes its on/off state from the
 * same-named effect on the player's first-person camera, or on the third-person camera if there is
 * no first-person one. A name is skipped if either camera lacks that effect.
 */
using UnityEngine;
 
[AddComponentMenu("Shooter Engine/Camera/Inherited Ragdoll Camera Effects")]
public class InheritedRagdollCameraEffects : MonoBehaviour
{
	public string[] inheritedEffects = new string[] {"MobileBloom", "ColoredNoise", "DepthOfField34"};
	private Player player;
	private Transform playerCamera;

    public virtual void Start()
	{
		player = LevelStatus.player;
		playerCamera = player.fpsCam != null ? player.fpsCam.transform : player.tpsCam.transform;

		foreach (string effect in inheritedEffects)
		{
			var aComponent = GetComponent(effect) as MonoBehaviour;
			var aPlayerCameraComponent = playerCamera.GetComponent(effect) as MonoBehaviour;
			if (aComponent != null && aPlayerCameraComponent != null)
			{
				aComponent.enabled = aPlayerCameraComponent.enabled;
			}
		}
	}
}
