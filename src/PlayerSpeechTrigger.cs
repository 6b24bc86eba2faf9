/*
 * When a collider carrying PlayerSpeech enters, this waits delay seconds and plays
 * triggeredSound[soundIndex]. Further entries are ignored until the clip ends, and with oneTimeUse
 * the trigger never fires again.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Player/Player Speech Trigger")]
[System.Serializable]
public class PlayerSpeechTrigger : MonoBehaviour
{
public int soundIndex = 0;
public float delay;
public bool oneTimeUse = true;

private bool busy;
private bool used;

public virtual IEnumerator OnTriggerEnter (Collider col)
{
	if (busy || used) yield break;
	PlayerSpeech player = col.GetComponent<PlayerSpeech>();
	if (player == null) yield break;
	
	busy = true;
	yield return new WaitForSeconds(delay);
	player.TriggeredSound(soundIndex);
	yield return new WaitForSeconds(player.triggeredSound[soundIndex].length);
	busy = false;
	
	if (oneTimeUse) used = true;
}
}
