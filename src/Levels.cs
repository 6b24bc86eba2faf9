/*
 * Serializable entry for one level: scene name, completion flag, description, thumbnail and
 * loading fade texture.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class Levels
{
	public string level = "Level01";

	public bool levelDone;

	public string levelDescription = "Tiberius Station";

	public Texture levelThumbnail;

	public Texture2D loadFadeTexture;
}
