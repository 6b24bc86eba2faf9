using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Weapons/Weapon")]
[Serializable]
public class Weapon : MonoBehaviour
{
	public int clips = 5;
	public int bulletsPerClip = 30;
	public int bulletsLeft = 30;
	/// <summary>
	/// Seconds between two shots, and the reload time.
	/// </summary>
	public float fireRate = 0.1f;
	public float reloadTime = 2f;
	public float damage = 10f;
	public float range = 100f;
	public BurstMode burstMode = BurstMode.Auto;
	public bool switchModes = true;
	public Transform leftArmPos;
	public Transform sightTarget;
	public Texture scopeTexture;
	public float scopeFOV = 20f;
	[HideInInspector]
	public bool inScope;
	/// <summary>
	/// True on the frames the weapon fires.
	/// </summary>
	[HideInInspector]
	public bool shoot;
	private float nextFireTime;
	private int shotsThisPress;
	private bool held;
	private bool firedThisFrame;
	private bool reloading;

	/// <summary>
	/// Sent every frame fire is held. A press that starts after a frame without Fire counts anew for
	/// the Single and Burst modes.
	/// </summary>
	public virtual void Fire()
	{
		if (!held)
			shotsThisPress = 0;
		firedThisFrame = true;
		if (reloading)
			return;
		if (bulletsLeft <= 0)
		{
			if (clips > 0)
				StartCoroutine(Reload());
			else
				transform.root.SendMessage("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
			return;
		}
		int maxShots = burstMode == BurstMode.Single ? 1 : burstMode == BurstMode.Burst ? 3 : int.MaxValue;
		if (Time.time < nextFireTime || shotsThisPress >= maxShots)
			return;
		nextFireTime = Time.time + fireRate;
		shotsThisPress++;
		bulletsLeft--;
		shoot = true;
		Transform muzzle = sightTarget != null ? sightTarget : transform;
		RaycastHit hit;
		if (Physics.Raycast(muzzle.position, muzzle.forward, out hit, range, -1))
			hit.transform.SendMessage("ApplyDamage", new DamageInfo(damage, muzzle.forward, false, false), SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// T steps the fire mode (Auto, Single, Burst) where switchModes allows; R reloads when a clip
	/// is left and the current one is not full.
	/// </summary>
	public virtual void Update()
	{
		if (!Screen.lockCursor)
			return;
		if (Input.GetKeyDown("t") && switchModes)
			burstMode = (BurstMode)(((int)burstMode + 1) % 3);
		if (Input.GetKeyDown("r") && !reloading && clips > 0 && bulletsLeft < bulletsPerClip)
			StartCoroutine(Reload());
	}

	public virtual void LateUpdate()
	{
		held = firedThisFrame;
		firedThisFrame = false;
		shoot = false;
	}

	/// <summary>
	/// A reload cut short by switching away starts again when the weapon is next fired.
	/// </summary>
	public virtual void OnDisable()
	{
		reloading = false;
	}

	public virtual IEnumerator Reload()
	{
		reloading = true;
		transform.root.SendMessage("Reloading", reloadTime, SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(reloadTime);
		clips--;
		bulletsLeft = bulletsPerClip;
		reloading = false;
	}

	public virtual int GetBulletsLeft()
	{
		return bulletsLeft;
	}

	public virtual void ShowOptics()
	{
		inScope = true;
	}

	public virtual void HideOptics()
	{
		inScope = false;
	}
}

public enum BurstMode { Auto, Single, Burst }
