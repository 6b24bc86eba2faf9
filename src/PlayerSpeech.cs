/*
 * Plays the player's voice lines in reaction to nearby enemies and friends, shots, pickups and
 * scripted triggers. Each frame, Update finds the closest visible enemy and friend, updates their
 * distances and the detection flags, and starts a coroutine that plays a clip on the attached
 * AudioSource. Each kind of line has a timer holding the next time it may play, scaled by a random
 * factor of 0.75 to 1.25 so repeats are spread out. The static playing flag is shared by every
 * instance: MaySpeak skips its line while it is set, while PrioritySpeak and IndexedSpeak stop the
 * current clip and play anyway. Start caches the components, the player transform and the volume
 * that the rest of the code relies on.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Player/Player Speech")]
[System.Serializable]
public class PlayerSpeech : MonoBehaviour
{
public float seekRange = 30.0f;
public float conversationDistance = 4.0f;
public float friendLostDistance = 30.0f;

public AudioClip[] atLevelStartSound;
public float atLevelStartDelay = 1.0f;
public AudioClip[] triggeredSound;
public AudioClip[] noKeySound;
public AudioClip[] getHealthSound;
public AudioClip[] getLifeSound;
public AudioClip[] getItemSound;
public AudioClip[] friendDetectionSound;
public float friendDetectionInterval = 1.0f;
public AudioClip[] conversationSound;
public float conversationInterval = 10.0f;
public AudioClip[] friendlyShootSound;
public float friendlyShootInterval = 2.0f;
public AudioClip[] friendSearchSound;
public float friendSearchInterval = 30.0f;
public AudioClip[] friendDeadSound;
public AudioClip[] enemyDetectionSound;
public AudioClip[] enemyTalkSound;
public float enemyTalkInterval = 10.0f;
public AudioClip[] inSightSound;
public float inSightInterval = 10.0f;
public AudioClip[] shootSound;
public float shootInterval = 10.0f;
public AudioClip[] enemySearchSound;
public float enemySearchInterval = 30.0f;
public AudioClip[] currEnemyDeadSound;
public float currEnemyDeadInterval = 10.0f;
public AudioClip[] enemyDeadSound;
public float enemyDeadInterval = 10.0f;

public LayerMask layerMask = -1;

/// <summary>
/// Shared by all PlayerSpeech instances; it stays true while a clip started by one of the speak
/// coroutines is within its length.
/// </summary>
[System.NonSerialized]
public static bool playing;
/// <summary>
/// Set when an enemy is seen or shot, and cleared once the tracked enemy is gone, after its death
/// line has had its chance.
/// </summary>
[HideInInspector]
public bool wasDetected;

private Transform friend;
private Transform enemy;
private Transform currentEnemy;
private Player player;
private FPSAnimation fpsAnim;
private TPSAnimation tpsAnim;
private HeadLookController headLookControl;
private Transform originalHeadLookTarget;
private Transform playerObject;
private float distance;
private float friendDistance;
private float conversationTimer;
/// <summary>
/// A timer of -1 lets its line play at the first chance, because Time.time is never negative. The
/// timers left at zero instead count up by deltaTime.
/// </summary>
private float enemyTalkTimer = -1.0f;
private float inSightTimer = -1.0f;
private float shootTimer = -1.0f;
private float friendDetectionTimer = -1.0f;
private float friendlyShootTimer = -1.0f;
private float friendSearchTimer;
private float enemySearchTimer;
private float currEnemyDeadTimer = -1.0f;
private float enemyDeadTimer = -1.0f;
private bool enemyDetected;
private bool friendDetected;
private bool underWater;
private bool played;
/// <summary>
/// Holds the friends already greeted, so the detection line plays once per friend.
/// </summary>
private System.Collections.Generic.List<GameObject> detectedFriends = new System.Collections.Generic.List<GameObject>();
private float vol;

public virtual void Start ()
{
	player = GetComponent<Player>();
	fpsAnim = GetComponent<FPSAnimation>();
	tpsAnim = GetComponent<TPSAnimation>();
	headLookControl = GetComponent<HeadLookController>();
	if (headLookControl != null)
		originalHeadLookTarget = headLookControl.targetTransform;
	
	playerObject = LevelStatus.playerObject.transform;
	// The starting volume is stored so that each speak coroutine plays at this level.
	vol = audio.volume;
	
	if (atLevelStartSound.Length != 0)
		StartCoroutine(MaySpeak(atLevelStartSound, atLevelStartDelay));
}

public virtual void OnEnable ()
{
	// playing is static, so this clears it for every instance.
	playing = false;
	played = false;
	detectedFriends.Clear();
}

public virtual void Update ()
{
	if (wasDetected)
	{
		// enemy keeps the last closest visible enemy, so this notices when that enemy is destroyed
		// or deactivated.
		if (enemy == null || !enemy.gameObject.activeSelf)
		{
			// If the gone enemy was the last one shot, the dedicated line plays. Otherwise the
			// general line plays if the enemy's last measured distance was within seekRange.
			if (currEnemyDeadSound.Length != 0 && enemy == currentEnemy && Time.time > currEnemyDeadTimer)
			{
				StartCoroutine(MaySpeak(currEnemyDeadSound, 0.5f));
				currEnemyDeadTimer = Time.time + currEnemyDeadInterval * Random.Range(0.75f, 1.25f);
			}
			
			else if (enemyDeadSound.Length != 0 && distance < seekRange && Time.time > enemyDeadTimer)
			{
				StartCoroutine(MaySpeak(enemyDeadSound, 0.5f));
				enemyDeadTimer = Time.time + enemyDeadInterval * Random.Range(0.75f, 1.25f);
			}
			
			wasDetected = false;
		}
	}
	
	if (friendDetected)
	{
		if (friend == null || !friend.gameObject.activeSelf)
		{
			// This uses friendlyShootTimer, so a friend-death line and a friendly-fire line hold
			// each other back.
			if (friendDeadSound.Length != 0 && friendDistance < seekRange && Time.time > friendlyShootTimer)
			{
				StartCoroutine(MaySpeak(friendDeadSound, 0.1f));
				friendlyShootTimer = Time.time + friendlyShootInterval * Random.Range(0.75f, 1.25f);
			}
		
			friendDetected = false;
		}
	}
	
	// When nothing is visible, enemy and friend keep their old values, so the distance and death
	// checks still refer to the last one seen.
	if (FindClosestEnemy() != null)
		enemy = FindClosestEnemy().transform;
	
	if (FindClosestFriend() != null)
		friend = FindClosestFriend().transform;
	
	if (enemy != null && enemy.gameObject.activeInHierarchy)
		distance = Vector3.Distance(playerObject.position, enemy.position);
	
	if (friend != null && friend.gameObject.activeInHierarchy)
	{
		friendDistance = Vector3.Distance(playerObject.position, friend.position);
		
		// Clearing friendDetected stops the search line below and blocks the death line for a
		// friend this far away.
		if (friendDistance > friendLostDistance)
			friendDetected = false;
			
		// Conversation needs the friend within conversationDistance and no visible enemy. For
		// example, with conversationInterval 10, it starts after 10 s of standing near the friend.
		// The friend gets the same line index and clip length, and played then blocks repeats
		// until this condition fails.
		if (conversationSound.Length != 0 && friendDistance < conversationDistance && !CanSeeTarget(enemy, seekRange))
		{
			conversationTimer += Time.deltaTime;
			
			if (conversationTimer > conversationInterval)
			{
				if (!played)
				{
					FriendlyAI friendAI = friend.transform.root.GetComponent<FriendlyAI>();
					
					if (friendAI != null)
					{
						if (friendAI.conversationSound.Length != 0 || friendAI.conversationTransmit.Length != 0)
						{
							int lineIndex = Random.Range(0, conversationSound.Length);
							StartCoroutine(IndexedSpeak(conversationSound[lineIndex], 0));
							friendAI.Conversation(lineIndex, conversationSound[lineIndex].length);
							played = true;
						}
					}
				}
			}
		}
		
		else
		{
			// Moving away or seeing an enemy restarts the wait and allows a new conversation.
			conversationTimer = 0;
			played = false;
		}
		
		if (CanSeeTarget(friend, friendLostDistance))
		{
			if (friendDetectionSound.Length != 0 && !wasDetected && Time.time > friendDetectionTimer)
			{	
				bool alreadyDetected = false;
				
				// The greeting plays only for new friends, and in the first friendDetectionInterval
				// seconds friends are recorded silently.
				foreach (GameObject obj in detectedFriends)
				{
					if (friend.gameObject == obj)
						alreadyDetected = true;
				}
				
				if (!alreadyDetected || Time.timeSinceLevelLoad < friendDetectionInterval)
				{
					detectedFriends.Add(friend.gameObject);
					
					if (Time.timeSinceLevelLoad >= friendDetectionInterval)
						StartCoroutine(MaySpeak(friendDetectionSound, 0.3f));
				}
				
				// The greeting check runs at most once every friendDetectionInterval seconds.
				friendDetectionTimer = Time.time + friendDetectionInterval;
			}
		
			friendDetected = true;
		}
		
		else if (friendSearchSound.Length != 0 && friendDetected)
		{
			friendSearchTimer += Time.deltaTime;
			
			if (friendSearchTimer > friendSearchInterval)
			{
				StartCoroutine(MaySpeak(friendSearchSound, 0.5f));
				friendSearchTimer = 0;
			}
		}
	}
	
	if (player.weapons[player.currentWeapon].weapon != null)
	{
		// The ray starts at the current weapon's sightTarget and points along its forward axis.
		Transform trans = player.weapons[player.currentWeapon].weapon.sightTarget;
		Vector3 fwd = trans.TransformDirection(Vector3.forward);
		Ray ray = new Ray(trans.position, fwd);
		RaycastHit hitInfo = new RaycastHit();
		
		// The in-sight line plays while aiming down sights with no enemy in direct view and an
		// Enemy-tagged collider first on the ray. The && chain is evaluated left to right, so the
		// raycast runs only when the earlier checks pass. When fpsAnim is missing, the TPS flags
		// are used.
		if (((fpsAnim != null) ? (fpsAnim.aim && FPSCamera.downSight) : (tpsAnim.aim && TPSCamera.downSight)) && !CanSeeTarget(enemy, seekRange) && Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layerMask.value) && hitInfo.transform.tag == "Enemy" && inSightSound.Length != 0 && Time.time > inSightTimer)
		{
			StartCoroutine(MaySpeak(inSightSound, 0.3f));
			inSightTimer = Time.time + inSightInterval * Random.Range(0.75f, 1.25f);
		}
		
		// A shot that hits an enemy marks it as currentEnemy and notifies its root object. A hit
		// on a friend sends the friendly-fire message instead.
		if (((fpsAnim != null) ? fpsAnim.shoot : tpsAnim.shoot) && Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layerMask.value))
		{
			if (hitInfo.transform.tag == "Enemy")
			{
				currentEnemy = hitInfo.transform;
				wasDetected = true;
				hitInfo.transform.root.SendMessage("OnFire", SendMessageOptions.DontRequireReceiver);
				
				if (shootSound.Length != 0 && Time.time > shootTimer)
				{
					StartCoroutine(MaySpeak(shootSound, 0.1f));
					shootTimer = Time.time + shootInterval * Random.Range(0.75f, 1.25f);
				}
			}
			
			else if (hitInfo.transform.tag == "Friend")
			{
				hitInfo.transform.root.SendMessage("FrendlyFire", SendMessageOptions.DontRequireReceiver);
				
				if (friendlyShootSound.Length != 0 && Time.time > friendlyShootTimer)
				{
					StartCoroutine(MaySpeak(friendlyShootSound, 0.1f));
					friendlyShootTimer = Time.time + friendlyShootInterval * Random.Range(0.75f, 1.25f);
				}
			}
		}
	}
	
	// While an enemy is in view, stopWaiting is set. The head turns toward the enemy only in third
	// person when not aiming.
	if (CanSeeTarget(enemy, seekRange))
	{
		if (tpsAnim != null)
		{
			tpsAnim.stopWaiting = true;
			
			if (tpsAnim.lookAtEnemies && headLookControl != null)
				headLookControl.targetTransform = (!tpsAnim.aim && player.tpsCam.startThirdPerson) ? enemy : originalHeadLookTarget;
		}
		
		else
			fpsAnim.stopWaiting = true;
			
		// enemyDetected is set just below, so this line plays only on a frame when the flag is
		// still false.
		if (enemyDetectionSound.Length != 0 && !enemyDetected)
			StartCoroutine(MaySpeak(enemyDetectionSound, 0.5f));
			
		if (enemyTalkSound.Length != 0 && wasDetected && Time.time > enemyTalkTimer)
		{
			StartCoroutine(MaySpeak(enemyTalkSound, 0.5f));
			enemyTalkTimer = Time.time + enemyTalkInterval * Random.Range(0.75f, 1.25f);
		}
		
		enemyDetected = true;
		wasDetected = true;
	}
	
	else
	{
		if (tpsAnim != null)
		{
			tpsAnim.stopWaiting = false;
			
			if (tpsAnim.lookAtEnemies && headLookControl != null)
				headLookControl.targetTransform = originalHeadLookTarget;
		}
		
		else
			fpsAnim.stopWaiting = false;
			
		if (enemy != null && enemy.gameObject.activeInHierarchy)
		{
			// For a known enemy within seekRange but out of view, the search line plays each time
			// enemySearchInterval seconds of such frames add up.
			if (enemySearchSound.Length != 0 && wasDetected && distance < seekRange)
			{
				enemySearchTimer += Time.deltaTime;
				
				if (enemySearchTimer > enemySearchInterval)
				{
					StartCoroutine(MaySpeak(enemySearchSound, 0.5f));
					enemySearchTimer = 0;
				}
			}
		}
	}
}

/// <summary>
/// index must be a valid position in triggeredSound. IndexedSpeak plays even over a clip already
/// playing.
/// </summary>
public virtual void TriggeredSound (int index)
{
	if (triggeredSound.Length != 0)
		StartCoroutine(IndexedSpeak(triggeredSound[index], 0));
}

public virtual void NoKey ()
{
	if (noKeySound.Length != 0)
		StartCoroutine(MaySpeak(noKeySound, 1));
}

public virtual void GetHealth ()
{
	if (getHealthSound.Length != 0)
		StartCoroutine(PrioritySpeak(getHealthSound, 1));
}

public virtual void GetLife ()
{
	if (getLifeSound.Length != 0)
		StartCoroutine(PrioritySpeak(getLifeSound, 1));
}

/// <summary>
/// The clip is chosen by the items-found count. For example, with 3 clips and itemsFound 2, clip 1
/// plays. Once the count exceeds the number of clips, a random clip plays instead.
/// </summary>
public virtual void GetItem ()
{
	if (getItemSound.Length >= GameStatus.itemsFound)
		StartCoroutine(IndexedSpeak(getItemSound[GameStatus.itemsFound - 1], 1));
	
	else if (getItemSound.Length != 0)
		StartCoroutine(PrioritySpeak(getItemSound, 1));
}

/// <summary>
/// The underwater check runs before the delay, and the playing check after it, so a line that
/// another clip started in the meantime is dropped.
/// </summary>
public virtual IEnumerator MaySpeak (AudioClip[] sound, float delay)
{
	underWater = (fpsAnim != null) ? fpsAnim.underWater : tpsAnim.underWater;
	if (underWater)
	{
		playing = false;
		yield break;
	}
	
	yield return new WaitForSeconds(delay);
	
	if (playing)
		yield break;
	
	playing = true;
	audio.clip = sound[Random.Range(0, sound.Length)];
	audio.loop = false;
	audio.volume = vol;
	audio.Play();
	// playing stays set for the clip's full length, which holds back other MaySpeak lines.
	yield return new WaitForSeconds(audio.clip.length);
	playing = false;
}

/// <summary>
/// Unlike MaySpeak, this ignores playing and stops any current clip.
/// </summary>
public virtual IEnumerator PrioritySpeak (AudioClip[] sound, float delay)
{
	underWater = (fpsAnim != null) ? fpsAnim.underWater : tpsAnim.underWater;
	if (underWater)
	{
		playing = false;
		yield break;
	}
	
	yield return new WaitForSeconds(delay);
	
	playing = true;
	audio.Stop();
	audio.clip = sound[Random.Range(0, sound.Length)];
	audio.loop = false;
	audio.volume = vol;
	audio.Play();
	yield return new WaitForSeconds(audio.clip.length);
	playing = false;
}

/// <summary>
/// Plays one given clip and interrupts any current one, as PrioritySpeak does.
/// </summary>
public virtual IEnumerator IndexedSpeak (AudioClip sound, float delay)
{
	underWater = (fpsAnim != null) ? fpsAnim.underWater : tpsAnim.underWater;
	if (underWater)
	{
		playing = false;
		yield break;
	}
	
	yield return new WaitForSeconds(delay);
	
	playing = true;
	audio.Stop();
	audio.clip = sound;
	audio.loop = false;
	audio.volume = vol;
	audio.Play();
	yield return new WaitForSeconds(audio.clip.length);
	playing = false;
}

/// <summary>
/// This returns true only for an active target within range whose own transform is the first thing
/// the linecast hits on layerMask. A collider on a child or on another object in between gives
/// false.
/// </summary>
public virtual bool CanSeeTarget (Transform target, float distanceToTarget)
{
	if (target == null || !target.gameObject.activeInHierarchy)
		return false;
	
	if (Vector3.Distance(playerObject.position, target.position) > distanceToTarget)
		return false;
	
	RaycastHit hit = new RaycastHit();
	
	return (Physics.Linecast(playerObject.position, target.position, out hit, layerMask.value) && hit.transform == target);
}

/// <summary>
/// Squared distances are compared, which keeps the same order without a square root. Only enemies
/// visible within seekRange count, and null is returned if there are none.
/// </summary>
public virtual GameObject FindClosestEnemy ()
{
	GameObject[] objs = GameObject.FindGameObjectsWithTag("Enemy");
	GameObject closest = null;
	float distance = Mathf.Infinity;
	Vector3 position = playerObject.position;
	
	foreach (GameObject obj in objs)
	{
		Vector3 diff = obj.transform.position - position;
		float curDistance = diff.sqrMagnitude;
		
		if (curDistance < distance && CanSeeTarget(obj.transform, seekRange))
		{
			closest = obj;
			distance = curDistance;
		}
	}
	
	return closest;
}

/// <summary>
/// Works like FindClosestEnemy, but for Friend-tagged objects visible within friendLostDistance.
/// </summary>
public virtual GameObject FindClosestFriend ()
{
	GameObject[] objs = GameObject.FindGameObjectsWithTag("Friend");
	GameObject closest = null;
	float distance = Mathf.Infinity;
	Vector3 position = playerObject.position;
	
	foreach (GameObject obj in objs)
	{
		Vector3 diff = obj.transform.position - position;
		float curDistance = diff.sqrMagnitude;
		
		if (curDistance < distance && CanSeeTarget(obj.transform, friendLostDistance))
		{
			closest = obj;
			distance = curDistance;
		}
	}
	
	return closest;
}
}
