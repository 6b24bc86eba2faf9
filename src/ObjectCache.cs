using System;
using UnityEngine;

/// <summary>
/// A pool of inactive copies of one prefab that Spawner hands out in place of new instances.
/// </summary>
[Serializable]
public class ObjectCache
{
	public GameObject prefab;
	public int cacheSize = 10;
	private GameObject[] objects;
	private int cacheIndex;

	public virtual void Initialize()
	{
		objects = new GameObject[cacheSize];
		for (int i = 0; i < cacheSize; i++)
		{
			objects[i] = (GameObject)UnityEngine.Object.Instantiate(prefab);
			objects[i].SetActive(false);
		}
	}

	/// <summary>
	/// Takes the copies in turn, skipping ones in use; when all are in use the next in turn is reused.
	/// </summary>
	public virtual GameObject GetNextObjectInCache()
	{
		int start = cacheIndex;
		for (int i = 0; i < cacheSize; i++)
		{
			GameObject obj = objects[cacheIndex];
			cacheIndex = (cacheIndex + 1) % cacheSize;
			if (!obj.activeSelf)
				return obj;
		}
		cacheIndex = (start + 1) % cacheSize;
		return objects[start];
	}
}
