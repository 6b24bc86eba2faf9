/*
 * Plays whole scenes through the Host helper, which starts a scene, clicks GUI buttons by label,
 * presses keys, holds input axes and advances frames or seconds, then checks the menus, level
 * flow, scoring and saving that follow. Saved data and level settings a check depends on are set
 * in the callback passed to Host.Start or Host.StartLevelWith. Much of the checked state is static
 * on GameStatus and LevelStatus, and the options test puts showRadar and fullscreenMode back at
 * its end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Menus, level flow and saving (GameStatus, LevelStatus, PauseMenuGUI, GameOver, LevelLoadFade).</summary>
public class GameFlowTests
{
	[Fact]
	public void NewGameStreamsFadesAndLoadsTheFirstLevel()
	{
		Host.Start("StartMenu");
		Assert.True(Host.Shows("label: Shooter Engine 2.4"));
		Assert.False(Host.Shows("button: Load Game"));
		Host.Click("New Game");
		Host.Frame();
		Assert.True(GameStatus.fade);
		// The fade is on one frame after the click, and Level01 is the loaded scene once 1.2
		// seconds have passed.
		Host.Wait(1.2f);
		Assert.Equal("Level01", Application.loadedLevelName);
	}

	[Fact]
	public void EscapePausesAndContinueResumes()
	{
		Host.Start("Level01");
		Host.Press("escape");
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.False(Screen.lockCursor);
		Assert.False(Host.Find<TimedFadeText>().GetComponent<GUIText>().enabled);
		Assert.True(Host.Shows("label: Paused"));
		Host.Click("Continue");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Host.Find<TimedFadeText>().GetComponent<GUIText>().enabled);
		Assert.Equal(GameStatus.mouseSensitivityX, PlayerPrefs.GetFloat("mouseSensitivityX"));
		// Moving the player off the origin makes the restart visible: 1.5 seconds after Restart
		// Level the player stands at zero again.
		LevelStatus.player.transform.position = new Vector3(5, 0, 5);
		Host.Press("escape");
		Host.Click("Restart Level");
		Host.Wait(1.5f);
		Assert.Equal(Vector3.zero, LevelStatus.player.transform.position);
	}

	[Fact]
	public void MainMenuButtonResetsTheGameAndLoadsTheMenu()
	{
		Host.Start("Level01");
		Host.Press("escape");
		Host.Click("Main Menu");
		Host.Wait(2.5f);
		Assert.Equal("StartMenu", Application.loadedLevelName);
		Assert.Single(Object.FindObjectsOfType(typeof(GameStatus)));
	}

	[Fact]
	public void OptionsPagesChangeVolumeRadarAndQuality()
	{
		Host.Start("StartMenu");
		Host.Click("Options");
		// Slider 1 on the Options page is set to 0.25, and the listener volume holds that value
		// after one frame.
		Assert.True(GUI.Slide(1, 0.25f));
		Host.Frame();
		Assert.Equal(0.25f, AudioListener.volume);
		Host.Click("Graphics");
		Assert.True(Host.Shows("button: 1280x720"));
		Host.Click("Switch to fullscreen mode");
		Assert.True(Screen.fullScreen);
		Host.Click("Increase");
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Host.Click("Game");
		bool radar = GameStatus.showRadar;
		Host.Click("Show Radar");
		Assert.Equal(!radar, GameStatus.showRadar);
		Host.Click("System");
		Assert.True(Host.Shows("label: Render Textures: False"));
		Host.Click("Back");
		Assert.True(Host.Shows("button: New Game"));
		// Puts the static settings back so tests that run later see the radar shown and windowed
		// mode.
		GameStatus.showRadar = true;
		GameStatus.fullscreenMode = false;
	}

	[Fact]
	public void CreditsListEachLine()
	{
		Host.Start("StartMenu");
		Host.Click("Credits");
		// A new MainMenu supplies the expected credit lines, and each must appear as a label.
		foreach (string line in new MainMenu().credits)
			Assert.Contains("label: " + line, GUI.Screen);
	}

	[Fact]
	public void FinishedLevelIsSavedScoredAndLeadsThroughScoreToTheNextLevel()
	{
		Host.Start("Level01");
		Host.KillEnemies();
		Assert.Equal(2, GameStatus.enemiesKilled);
		// Holding the Vertical axis for 3 seconds brings the player to the finish, marked by the
		// Level Completed text.
		Host.Hold("Vertical", 3f);
		Assert.True(Host.Shows("text: Level Completed"));
		Assert.Equal(1, GameStatus.itemsFound);
		Host.Wait(3.5f);
		Assert.Equal("Score", Application.loadedLevelName);
		// Saving writes 1 under the level's name and the kill count under a key beginning with 1,
		// the same form the load test writes before loading.
		Assert.Equal(1, PlayerPrefs.GetInt("Level01"));
		Assert.Equal(2, PlayerPrefs.GetInt("1totalEnemiesKilled"));
		Host.Wait(6f);
		Assert.Equal("Level02", Application.loadedLevelName);
	}

	[Fact]
	public void LoadGameRestoresTheSavedPlayerState()
	{
		// Marks Level01 done and saves player values under keys beginning with 1, so Load Game
		// offers Outer Docks and loads Level02 with those values.
		Host.Start("StartMenu", () =>
		{
			PlayerPrefs.SetInt("Level01", 1);
			PlayerPrefs.SetFloat("1hitPoints", 40);
			PlayerPrefs.SetInt("1lives", 2);
			PlayerPrefs.SetInt("1currentWeapon", 1);
			PlayerPrefs.SetInt("1hasWeapon1", 1);
			PlayerPrefs.SetInt("1clips1", 3);
			PlayerPrefs.SetInt("1totalScore", 700);
		});
		Host.Click("Load Game");
		Assert.True(Host.Shows("label: Outer Docks"));
		Host.Click("Load");
		Host.Wait(2.5f);
		Assert.Equal("Level02", Application.loadedLevelName);
		Player player = LevelStatus.player;
		Assert.Equal(40, player.playerHealth.hitPoints);
		Assert.Equal(2, player.playerHealth.lives);
		Assert.Equal(1, player.currentWeapon);
		// No key for weapon 0 is saved, and weapon 0 comes back without its weapon.
		Assert.False(player.weapons[0].hasWeapon);
		Assert.Equal(3, player.weapons[1].weapon.clips);
		Assert.Equal(700, GameStatus.totalScore);
	}

	[Fact]
	public void DeleteSavedRemovesEverySavedKey()
	{
		Host.Start("Level01");
		var status = Host.Find<GameStatus>();
		status.GetScore(LevelStatus.player);
		Assert.NotEmpty(PlayerPrefs.Keys);
		status.DeleteSaved();
		Assert.Empty(PlayerPrefs.Keys);
	}

	[Fact]
	public void AfterTheLastLevelGameOverReturnsToTheMenuWithTheGameReset()
	{
		Host.Start("GameOver");
		Assert.True(Host.Shows("label: Game Over"));
		Host.Press("space");
		Host.Frame();
		Assert.Equal("StartMenu", Application.loadedLevelName);
	}

	[Fact]
	public void GameOverMenuHasNoContinueAndIgnoresEscape()
	{
		Host.Start("Level01");
		Host.Find<PauseMenuGUI>().GameOver();
		Host.Frame();
		Assert.True(Host.Shows("label: Game Over"));
		Assert.False(Host.Shows("button: Continue"));
		Assert.True(Host.Shows("button: Restart Level"));
		// Escape leaves the game-over menu open, so the time scale stays at 0.
		Host.Press("escape");
		Assert.Equal(0f, Time.timeScale);
		// With whenGameOver set to GameOverMenu, the next frame drops the Restart Level button.
		Host.Find<GameStatus>().mainMenu.whenGameOver = WhenGameOver.GameOverMenu;
		Host.Frame();
		Assert.False(Host.Shows("button: Restart Level"));
	}

	[Fact]
	public void InGameMenuTogglesAndItsButtonsAct()
	{
		Host.Start("Level01");
		Host.Wait(1f);
		var menu = Host.Find<PauseMenuGUI>();
		Player player = LevelStatus.player;
		menu.InGameMenu();
		Host.Frame();
		Host.Click("crouch");
		Assert.True(player.fpsAnim.crouch);
		Host.Click("single fire");
		Assert.Equal(BurstMode.Single, player.weapons[0].weapon.burstMode);
		// After next weapon selects weapon 1, drop weapon removes that weapon and the selection
		// falls back to weapon 0.
		Host.Click("next weapon");
		Assert.Equal(1, player.currentWeapon);
		Host.Click("drop weapon");
		Assert.False(player.weapons[1].hasWeapon);
		Assert.Equal(0, player.currentWeapon);
		Host.Click("pause");
		Assert.Equal(0f, Time.timeScale);
		Host.Click("Continue");
		Assert.False(Host.Shows("label: Player controls:"));
	}

	[Fact]
	public void IntroLevelMovesOnToTheNextLevel()
	{
		Host.Start("Level01");
		Engine.LoadScene("Score");
		Host.Wait(5f);
		Assert.Equal("Level02", Application.loadedLevelName);
	}

	[Fact]
	public void IntroCameraIsSkippedWithEscape()
	{
		Host.Start("Score");
		Host.Wait(0.5f);
		// Half a second into Score its intro is playing, and escape ends it by the next frame.
		Assert.True(LevelStatus.introIsPlaying);
		Host.Press("escape");
		Host.Frame();
		Assert.False(LevelStatus.introIsPlaying);
	}
	[Fact]
	public void LevelScoreComesFromKillsDeathsAndTimeAndAddsToTheTotals()
	{
		Host.Start("Level01");
		var status = Host.Find<GameStatus>();
		// With one kill, one death and 10 seconds on the level, the expected score traces as: 50 /
		// 2 is integer division giving 25, divided by 10f gives 2.5, so the level score is 250000,
		// the total 5 + 250000 = 250005, and 1 of 2 enemies is left alive.
		GameStatus.enemiesKilled = 1;
		GameStatus.playerDeaths = 1;
		GameStatus.timeOnLevelStart = Time.time - 10f;
		GameStatus.totalScore = 5;
		status.GetScore(LevelStatus.player);
		Assert.Equal(1, GameStatus.enemiesLeftAlive);
		Assert.Equal(Mathf.RoundToInt(100000 * (50 / 2 / 10f)), GameStatus.levelScore);
		Assert.Equal(5 + GameStatus.levelScore, GameStatus.totalScore);
		Assert.Equal(2, GameStatus.totalEnemies);
		Assert.Equal(GameStatus.totalScore, PlayerPrefs.GetInt("1totalScore"));
	}

	[Fact]
	public void FinishingALevelClearsTheDoneFlagOfLaterLevels()
	{
		// Level02 is saved as 3 before the start, so it loads as done; finishing Level01 marks
		// Level01 done and writes 0 for Level02.
		Host.Start("Level01", () => PlayerPrefs.SetInt("Level02", 3));
		var status = Host.Find<GameStatus>();
		Assert.True(status.levels[1].levelDone);
		status.GetScore(LevelStatus.player);
		Assert.True(status.levels[0].levelDone);
		Assert.False(status.levels[1].levelDone);
		Assert.Equal(0, PlayerPrefs.GetInt("Level02"));
	}

	[Fact]
	public void OneGameStatusIsKeptAcrossLoads()
	{
		Host.Start("Level01");
		var status = Host.Find<GameStatus>();
		Engine.LoadScene("Score");
		Host.Frame();
		Assert.Single(Object.FindObjectsOfType(typeof(GameStatus)));
		Assert.Same(status, Host.Find<GameStatus>());
	}

	[Fact]
	public void LevelNameShowsASecondAfterTheStartForFiveSeconds()
	{
		Host.Start("Level01");
		// The level name is hidden at the start, shown after 1.1 seconds and gone 5 seconds later.
		Assert.False(Host.Shows("label: Tiberius Station"));
		Host.Wait(1.1f);
		Assert.True(Host.Shows("label: Tiberius Station"));
		Host.Wait(5f);
		Assert.False(Host.Shows("label: Tiberius Station"));
	}
	[Fact]
	public void IntroMovieShowsOverTheLevelUntilItEnds()
	{
		// The callback sets the level's intro to a 2-second movie named briefing, played on level
		// start; it shows at 0.5 seconds and is gone at 2.2.
		Host.StartLevelWith(() =>
		{
			var level = (LevelStatus)Object.FindObjectOfType(typeof(LevelStatus));
			level.intro.introType = IntroType.IntroMovie;
			level.intro.introOnLevelStart = true;
			level.intro.introMovie = new MovieTexture { name = "briefing", duration = 2f };
		});
		Host.Wait(0.5f);
		Assert.True(Host.Shows("image: briefing"));
		Assert.True(LevelStatus.introIsPlaying);
		Host.Wait(1.7f);
		Assert.False(Host.Shows("image: briefing"));
		Assert.False(LevelStatus.introIsPlaying);
	}
}
