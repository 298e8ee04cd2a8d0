/*
 * Supplies app-wide settings: UI colours built through Utils.Color from hex strings, and values
 * read from a JSON text asset held by GameManager.instance. The first call to any getter parses
 * that JSON once into a flat string-to-string dictionary, so GameManager.instance and its
 * configJSON must exist by then. Typed getters read raw strings from the dictionary and convert
 * them, and a missing key gives a default.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Assets.Scripts.Api
{
    internal class Config
    {

        /// <summary>
        /// Throws FormatException when devMode is present but is not true or false; the check
        /// ignores case and surrounding whitespace.
        /// </summary>
        public static bool IS_DEV_MODE
        {
            get
            {
                _checkInitJsonDict();

                return GetConfigBool("devMode");
            }
        }

        /// <summary>
        /// These are initialised once, when the class is first used, and are public mutable fields,
        /// so other code can reassign them at runtime.
        /// </summary>
        public static Color MAIN_BUTTON_COLOR = Utils.Color("#E52F7C");
        public static Color CHAPTER_TITLE_OVERLAY_COLOR = Utils.Color("#80808080");
        public static Color MAIN_TEXT_COLOR = Utils.Color("#FFFFFF");
        public static Color SETTINGS_TEXT_COLOR = Utils.Color("#000000");

        public static Color POPUP_TITLE_TEXT_COLOR = Utils.Color("#E52F7C");
        public static Color POPUP_DESCRIPTION_TEXT_COLOR = Utils.Color("#747474");

        public static Color LEFT_MENU_TEXT_COLOR = Utils.Color("#FFFFFF");
        public static Color LEFT_MENU_ICON_COLOR = Utils.Color("#FFFFFF");
        public static Color RIGHT_MENU_ICON_COLOR = Utils.Color("#E52F7C");

        public static Color MENU_ENERGY_DAILY_COLOR = Utils.Color("#2DD559");
        public static Color MENU_ENERGY_PREMIUM_COLOR = Utils.Color("#E52F7C");

        public static Color OTHERS_ICONS_COLOR = Utils.Color("#FFFFFF");

        public static Color BANK_FP_BUTTON_COLOR = Utils.Color("#E1A9DB");
        public static Color BANK_FP_PROMO_BANNER_COLOR = Utils.Color("#03C501");
        public static Color CHAPTER_BUTTON_COMPLETED_COLOR = Utils.Color("#15D546");

        public static Color MY_ACCOUNT_TEXT_COLOR = Utils.Color("#323232");
        public static Color MY_ACCOUNT_MERGE_ACCOUNT_BUTTON_COLOR = Utils.Color("#3073F3");
        public static Color DELETE_ACCOUNT_BUTTON_COLOR = Utils.Color("#F43537");
        public static Color FREE_AP_BUTTON = Utils.Color("#E1A9DB");

        public static Color GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR = Utils.Color("#FEA005");
        public static Color GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR = Utils.Color("#03A9F4");
        public static Color GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR = Utils.Color("#E83687");
        public static Color GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR = Color.white;

        public static Color LOGIN_BUTTON = Utils.Color("#FFFFFF");
        public static Color LOGIN_TEXT = Utils.Color("#323232");
        public static Color LOGIN_HEADING_TEXT = Utils.Color("#000000");
        public static Color LOGIN_HEADING_ICON = Utils.Color("#000000");
        
        /// <summary>
        /// Null until first read and never reset, so a changed config asset is not re-read during
        /// the same run.
        /// </summary>
        private static Dictionary<string, string> jsonDict = null;

        private static void _checkInitJsonDict()
        {
            if (jsonDict == null)
            {
                // The JSON must be a single flat object; a nested object or array as a value makes
                // the deserialization throw.
                string jsonData = GameManager.instance.configJSON.text;

                //Store the data as dictionary
                jsonDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            }
        }

        public static string GetConfigString(string key)
        {
            _checkInitJsonDict();

            // A missing key yields an empty string, which the URL getters below treat as a request
            // for the default.
            return jsonDict.ContainsKey(key) ? jsonDict[key] : string.Empty;
        }

        public static bool GetConfigBool(string key)
        {
            _checkInitJsonDict();
            // A missing key yields false, and a present value must pass bool.Parse.
            return jsonDict.ContainsKey(key) ? bool.Parse(jsonDict[key]) : false;
        }

        public static float GetConfigNPCScaleFactor()
        {
            string npcScaleFactor = GetConfigString("npcScaleFactor");
            // A missing or empty key means no scaling, 1.0; any other text must parse as a float with a dot
            // or this throws.
            if (string.IsNullOrEmpty(npcScaleFactor)) return 1.0f;
            return float.Parse(GetConfigString("npcScaleFactor"), System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetConfigGameApiURL()
        {

            // A missing or empty gameApi entry falls back to the built-in API address.
            string apiString = Config.GetConfigString("gameApi");
            if (apiString.Length == 0)
                apiString = "https://www.game-studio.example/api";
            return apiString;
        }
        public static string GetConfigDomainApiURL()
        {

            // The same rule applies to domain, whose default is a bare host name with no scheme.
            string domainString = Config.GetConfigString("domain");
            if (domainString.Length == 0)
                domainString = "www.story-game.example";
            return domainString;
        }

    }
}
