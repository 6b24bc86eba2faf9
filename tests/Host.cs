using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game afresh on a scene of the example, as the example's host does.</summary>
static class Host
{
	public static void Start(string scene, System.Action before = null)
	{
		Engine.Reset();
		PlayerPrefs.UseFile(null);
		GameStatus.isLoading = false;
		GameStatus.fade = false;
		GameStatus.gameType = GameType.FirstPerson;
		new GameStatus().ResetTotalScore();
		FPSAnimation.busy = false;
		TPSAnimation.busy = false;
		FPSCamera.downSight = false;
		LevelStatus.introDuration = 0;
		LevelStatus.introIsPlaying = false;
		Scenes.RegisterAll();
		before?.Invoke();
		Engine.LoadScene(scene);
		Engine.Step(1f / 60f);
	}

	/// <summary>Starts on the first-person level with more objects built into it.</summary>
	public static void StartLevelWith(System.Action extra)
	{
		Start("Level01", () => Engine.RegisterScene("Level01", () => { Scenes.Level(false); extra(); }));
	}

	public static void Frame() => Engine.Step(1f / 60f);
	public static void Wait(float seconds) => Engine.Run(seconds);
	public static bool Shows(string line) => GUI.Screen.Contains(line);

	public static void Click(string text)
	{
		Assert.True(GUI.Click(text), "no control " + text + " on " + string.Join(" | ", GUI.Screen));
		Frame();
		Frame();
	}

	public static void Press(string name)
	{
		Input.Press(name);
		Frame();
	}

	public static void Hold(string name, float seconds, float value = 1f)
	{
		Input.Hold(name, value);
		Wait(seconds);
		Input.Release(name);
	}

	public static T Find<T>() where T : Object => (T)Object.FindObjectOfType(typeof(T));

	/// <summary>Shoots at what is ahead until both enemies of the level are dead.</summary>
	public static void KillEnemies()
	{
		Press("Fire1");
		Hold("Fire1", 4f);
		Wait(2f);
	}
}
