using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads images, sounds and files the server names into Application.persistentDataPath and
/// hands them out by the key each caller chose. A file already there is not fetched again unless
/// its asset is expirable.
/// </summary>
public class AssetCache : MonoBehaviour
{
    public static AssetCache instance;

    // Key -> local file name, for the keys whose asset gave forceLocalFileName.
    private readonly Dictionary<string, string> localNames = new Dictionary<string, string>();

    private static string CacheFolder
    {
        get { return Path.Combine(Application.persistentDataPath, "AssetCache"); }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Fetches every asset not yet cached; done(true) once all are there, done(false) when any failed.
    /// progress(key, count done, count) follows each one. Callbacks come on the main thread.
    /// </summary>
    public void EnqueueResAndWait(Dictionary<string, Asset> assets, Action<bool> done, Action<string, int, int> progress = null)
    {
        ActionSet set = new ActionSet();
        set.finishEvent = done;
        set.progressEvent = progress;
        set.count = assets.Count;
        set.allCnt = assets.Count;

        if (set.count == 0)
        {
            if (done != null) done(true);
            return;
        }

        foreach (KeyValuePair<string, Asset> pair in assets)
        {
            string key = pair.Key;
            Asset asset = pair.Value;
            if (!string.IsNullOrEmpty(asset.forceLocalFileName))
                localNames[key] = asset.forceLocalFileName;

            string path = PathFor(key);
            if (File.Exists(path) && !asset.isExpirable)
            {
                StartCoroutine(Cached(set, key));
                continue;
            }
            StartCoroutine(Download(asset.srcUrl, path, ok => Consumed(set, key, ok)));
        }
    }

    public void EnqueueOneResAndWait(string key, string url, Action<bool> done, bool isExpirable = false, string forceLocalFileName = "")
    {
        Dictionary<string, Asset> assets = new Dictionary<string, Asset>()
        {
            { key, new Asset { srcUrl = url, isExpirable = isExpirable, forceLocalFileName = forceLocalFileName } }
        };
        EnqueueResAndWait(assets, done);
    }

    private IEnumerator Cached(ActionSet set, string key)
    {
        yield return null;
        Consumed(set, key, true);
    }

    private IEnumerator Download(string url, string path, Action<bool> done)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        bool ok = !request.isNetworkError && !request.isHttpError;
        if (ok)
        {
            Directory.CreateDirectory(CacheFolder);
            File.WriteAllBytes(path, request.downloadHandler.data);
        }
        else
        {
            Debug.Log("AssetCache: " + url + " failed: " + request.error);
        }
        done(ok);
    }

    private void Consumed(ActionSet set, string key, bool ok)
    {
        if (!ok)
            set.errorCount++;
        set.Consume();

        if (set.progressEvent != null)
            set.progressEvent(key, set.progressCnt, set.allCnt);
        if (set.count == 0 && set.finishEvent != null)
            set.finishEvent(set.errorCount == 0);
    }

    private string PathFor(string key)
    {
        string name;
        if (!localNames.TryGetValue(key, out name))
            name = key;
        foreach (char c in Path.GetInvalidFileNameChars())
            name = name.Replace(c, '_');
        return Path.Combine(CacheFolder, name);
    }

    /// <summary>
    /// The cached image under key, with the size of its picture; null when nothing is cached.
    /// </summary>
    public Texture2D LoadImage(string key)
    {
        string path = PathFor(key);
        if (!File.Exists(path))
            return null;

        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        texture.name = key;
        return texture;
    }

    public Sprite LoadSprite(string key)
    {
        Texture2D texture = LoadImage(key);
        if (texture == null)
            return null;
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// The cached JSON file under key read as a flat dictionary (the downloaded localization); null
    /// when nothing is cached.
    /// </summary>
    public Dictionary<string, string> GetDictionaryForJSON(string key)
    {
        string path = PathFor(key);
        if (!File.Exists(path))
            return null;
        return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
    }

    public void ClearAllCache()
    {
        if (Directory.Exists(CacheFolder))
            Directory.Delete(CacheFolder, true);
        localNames.Clear();
    }
}
