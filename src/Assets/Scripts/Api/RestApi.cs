/*
 * Builds the server's endpoint addresses as strings and sends nothing itself. Every address is the
 * configured game API base joined to a relative path, with ids placed in the path and flags or
 * text in the query string. Callers pair each address with the HTTP method noted above it.
 */
using UnityEngine;

namespace Assets.Scripts.Api
{
    /// <summary>
    /// Addresses of the game's server. Each caller sets the HTTP method; the notes give the one it uses.
    /// </summary>
    public static class RestApi
    {
        /// <summary>
        /// Joins a relative path to the base URL from Config. Trailing slashes are trimmed from the
        /// base first, and none of these paths starts with a slash, so exactly one slash separates
        /// them whether or not the configured base ends in one: a base ending in "/api/" plus
        /// "config" gives "/api/config".
        /// </summary>
        private static string Url(string path)
        {
            // Config.GetConfigGameApiURL is read on every call, so a base changed at runtime
            // applies to the next address built.
            return Config.GetConfigGameApiURL().TrimEnd('/') + "/" + path;
        }

        /// <summary>
        /// Encodes a boolean query parameter as "1" or "0", the form the animated and video
        /// parameters use.
        /// </summary>
        private static string Flag(bool value)
        {
            return value ? "1" : "0";
        }

        /// <summary>
        /// Reports "ios" only on the iPhone player; every other runtime, including the editor and
        /// desktop players, reports "android".
        /// </summary>
        public static string getPlatform()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
        }

        // GET
        public static string getAPI_BigConfiguration() { return Url("config"); }
        // GET (through AssetCache)
        public static string getAPI_downloadLocalization() { return Url("localization/" + Utils.GetLocaleCode()); }

        // PUT signs in (without e-mail and password, as a guest), POST signs up
        public static string getAPI_welsanoUserLogin() { return Url("users"); }
        // PUT
        public static string getAPI_FbLoginUser() { return Url("users/facebook"); }
        // POST or PUT
        public static string getAPI_FbRegisterUser() { return Url("users/facebook/register"); }
        // POST
        public static string getAPI_recoverPassword() { return Url("users/password"); }
        // DELETE
        public static string getAPI_deleteAccountAllGames() { return Url("users/me"); }
        // DELETE
        public static string getAPI_deleteAccountThisGame() { return Url("avatars/me"); }
        // DELETE
        public static string getAPI_deleteAvatarsCurrentCache() { return Url("avatars/me/cache"); }
        // GET
        public static string getAPI_GetUserName(int avatarId) { return Url("avatars/" + avatarId + "/username"); }
        // PUT, body { username }
        public static string postAPI_PostUpdateUserName(int avatarId, string username)
        {
            // The new username travels in the query string, escaped with Uri.EscapeDataString so
            // that spaces, ampersands and other reserved characters cannot break the query; a
            // space becomes %20.
            return Url("avatars/" + avatarId + "/username?username=" + System.Uri.EscapeDataString(username));
        }

        // GET
        public static string getAPI_GetChaptersGroupList() { return Url("chapters/groups"); }
        // PUT
        public static string getAPI_ChapterStart(int chapterId) { return Url("chapters/" + chapterId + "/start"); }
        // PUT
        public static string getAPI_ChapterRestart(int chapterId) { return Url("chapters/" + chapterId + "/restart"); }
        // PUT
        public static string getAPI_ChapterAnswer(int answer, bool animated) { return Url("chapters/answer/" + answer + "?animated=" + Flag(animated)); }
        // GET
        public static string getAPI_GetChapterAssets() { return Url("chapters/assets"); }
        // GET
        public static string getAPI_chapterSMSList(int npc_id) { return Url("chapters/sms/" + npc_id); }

        // GET
        public static string getAPI_GetBankList() { return Url("bank"); }
        // POST
        public static string getAPI_PurchaseIAP() { return Url("bank/purchase"); }

        // GET
        public static string GetAPI_GetCalendarData() { return Url("rewards/calendar"); }
        // GET
        public static string getAPI_checkDailyReward() { return Url("rewards/daily"); }
        // GET
        public static string getAPI_openDailyReward(int avatarId, bool isVideoWatched)
        {
            // Example: avatar 7 with the video watched gives "rewards/daily/7/open?video=1", and
            // without it "video=0".
            return Url("rewards/daily/" + avatarId + "/open?video=" + Flag(isVideoWatched));
        }
        // GET
        public static string getAPI_checkRandomChest() { return Url("rewards/chest"); }
        // GET
        public static string getAPI_openRandomChest() { return Url("rewards/chest/open"); }

        // GET
        public static string getAPI_GetFaqList() { return Url("support/faq"); }
        // POST
        public static string postAPI_ContactSend() { return Url("support/contact"); }
        // POST
        public static string postAPI_ReportSend() { return Url("support/report"); }

        // GET
        public static string getAPI_GetPromoteDetails() { return Url("games/promote"); }
        // GET
        public static string getAPI_GetPictureList() { return Url("pictures"); }

        // GET
        public static string getAPI_DressUp_GetCategories() { return Url("dressup/categories"); }
        // GET
        public static string getAPI_DressUp_GetItems(int categoryId) { return Url("dressup/categories/" + categoryId + "/items"); }
        // GET
        public static string getAPI_DressUp_GetItemsBought() { return Url("dressup/items"); }
        // POST
        public static string postAPI_DressUp_BuyItem(int itemId) { return Url("dressup/items/" + itemId); }
        // GET
        public static string getAPI_DressUp_GetItemAvatar() { return Url("dressup/avatar"); }
        // PUT, body { bodies, dressup }
        public static string postAPI_DressUp_AddItemAvatar() { return Url("dressup/avatar"); }

        // POST
        public static string PostAPI_ReportIAP(string state) { return Url("reports/iap/" + state); }
        // POST
        public static string getAPI_ReportAnalytics() { return Url("reports/analytics"); }
        // POST
        public static string getAPI_ReportError() { return Url("reports/error"); }
    }
}
