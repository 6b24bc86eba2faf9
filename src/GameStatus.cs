/*
 * Keeps game state across scene loads: static fields hold settings, per-level counters, running
 * totals and a pending streamed-level load, while a single persistent GameStatus carries the level
 * list and menu setup. Awake keeps one instance alive, restores level completion flags from
 * PlayerPrefs and builds the progress bar, and OnGUI then drives any load requested through
 * LoadLevelWithProgress. ResetScore clears the per-level counters and restores totals and player
 * state saved under the current level's index. GetScore adds the level's results into the totals,
 * marks the level done and writes that state under the next level's index, which is the key
 * ResetScore reads once that level is current.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/Level/Game Status")]
public class GameStatus : MonoBehaviour
{
	/// <summary>
	/// Static members belong to the class, so these values outlive any scene and any instance.
	/// </summary>
	[NonSerialized]
	public	static	GameType	gameType						= GameType.FirstPerson;

	[NonSerialized]
	public	static	float		listenerVolume					= 1.0f;
	[NonSerialized]
	public	static	bool		combinedControls				= true;
	[NonSerialized]
	public	static	bool		scrollSelectsWeapons			= true;
	[NonSerialized]
	public	static	bool		showRadar						= true;
	[NonSerialized]
	public	static	float		mouseSensitivityX				= 4.0f;
	[NonSerialized]
	public	static	float		mouseSensitivityY				= 1.6f;
	[NonSerialized]
	public	static	string		currentLevelName;
	/// <summary>
	/// Set by ResetScore to the loaded scene name; GetScore matches it against levels to find the
	/// current entry.
	/// </summary>
	[NonSerialized]
	public	static	string		currLevel;
	[NonSerialized]
	public	static	Texture2D	currTexture						= null;
	/// <summary>
	/// The name of the entry after currLevel in levels, or gameOverLevel when the current level is
	/// the last one.
	/// </summary>
	[NonSerialized]
	public	static	string		nextLevel;
	[NonSerialized]
	public	static	Texture2D	nextTexture						= null;
	/// <summary>
	/// Nothing in this class sets enemiesOnLevel or itemsOnLevel; GetScore reads them as they
	/// stand.
	/// </summary>
	[NonSerialized]
	public	static	int			enemiesOnLevel					= 0;
	[NonSerialized]
	public	static	int			enemiesKilled					= 0;
	[NonSerialized]
	public	static	int			enemiesLeftAlive				= 0;
	[NonSerialized]
	public	static	int			bossesOnLevel					= 0;
	[NonSerialized]
	public	static	int			bossesKilled					= 0;
	[NonSerialized]
	public	static	int			itemsOnLevel					= 0;
	[NonSerialized]
	public	static	int			itemsFound						= 0;
	[NonSerialized]
	public	static	int			playerDeaths					= 0;
	/// <summary>
	/// Holds Time.time from ResetScore; GetScore subtracts it to get levelTime.
	/// </summary>
	[NonSerialized]
	public	static	float		timeOnLevelStart				= 0.0f;
	[NonSerialized]
	public	static	float		levelTime						= 0.0f;
	[NonSerialized]
	public	static	int			levelScore						= 0;
	[NonSerialized]
	public	static	int			negativeScore					= 0;
	/// <summary>
	/// Running totals across levels, saved under the next level's index and read back by
	/// ResetScore.
	/// </summary>
	[NonSerialized]
	public	static	int			totalEnemies					= 0;
	[NonSerialized]
	public	static	int			totalEnemiesKilled				= 0;
	[NonSerialized]
	public	static	int			totalEnemiesLeftAlive			= 0;
	[NonSerialized]
	public	static	int			totalBossesKilled				= 0;
	[NonSerialized]
	public	static	int			totalItems						= 0;
	[NonSerialized]
	public	static	int			totalItemsFound					= 0;
	[NonSerialized]
	public	static	int			totalPlayerDeaths				= 0;
	[NonSerialized]
	public	static	float		totalGameTime					= 0.0f;
	[NonSerialized]
	public	static	int			totalScore						= 0;
	[NonSerialized]
	public	static	bool		fullscreenMode					= false;
	[NonSerialized]
	public	static	Resolution	savedRes;
	[NonSerialized]
	public	static	string		pauseEffect;
	/// <summary>
	/// Update compares this count with maxProjectors every frame; ResetScore sets it back to zero.
	/// </summary>
	[NonSerialized]
	public	static	int			projectors						= 0;
	[NonSerialized]
	public	static	bool		projectorsAllowed				= true;
	[NonSerialized]
	public	static	bool		autoselectWeapon				= false;
	/// <summary>
	/// levelToLoad, loadTexture and isLoading are set together by LoadLevelWithProgress and polled
	/// by OnGUI.
	/// </summary>
	[NonSerialized]
	public	static	string		levelToLoad;
	[NonSerialized]
	public	static	Texture2D	loadTexture						= null;
	[NonSerialized]
	public	static	bool		isLoading						= false;
	[NonSerialized]
	public	static	bool		fade							= false;

	public			string		mainMenuLevel					= "StartMenu";
	public			string		scoreLevel						= "Score";
	public			string		gameOverLevel					= "GameOver";
	/// <summary>
	/// Order matters: an entry's position picks the next level, and its index is the prefix of its
	/// PlayerPrefs keys.
	/// </summary>
	public			Levels[]	levels							= new Levels[1];
	public			MainMenu	mainMenu						= new MainMenu();
	public			IngameMenu	ingameMenu						= new IngameMenu();
	public			bool		autoselectWeapons				= false;
	public			bool		showRadarMenu					= true;
	public			int			maxProjectors					= 5;

	/// <summary>
	/// Copies of player state, filled by ResetScore when it gets no Player, so that GetScore can
	/// still pass them on to the next level's keys.
	/// </summary>
	private			float		hitPoints;
	private			int			lives;
	private			bool		thirdPerson;
	private			int			currentWeapon;
	private			int			numberOfWeapons;
	private			bool[]		hasWeapon;
	private			int[]		clips;
	private			int[]		bulletsLeft;

	/// <summary>
	/// Only read from and written to the index + "time" key; it stays 0.5 when nothing has been
	/// loaded.
	/// </summary>
	private			float		savedTime						= 0.5f;

	public virtual void Awake()
	{
		// FindObjectsOfType also counts this object, so if any other GameStatus exists, this one
		// removes itself.
		if (FindObjectsOfType(typeof(GameStatus)).Length > 1)
			Destroy(gameObject);
		else
		{
			// Make the game object "DontDestroy"
			DontDestroyOnLoad(this);
			
			// Totals are zeroed only when the game starts in the main menu scene.
			if (Application.loadedLevelName == mainMenuLevel)
				ResetTotalScore();
			
			for (int i = 0; i < levels.Length; i++)
			{
				// A flag already set in the inspector is kept; otherwise any nonzero completion
				// count stored under the level name marks the level done.
				if (!levels[i].levelDone)
					levels[i].levelDone = (PlayerPrefs.GetInt((levels[i].level)) == 0) ? false : true;
			}
			
			if (mainMenu.progressBarPrefab != null)
			{
				// The bar persists across loads. Its starting pixelInset is saved so that OnGUI
				// can scale the width from it, and the bar stays hidden until a load begins.
				mainMenu.progressBar = (GameObject) Instantiate(mainMenu.progressBarPrefab, new Vector3(0.5f, 0.5f, 0), Quaternion.identity);
				
				mainMenu.progressBarGUI = mainMenu.progressBar.GetComponent<GUITexture>();
				mainMenu.originalPixelRect = mainMenu.progressBarGUI.pixelInset;
				mainMenu.progressBarGUI.enabled = false;
				
				DontDestroyOnLoad(mainMenu.progressBar);
			}

			pauseEffect = mainMenu.pauseFilterEffect;
			autoselectWeapon = autoselectWeapons;
		}
	}

	public virtual void Update()
	{
		projectorsAllowed = (projectors < maxProjectors) ? true : false;
	}

	public virtual void OnGUI()
	{
		if (isLoading)
		{
			if (mainMenu.guiSkin != null)
				GUI.skin = mainMenu.guiSkin;
			GUI.color = mainMenu.guiColor;
			
			// Progress runs from 0 to 1 while the streamed level downloads.
			float loadProgress = Application.GetStreamProgressForLevel(levelToLoad);
			
			if (mainMenu.progressBar != null)
			{
				mainMenu.progressBarGUI.enabled = true;
				// Example: xMin 10, width 200, progress 0.5 gives xMax = 10 + 100 = 110.
				float newWidth = mainMenu.originalPixelRect.xMin + (loadProgress * mainMenu.originalPixelRect.width);
				Rect inset = mainMenu.progressBarGUI.pixelInset;
				inset.xMax = newWidth;
				mainMenu.progressBarGUI.pixelInset = inset;
			}
			
			// Example: progress 0.456 rounds to 46, shown as "Loaded 46%".
			int scaledProgress = Mathf.RoundToInt(loadProgress * 100);
			GUI.Label(new Rect(0, Screen.height * 0.5f, Screen.width, 20), "Loaded " + scaledProgress.ToString() + "%", mainMenu.loadingTextGuiStyle);
			
			// The fade starts only when streaming has finished and the level can be loaded. It
			// uses loadTexture first, then the menu fade texture, and otherwise the fade colour.
			if (loadProgress == 1 && Application.CanStreamedLevelBeLoaded(levelToLoad))
			{
				if (mainMenu.progressBar != null)
					mainMenu.progressBarGUI.enabled = false;
				
				if (loadTexture != null)
					LevelLoadFade.FadeAndLoadLevel(levelToLoad, loadTexture, mainMenu.fadeTime);
				else if (mainMenu.fadeTexture != null)
					LevelLoadFade.FadeAndLoadLevel(levelToLoad, mainMenu.fadeTexture, mainMenu.fadeTime);
				else
					LevelLoadFade.FadeAndLoadLevel(levelToLoad, mainMenu.fadeColor, mainMenu.fadeTime);
				
				// Cleared so that later OnGUI calls do not start the fade again.
				isLoading = false;
			}
		}
	}

	[ContextMenu("Delete All Saved Games")]
	public virtual void DeleteSaved()
	{
		// The Player only sets how many weapon slots to clear; without one, a fixed count of 11 is
		// used.
		Player playerScript = (Player) FindObjectOfType(typeof(Player));
		
		if (PlayerPrefs.HasKey("numberOfWeapons"))
			PlayerPrefs.DeleteKey("numberOfWeapons");
		for (int i = 0; i < levels.Length; i++)
		{
			// Keys are the level index followed by a name, for example "2totalScore" or
			// "2hasWeapon3". The key named after the level holds its completion count, but
			// levelDone in memory is left as it is.
			if (PlayerPrefs.HasKey(levels[i].level))
				PlayerPrefs.DeleteKey(levels[i].level);
			
			if (PlayerPrefs.HasKey(i + "totalEnemies"))
				PlayerPrefs.DeleteKey(i + "totalEnemies");
			if (PlayerPrefs.HasKey(i + "totalEnemiesKilled"))
				PlayerPrefs.DeleteKey(i + "totalEnemiesKilled");
			if (PlayerPrefs.HasKey(i + "totalEnemiesLeftAlive"))
				PlayerPrefs.DeleteKey(i + "totalEnemiesLeftAlive");
			if (PlayerPrefs.HasKey(i + "totalBossesKilled"))
				PlayerPrefs.DeleteKey(i + "totalBossesKilled");
			if (PlayerPrefs.HasKey(i + "totalItems"))
				PlayerPrefs.DeleteKey(i + "totalItems");
			if (PlayerPrefs.HasKey(i + "totalItemsFound"))
				PlayerPrefs.DeleteKey(i + "totalItemsFound");
			if (PlayerPrefs.HasKey(i + "totalPlayerDeaths"))
				PlayerPrefs.DeleteKey(i + "totalPlayerDeaths");
			if (PlayerPrefs.HasKey(i + "totalGameTime"))
				PlayerPrefs.DeleteKey(i + "totalGameTime");
			if (PlayerPrefs.HasKey(i + "totalScore"))
				PlayerPrefs.DeleteKey(i + "totalScore");
			
			if (PlayerPrefs.HasKey(i + "time"))
				PlayerPrefs.DeleteKey(i + "time");
			if (PlayerPrefs.HasKey(i + "hitPoints"))
				PlayerPrefs.DeleteKey(i + "hitPoints");
			if (PlayerPrefs.HasKey(i + "lives"))
				PlayerPrefs.DeleteKey(i + "lives");
			if (PlayerPrefs.HasKey(i + "thirdPerson"))
				PlayerPrefs.DeleteKey(i + "thirdPerson");
			if (PlayerPrefs.HasKey(i + "currentWeapon"))
				PlayerPrefs.DeleteKey(i + "currentWeapon");
			for (int j = 0; j < ((playerScript == null) ? 11 : playerScript.weapons.Length); j++)
			{
				if (PlayerPrefs.HasKey(i + "hasWeapon" + j))
					PlayerPrefs.DeleteKey(i + "hasWeapon" + j);
				if (PlayerPrefs.HasKey(i + "clips" + j))
					PlayerPrefs.DeleteKey(i + "clips" + j);
				if (PlayerPrefs.HasKey(i + "bulletsLeft" + j))
					PlayerPrefs.DeleteKey(i + "bulletsLeft" + j);
			}
		}
	}

	public virtual void ResetScore(Player player)
	{
		enemiesKilled = 0;
		enemiesLeftAlive = 0;
		bossesKilled = 0;
		itemsFound = 0;
		playerDeaths = 0;
		// Marks the level start so that GetScore can measure levelTime.
		timeOnLevelStart = Time.time;
		levelTime = 0;
		levelScore = 0;
		negativeScore = 0;
		projectors = 0;
		
		currLevel = Application.loadedLevelName;
		// With no Player, the weapon count falls back to the value GetScore saved under
		// "numberOfWeapons".
		numberOfWeapons = (player != null) ? player.weapons.Length : PlayerPrefs.GetInt("numberOfWeapons");
		for (int i = 0; i < levels.Length; i++)
		{
			if (levels[i].level == currLevel)
			{
				// The level's own fade texture if one is assigned, otherwise the menu's.
				currTexture = (levels[i].loadFadeTexture) ? levels[i].loadFadeTexture : mainMenu.fadeTexture;
				// Example with three levels: at index 2, nextLevel is gameOverLevel and
				// nextTexture is the menu fade texture.
				nextLevel = (i < levels.Length - 1) ? levels[i + 1].level : gameOverLevel;
				nextTexture = (i < levels.Length - 1) ? levels[i + 1].loadFadeTexture : mainMenu.fadeTexture;
				Debug.Log("Current level - " + currLevel + ", next level - " + nextLevel);
				// On the first level nothing is loaded, so the totals keep whatever the statics
				// already hold.
				if (i != 0)
				{
					totalEnemies = PlayerPrefs.GetInt(i + "totalEnemies");
					totalEnemiesKilled = PlayerPrefs.GetInt(i + "totalEnemiesKilled");
					totalEnemiesLeftAlive = PlayerPrefs.GetInt(i + "totalEnemiesLeftAlive");
					totalBossesKilled = PlayerPrefs.GetInt(i + "totalBossesKilled");
					totalItems = PlayerPrefs.GetInt(i + "totalItems");
					totalItemsFound = PlayerPrefs.GetInt(i + "totalItemsFound");
					totalPlayerDeaths = PlayerPrefs.GetInt(i + "totalPlayerDeaths");
					totalGameTime = PlayerPrefs.GetFloat(i + "totalGameTime");
					totalScore = PlayerPrefs.GetInt(i + "totalScore");
					
					// A stored hitPoints of 0 counts as no saved state. With a Player the values
					// go straight onto it; without one they go into the private copies.
					if (player != null && PlayerPrefs.GetFloat(i + "hitPoints") != 0)
					{
						player.playerHealth.hitPoints = PlayerPrefs.GetFloat(i + "hitPoints");
						player.playerHealth.lives = PlayerPrefs.GetInt(i + "lives");
						if (player.tpsCam != null)
							player.tpsCam.startThirdPerson = (PlayerPrefs.GetInt(i + "thirdPerson") == 0) ? false : true;
						player.currentWeapon = PlayerPrefs.GetInt(i + "currentWeapon");
						if (player.weapons.Length != 0)
						{
							for (int j = 0; j < player.weapons.Length; j++)
							{
								player.weapons[j].hasWeapon = (PlayerPrefs.GetInt(i + "hasWeapon" + j) == 0) ? false : true;
								if (player.weapons[j].weapon != null)
								{
									player.weapons[j].weapon.clips = PlayerPrefs.GetInt(i + "clips" + j);
									player.weapons[j].weapon.bulletsLeft = PlayerPrefs.GetInt(i + "bulletsLeft" + j);
								}
							}
						}
					}
					else if (PlayerPrefs.GetFloat(i + "hitPoints") != 0)
					{
						savedTime = PlayerPrefs.GetFloat(i + "time");
						hitPoints = PlayerPrefs.GetFloat(i + "hitPoints");
						lives = PlayerPrefs.GetInt(i + "lives");
						thirdPerson = (PlayerPrefs.GetInt(i + "thirdPerson") == 0) ? false : true;
						currentWeapon = PlayerPrefs.GetInt(i + "currentWeapon");
						// Arrays are sized from numberOfWeapons; with zero weapons they stay empty
						// and the loop is skipped.
						hasWeapon = new bool[numberOfWeapons];
						clips = new int[numberOfWeapons];
						bulletsLeft = new int[numberOfWeapons];
						if (numberOfWeapons != 0)
						{
							for (int j = 0; j < numberOfWeapons; j++)
							{
								hasWeapon[j] = (PlayerPrefs.GetInt(i + "hasWeapon" + j) == 0) ? false : true;
								clips[j] = PlayerPrefs.GetInt(i + "clips" + j);
								bulletsLeft[j] = PlayerPrefs.GetInt(i + "bulletsLeft" + j);
							}
						}
					}
				}
			}
		}
		// Outside the first level, the restored weapon index is broadcast to the Player's
		// hierarchy; receivers are optional.
		if (player != null && currLevel != levels[0].level)
			player.BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void GetScore(Player player)
	{
		if (player != null)
		{
			// Counts and totals change only when a Player is given; level completion below is
			// recorded either way.
			enemiesLeftAlive = enemiesOnLevel - enemiesKilled;
			levelTime = Time.time - timeOnLevelStart;
			// Everything before levelTime is integer math. Example: 10 killed, 2 left, 1 death
			// gives (1000 - 100) / 2 = 450, then 450 / 90 seconds = 5, times 100000 = 500000. More
			// enemies left alive than killed makes the score negative.
			levelScore += Mathf.RoundToInt(100000 * ((100 * enemiesKilled - 50 * enemiesLeftAlive) / (1 + playerDeaths) / levelTime));
			
			totalEnemies += enemiesOnLevel;
			totalEnemiesKilled += enemiesKilled;
			totalEnemiesLeftAlive += enemiesLeftAlive;
			totalBossesKilled += bossesKilled;
			totalItems += itemsOnLevel;
			totalItemsFound += itemsFound;
			totalPlayerDeaths += playerDeaths;
			totalGameTime += levelTime;
			totalScore += levelScore;
			
			// Stored so that a later ResetScore without a Player can size its arrays.
			PlayerPrefs.SetInt("numberOfWeapons", numberOfWeapons);
		}
		
		for (int i = 0; i < levels.Length; i++)
		{
			if (levels[i].level == currLevel)
			{
				// Finishing a level clears the done flag of every later level, both in memory and
				// in PlayerPrefs.
				for (int j = i + 1; j < levels.Length; j++)
				{
					if (levels[j].levelDone)
					{
						levels[j].levelDone = false;
						PlayerPrefs.SetInt(levels[j].level, 0);
					}
				}
				
				levels[i].levelDone = true;
				// Adds one to the stored completion count, the value that Awake turns back into
				// levelDone.
				PlayerPrefs.SetInt(levels[i].level, PlayerPrefs.GetInt(levels[i].level) + 1);
			}
			else if (levels[i].level == nextLevel)
			{
				PlayerPrefs.SetInt(i + "totalEnemies", totalEnemies);
				PlayerPrefs.SetInt(i + "totalEnemiesKilled", totalEnemiesKilled);
				PlayerPrefs.SetInt(i + "totalEnemiesLeftAlive", totalEnemiesLeftAlive);
				PlayerPrefs.SetInt(i + "totalBossesKilled", totalBossesKilled);
				PlayerPrefs.SetInt(i + "totalItems", totalItems);
				PlayerPrefs.SetInt(i + "totalItemsFound", totalItemsFound);
				PlayerPrefs.SetInt(i + "totalPlayerDeaths", totalPlayerDeaths);
				PlayerPrefs.SetFloat(i + "totalGameTime", totalGameTime);
				PlayerPrefs.SetInt(i + "totalScore", totalScore);

				if (player != null)
				{
					PlayerPrefs.SetFloat(i + "hitPoints", player.playerHealth.hitPoints);
					PlayerPrefs.SetInt(i + "lives", player.playerHealth.lives);
					if (player.tpsCam != null)
						PlayerPrefs.SetInt(i + "thirdPerson", (!(player.tpsCam.startThirdPerson)) ? 0 : 1);
					PlayerPrefs.SetInt(i + "currentWeapon", player.currentWeapon);
					if (player.weapons.Length != 0)
					{
						for (int j = 0; j < player.weapons.Length; j++)
						{
							PlayerPrefs.SetInt(i + "hasWeapon" + j, (!(player.weapons[j].hasWeapon)) ? 0 : 1);
							if (player.weapons[j].weapon != null)
							{
								PlayerPrefs.SetInt(i + "clips" + j, player.weapons[j].weapon.clips);
								// Ammo is read through GetBulletsLeft rather than the bulletsLeft
								// field that ResetScore writes.
								PlayerPrefs.SetInt(i + "bulletsLeft" + j, player.weapons[j].weapon.GetBulletsLeft());
							}
						}
					}
				}
				else if (hitPoints != 0)
				{
					PlayerPrefs.SetFloat(i + "time", savedTime);
					PlayerPrefs.SetFloat(i + "hitPoints", hitPoints);
					PlayerPrefs.SetInt(i + "lives", lives);
					PlayerPrefs.SetInt(i + "thirdPerson", (!(thirdPerson)) ? 0 : 1);
					PlayerPrefs.SetInt(i + "currentWeapon", currentWeapon);
					if (numberOfWeapons != 0)
					{
						for (int j = 0; j < numberOfWeapons; j++)
						{
							PlayerPrefs.SetInt(i + "hasWeapon" + j, (!(hasWeapon[j])) ? 0 : 1);
							PlayerPrefs.SetInt(i + "clips" + j, clips[j]);
							PlayerPrefs.SetInt(i + "bulletsLeft" + j, bulletsLeft[j]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears only the totals; per-level counters are left for ResetScore.
	/// </summary>
	public virtual void ResetTotalScore()
	{
		totalEnemies = 0;
		totalEnemiesKilled = 0;
		totalBossesKilled = 0;
		totalItems = 0;
		totalItemsFound = 0;
		totalEnemiesLeftAlive = 0;
		totalPlayerDeaths = 0;
		totalGameTime = 0;
		totalScore = 0;
	}

	/// <summary>
	/// Only records the request; the persistent instance's OnGUI performs the load on later frames.
	/// </summary>
	public static void LoadLevelWithProgress (string level, Texture2D textureToFade)
	{
		levelToLoad = level;
		loadTexture = textureToFade;
		isLoading = true;
	}

	/// <summary>
	/// Removes both persistent objects, the progress bar and this GameStatus.
	/// </summary>
	public virtual void ResetGame()
	{
		Destroy(mainMenu.progressBar);
		Destroy(gameObject);
	}
}

public enum GameType { FirstPerson, ThirdPerson, Undefined }
