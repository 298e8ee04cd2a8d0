/*
 * Wraps the OneSignal SDK in a singleton that lives on its own GameObject, created on first access
 * and kept across scene loads. Init reads the app id from the loaded game config, or uses a fixed
 * id in dev mode. It then starts OneSignal with a handler for opened notifications and shows
 * in-focus notifications as regular ones. AddTag initializes on first use. The opened handler
 * reads the notification's "page" value and, for a logged-in user, opens the matching menu screen.
 */
using UnityEngine;
using Assets.Scripts.Api;

namespace ThirdParty.Notifications
{
    public class OneSignalManager : MonoBehaviour
    {
        private static OneSignalManager _instance;

        private bool isInitialized = false;

        public static OneSignalManager SharedInstance
        {
            get
            {
                if (_instance == null)
                {
                    // Only this getter assigns _instance, so a OneSignalManager added any other
                    // way is never returned here.
                    _instance = new GameObject("_OneSignalManager").AddComponent<OneSignalManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        public void Init()
        {
            // The whole config chain must already be loaded, because a null link anywhere throws.
            string appId = GameManager.instance.getGameData().GetBigConfig().payload.game.plugins.oneSignal.appId;

            if (Config.IS_DEV_MODE)
            {
                appId = "YOUR_ONESIGNAL_DEV_APP_ID";
            }

            OneSignal.StartInit(appId)
                .HandleNotificationOpened(HandleNotificationOpened)
                .EndInit();

            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
            isInitialized = true;
        }

        public void AddTag(string key, string value)
        {
            // Sending a tag before any Init call starts the SDK first. A direct call to Init still
            // runs it again.
            if (!isInitialized)
            {
                Init();
            }

            OneSignal.SendTag(key, value);
        }

        private static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            // Opened notifications are ignored until a user is logged in.
            if (!GameManager.instance.getGameData().IsUserLoggedIn())
            {
                return;
            }

            if (result.notification.payload.additionalData.ContainsKey("page"))
            {
                // The value is compared as a string. "GAMEPLAY" and unknown values do nothing, and
                // DRESSUP opens only when dress-up is enabled.
                switch (result.notification.payload.additionalData["page"].ToString())
                {
                    case "FREEPA":
                        MenuScreen.instance.FreeApClickEvent();
                        break;
                    case "GAMEPLAY":
                        break;
                    case "BANK":
                        MenuScreen.instance.BankClickEvent();
                        break;
                    case "DRESSUP":
                        if (MenuScreen.instance.isDressupEnabled)
                        {
                            MenuScreen.instance.DressUpClickEvent();
                        }
                        break;
                }
            }
        }
    }
}
