using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What GameManager.getGameData() hands out: the big configuration from the server and the player's
/// session (token, user, avatar, energy). The session is kept in PlayerPrefs so the next start skips
/// the title screen.
/// </summary>
public class GameData
{
    const string KEY_TOKEN = "session_token";
    const string KEY_USER_ID = "session_user_id";
    const string KEY_AVATAR_ID = "session_avatar_id";
    const string KEY_GUEST = "session_guest";
    const string KEY_EMAIL = "session_email";
    const string KEY_APP_CACHE_VERSION = "_payload_appCacheVersion";

    private ConfigBig.RootObject bigConfig;

    private string token = string.Empty;
    private int userId;
    private int avatarId;
    private bool isGuest;
    private string email = string.Empty;

    public string Username { get; set; }
    public int ChangePAPrice { get; set; }
    public string EmailId { get { return email; } }
    public bool IsGuestUser { get { return isGuest; } }

    #region Big configuration

    public void SetBigConfig(ConfigBig.RootObject config)
    {
        bigConfig = config;

        // SplashScreen clears the asset cache when the server's cache version differs from this one.
        if (config.payload.game.appCacheVersion != null)
            PlayerPrefs.SetString(KEY_APP_CACHE_VERSION, config.payload.game.appCacheVersion);

        if (config.payload.game.ux != null && config.payload.game.ux.player != null && config.payload.game.ux.player.energy != null)
        {
            MenuScreen.maxDaily = config.payload.game.ux.player.energy.daily;
            MenuScreen.startEnergy = config.payload.game.ux.player.energy.start;
        }
    }

    public ConfigBig.RootObject GetBigConfig()
    {
        return bigConfig;
    }

    public ConfigBig.Theme GetTheme()
    {
        if (bigConfig == null || bigConfig.payload == null || bigConfig.payload.ui == null)
            return null;
        return bigConfig.payload.ui.theme;
    }

    #endregion

    #region Session

    /// <summary>
    /// Takes the session from a sign-in or sign-up answer. False when the answer carries errors or no
    /// token; the session is then left as it was.
    /// </summary>
    public bool SetLoggedState(LoginResponse.RootObject data)
    {
        if (data == null || GameManager.instance.Response_HasErrors(data) || data.payload == null || string.IsNullOrEmpty(data.payload.token))
            return false;

        token = data.payload.token;
        if (data.payload.user != null)
        {
            userId = data.payload.user.id;
            isGuest = data.payload.user.guest;
            email = data.payload.user.email ?? string.Empty;
        }
        if (data.session != null && data.session.avatar != null)
            avatarId = data.session.avatar.id;
        Username = null;

        PlayerPrefs.SetString(KEY_TOKEN, token);
        PlayerPrefs.SetInt(KEY_USER_ID, userId);
        PlayerPrefs.SetInt(KEY_AVATAR_ID, avatarId);
        PlayerPrefs.SetInt(KEY_GUEST, isGuest ? 1 : 0);
        PlayerPrefs.SetString(KEY_EMAIL, email);
        PlayerPrefs.Save();
        return true;
    }

    public bool IsUserPersisted()
    {
        return !string.IsNullOrEmpty(PlayerPrefs.GetString(KEY_TOKEN));
    }

    public void LoadUserIfPersisted()
    {
        if (!IsUserPersisted())
            return;

        token = PlayerPrefs.GetString(KEY_TOKEN);
        userId = PlayerPrefs.GetInt(KEY_USER_ID);
        avatarId = PlayerPrefs.GetInt(KEY_AVATAR_ID);
        isGuest = PlayerPrefs.GetInt(KEY_GUEST) == 1;
        email = PlayerPrefs.GetString(KEY_EMAIL);
    }

    /// <summary>
    /// Forgets the session, in memory and in PlayerPrefs; saveNow writes PlayerPrefs to disk at once.
    /// </summary>
    public void ResetPersistentUser(bool saveNow)
    {
        token = string.Empty;
        userId = 0;
        avatarId = 0;
        isGuest = false;
        email = string.Empty;
        Username = null;
        ChangePAPrice = 0;

        PlayerPrefs.DeleteKey(KEY_TOKEN);
        PlayerPrefs.DeleteKey(KEY_USER_ID);
        PlayerPrefs.DeleteKey(KEY_AVATAR_ID);
        PlayerPrefs.DeleteKey(KEY_GUEST);
        PlayerPrefs.DeleteKey(KEY_EMAIL);
        if (saveNow)
            PlayerPrefs.Save();
    }

    public bool IsUserLoggedIn()
    {
        return !string.IsNullOrEmpty(token);
    }

    /// <summary>
    /// 0 for a guest: only registered users have an account of their own.
    /// </summary>
    public int GetUserId()
    {
        return isGuest ? 0 : userId;
    }

    public int GetAvatarId()
    {
        return avatarId;
    }

    /// <summary>
    /// Headers of every request to the game's server: the session token, once there is one, and the
    /// player's language.
    /// </summary>
    public Dictionary<string, string> buildAuthDict()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(token))
            headers.Add("Authorization", "Bearer " + token);
        headers.Add("Accept-Language", Utils.GetLocaleCode());
        return headers;
    }

    /// <summary>
    /// Shows the energy the server reported in the menu.
    /// </summary>
    public void UpdateEnergyInfo(int energyDaily, int energyPremium)
    {
        if (MenuScreen.instance != null)
            MenuScreen.instance.UpdatePlayerInfo(energyDaily, energyPremium);
    }

    #endregion
}
