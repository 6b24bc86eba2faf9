/*
 * When a collider with a Player enters, an Item pickup raises GameStatus.itemsFound and sends
 * GetItem to the player; the pickup then goes to Spawner.Destroy.
 */
using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Pickup")]
[Serializable]
public class Pickup : MonoBehaviour
{
	public PickupType pickupType = PickupType.Item;

	public virtual void OnTriggerEnter(Collider col)
	{
		Player player = col.GetComponent<Player>();
		if (player == null)
			return;
		if (pickupType == PickupType.Item)
		{
			GameStatus.itemsFound++;
			player.SendMessage("GetItem", SendMessageOptions.DontRequireReceiver);
		}
		Spawner.Destroy(gameObject);
	}
}

public enum PickupType { Item }
