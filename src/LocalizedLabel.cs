/*
 * Fills a UI Text with localized text, either from a single localizedKey or from a template
 * written into the Text itself. Awake caches the Text and detects templates, OnEnable fills it
 * once LocalizationManager has a dictionary, and the OnLoadGameData event refills labels active at
 * that moment.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedLabel : MonoBehaviour
{

    [SerializeField]
    private string localizedKey;
    private Text textComponent;
    private bool stringParseTranslation = false;
    private string stringParseText;

    [SerializeField]
    private bool shouldCapitalize = true;
    // Use this for initialization
    void Awake()
    {
        ActionEvents.OnLoadGameData += HandleOnLoadGameData;
        ActionEvents.OnLanguageChanged += HandleOnLanguageChanged;
        
        textComponent = gameObject.GetComponent<Text>();
        // A Text starting with !! is a template; the rest is saved in stringParseText, so later
        // refills still see the template after the Text has been overwritten.
        if (textComponent != null && textComponent.text.StartsWith("!!"))
        {
            stringParseTranslation = true;
            stringParseText = textComponent.text.Substring(2);
        }
    }

    void OnEnable()
    {
        // Before the dictionary exists the label is left alone and waits for OnLoadGameData.
        if (LocalizationManager.SharedInstance.IsDictionaryLoaded())
        {
            this.SetTextFromKey();
        }
    }

    private void SetTextFromKey()
    {
        if( stringParseTranslation )
        {
            string outputString = string.Empty;
            string[] sequences = stringParseText.Split(new string[] { "$$" }, StringSplitOptions.None);
            for (int i = 0; i < sequences.Length; i++)
            {
                // Even pieces are literal and odd pieces are keys: Hi $$name$$! splits into "Hi ",
                // "name" and "!", giving Hi, the value for name, then !; template output is never
                // upper-cased.
                if ((i & 1) == 0)
                {
                    outputString += sequences[i];
                }
                else
                {
                    outputString += LocalizationManager.SharedInstance.GetValueForKey(sequences[i]);
                }
            }
            
            if (textComponent == null)
            {
                textComponent = gameObject.GetComponent<Text>();
            }
        
            textComponent.text = outputString;
        }
        else if (localizedKey.Length > 0)
        {
            // Plain mode looks up one key, upper-cased when shouldCapitalize is set, which is the
            // default.
            string localizedText = LocalizationManager.SharedInstance.GetValueForKey(localizedKey);
            
            if( shouldCapitalize )
            {
                localizedText = localizedText.ToUpper();
            }
            
            if (textComponent == null)
            {
                textComponent = gameObject.GetComponent<Text>();
            }
        
            textComponent.text = localizedText;
        }
        else
        {
            Debug.LogWarning("Localization key for gameobject: " + gameObject.name + " is missing ("+GetGameObjectPath(this.gameObject)+")");
        }
    }

    public static string GetGameObjectPath(GameObject obj)
    {
        // Walks up to the root: Label under Panel under Canvas yields /Canvas/Panel/Label.
        string path = "/" + obj.name;
        while (obj.transform.parent != null)
        {
            obj = obj.transform.parent.gameObject;
            path = "/" + obj.name + path;
        }
        return path;
    }

    private void HandleOnLoadGameData()
    {
        // activeSelf checks only this object's own flag, not whether its parents are active.
        if (gameObject && gameObject.activeSelf)
        {
            SetTextFromKey();
        }
        
    }

    private void HandleOnLanguageChanged()
    {
    }
}
