using System;
using UnityEngine;

// A pool of inactive copies of one prefab for the Spawner.
[Serializable]
public class ObjectCache
{
    public GameObject prefab;
    public int cacheSize = 10;

    private GameObject[] objects;
    private int cacheIndex = 0;

    public void Initialize()
    {
        objects = new GameObject[cacheSize];
        for (int i = 0; i < cacheSize; i++)
        {
            objects[i] = UnityEngine.Object.Instantiate(prefab);
            objects[i].SetActive(false);
            objects[i].name = objects[i].name + i;
        }
    }

    // The next inactive copy; when all are in use, the oldest one is taken back.
    public GameObject GetNextObjectInCache()
    {
        for (int i = 0; i < cacheSize; i++)
        {
            GameObject obj = objects[(cacheIndex + i) % cacheSize];
            if (!obj.activeSelf)
            {
                cacheIndex = (cacheIndex + i + 1) % cacheSize;
                return obj;
            }
        }
        GameObject oldest = objects[cacheIndex];
        cacheIndex = (cacheIndex + 1) % cacheSize;
        return oldest;
    }
}
