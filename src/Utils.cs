/*
 * Static helpers for colors, the player's language, store links, screen shape, string cleanup and
 * prefab copies. The only state they keep is the LocaleCode entry in PlayerPrefs.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Utils
{
    private const string LocaleKey = "LocaleCode";

    public static Color Color(string hex)
    {
        Color color;
        // A bare hex gets its #, so "ff0000" parses as red; anything unparseable gives white.
        if (!string.IsNullOrEmpty(hex) && !hex.StartsWith("#")) hex = "#" + hex;
        return ColorUtility.TryParseHtmlString(hex, out color) ? color : UnityEngine.Color.white;
    }

    // The language the player chose, else the game's default language, else English.
    public static string GetLocaleCode()
    {
        return PlayerPrefs.GetString(LocaleKey, string.IsNullOrEmpty(LangaugeList.defaultLang) ? "en" : LangaugeList.defaultLang);
    }

    public static void SetLocaleCode(string code)
    {
        PlayerPrefs.SetString(LocaleKey, code);
    }

    public static string GetLanguageName(string code)
    {
        try
        {
            string name = CultureInfo.GetCultureInfo(code).NativeName;
            // Capitalises the first letter of the native name; an unknown code is returned as it
            // is.
            return name.Substring(0, 1).ToUpper() + name.Substring(1);
        }
        catch (CultureNotFoundException)
        {
            return code;
        }
    }

    public static string GetStoreLink()
    {
        ConfigBig.Store store = GameManager.instance.getGameData().GetBigConfig().payload.game.app.store;
        // Every platform but iPhone, the editor included, gets the Android link.
        return Application.platform == RuntimePlatform.IPhonePlayer ? store.ios.url : store.android.url;
    }

    // Tall iPhones (X and later) need extra padding at the top.
    public static bool CheckIfSeriesX()
    {
        // 2436 by 1125 gives about 2.17 and passes; 1334 by 750 gives 1.78 and does not.
        return Application.platform == RuntimePlatform.IPhonePlayer && (float)Screen.height / Screen.width > 2f;
    }

    public static string UrlAsKey(string url)
    {
        // Each character outside letters, digits, dot, underscore and dash becomes _, so "a/b?c"
        // gives "a_b_c".
        return Regex.Replace(url ?? string.Empty, "[^A-Za-z0-9._-]", "_");
    }

    public static string RemoveHTMLTagsFromText(string text)
    {
        // The lazy match drops each tag on its own, so "<b>Hi</b>" gives "Hi"; null gives an empty
        // string.
        return Regex.Replace(text ?? string.Empty, "<.*?>", string.Empty);
    }

    public static GameObject Instantiate(GameObject prefab)
    {
        return Object.Instantiate(prefab);
    }

    public static GameObject CreateNativeAd(GameObject prefab, Transform parent, int siblingIndex)
    {
        // false keeps the prefab's local layout under parent.
        GameObject go = Object.Instantiate(prefab, parent, false);
        go.transform.SetSiblingIndex(siblingIndex);
        return go;
    }
}
