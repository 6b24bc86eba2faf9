using System;
using UnityEngine;

/// <summary>
/// On the object tagged "TopLadder": turns solid under a climber who reaches the top, so the
/// climber can step off, and back to a trigger afterwards.
/// </summary>
[AddComponentMenu("Shooter Engine/Level/Ladder Top")]
[Serializable]
public class LadderTop : MonoBehaviour
{
	public virtual void ToggleTop()
	{
		GetComponent<Collider>().isTrigger = !GetComponent<Collider>().isTrigger;
	}
}
