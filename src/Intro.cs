/*
 * Holds a level intro's settings, played as a movie or through a camera as introType selects, with
 * fade, loading text, skin and progress-bar options. The last three fields are unsaved runtime
 * state.
 */
using UnityEngine;

[System.Serializable]
public class Intro
{
	public IntroType introType;
	public bool introOnLevelStart;
	public bool isIntroLevel;
	public GameObject introCamera;
	public MovieTexture introMovie;
	public Texture2D backdropTexture;
	public GameObject movieAudioObj;
	
	/// <summary>
	/// A positive time overrides the movie or camera clip length.
	/// </summary>
	public float introTime;
	public GameObject introProgressBarPrefab;
	public GUISkin introGuiSkin;
	public Color introGuiColor = Color.white;
	public string introNextLevel;
	public string loadingTextGuiStyle = "loadingText";
	public Texture2D introFadeTexture;
	public Color introFadeColor = Color.black;
	public float introFadeTime = 1f;

	[System.NonSerialized]
	public GameObject progressBar;
	[System.NonSerialized]
	public GUITexture progressBarGUI;
	[System.NonSerialized]
	public Rect originalPixelRect;
}

/// <summary>
/// The Score scene picks IntroCamera with a 3-second introTime.
/// </summary>
public enum IntroType { IntroMovie, IntroCamera }
