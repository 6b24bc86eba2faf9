// Stand-ins for outside scripts the game drives but does not hold: a touch joystick (set by the
// host), a leg-animation package's component and a head-look script (both keep what they are set).
using System;
using UnityEngine;

public class Joystick : MonoBehaviour
{
	public Vector2 position;
	public int tapCount;
	public bool fingerDown;
	public bool IsFingerDown() => fingerDown;
}

public class LegAnimator : MonoBehaviour
{
	public bool startAutomatically;
}

[Serializable]
public class HeadLookSegment
{
	public float effect = 1f;
	public bool useForAiming;
}

public class HeadLookController : MonoBehaviour
{
	public Transform targetTransform;
	public HeadLookSegment[] segments = new HeadLookSegment[0];
}
