/*
 * Pools GameObjects per prefab through a scene singleton. Spawn takes an object from the matching
 * cache and marks it true in the table. Destroy deactivates any object found in the table and
 * marks it false instead of destroying it. Objects outside the table go through Unity's normal
 * Instantiate and Destroy.
 */
using System.Collections;
using UnityEngine;

public class Spawner : MonoBehaviour {

    public static Spawner spawner;
    public ObjectCache[] caches;
    public Hashtable activeCachedObjects;//active cached objects that are currently in-game to be destroyed and despawned

    private void Awake ()
    {
        spawner = this;
        // The capacity is the sum of all cache sizes; for example, caches of 10 and 5 give a table
        // sized for 15.
        int size = 0;//For the size of the Hashtable
      
        for (int i= 0; i < caches.Length; i++)
        {
            caches[i].Initialize();
            size = size + caches[i].cacheSize;
        }

        activeCachedObjects = new Hashtable(size);
    }

    //Spawn cached object
    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        ObjectCache cache = null;
        if (spawner)
        {
            for (int i = 0; i < spawner.caches.Length; i++)
            {
                // The loop has no break, so if two caches share a prefab the later one wins.
                if (spawner.caches[i].prefab == prefab)
                {
                    cache = spawner.caches[i];
                }
            }
        }

        // With no Spawner in the scene, or no matching cache, a plain instance is created and
        // never enters the table.
        if (cache == null)
        {
            return Instantiate(prefab, position, rotation);
        }
        else
        {
            GameObject temp = cache.GetNextObjectInCache();
            temp.transform.position = position;
            temp.transform.rotation = rotation;
            temp.SetActive(true);

            spawner.activeCachedObjects[temp] = true;
            return temp;
        }
    }

    /// <summary>
    /// Matches by prefab name and has no Instantiate fallback, so the name must match a cache and
    /// Awake must already have run. Position and rotation are not set here.
    /// </summary>
    public static GameObject Spawn(string prefabName)
    {
        ObjectCache cache = null;
        if (spawner)
        {
            for (int i = 0; i < spawner.caches.Length; i++)
            {
                 if (spawner.caches[i].prefab.name == prefabName)
                 {
                    cache = spawner.caches[i];
                 }
            }
        }
        GameObject temp = cache.GetNextObjectInCache();
        temp.SetActive(true);

        spawner.activeCachedObjects[temp] = true;
        return temp;
    }

    public static void Destroy(GameObject objectToDestroy)
    {
        // ContainsKey is true for any object ever spawned from a cache, even one already marked
        // false, so a repeat call only deactivates it again.
        if (spawner && spawner.activeCachedObjects.ContainsKey(objectToDestroy))
        {
            objectToDestroy.SetActive(false);
            spawner.activeCachedObjects[objectToDestroy] = false;
        }
        else
        {
            UnityEngine.Object.Destroy(objectToDestroy);
        }
    }
}
