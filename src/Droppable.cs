using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Droppable")]
[Serializable]
public class Droppable : MonoBehaviour
{
	public DroppableMover dropPrefab;
	public float delay;

	public Droppable()
	{
		delay = 3f;
	}

	public virtual void OnEnable()
	{
		// Each enable starts a new drop, so re-enabling drops again.
		StartCoroutine(Drop());
	}

	public virtual IEnumerator Drop()
	{
		if (!dropPrefab)
		{
			yield break;
		}
		yield return new WaitForSeconds(delay);
		// Get a random direction
		Vector3 direction = UnityEngine.Random.onUnitSphere;
		// Always send off upwards
		if (direction.y < 0)
		{
			direction.y = -direction.y;
		}
		// Spawn position is above self plus some from bounced direction
		Vector3 dropPosition = transform.TransformPoint(Vector3.up * 0.5f) + direction * 0.5f;
		DroppableMover dropped = Spawner.Spawn(dropPrefab.gameObject, dropPosition, Quaternion.identity).GetComponent<DroppableMover>();
		// The bounce strength factor ranges from 0.2 to 1.2.
		dropped.Bounce(direction * (UnityEngine.Random.value + 0.2f));
	}
}
