/*
 * Pools prefab instances so that objects can be reused instead of being created and destroyed each
 * time. Awake registers the one static instance, initializes every cache and sizes the table of
 * handed-out objects by the summed cache sizes. Spawn takes an object from the cache whose prefab
 * matches, or instantiates one if none does, and Destroy deactivates pooled objects but destroys
 * all others.
 */
using System;
using UnityEngine;

[Serializable]
public class Spawner : MonoBehaviour
{
	[NonSerialized]
	public static Spawner spawner;

	public ObjectCache[] caches;

	public System.Collections.Hashtable activeCachedObjects;

	public virtual void Awake()
	{
		spawner = this;
		var totalCacheSize = 0;
		for (var i = 0; i < caches.Length; i++)
		{
			caches[i].Initialize();
			totalCacheSize += caches[i].cacheSize;
		}
		activeCachedObjects = new System.Collections.Hashtable(totalCacheSize);
	}

	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		ObjectCache objectCache = null;
		if (spawner)
		{
			for (var i = 0; i < spawner.caches.Length; i++)
			{
				// The loop does not stop at a match, so if two caches share a prefab the last one
				// is used.
				if (spawner.caches[i].prefab == prefab)
				{
					objectCache = spawner.caches[i];
				}
			}
		}
		GameObject result;
		if (objectCache == null)
		{
			result = (GameObject)GameObject.Instantiate(prefab, position, rotation);
		}
		else
		{
			var nextObjectInCache = objectCache.GetNextObjectInCache();
			nextObjectInCache.transform.position = position;
			nextObjectInCache.transform.rotation = rotation;
			nextObjectInCache.SetActive(true);
			spawner.activeCachedObjects[nextObjectInCache] = true;
			result = nextObjectInCache;
		}
		return result;
	}

	public static void Destroy(GameObject objectToDestroy)
	{
		// Keys are never removed, so an object stays recognised as pooled after it has been
		// returned (its value is just set to false).
		if (spawner && spawner.activeCachedObjects.ContainsKey(objectToDestroy))
		{
			objectToDestroy.SetActive(false);
			spawner.activeCachedObjects[objectToDestroy] = false;
		}
		else
		{
			GameObject.Destroy(objectToDestroy);
		}
	}
}
