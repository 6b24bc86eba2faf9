using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Holds what the spawners set on a friendly unit; its movement logic is not part of this project.
/// </summary>
[AddComponentMenu("Shooter Engine/AI/Friendly AI")]
[Serializable]
public class FriendlyAI : MonoBehaviour
{
	public float attackRange = 50f;
	public float shootRange = 30f;
	public float burstIntervalMin = 0.5f;
	public float burstIntervalMax = 1f;
	public float burstTimeMin = 0.05f;
	public float burstTimeMax = 0.3f;
	public bool shootEnemies = true;
	public bool moveTowardsEnemies = true;
	public bool searchForEnemies = true;
	public string waypointsGroupName = "Shared";
	public AudioClip[] conversationSound;
	public AudioClip[] conversationTransmit;

	/// <summary>
	/// Answers the player's line with the clip at the same index, after the player has spoken.
	/// </summary>
	public virtual void Conversation(int index, float delay)
	{
		StartCoroutine(Answer(index, delay));
	}

	public virtual IEnumerator Answer(int index, float delay)
	{
		yield return new WaitForSeconds(delay);
		AudioClip[] clips = conversationSound.Length != 0 ? conversationSound : conversationTransmit;
		if (index < clips.Length)
		{
			GetComponent<AudioSource>().clip = clips[index];
			GetComponent<AudioSource>().Play();
		}
	}
}
