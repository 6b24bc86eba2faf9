/*
 * Fires one configurable action on a scene object when a chosen condition occurs. Start arms the
 * chosen condition, and several paths then detect it: Update polls each frame, OnTriggerEnter
 * reacts to the player touching the collider, OnDamage polls tagged objects, Detonate responds to
 * a broadcast message, and OnDisable fires when the trigger itself goes inactive. Every path
 * starts the Action coroutine, which plays the trigger sound, waits actionDelay and then performs
 * actionType. The used and busy flags stop Action from repeating or overlapping. The timeout field
 * is shared between Action's camera wait loop and Update, which lets the player skip that wait.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Trigger")]
public class Trigger : MonoBehaviour
{
	public TriggerType triggerType;

	public int foundItemNumber;

	public ActionType actionType;

	public float actionDelay;

	public GameObject actionObject;

	public AudioClip triggerSound;

	public float actionKeyDistance;

	public float fromStartDelay;

	public float audioNewVolume;

	public string infoText;

	public bool oneTimeUse;

	/// <summary>
	/// Cached in Start together with target; CanSeeTarget measures between these two transforms.
	/// </summary>
	private Transform t;

	private Transform target;

	private bool actionkey;

	private bool oncollide;

	private bool ondetonate;

	/// <summary>
	/// Holds the last detection state seen, so PlayerDetectedEnemy fires only when detection
	/// begins.
	/// </summary>
	private bool wasDetected;

	/// <summary>
	/// Once set, every later Action exits at once; it is set by oneTimeUse and by the one-shot
	/// actions.
	/// </summary>
	private bool used;

	/// <summary>
	/// True for the whole run of Action, including its waits, so that a second start during a delay
	/// does nothing.
	/// </summary>
	private bool busy;

	private float currentvolume;

	/// <summary>
	/// The highest number of "Damage"-tagged objects OnDamage has seen so far.
	/// </summary>
	private int getDamageFrom;

	/// <summary>
	/// Seconds left of an AnimatedCamera shot; Update sets it to 0 to end the shot early.
	/// </summary>
	private float timeout;

	private LevelStatus levelStatus;

	private Player player;

	private PlayerSpeech playerSpeech;

	private Radar radar;

	public Trigger()
	{
		this.triggerType = TriggerType.ActionKey;
		this.foundItemNumber = 1;
		this.actionType = ActionType.PlayAudio;
		this.actionKeyDistance = 1.5f;
		this.fromStartDelay = 15;
		this.infoText = "MISSION FAILED";
	}

	public virtual IEnumerator Start()
	{
		t = transform;
		levelStatus = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
		if (levelStatus != null)
		{
			target = LevelStatus.playerObject.transform;
			player = LevelStatus.player;
		}
		else
		{
			target = GameObject.FindWithTag("Player").transform;
			player = (Player)FindObjectOfType(typeof(Player));
		}
		if (actionObject != null)
		{
			if (actionObject.audio)
			{
				// The starting volume is kept as the baseline that AudioChangeVolTrigger toggles
				// away from and back to.
				currentvolume = actionObject.audio.volume;
			}
		}
		if (triggerType == TriggerType.ActionKey)
		{
			actionkey = true;
		}
		else if (triggerType == TriggerType.OnCollide)
		{
			oncollide = true;
		}
		else if (triggerType == TriggerType.FromStart)
		{
			// Start runs as a coroutine, so a FromStart trigger waits fromStartDelay (15 seconds
			// by default) and then fires once.
			yield return new WaitForSeconds(fromStartDelay);
			StartCoroutine(Action());
		}
		else if (triggerType == TriggerType.OnDamage)
		{
			StartCoroutine(OnDamage());
		}
		else if (triggerType == TriggerType.OnDetonate)
		{
			ondetonate = true;
		}
		else if (triggerType == TriggerType.PlayerDetectedEnemy)
		{
			// playerSpeech is assigned only here, and Update reads it only for this trigger type.
			playerSpeech = player.GetComponent<PlayerSpeech>();
		}
	}

	public virtual void Update()
	{
		if (actionkey)
		{
			if (Input.GetButtonDown("Action") || player.action)
			{
				// The Action button alone does not fire the trigger; the player must also be
				// within range and in line of sight.
				if (CanSeeTarget())
				{
					StartCoroutine(Action());
				}
			}
		}
		// As long as a key or item condition holds, a new Action is started every frame, and only
		// busy and used decide whether it does anything.
		if (triggerType == TriggerType.PlayerHasFirstKey)
		{
			if (player.hasFirstKey == true)
			{
				StartCoroutine(Action());
			}
		}
		else if (triggerType == TriggerType.PlayerUsedFirstKey)
		{
			if (player.firstKeyUsed == true)
			{
				StartCoroutine(Action());
			}
		}
		else if (triggerType == TriggerType.PlayerHasSecondKey)
		{
			if (player.hasSecondKey == true)
			{
				StartCoroutine(Action());
			}
		}
		else if (triggerType == TriggerType.PlayerUsedSecondKey)
		{
			if (player.secondKeyUsed == true)
			{
				StartCoroutine(Action());
			}
		}
		else if (triggerType == TriggerType.PlayerHasThirdKey)
		{
			if (player.hasThirdKey == true)
			{
				StartCoroutine(Action());
			}
		}
		else if (triggerType == TriggerType.PlayerUsedThirdKey)
		{
			if (player.thirdKeyUsed == true)
			{
				StartCoroutine(Action());
			}
		}
		else if (triggerType == TriggerType.ItemFound)
		{
			// This is an exact match: with foundItemNumber 1 the trigger fires while the count is
			// 1, but no longer once it reaches 2.
			if (GameStatus.itemsFound == foundItemNumber)
			{
				StartCoroutine(Action());
			}
		}
		else if (triggerType == TriggerType.PlayerDetectedEnemy)
		{
			// The trigger fires only when detection turns on. When detection clears it can fire
			// again, unless it has already been used.
			if (!wasDetected)
			{
				if (playerSpeech.wasDetected)
				{
					wasDetected = true;
					StartCoroutine(Action());
				}
			}
			else if ((!used && wasDetected && !playerSpeech.wasDetected))
			{
				wasDetected = false;
			}
		}
		// While a camera shot is running, Escape, Return, Action or a touch ends it.
		// ResetInputAxes clears input for the rest of the frame, so other scripts do not react to
		// the same press.
		if (timeout > 0)
		{
			if (Input.GetKeyDown("escape") || Input.GetKeyDown("return") || Input.GetButtonDown("Action") || Input.touchCount > 0)
			{
				timeout = 0;
			}
			Input.ResetInputAxes();
		}
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (!oncollide)
		{
			return;
		}
		// Only colliders that carry a Player component set off an OnCollide trigger.
		if (col.GetComponent<Player>() == null)
		{
			return;
		}
		StartCoroutine(Action());
	}

	public virtual IEnumerator OnDamage()
	{
		while (true)
		{
			var objectsToCheck = GameObject.FindGameObjectsWithTag("Damage");
			// The count can only raise the mark. Any drop below the mark fires the trigger once
			// and stops polling. For example, counts of 2, 3 and then 2 fire the trigger on the
			// third poll.
			if (getDamageFrom < objectsToCheck.Length)
			{
				getDamageFrom = objectsToCheck.Length;
			}
			else if (getDamageFrom > objectsToCheck.Length)
			{
				StartCoroutine(Action());
				used = true;
				yield break;
			}
			// Polling happens every 0.2 to 0.5 seconds, picked at random, rather than every frame.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.5f));
		}
	}

	public virtual void Detonate()
	{
		// This is reached through BroadcastMessage("Detonate"), for instance from another
		// trigger's BroadcastMsgDetonate action.
		if (ondetonate)
		{
			StartCoroutine(Action());
			used = true;
		}
	}

	public virtual void OnDisable()
	{
		if (triggerType == TriggerType.OnDisable)
		{
			// An object being deactivated or destroyed runs no coroutine, so the player runs it.
			player.StartCoroutine(Action());
		}
	}

	public virtual IEnumerator Action()
	{
		if (used || busy)
		{
			yield break;
		}
		busy = true;
		if (audio)
		{
			if (triggerSound)
			{
				audio.clip = triggerSound;
				audio.Play();
			}
		}
		// The trigger sound plays at once, and the action itself follows after the delay.
		if (!(actionDelay <= 0))
		{
			yield return new WaitForSeconds(actionDelay);
		}
		if (actionType == ActionType.PlayAudio)
		{
			if (actionObject.audio)
			{
				if (!actionObject.audio.isPlaying)
				{
					actionObject.audio.Play();
				}
			}
		}
		else if (actionType == ActionType.StopAudio)
		{
			if (actionObject.audio)
			{
				if (actionObject.audio.isPlaying)
				{
					actionObject.audio.Stop();
				}
			}
		}
		else if (actionType == ActionType.AudioPlayStopTrigger)
		{
			if (actionObject.audio)
			{
				if (!actionObject.audio.isPlaying)
				{
					actionObject.audio.Play();
				}
				else
				{
					actionObject.audio.Stop();
				}
			}
		}
		else if (actionType == ActionType.AudioPlayPauseTrigger)
		{
			if (actionObject.audio)
			{
				if (!actionObject.audio.isPlaying)
				{
					actionObject.audio.Play();
				}
				else
				{
					actionObject.audio.Pause();
				}
			}
		}
		else if (actionType == ActionType.AudioChangeVolTrigger)
		{
			if (actionObject.audio)
			{
				if (!actionObject.audio.isPlaying)
				{
					actionObject.audio.Play();
				}
				else if (actionObject.audio.volume == currentvolume)
				{
					actionObject.audio.volume = audioNewVolume;
				}
				else
				{
					actionObject.audio.volume = currentvolume;
				}
			}
		}
		else if (actionType == ActionType.PlayAnimation)
		{
			if (actionObject.animation)
			{
				if (!actionObject.animation.isPlaying)
				{
					actionObject.animation.Play();
				}
			}
		}
		else if (actionType == ActionType.StopAnimation)
		{
			if (actionObject.animation)
			{
				if (actionObject.animation.isPlaying)
				{
					actionObject.animation.Stop();
				}
			}
		}
		else if (actionType == ActionType.AnimationPlayStopTrigger)
		{
			if (actionObject.animation)
			{
				if (!actionObject.animation.isPlaying)
				{
					actionObject.animation.Play();
				}
				else
				{
					actionObject.animation.Stop();
				}
			}
		}
		else if (actionType == ActionType.SetActive)
		{
			actionObject.SetActive(true);
		}
		else if (actionType == ActionType.SetInactive)
		{
			actionObject.SetActive(false);
		}
		else if (actionType == ActionType.ActiveInactiveTrigger)
		{
			if (actionObject.activeSelf == true)
			{
				actionObject.SetActive(false);
			}
			else
			{
				actionObject.SetActive(true);
			}
		}
		else if (actionType == ActionType.BroadcastMsgDetonate)
		{
			actionObject.BroadcastMessage("Detonate");
			used = true;
		}
		else if (actionType == ActionType.DestroyObject)
		{
			// Objects handed out by a Spawner cache are deactivated and returned to it; any other
			// object is destroyed.
			Spawner.Destroy(actionObject);
			used = true;
		}
		else if (actionType == ActionType.InfoText)
		{
			player.InfoText(infoText);
		}
		else if (actionType == ActionType.GameOver)
		{
			player.InfoText(infoText);
			// The message stays on screen for three seconds before the pause menu switches to game
			// over.
			yield return new WaitForSeconds(3);
			((PauseMenuGUI)FindObjectOfType(typeof(PauseMenuGUI))).GameOver();
		}
		else if (actionType == ActionType.PlayIntroMovie)
		{
			levelStatus.StartCoroutine(levelStatus.PlayIntroMovie());
		}
		else if (actionType == ActionType.PlayIntroCamera)
		{
			levelStatus.StartCoroutine(levelStatus.PlayIntroCamera());
		}
		else if (actionType == ActionType.OpenLevelStatusGate)
		{
			levelStatus.StartCoroutine(levelStatus.OpenGate());
		}
		else if (actionType == ActionType.AnimatedCamera)
		{
			player.InfoText(infoText);
			// Switching cameras needs the LevelStatus.
			if (actionObject.camera && levelStatus != null)
			{
				var currCamera = player.GetComponentInChildren<Camera>().gameObject;
				levelStatus.ChangeCamera(actionObject);
				player.HideGUI(true);
				// The shot lasts as long as the object's animation clip, or 2 seconds when it has
				// none.
				timeout = !(actionObject.animation && actionObject.animation.clip) ? 2 : actionObject.animation.clip.length;
				while (timeout > 0)
				{
					timeout -= Time.deltaTime;
					yield return null;
				}
				// The GUI and the previous camera are restored only if the player is still alive.
				if (!player.isDead)
				{
					player.HideGUI(false);
					levelStatus.ChangeCamera(currCamera);
				}
			}
		}
		else if (actionType == ActionType.LevelCompleted)
		{
			player.LevelCompleted();
			used = true;
		}
		else if (actionType == ActionType.SetNewRadarTarget)
		{
			radar = (Radar)FindObjectOfType(typeof(Radar));
			// A null actionObject clears the radar target.
			if (actionObject != null)
			{
				radar.target = actionObject.transform;
			}
			else
			{
				radar.target = null;
			}
		}
		// busy is cleared only after every wait has finished, so overlapping starts are ignored
		// until then.
		busy = false;
		if (oneTimeUse)
		{
			used = true;
		}
	}

	public virtual bool CanSeeTarget()
	{
		bool result;
		// The target counts only when it is within actionKeyDistance (1.5 by default) and is the
		// first thing the line hits. For example, a target 2 units away fails without any
		// linecast.
		if (!(Vector3.Distance(t.position, target.position) <= actionKeyDistance))
		{
			result = false;
		}
		else
		{
			RaycastHit hit = default(RaycastHit);
			result = (Physics.Linecast(t.position, target.position, out hit) && hit.transform == target);
		}
		return result;
	}
}

public enum TriggerType { ActionKey, OnCollide, FromStart, OnDamage, OnDetonate, PlayerDetectedEnemy, PlayerHasFirstKey, PlayerUsedFirstKey, PlayerHasSecondKey, PlayerUsedSecondKey, PlayerHasThirdKey, PlayerUsedThirdKey, ItemFound, OnDisable }

public enum ActionType { PlayAudio, StopAudio, AudioPlayStopTrigger, AudioPlayPauseTrigger, AudioChangeVolTrigger, PlayAnimation, StopAnimation, AnimationPlayStopTrigger, SetActive, SetInactive, ActiveInactiveTrigger, BroadcastMsgDetonate, DestroyObject, InfoText, GameOver, PlayIntroMovie, PlayIntroCamera, OpenLevelStatusGate, AnimatedCamera, LevelCompleted, SetNewRadarTarget }
