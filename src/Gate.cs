/*
 * Holds one gate's setup; GateType names the level condition that opens it. gateAnim and gateUsed
 * are unsaved runtime state.
 */
using UnityEngine;

[System.Serializable]
public class Gate
{
	public GateType gateType;
	public GameObject gateObject;
	[System.NonSerialized]
	public Animation gateAnim;
	public GameObject gateCamera;
	public AudioClip gateSound;
	public string gateText;
	public float gateTime;
	[System.NonSerialized]
	public bool gateUsed;
}

public enum GateType { AllEnemiesKilled, AllItemsFound, AllDoorsOpened, AllObjectsDestroyed }
