/*
 * Places a player camera in one of three ways: over the shoulder in third person, on a head
 * transform in first person, or behind the current weapon's sight in down-sight mode. It also has
 * a ragdoll variant that reads look input itself. Start caches the camera, the root, and the
 * Player and TPSAnimation components, and records the resting field of view. LateUpdate reads the
 * view-switch and down-sight buttons. ThirdLateUpdate does all positioning, and LateUpdate calls
 * it only for a ragdoll camera. Look angles otherwise come from TPSAnimation.x and y. The public
 * statics rotation, direction and downSight are shared by every instance.
 */
using UnityEngine;
using System;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Camera/TPS Camera")]
public class TPSCamera : MonoBehaviour
{
	
	/// <summary>
	/// First-person anchor; the camera is parented to it in first person, and ThirdLateUpdate does
	/// nothing while it is unset.
	/// </summary>
	public Transform fstTarget;
	public float fstDistance = 0.01f;
	/// <summary>
	/// Third-person pivot that the camera follows and raycasts from.
	/// </summary>
	public Transform thdTarget;
	
	/// <summary>
	/// pivotOffset and closeOffset are turned by yaw only, camOffset by the full look rotation;
	/// with equal pivot and close offsets, the shoulder-to-aim-point distance comes from camOffset,
	/// 1.2 by default.
	/// </summary>
	public Vector3 pivotOffset = new Vector3(0.5f, 0.05f, 0f);
	public Vector3 camOffset = new Vector3(0f, 0f, -1.2f);
	public Vector3 closeOffset = new Vector3(0.5f, 0.05f, 0f);
	/// <summary>
	/// Down-sight places the camera this far behind the weapon's sightTarget; sightFOV is also the
	/// zoom field of view.
	/// </summary>
	public float sightDistance = 0.01f;
	public float sightFOV = 45f;
	 
	public bool useKeyboard = true;
	/// <summary>
	/// Per-frame scale for clamped ragdoll look input; Start also copies these, or the touch
	/// speeds, into GameStatus.
	/// </summary>
	public float xSpeed = 4.0f; 
	public float ySpeed = 1.6f;
	
	public Joystick cameraJoystick;
	public float touchXSpeed = 12f;
	public float touchYSpeed = 4.8f;	
	 
	public float yMinLimit = -80; 
	public float yMaxLimit = 80;
	/// <summary>
	/// Clamp range for scrollDistance; scrollMinLimit is also the zoomed distance and
	/// scrollMaxLimit the starting third-person distance.
	/// </summary>
	public float scrollMinLimit = 0.35f;
	public float scrollMaxLimit = 2.4f;
		 
	/// <summary>
	/// Every lerp uses deltaTime times this; at 60 fps that is 0.1 of the remaining gap per frame.
	/// </summary>
	public float smoothSpeed = 6f;

	public bool inertia = true;
	public float maxInertialSpeed = 24f;

	public LayerMask lineOfSightMask = -1;
	/// <summary>
	/// Extra length for both line-of-sight rays, and the gap kept from a hit surface.
	/// </summary>
	public float closerRadius = 0.2f;

	
	public bool startThirdPerson = true;
	public bool zoomWhenAim = false;
	public bool switchViews = true;
	public bool instantSwitching = true;
	
	public bool hideHead = false;
	public Renderer playerMesh;
	public Material[] replaceMat;
	
	[HideInInspector]
	public float distance;
	[HideInInspector]
	public float currentDistance;
	[HideInInspector]
	public float fovMultiplier = 1f;
	[HideInInspector]
	public bool zoom;
	
	/// <summary>
	/// Yaw and pitch in degrees that build rotation.
	/// </summary>
	private float x; 
	private float y;
	
	[System.NonSerialized]
	public static Vector3 direction;
	[System.NonSerialized]
	public static Quaternion rotation;
	[System.NonSerialized]
	public static bool downSight;
	
	private Camera c;
	private Transform t;
	private Transform tr;
	private Transform target;
	
	/// <summary>
	/// Pivot position whose height is smoothed in third person.
	/// </summary>
	private Vector3 smoothTargetPos;
	/// <summary>
	/// Player-chosen third-person distance from the scroll wheel.
	/// </summary>
	private float scrollDistance = 2.4f;
	
	/// <summary>
	/// Resting field of view recorded in Start; the view eases back to it when not zoomed or
	/// down-sighting.
	/// </summary>
	private float currentFOV;
	
	public bool ragdollCamera;
	/// <summary>
	/// Local rotation captured in Start, reapplied each frame in ragdoll first person.
	/// </summary>
	private Quaternion ragdollRot = Quaternion.identity;
	
	/// <summary>
	/// Mesh materials saved in Start so HideHead(false) can restore them.
	/// </summary>
	private Material[] originalMat;
	 
	private Player player;
	private TPSAnimation tpsAnim;
	
	private MonoBehaviour pauseEffect;
	
	public virtual void Start () 
	{
		c = camera;
		t = transform;
		// Player and TPSAnimation are looked up on the root, so the camera has to sit inside the
		// player's hierarchy.
		tr = t.root;
		
		player = tr.GetComponent<Player>();
		tpsAnim = tr.GetComponent<TPSAnimation>();
	
		// A first-person start begins at fstDistance, a third-person start at the farthest scroll
		// distance.
		currentDistance = !startThirdPerson ? fstDistance : scrollMaxLimit;
		
		currentFOV = c.fieldOfView;
		
		if(!ragdollCamera)
		{
			// auto-disable keyboard support on iOS / Android 
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) useKeyboard = false;
			
			// passing this camera's info to the game status
			// used to change this camera's behaviour if the player switches between touch support and non-touch support
			if(GameStatus.gameType != GameType.ThirdPerson)
			{
				// Runs only while gameType is not yet ThirdPerson, so the first non-ragdoll camera
				// to start sets the sensitivities and later ones keep them.
				GameStatus.mouseSensitivityX = !useKeyboard ? touchXSpeed : xSpeed;
				GameStatus.mouseSensitivityY = !useKeyboard ? touchYSpeed : ySpeed;
				GameStatus.gameType = GameType.ThirdPerson;
			}
		}
		else
		{
			// A ragdoll camera clears down-sight and seeds its own yaw and pitch from its current
			// orientation, since it does not read TPSAnimation.
			downSight = false;
			ragdollRot = t.localRotation;
			
			x = t.eulerAngles.y;
			y = t.eulerAngles.x;
		}
		
		// playerMesh must be assigned when hideHead is on.
		if(hideHead) originalMat = playerMesh.sharedMaterials; 

		// make the rigidbody not change rotation
		if(rigidbody) rigidbody.freezeRotation = true;
	}
	
	// 3rd person camera script + optional support for touchscreen devices + optional ragdoll camera support 
	public virtual void LateUpdate()
	{
		// Flipping the view always cancels down-sight.
		if(switchViews && Input.GetButtonDown("Camera"))
		{
			startThirdPerson = !startThirdPerson;
			downSight = false;
		}
		
		// optional down-sight function
		if(Input.GetButtonDown("DownSight") && !ragdollCamera) 
		{
			if(downSight) downSight = false;
			else
			{
				// Down-sight turns on only with an equipped weapon that has a sightTarget, while
				// no animation is busy.
				if(player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.sightTarget != null && !TPSAnimation.busy)
				{
					// When aiming, it also waits for CameraAimTargets.aimed.
					if(!tpsAnim.aim || (tpsAnim.aim && CameraAimTargets.aimed))
					{
						downSight = true;
					}
				}
			}
		}
		
		// this is for fixing errors (camera not found safe) when damaging with a grenade or other area damage with an enemy not in the field of view 
		if(ragdollCamera)ThirdLateUpdate();
	}
	
	public virtual void ThirdLateUpdate() 
	{
		// Nothing moves while the game is paused or time is frozen.
		if(Time.deltaTime == 0 || Time.timeScale == 0) return;
		if(fstTarget == null || thdTarget == null) return;
		
		// zoom factor based on current fov
		fovMultiplier = Mathf.Abs(currentFOV - c.fieldOfView) <= 0.1f ? 1f : c.fieldOfView / currentFOV;
		
		// zoom conditions, first it checks for switching views, then for aim stance, then if game is not busy, then if weapons is not busy, then if down sight is not active, then if ragdoll camera is not active 
		zoom = (startThirdPerson ? zoomWhenAim ? tpsAnim.aim && !TPSAnimation.busy : Input.GetButton("Zoom") : Input.GetButton("Zoom")) && !downSight && !TPSAnimation.busy && !ragdollCamera; 
		
		// fovMultiplier is 1 within 0.1 degrees of the rest FOV, otherwise the ratio: zoomed from
		// 60 to 45 gives 0.75, slowing look input. zoom follows aiming in third person when
		// zoomWhenAim is set, otherwise the Zoom button.
		if(zoom)c.fieldOfView = Mathf.Lerp(c.fieldOfView, sightFOV, Time.deltaTime * smoothSpeed);
			
		// Only the ragdoll camera reads input itself; otherwise the angles are copied from
		// TPSAnimation.
		if(ragdollCamera)
		{
			// movement influenced by the fov zooming system
			x += Mathf.Clamp((!useKeyboard ? 0 : (Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal2"))) + (cameraJoystick == null ? 0 : cameraJoystick.position.x), -1, 1) * fovMultiplier * (GameStatus.gameType != GameType.ThirdPerson ? cameraJoystick == null ? xSpeed : touchXSpeed : GameStatus.mouseSensitivityX);
			// Input is clamped to -1..1, then scaled by fovMultiplier and a speed: GameStatus
			// sensitivity when gameType is ThirdPerson, else the camera's own keyboard or touch
			// speed. For example, 1 × 0.75 × 4 adds 3 degrees of yaw.
			y -= Mathf.Clamp((!useKeyboard ? 0 : (Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical2"))) + (cameraJoystick == null ? 0 : cameraJoystick.position.y), -1, 1) * fovMultiplier * (GameStatus.gameType != GameType.ThirdPerson ? cameraJoystick == null ? ySpeed : touchYSpeed : GameStatus.mouseSensitivityY);
		}
		else
		{
			x = tpsAnim.x;
			y = tpsAnim.y;
		}
		
		rotation = Quaternion.Euler(y, x, 0);
		
		// Yaw-only rotation, so the shoulder offsets do not tilt with pitch.
		Quaternion xRotation = Quaternion.Euler(0, x, 0);
		
		// down sight conditions
		if(downSight)
		{
			target = player.weapons[player.currentWeapon].weapon.sightTarget;
			// Keeps the smoothed pivot current, so leaving down-sight does not ease in from a
			// stale height.
			smoothTargetPos = thdTarget.position;

			// instantSwitching jumps straight to the sight distance instead of easing.
			currentDistance = !instantSwitching ? Mathf.Lerp(currentDistance, sightDistance, Time.deltaTime * smoothSpeed) : sightDistance;
			
			// Until the view is within 5 degrees of sightFOV and 0.01 of sightDistance, the FOV
			// keeps easing; after the weapon reports inScope the ease is skipped, so scopeFOV is
			// not pulled back.
			if(Mathf.Abs(c.fieldOfView - sightFOV) >= 5f || Mathf.Abs(currentDistance - sightDistance) >= 0.01f)
			{
				if(!player.weapons[player.currentWeapon].weapon.inScope) c.fieldOfView = Mathf.Lerp(c.fieldOfView, sightFOV, Time.deltaTime * smoothSpeed);
			}
			else
			{
				if(player.weapons[player.currentWeapon].weapon.scopeTexture != null)
				{
					// Once settled, a weapon with a scope texture switches to its scopeFOV and
					// ShowOptics is broadcast through the player hierarchy.
					c.fieldOfView = player.weapons[player.currentWeapon].weapon.scopeFOV;
					tr.BroadcastMessage("ShowOptics");
				}
				
				if(hideHead) HideHead(true);
			}
												
			t.rotation = rotation;
			// direction is the backward vector of the look rotation, so the camera sits behind the
			// sight.
			direction = rotation * -Vector3.forward;
		
			t.position = target.position + (direction * currentDistance); 
		}
		else
		{
			if(!startThirdPerson)
			{
				// In first person the camera rides the head transform.
				t.parent = fstTarget;
				target = fstTarget;

				smoothTargetPos = thdTarget.position;
				
				// With eased switching the head stays visible until the camera is within 0.01 of
				// fstDistance.
				if(hideHead && (Mathf.Abs(currentDistance - fstDistance) < 0.01f)) HideHead(true);
				
				if(!ragdollCamera)
				{
					// When idle the free look rotation applies; while busy the view follows the
					// head so animations move it.
					if(!TPSAnimation.busy)
					{
						t.rotation = rotation; 
						direction = rotation * -Vector3.forward;
					}
					else
					{
						t.rotation = target.rotation;
						// The look pitch is added to the head's pitch: head at 10 and y of -20
						// gives -10.
						float xrot = t.rotation.eulerAngles.x + y;   
						t.rotation = Quaternion.Euler(xrot, t.rotation.eulerAngles.y, t.rotation.eulerAngles.z);
						
						direction = t.rotation * -Vector3.forward;	
					}
					
					currentDistance = !instantSwitching ? Mathf.Lerp(currentDistance, fstDistance, Time.deltaTime * smoothSpeed) : fstDistance;
				}
				else
				{
					// The ragdoll keeps the captured local rotation, so the view moves rigidly
					// with the falling body.
					t.localRotation = ragdollRot;
					direction = t.rotation * -Vector3.forward;
					
					currentDistance = fstDistance;
				}
				
				t.position = target.position + (direction * currentDistance);
			}
			else if(startThirdPerson)
			{
				// In third person the camera is reparented to the player root.
				t.parent = tr;

				t.rotation = rotation;
				
				// Only height is smoothed; x and z snap to the pivot, which softens jumps and
				// crouches without horizontal lag.
				smoothTargetPos = Vector3.Lerp(smoothTargetPos, thdTarget.position, Time.deltaTime * smoothSpeed);
				smoothTargetPos.x = thdTarget.position.x;
				smoothTargetPos.z = thdTarget.position.z;
				
				// Aim point: smoothed pivot plus yawed shoulder offset plus camOffset along the
				// view.
				Vector3 mainTarget = 
					smoothTargetPos
						+ (xRotation * pivotOffset)
						+ (rotation * camOffset);
				
				// Shoulder point that the camera slides out from.
				Vector3 closerTarget = 
					thdTarget.position
						+ (xRotation * closeOffset);
				
					
				// check for something between the player and the camera 
				RaycastHit hit = new RaycastHit();

        		float rayDist = Vector3.Distance (closerTarget, thdTarget.position);

			    // closeOffset must be non-zero, since rayDist is the divisor that normalizes this
			    // direction.
			    Vector3 dirToCam = (closerTarget - thdTarget.position) / rayDist;

				// If geometry lies between pivot and shoulder, the shoulder point moves to 0.1 off
				// the hit surface.
				if (Physics.Raycast(thdTarget.position, dirToCam, out hit, rayDist + closerRadius, lineOfSightMask.value))
				{
					closerTarget = hit.point + hit.normal * 0.1f;
				}
				
				Debug.DrawLine(thdTarget.position, closerTarget, Color.white);
				// ---- checking complete ---- //
				
				distance = Vector3.Distance(mainTarget, closerTarget);
				
				// calculate current distance and clamp to the minimal & maximum values
				if(zoom) currentDistance = !zoomWhenAim ? scrollMinLimit : Mathf.Lerp(currentDistance, scrollMinLimit, Time.deltaTime * smoothSpeed);
				else
				{
					// The wheel sets scrollDistance only when it does not select weapons. An axis
					// of 0.1 times 6 brings the camera 0.6 closer, clamped to 0.35–2.4.
					if(!GameStatus.scrollSelectsWeapons) // im using the scroll for zooming in and out
					{
						scrollDistance -= Input.GetAxis("Mouse ScrollWheel") * smoothSpeed;
						scrollDistance = Mathf.Clamp(scrollDistance, scrollMinLimit, scrollMaxLimit);
						currentDistance = Mathf.Lerp(currentDistance, scrollDistance, Time.deltaTime * smoothSpeed);
					}
					else if(GameStatus.scrollSelectsWeapons) // the scroll selects weapons, follow the computed distance	
					{
						// Otherwise the camera eases toward the computed shoulder-to-aim-point
						// distance.
						currentDistance = Mathf.Lerp(currentDistance, distance, Time.deltaTime * smoothSpeed);
					}
				}
				
				RaycastHit h = new RaycastHit();
			
				// Unit direction from the shoulder toward the aim point; the camera slides along
				// it.
				direction = (mainTarget - closerTarget) / distance;

				// The ray length matches the distance being sought: scrollMinLimit when zoomed,
				// distance when the wheel selects weapons, otherwise scrollDistance, each plus
				// closerRadius.
				if(Physics.Raycast(closerTarget, direction, out h, (!zoom ? GameStatus.scrollSelectsWeapons ? distance : scrollDistance : scrollMinLimit) + closerRadius, lineOfSightMask.value))
				{
					// Subtracting closerRadius keeps the camera that far in front of the hit wall;
					// a hit nearer than closerRadius leaves it at the pivot.
					currentDistance = Mathf.Max(0, h.distance - closerRadius);
				}

			
				// currentDistance can exceed distance, so the camera may sit beyond the aim point
				// along the same line.
				t.position = closerTarget + (direction * currentDistance);
				
				// Third person always shows the head.
				if(hideHead) HideHead(false);
			}
		}
		
		// Outside down-sight, a weapon still inScope gets HideOptics, and the view eases back to
		// the resting FOV unless zoomed.
		if(!downSight && !ragdollCamera)
		{		
			if(player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.inScope) tr.BroadcastMessage("HideOptics", SendMessageOptions.DontRequireReceiver);
			
			if(!zoom) c.fieldOfView = Mathf.Lerp(c.fieldOfView, currentFOV, Time.deltaTime * smoothSpeed);
		}
	}
	
	// optional functions
	public virtual void DownSight()
	{
		// Same toggle and conditions as the DownSight button in LateUpdate, callable without
		// input.
		if(!ragdollCamera)
		{
			if(downSight) downSight = false;
			else
			{
				if(player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.sightTarget != null && !TPSAnimation.busy)
				{
					if(!tpsAnim.aim || (tpsAnim.aim && CameraAimTargets.aimed))
					{
						downSight = true;
					}
				}
			}
		}
	}	
	
	/// <summary>
	/// Same as the Camera button and honours switchViews.
	/// </summary>
	public virtual void SwitchCamera()
	{
		if(!switchViews) return;
		
		startThirdPerson = !startThirdPerson;
		downSight = false;
	}
	
	/// <summary>
	/// Sets the view directly, even when switchViews is off.
	/// </summary>
	public virtual void SwitchView(bool thirdPerson)
	{
		startThirdPerson = thirdPerson;
		downSight = false;
	}
	
	/// <summary>
	/// Swaps the whole material array; originalMat is saved only when hideHead was on at Start.
	/// </summary>
	public virtual void HideHead(bool hide)
	{
		 playerMesh.sharedMaterials = !hide ? originalMat : replaceMat;
	}
	
	/// <summary>
	/// Unity calls OnEnable before Start, so thdTarget must already be assigned.
	/// </summary>
	public virtual void OnEnable()
	{
		// Resets the smoothed pivot so the camera does not ease in from where it was when
		// disabled.
		smoothTargetPos = thdTarget.position;
		
		// Turns off the component named by GameStatus.pauseEffect on this object, if present.
		pauseEffect = GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
		if(pauseEffect != null) pauseEffect.enabled = false;
	}
}
