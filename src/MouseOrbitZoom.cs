/*
 * Orbits a camera around every object tagged inCameraTag. Each LateUpdate it averages their
 * positions and measures their on-screen spread to pick a distance. It eases toward that distance
 * and orbits the centre using mouse, keyboard or joystick input. Start takes the starting angles
 * from the current rotation.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit and Zoom")]
public class MouseOrbitZoom : MonoBehaviour
{

	public string inCameraTag = "InCamera";
	public float smoothTime = 0.8f;
	public float maxDistance = 50.0f;
	public float minDistance = 0.0f;
	public bool useKeyboard = true;
	public float xSpeed = 4.0f;
	public float ySpeed = 1.6f;
	public Joystick cameraJoystick;
	public float touchXSpeed = 4.0f;
	public float touchYSpeed = 1.6f;
	public float yMinLimit = 0;
	public float yMaxLimit = 80;

	/// <summary>
	/// The starting orbit distance. Later distances are scaled from the current one.
	/// </summary>
	float distance = 10.0f;
	float targetDistance = 10.0f;
	float distanceVelocity = 0.0f;
	GameObject[] targets;
	float x = 0.0f;
	float y = 0.0f;

    public virtual void Start ()
	{
	    var angles = transform.eulerAngles;
	    x = angles.y;
	    y = angles.x;
	
	    // Make the rigid body not change rotation
		if (rigidbody) rigidbody.freezeRotation = true;
		
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) useKeyboard = false;
        // Sensitivities are written only when switching from another mode into Undefined.
        if (GameStatus.gameType != GameType.Undefined)
        {
            GameStatus.mouseSensitivityX = !useKeyboard ? touchXSpeed : xSpeed;
            GameStatus.mouseSensitivityY = !useKeyboard ? touchYSpeed : ySpeed;
            GameStatus.gameType = GameType.Undefined;
        }
	}
	
    public virtual void LateUpdate ()
	{
		// Searched every frame, so objects that gain or lose the tag take effect at once. With no
		// tagged object the camera stays where it is.
		targets = GameObject.FindGameObjectsWithTag(inCameraTag);

		// If no target,exit.
		if (targets.Length == 0) return;
		
		var center = new Vector3(0,0,0);
		for (var i = 0; i < targets.Length; i++) {
			center.x = center.x + targets [i].transform.position.x;
			center.y = center.y + targets [i].transform.position.y;
			center.z = center.z + targets [i].transform.position.z;
		}
		center.x = center.x / targets.Length;
		center.y = center.y / targets.Length;
		center.z = center.z / targets.Length;

		// find the smallest rectangle that holds all target positions on the screen.
		var smallest = new Vector2 (camera.pixelWidth, camera.pixelHeight);
		var biggest = new Vector2 (0, 0);
		for (var i = 0; i < targets.Length; i++) {
			var bound = camera.WorldToScreenPoint (targets [i].transform.position);
		
			if (bound.x < smallest.x){ smallest.x = bound.x;}
			if (bound.x > biggest.x) biggest.x = bound.x;
			if (bound.y < smallest.y) smallest.y = bound.y;
			if (bound.y > biggest.y) biggest.y = bound.y;
		}
		// Pads the box by 20% of the screen on every side.
		biggest.x = biggest.x + camera.pixelWidth * 0.2f;
		smallest.x = smallest.x - camera.pixelWidth * 0.2f;
		biggest.y = biggest.y + camera.pixelHeight * 0.2f;
		smallest.y = smallest.y - camera.pixelHeight * 0.2f;
		
		// calculate the change we have to apply
		var changeX = (biggest.x - smallest.x) / camera.pixelWidth;
		var changeY = (biggest.y - smallest.y) / camera.pixelHeight;

		// Scales the current distance, so over many frames the padded box settles at the screen
		// size. The result is kept within minDistance..maxDistance.
		targetDistance = distance * Mathf.Max(changeX, changeY);
		targetDistance = Mathf.Clamp(targetDistance, minDistance, maxDistance);

		// pan
		distance = Mathf.SmoothDamp(distance, targetDistance, ref distanceVelocity, smoothTime);
		
		// Rotation changes only while space is held or when a joystick is assigned.
		if (Input.GetKey("space") || cameraJoystick != null) {
			x += Mathf.Clamp((!useKeyboard ? 0 : Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal2")) + (cameraJoystick != null ? cameraJoystick.position.x : 0), -1, 1) * GameStatus.mouseSensitivityX;
			y -= Mathf.Clamp((!useKeyboard ? 0 : Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical2")) + (cameraJoystick != null ? cameraJoystick.position.y : 0), -1, 1) * GameStatus.mouseSensitivityY;

			y = ClampAngle(y, yMinLimit, yMaxLimit);
		}

		// calculate rotation and position
		var rotation = Quaternion.Euler(y, x, 0);
		// Places the camera distance units behind the centre, along the rotation's forward
		// direction.
		var position = rotation * new Vector3(0.0f, 0.0f, -distance) + center;
		
		transform.rotation = rotation;
		transform.position = position;
	}

	/// <summary>
	/// Wraps once, then clamps. Example: 370 gives 10, which then lands in 0..80.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max) {
		if (angle < -360) angle += 360;
		if (angle > 360) angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
