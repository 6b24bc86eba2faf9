/*
 * Drives a first-person camera. Update turns look input into yaw x and pitch y, smooths them into
 * inertialX and inertialY, turns the root player toward the yaw, applies head bob and then sets
 * the camera rotation. ThirdLateUpdate uses the downSight flag that Update computed. It eases
 * downSightObject toward the current weapon's sight target, narrows the field of view and
 * broadcasts ShowOptics or HideOptics to the root. The static fields downSight, downSightToggled
 * and fovMultiplier are shared with other code.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Camera/FPS Camera")]
public class FPSCamera : MonoBehaviour
{

    private Camera c;
    private Transform t;
    private Transform tr;
    private CharacterController controller;
    private CharacterMotor cm;
    private Player player;
    private FPSAnimation fpsAnim;

    /// <summary>
    /// Base field of view read in Start. Zoom and aiming ease back to it, and fovMultiplier is
    /// measured against it.
    /// </summary>
    private float currentFOV;
    private float time;
    /// <summary>
    /// Rest pose of headBobObject. Bob offsets are built around it, and the object eases back to it
    /// when the player stops.
    /// </summary>
    private Vector3 initialLocalPos;
    private Quaternion initialLocalRot;
    /// <summary>
    /// Camera local position at Start. It is restored whenever the player is not aiming.
    /// </summary>
    private Vector3 originalPosition;
    private Vector3 curDownSightObjPos;
    /// <summary>
    /// The parent's position in camera space. It is added when the camera is snapped to a scope
    /// while shooting.
    /// </summary>
    private Vector3 camToParentDiff;
    public bool useKeyboard = true;
    public float xSpeed = 4.0f;
    public float ySpeed = 1.6f;
    public Joystick cameraJoystick;
    public float touchXSpeed = 12.0f;
    public float touchYSpeed = 4.8f;
    public float yMinLimit = -60;
    public float yMaxLimit = 60;
    public bool invertY = true;
    public float zoomFOV = 40.0f;
    public float smoothSpeed = 6.0f;
    public bool inertia = true;
    public float maxInertialSpeed = 24.0f;
    public Transform downSightObject;
    public float downSightSpeed = 0.06f;
    public float downSightStiffness = 0.04f;
    public bool headBobEnabled = true;
    public Transform headBobObject;
    public Vector3 headBobDistance = new Vector3(0.1f, -0.05f, 0.05f);
    public Vector3 headBobRotation = new Vector3(0.5f, 0.25f, 0.25f);
    [HideInInspector]
    public float x = 0.0f;
    [HideInInspector]
    public float y = 0.0f;
    [HideInInspector]
    public float inertialX = 0.0f;
    [HideInInspector]
    public float inertialY = 0.0f;
    [HideInInspector]
    public float headBobSpeed = 5f;
    [System.NonSerialized]
    public static bool downSight = false;
    [System.NonSerialized]
    public static bool downSightToggled;
    [System.NonSerialized]
    public static float fovMultiplier = 1.0f;
    private MonoBehaviour pauseEffect;
    /// <summary>
    /// Velocity reference shared by every SmoothDamp move of downSightObject.
    /// </summary>
    private Vector3 downSightDump = Vector3.zero;

    public virtual void Start()
    {
        c = gameObject.camera;
        t = transform;
        tr = t.root;

        // Defaults to the camera itself before its rest pose is recorded below.
        if (headBobObject == null) headBobObject = t;

        controller = tr.GetComponent<CharacterController>();
        cm = tr.GetComponent<CharacterMotor>();
        player = tr.GetComponentInChildren<Player>();
        fpsAnim = tr.GetComponentInChildren<FPSAnimation>();
        
        currentFOV = c.fieldOfView;
        
        initialLocalPos = headBobObject.localPosition;
        initialLocalRot = headBobObject.localRotation;
        
        originalPosition = t.localPosition;
        // Requires downSightObject to be assigned and the camera to have a parent.
        curDownSightObjPos = downSightObject.localPosition;
        camToParentDiff = t.InverseTransformPoint(t.parent.position);
        
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) useKeyboard = false;
        // Sensitivities are written only when switching into first-person mode, so values already
        // set for this mode are kept.
        if (GameStatus.gameType != GameType.FirstPerson)
        {
            GameStatus.mouseSensitivityX = !useKeyboard ? touchXSpeed : xSpeed;
            GameStatus.mouseSensitivityY = !useKeyboard ? touchYSpeed : ySpeed;
            GameStatus.gameType = GameType.FirstPerson;
        }
    }

    public virtual void Update()
    {	
        // While paused, skipping keeps the smoothing and bob from stalling or dividing by nothing.
        if (Time.deltaTime == 0 || Time.timeScale == 0) return;

        // A difference within 0.1 degrees counts as unzoomed, giving a multiplier of exactly 1.
        fovMultiplier = Mathf.Abs(currentFOV - c.fieldOfView) <= 0.1f ? 1.0f : c.fieldOfView / currentFOV;
        if (Input.GetButton("Zoom") && !downSight) c.fieldOfView = Mathf.Lerp(c.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);
        
        // Fire2 counts only with keyboard input; the downSightToggled flag works either way. It
        // also needs a weapon with a sight target, no busy animation and, when aiming is animated,
        // an acquired aim target.
        downSight = (useKeyboard && Input.GetButton("Fire2") || downSightToggled) && player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.sightTarget != null && !FPSAnimation.busy && (!fpsAnim.aim || (fpsAnim.aim && CameraAimTargets.aimed)) ? true : false;

        // Combined input is clamped to -1..1 per frame, so one frame turns at most fovMultiplier ×
        // sensitivity. Example: with sensitivity 4 and no zoom, that is 4 degrees. On touch
        // platforms only the joystick counts.
        x += Mathf.Clamp((!useKeyboard ? 0 : Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal2")) + (cameraJoystick != null ? cameraJoystick.position.x : 0), -1, 1) * fovMultiplier * GameStatus.mouseSensitivityX;
        y += Mathf.Clamp((!useKeyboard ? 0 : Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical2")) + (cameraJoystick != null ? cameraJoystick.position.y : 0), -1, 1) * fovMultiplier * GameStatus.mouseSensitivityY * (!invertY ? 1 : -1);
        // With the defaults, pitch stays within -60..60 degrees.
        y = ClampAngle(y, yMinLimit, yMaxLimit);
        
        // Inertia
        if (inertia) {
			// Shooting cuts the catch-up rate to a fifth. Pitch is scaled by sensitivityX /
			// sensitivityY so both axes settle together; with 4 and 1.6, pitch follows 2.5 times
			// faster.
			inertialX = Mathf.LerpAngle(inertialX, x, !fpsAnim.shoot ? Time.deltaTime * maxInertialSpeed : Time.deltaTime * maxInertialSpeed * 0.2f);
			inertialY = Mathf.LerpAngle(inertialY, y, !fpsAnim.shoot ? Time.deltaTime * maxInertialSpeed * GameStatus.mouseSensitivityX / GameStatus.mouseSensitivityY : Time.deltaTime * maxInertialSpeed * 0.2f);
        } else {
        	// Without inertia the angles snap straight to x and y, except while shooting.
        	inertialX = !fpsAnim.shoot ? x : Mathf.LerpAngle(inertialX, x, Time.deltaTime * maxInertialSpeed * 0.2f);
			inertialY = !fpsAnim.shoot ? y : Mathf.LerpAngle(inertialY, y, Time.deltaTime * maxInertialSpeed * 0.2f);
        }
        
        // Player body rotation
        if (!fpsAnim.moved) {
	        // The body only turns toward the yaw while fpsAnim.moved is false. It turns a third as
	        // fast while aiming (0.25 against 0.75).
	        float yRot = Mathf.LerpAngle(tr.localRotation.eulerAngles.y, x, !fpsAnim.aim ? Time.deltaTime * maxInertialSpeed * 0.75f : Time.deltaTime * maxInertialSpeed * 0.25f);
    	    tr.localRotation = Quaternion.Euler(tr.localRotation.eulerAngles.x, yRot, tr.localRotation.eulerAngles.z);
		}
        
        //Head bob
		if (headBobEnabled) {
			// When the bobbing object is the player object, its rest height follows the height
			// that the animation reports.
			if (headBobObject == fpsAnim.playerObject) initialLocalPos.y = fpsAnim.playerObjectPos;
			// Bob runs only when grounded and moving faster than 0.6. Otherwise the else branch
			// eases back to the rest pose.
			if (!(controller.velocity.magnitude <= 0.6f) && fpsAnim.grounded)
			{
				time += Time.deltaTime;
				// Scales the bob from 0 to 1 by movement input, using the vertical input on
				// ladders. Example: direction (0.3, 0, 0.4) gives 0.7, which is 70% of the full
				// amplitude.
				float speedMul = Mathf.Min(1, cm.ladderClimbing ? Mathf.Abs(fpsAnim.directionVector.y) : Mathf.Abs(fpsAnim.directionVector.x) + Mathf.Abs(fpsAnim.directionVector.z));       
				float multPosX = Mathf.Sin(Time.time * headBobSpeed + Mathf.PI / 2);
				// Vertical and forward bob run at twice the side-to-side frequency.
				float multPosY = Mathf.Sin(Time.time * 2 * headBobSpeed);

				float multRotX = Mathf.Sin(Time.time * 2 * headBobSpeed + Mathf.PI / 2);
				float multRotY = Mathf.Sin(Time.time * headBobSpeed);

				float xPosA = initialLocalPos.x + headBobDistance.x * multPosX;
				// Same as initial + headBobDistance.x × multPosX × speedMul. Each axis is written
				// separately so the other components are kept.
				float xPosB = initialLocalPos.x * (1 - speedMul) + xPosA * speedMul;
				headBobObject.localPosition = new Vector3(xPosB, headBobObject.localPosition.y, headBobObject.localPosition.z);

				float yPosA = initialLocalPos.y + headBobDistance.y * multPosY;
				float yPosB = initialLocalPos.y * (1 - speedMul) + yPosA * speedMul;
				headBobObject.localPosition = new Vector3(headBobObject.localPosition.x, yPosB, headBobObject.localPosition.z);

				float zPosA = initialLocalPos.z + headBobDistance.z * multPosY;
				float zPosB = initialLocalPos.z * (1 - speedMul) + zPosA * speedMul;
				headBobObject.localPosition = new Vector3(headBobObject.localPosition.x, headBobObject.localPosition.y, zPosB);

				// Rotation bob works on Euler degrees offset from the rest rotation. Pitch uses
				// the doubled frequency; yaw and roll share the single one.
				float xA = initialLocalRot.eulerAngles.x + headBobRotation.x * multRotX;
				float xB = initialLocalRot.eulerAngles.x * (1 - speedMul) + xA * speedMul;
				Quaternion quatX = headBobObject.localRotation;
				Vector3 eulerX = quatX.eulerAngles;
				eulerX.x = xB;
				quatX.eulerAngles = eulerX;
				headBobObject.localRotation = quatX;

				float yA = initialLocalRot.eulerAngles.y + headBobRotation.y * multRotY;
				float yB = initialLocalRot.eulerAngles.y * (1 - speedMul) + yA * speedMul;
				Quaternion quatY = headBobObject.localRotation;
				Vector3 eulerY = quatY.eulerAngles;
				eulerY.y = yB;
				quatY.eulerAngles = eulerY;
				headBobObject.localRotation = quatY;

				float zA = initialLocalRot.eulerAngles.z + headBobRotation.z * multRotY;
				float zB = initialLocalRot.eulerAngles.z * (1 - speedMul) + zA * speedMul;
				Quaternion quatZ = headBobObject.localRotation;
				Vector3 eulerZ = quatZ.eulerAngles;
				eulerZ.z = zB;
				quatZ.eulerAngles = eulerZ;
				headBobObject.localRotation = quatZ;

			}
			else
			{
				time = 0;
				// Eases back at a rate of 6 per second rather than snapping.
				headBobObject.localPosition = Vector3.Lerp(headBobObject.localPosition, initialLocalPos, Time.deltaTime * 6.0f);
				headBobObject.localRotation = Quaternion.Lerp(headBobObject.localRotation, initialLocalRot, Time.deltaTime * 6.0f);
			}
		}
		
		// Bob rotation is added on top of the smoothed look angles, and the bob z becomes camera
		// roll. A camera that bobs itself holds the look in its own rotation, so its rest
		// rotation is added instead.
		Vector3 bobAngles = (headBobObject != t ? headBobObject.localRotation : initialLocalRot).eulerAngles;
		t.rotation = Quaternion.Euler(inertialY + bobAngles.x, inertialX + bobAngles.y, bobAngles.z);
    }

    public virtual void ThirdLateUpdate()
    {
        if (downSight)
        {
            Transform sightTarget = player.weapons[player.currentWeapon].weapon.sightTarget;
            // Measures downSightObject's position from both the camera and the sight target. The
            // resulting pos is the local position it eases toward so that the sight lines up.
            Vector3 localPosCam = t.InverseTransformPoint(downSightObject.position);
			Vector3 localPosSight = sightTarget.InverseTransformPoint(downSightObject.position);
			Vector3 pos = downSightObject.localPosition - localPosCam + localPosSight;
			
			// Within 1 degree of zoomFOV the sight is treated as settled and moves with the
			// stiffer time. A weapon with a scope texture then switches to scopeFOV and broadcasts
			// ShowOptics.
			if (Mathf.Abs(c.fieldOfView - zoomFOV) < 1.0f) 
			{
				downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, pos, ref downSightDump, downSightStiffness);
				if (player.weapons[player.currentWeapon].weapon.scopeTexture != null)
				{
    				c.fieldOfView = player.weapons[player.currentWeapon].weapon.scopeFOV;
					tr.BroadcastMessage("ShowOptics");
				}
			}
			else
			{
				// For a scoped weapon that is shooting, the camera jumps to the sight target's
				// position and rotation each frame. Otherwise it eases back at a rate of 12.
				if (player.weapons[player.currentWeapon].weapon.inScope) 
				{
					downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, pos, ref downSightDump, downSightStiffness);
					if (fpsAnim.shoot)
					{
						Vector3 localPosParent = t.parent.InverseTransformPoint(sightTarget.position);
						t.localPosition -= localPosParent + camToParentDiff;
						t.rotation = sightTarget.rotation;
					}
					else t.localPosition = Vector3.Lerp(t.localPosition, originalPosition, Time.deltaTime * 12.0f);
				}
				else 
				{
					// Still moving in: the sight uses the slower downSightSpeed while the field of
					// view keeps narrowing.
					downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, pos, ref downSightDump, downSightSpeed);
					c.fieldOfView = Mathf.Lerp(c.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);
				}			
			}
        }
        else
        {
            downSightObject.localPosition = Vector3.SmoothDamp(downSightObject.localPosition, curDownSightObjPos, ref downSightDump, downSightSpeed);
            t.localPosition = originalPosition;
            if (player.weapons[player.currentWeapon].weapon != null  && player.weapons[player.currentWeapon].weapon.inScope) tr.BroadcastMessage("HideOptics", SendMessageOptions.DontRequireReceiver);
            if (!Input.GetButton("Zoom")) c.fieldOfView = Mathf.Lerp(c.fieldOfView, currentFOV, Time.deltaTime * smoothSpeed);
        }
    }

    public virtual void DownSight()
    {
        // The flag is static, so toggling affects every instance and stays set until toggled
        // again.
        downSightToggled = !downSightToggled;
    }

    public static float ClampAngle(float angle, float min, float max)
    {
        // Wraps just once before clamping. Example: 370 becomes 10 and -400 becomes -40.
        if (angle < -360) angle += 360;
        if (angle > 360) angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

    public virtual void OnEnable()
    {
      // Looks up the pause effect by the type name stored in GameStatus and disables it if this
      // camera has one.
      pauseEffect = GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
      if (pauseEffect != null) pauseEffect.enabled = false;
    }
}
