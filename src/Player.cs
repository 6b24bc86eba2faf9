using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Player/Player")]
[Serializable]
public class Player : MonoBehaviour
{
	public Weapons[] weapons;
	public int currentWeapon;
	public PlayerHealth playerHealth = new PlayerHealth();
	public PlayerGUI playerGUI = new PlayerGUI();
	public FPSCamera fpsCam;
	public TPSCamera tpsCam;
	public FPSAnimation fpsAnim;
	public TPSAnimation tpsAnim;
	public SwitchWeapons[] switchWeapons;
	public bool primary = true;
	/// <summary>
	/// A ragdoll prefab with its own camera, put where the player dies for as long as the death lasts.
	/// </summary>
	public GameObject ragdoll;
	/// <summary>
	/// Set by a touch "action" button; Trigger reads it like the Action key.
	/// </summary>
	[HideInInspector]
	public bool action;
	[HideInInspector]
	public bool isDead;
	/// <summary>
	/// Seconds the death lasts before a respawn or the game over; the animation scripts write the
	/// death clip length here.
	/// </summary>
	[HideInInspector]
	public float deathTime;
	/// <summary>
	/// Route to the radar target, filled by the route finder in Radar's AStar mode.
	/// </summary>
	[HideInInspector]
	public Vector3[] path;
	public bool hasFirstKey;
	public bool firstKeyUsed;
	public bool hasSecondKey;
	public bool secondKeyUsed;
	public bool hasThirdKey;
	public bool thirdKeyUsed;
	private Vector3 startPosition;
	private Quaternion startRotation;

	public virtual void Awake()
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
	}

	/// <summary>
	/// The cameras place themselves in ThirdLateUpdate, which the engine does not call; it runs here
	/// after every Update. A ragdoll camera calls its own.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (fpsCam != null)
			fpsCam.ThirdLateUpdate();
		else if (tpsCam != null && !tpsCam.ragdollCamera)
			tpsCam.ThirdLateUpdate();
	}

	public virtual void ApplyDamage(DamageInfo damageInfo)
	{
		if (isDead)
			return;
		playerHealth.hitPoints -= damageInfo.damage;
		SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
		if (playerHealth.hitPoints <= 0)
			StartCoroutine(Die());
	}

	/// <summary>
	/// With lives left the player comes back where the level started it; with none the game is over.
	/// A ragdoll takes the player's place and view meanwhile.
	/// </summary>
	public virtual IEnumerator Die()
	{
		isDead = true;
		GameStatus.playerDeaths++;
		playerHealth.lives--;
		if (playerHealth.deathHidesGUI)
			HideGUI(true);
		LevelStatus levelStatus = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
		GameObject body = null;
		if (ragdoll != null)
		{
			body = (GameObject)Instantiate(ragdoll, transform.position, transform.rotation);
			HidePlayer(true);
			levelStatus.ChangeCamera(body.GetComponentInChildren<Camera>().gameObject);
		}
		yield return new WaitForSeconds(deathTime);
		if (playerHealth.lives > 0)
		{
			if (body != null)
			{
				Destroy(body);
				HidePlayer(false);
				levelStatus.ChangeCamera(fpsCam != null ? fpsCam.gameObject : tpsCam.gameObject);
			}
			transform.position = startPosition;
			transform.rotation = startRotation;
			playerHealth.hitPoints = playerHealth.maximumHitPoints;
			isDead = false;
			BroadcastMessage("IsDead", SendMessageOptions.DontRequireReceiver);
			HideGUI(false);
		}
		else
			((PauseMenuGUI)FindObjectOfType(typeof(PauseMenuGUI))).GameOver();
	}

	public virtual void InfoText(string text)
	{
		TimedFadeText infoText = (TimedFadeText)FindObjectOfType(typeof(TimedFadeText));
		if (infoText != null)
			infoText.Fade(text);
	}

	public virtual void HideGUI(bool hide)
	{
		if (playerGUI.crosshairGUI != null)
			playerGUI.crosshairGUI.enabled = !hide;
	}

	public virtual void HidePlayer(bool hide)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = !hide;
	}

	public virtual void LevelCompleted()
	{
		LevelStatus levelStatus = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
		levelStatus.StartCoroutine(levelStatus.LevelCompleted());
	}

	public virtual void Drop(int index, bool select)
	{
		weapons[index].hasWeapon = false;
		if (weapons[index].weapon != null)
			weapons[index].weapon.gameObject.SetActive(false);
		if (select && index == currentWeapon)
			PlayerWeapons.NextWeapon();
	}
}
