/*
 * Drives a top-down radar view that follows the player and draws icons for nearby friends, enemies
 * and a target, plus an optional route line. Start caches the player, its camera and optional
 * NavMeshAgent, records the radar camera's children's base scales and schedules Find to run
 * repeatedly. Update shows or hides the radar camera, rescales it, follows and rotates it with the
 * player, and picks the floor texture. On a throttled interval it also refreshes the route line.
 * Find turns tagged objects into screen positions that OnGUI then draws, and LateUpdate turns and
 * fades the off-radar arrow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Floors
{
	public float floorHeight;
	public Texture floorTexture;
}

[AddComponentMenu("Shooter Engine/GUI/Radar")]
[Serializable]
public class Radar : MonoBehaviour
{
	public PathType routePathfinding;
	public float repathInterval;
	public Texture2D friendsTexture;
	public Texture2D enemiesTexture;
	public Transform target;
	public Texture2D targetTexture;
	public float effectiveArea;
	public float updateInterval;
	public Transform radarCamera;
	public Transform arrow;
	public Material mapMaterial;
	public Floors[] floors;
	[NonSerialized]
	public static float radarScale = 1f;
	private Transform t;
	private Transform playerObject;
	private Transform playerCamera;
	private Player player;
	private Camera radarCam;
	private NavMeshAgent agent;
	private LineRenderer lr;
	private Transform origin;
	private List<Vector3> friendPositions;
	private List<Vector3> enemyPositions;
	private float cameraSize;
	private Vector3[] objectScales;
	private Material mat;
	private float alpha;
	private int currFloor;
	private float repathTimer;

	public Radar()
	{
		routePathfinding = PathType.None;
		repathInterval = 1f;
		effectiveArea = 0.75f;
		updateInterval = 0.5f;
		friendPositions = new List<Vector3>();
		enemyPositions = new List<Vector3>();
		alpha = 1f;
		// Starting below zero lets the first Update that has a target repath at once.
		repathTimer = -1f;
	}

	public virtual void Start()
	{
		t = transform;
		playerObject = LevelStatus.playerObject.transform;
		player = LevelStatus.player;
		playerCamera = (player.fpsCam == null) ? player.tpsCam.transform : player.fpsCam.transform;
		radarCam = radarCamera.GetComponent<Camera>();
		agent = player.GetComponent<NavMeshAgent>();
		if (agent != null)
		{
			// The agent is only used to compute a path, so it must not move or turn the player
			// itself.
			agent.updatePosition = false;
			agent.updateRotation = false;
			agent.ResetPath();
		}
		if (routePathfinding != PathType.None)
		{
			lr = gameObject.GetComponentInChildren<LineRenderer>();
			origin = lr.transform;
		}
		cameraSize = radarCam.orthographicSize;
		// The base scales are stored once so each frame scales the originals instead of
		// compounding the previous frame's result.
		objectScales = new Vector3[radarCamera.childCount];
		for (int index = 0; index < objectScales.Length; index++)
		{
			objectScales[index] = radarCamera.GetChild(index).localScale;
		}
		if (arrow != null)
		{
			mat = arrow.renderer.material;
		}
		// The first Find runs after 1 second, then once every updateInterval, so icon positions
		// can lag by up to that interval.
		InvokeRepeating("Find", 1f, updateInterval);
	}

	public virtual void Update()
	{
		if (!GameStatus.showRadar || Time.timeScale == 0 || ((!player.isDead && !playerCamera.gameObject.activeInHierarchy) || (player.isDead && player.playerHealth.deathHidesGUI) || GameStatus.fade))
		{
			radarCam.enabled = false;
		}
		else
		{
			radarCam.enabled = true;
			radarCam.orthographicSize = cameraSize * radarScale;
			int index = 0;
			for (; index < objectScales.Length; index++)
			{
				radarCamera.GetChild(index).localScale = objectScales[index] * radarScale;
			}
			if (!player.isDead)
			{
				// Only x and z follow the player, so the radar keeps its own height; after death
				// it stays where it last was.
				Vector3 position = t.position;
				position.x = playerObject.position.x;
				position.z = playerObject.position.z;
				t.position = position;
			}
			radarCamera.rotation = Quaternion.Euler(90f, playerCamera.eulerAngles.y, 0f);
			// The chosen floor is the last array entry whose floorHeight is below the player; with
			// heights 0 and 5, y 6 gives floor 1. If none is below, currFloor keeps its previous
			// value.
			if (floors.Length > 1)
			{
				index = 0;
				while (index < floors.Length)
				{
					if (playerObject.position.y > floors[index].floorHeight)
					{
						currFloor = index;
					}
					index++;
				}
				mapMaterial.mainTexture = floors[currFloor].floorTexture;
			}
			// Route updates run at most once per repathInterval.
			if ((target != null) && Time.time > repathTimer)
			{
				if (routePathfinding == PathType.Internal)
				{
					if (agent.hasPath && !agent.pathPending && agent.path.corners.Length > 1)
					{
						lr.enabled = true;
						lr.SetVertexCount(agent.path.corners.Length);
						index = 0;
						while (index < agent.path.corners.Length)
						{
							Vector3 corner = agent.path.corners[index];
							// Corners are flattened to the line origin's height so the route lies
							// in one plane.
							corner.y = origin.position.y;
							lr.SetPosition(index, corner);
							index++;
						}
						// When the direction to the steering point differs from the onward
						// direction to the target by over 45 degrees, the path is cleared and the
						// following SetDestination computes a new one.
						if (Vector3.Angle(agent.steeringTarget - playerObject.root.position, target.position - agent.steeringTarget) > 45f)
						{
							agent.ResetPath();
						}
					}
					else
					{
						lr.enabled = false;
					}
					agent.SetDestination(target.position);
				}
				else if (routePathfinding == PathType.AStar)
				{
					if (player.path != null && player.path.Length > 1)
					{
						lr.enabled = true;
						lr.SetVertexCount(player.path.Length);
						index = 0;
						while (index < player.path.Length)
						{
							Vector3 corner = player.path[index];
							corner.y = origin.position.y;
							lr.SetPosition(index, corner);
							index++;
						}
					}
					else
					{
						lr.enabled = false;
					}
					// The route is computed elsewhere by whatever answers TargetPosition; no
					// receiver is not an error.
					player.SendMessage("TargetPosition", target.position, SendMessageOptions.DontRequireReceiver);
				}
				repathTimer = Time.time + repathInterval;
			}
			else if (target == null && lr != null)
			{
				lr.enabled = false;
			}
		}
	}

	public virtual void LateUpdate()
	{
		if (radarCam.enabled && (arrow != null))
		{
			arrow.gameObject.SetActive((target != null) ? true : false);
		}
		if (radarCam.enabled && arrow != null && target != null)
		{
			// Turns the arrow so its back axis points horizontally toward the target.
			arrow.rotation = Quaternion.FromToRotation(-Vector3.forward, (new Vector3(target.position.x, arrow.position.y, target.position.z) - arrow.position).normalized);
			Vector3 targetPosition = target.position;
			targetPosition.y = playerObject.position.y;
			// Inside radar range the arrow fades out, otherwise in; with alpha 1 and a 0.02 s
			// frame, alpha becomes 0.96.
			if (Vector3.Distance(targetPosition, playerObject.position) < radarCam.orthographicSize * effectiveArea)
			{
				alpha = Mathf.Lerp(alpha, 0f, Time.deltaTime * 2f);
			}
			else
			{
				alpha = Mathf.Lerp(alpha, 1f, Time.deltaTime * 2f);
			}
			Color color = mat.color;
			color.a = Mathf.Clamp(alpha, 0f, 1f);
			mat.color = color;
		}
	}

	public virtual void OnGUI()
	{
		if (radarCam.enabled)
		{
			foreach (Vector3 position in friendPositions)
			{
				// GUI coordinates run top-down, so the screen y is flipped and each icon is
				// centred on its point.
				GUI.DrawTexture(new Rect(position.x - friendsTexture.width * 0.5f, Screen.height - position.y - friendsTexture.height * 0.5f, friendsTexture.width, friendsTexture.height), friendsTexture);
			}
			foreach (Vector3 position in enemyPositions)
			{
				GUI.DrawTexture(new Rect(position.x - enemiesTexture.width * 0.5f, Screen.height - position.y - enemiesTexture.height * 0.5f, enemiesTexture.width, enemiesTexture.height), enemiesTexture);
			}
			// Unlike the arrow check, this distance includes height difference.
			if ((targetTexture != null) && (target != null) && Vector3.Distance(target.position, playerObject.position) < radarCam.orthographicSize * effectiveArea)
			{
				Vector3 screenPosition = radarCam.WorldToScreenPoint(target.position);
				// Subtracting the full height puts the icon's bottom edge at the target's point.
				GUI.DrawTexture(new Rect(screenPosition.x - targetTexture.width * 0.5f, Screen.height - screenPosition.y - targetTexture.height, targetTexture.width, targetTexture.height), targetTexture);
			}
		}
	}

	public virtual void Find()
	{
		if (radarCam.enabled)
		{
			// Fresh lists are built, so OnGUI keeps drawing the previous set until this completes.
			friendPositions = new List<Vector3>();
			GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
			int index = 0;
			while (index < friends.Length)
			{
				// The range is orthographicSize times effectiveArea; a size of 20 and 0.75 gives
				// 15 units, and size already includes radarScale.
				if (Vector3.Distance(friends[index].transform.position, playerObject.position) < radarCam.orthographicSize * effectiveArea)
				{
					Vector3 screenPosition = radarCam.WorldToScreenPoint(friends[index].transform.position);
					friendPositions.Add(screenPosition);
				}
				index++;
			}
			enemyPositions = new List<Vector3>();
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
			index = 0;
			while (index < enemies.Length)
			{
				if (Vector3.Distance(enemies[index].transform.position, playerObject.position) < radarCam.orthographicSize * effectiveArea)
				{
					Vector3 screenPosition = radarCam.WorldToScreenPoint(enemies[index].transform.position);
					enemyPositions.Add(screenPosition);
				}
				index++;
			}
		}
	}
}

public enum PathType { None, Internal, AStar }
