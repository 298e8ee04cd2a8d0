/*
 * Keeps one persistent component mapping localization keys to text for the current locale.
 * SharedInstance creates it on first access on a new GameObject kept across scene loads; its Awake
 * subscribes to ActionEvents.OnLanguageChanged, whose handler drops the dictionary so the next
 * lookup loads the new locale. LoadDictionary fills it from AssetCache, and GetValueForKey falls
 * back to a Resources file if nothing is loaded yet.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    private static LocalizationManager _instance;
    private Dictionary<string, string> localTextDictionary;

    private LocalizationManager()  {}

    public static LocalizationManager SharedInstance
    {
        get
        {
            if (_instance == null )
            {
                _instance = new GameObject("_LocalizationManager").AddComponent<LocalizationManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            
            return _instance;
        }
    }

    void Awake()
    {
        ActionEvents.OnLanguageChanged += HandleOnLanguageChanged;
    }

    public void LoadDictionary()
    {
        if (localTextDictionary == null)
        {
            // Loads only when empty; with locale code en the AssetCache key is
            // game_json_localize_en.
            localTextDictionary = AssetCache.instance.GetDictionaryForJSON("game_json_localize_" + Utils.GetLocaleCode());
        }
    }

    public bool IsDictionaryLoaded()
    {
        return localTextDictionary != null;
    }

    private Dictionary<string, string> GetDictionaryJSON(String lang_code)
    {
        TextAsset file = Resources.Load<TextAsset>("Languages/" + lang_code);
        return JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
    }

    public string GetValueForKey(string key, bool shouldCapitalize = false)
    {
        if (localTextDictionary == null)
        {
            // Fallback for lookups made before LoadDictionary: reads Resources/Languages/<code> as
            // a flat JSON object of string pairs.
            localTextDictionary = GetDictionaryJSON(Utils.GetLocaleCode());
        }

        if (key != null)
        {
            string valueForKey;
            if (localTextDictionary != null && localTextDictionary.TryGetValue(key, out valueForKey))
            {
                if (shouldCapitalize)
                {
                    valueForKey = valueForKey.ToUpper();
                }
				
                return valueForKey;
            }
            else
            {
                Debug.LogWarning("Localization Text for key: " + key + " is missing.");
                // Returning the key itself keeps the label readable when a translation is missing,
                // so key menu_play shows as menu_play.
                return key;
            }
        }
        else
        {
            Debug.LogWarning("Key sent to LocalizationManager.GetValueForKey is null");
            return "missing_key";
        }
    }

    void HandleOnLanguageChanged()
    {
        // Cleared rather than reloaded; the next GetValueForKey or LoadDictionary call reads the
        // new locale.
        localTextDictionary = null;
    }
}
