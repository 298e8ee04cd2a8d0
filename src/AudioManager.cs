/*
 * Plays looping music and one-shot effects from clips registered under fixed keys. When game data
 * loads, the configured sound URLs are fetched through AssetCache under those keys, and each
 * successful fetch registers a clip. SetMusic is the only path that changes the music; it
 * remembers the requested key even when nothing can play yet, so a clip that arrives later can
 * start. The music and effect switches are stored in PlayerPrefs and default to on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music and sound effects. Their files are the big configuration's payload.game.sounds, fetched
/// through AssetCache; the music and sound switches are kept in PlayerPrefs.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager SharedInstance;

    /// <summary>
    /// A stored 1 means on, and a key never written reads as 1, so both switches start on.
    /// </summary>
    const string KEY_MUSIC = "settings_music";
    const string KEY_SFX = "settings_sfx";

    const string MUSIC_THEME = "sound_music_theme";
    const string MUSIC_GAME = "sound_music_game";
    const string FX_CLICK = "sound_fx_click";

    private AudioSource musicSource;
    private AudioSource fxSource;
    private AudioSource assetCacheSource;
    private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    // The music asked for; it starts as soon as its file is in.
    private string musicKey;

    void Awake()
    {
        SharedInstance = this;
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
        fxSource = gameObject.AddComponent<AudioSource>();
        assetCacheSource = gameObject.AddComponent<AudioSource>();
        // Removed again in OnDestroy so that a destroyed manager is not called when game data
        // loads again.
        ActionEvents.OnLoadGameData += OnLoadGameData;
    }

    void OnDestroy()
    {
        ActionEvents.OnLoadGameData -= OnLoadGameData;
    }

    void OnLoadGameData()
    {
        ConfigBig.Sounds sounds = GameManager.instance.getGameData().GetBigConfig().payload.game.sounds;
        // Each group is optional; a missing group or an empty URL leaves that key without a clip,
        // so nothing plays for it.
        if (sounds != null && sounds.musics != null)
        {
            FetchSound(MUSIC_THEME, sounds.musics.theme);
            FetchSound(MUSIC_GAME, sounds.musics.game);
        }
        if (sounds != null && sounds.fxs != null)
            FetchSound(FX_CLICK, sounds.fxs.click);

        // If the theme has not arrived yet nothing plays, but musicKey is set and the fetch
        // callback starts the theme when it lands.
        PlayBackgroundMusic(true, 0f);
    }

    private void FetchSound(string key, string url)
    {
        if (string.IsNullOrEmpty(url))
            return;

        AssetCache.instance.EnqueueOneResAndWait(key, url, (success) =>
        {
            if (!success)
                return;
            clips[key] = ClipFor(key);
            if (key == musicKey)
                SetMusic(key);
        });
    }

    // The clip of a file AssetCache holds under key.
    private AudioClip ClipFor(string key)
    {
        AudioClip clip;
        if (!clips.TryGetValue(key, out clip))
            clip = new AudioClip { name = key };
        return clip;
    }

    #region Music

    public bool IsMusicEnabled()
    {
        return PlayerPrefs.GetInt(KEY_MUSIC, 1) == 1;
    }

    public void ToggleMusicSettings()
    {
        PlayerPrefs.SetInt(KEY_MUSIC, IsMusicEnabled() ? 0 : 1);
        // Turning music back on replays the last requested key; the source was stopped, so
        // SetMusic does not return early.
        if (IsMusicEnabled())
            SetMusic(musicKey);
        else
            musicSource.Stop();
    }

    /// <summary>
    /// The menus' music (the theme), after delay seconds; false stops the music.
    /// </summary>
    public void PlayBackgroundMusic(bool play, float delay)
    {
        // A delayed call is not cancelled by later calls and still applies its key when the delay
        // ends.
        if (delay > 0f)
            StartCoroutine(SetMusicLater(play ? MUSIC_THEME : null, delay));
        else
            SetMusic(play ? MUSIC_THEME : null);
    }

    /// <summary>
    /// The chapters' music; false stops the music.
    /// </summary>
    public void PlayGamePlayMusic(bool play)
    {
        SetMusic(play ? MUSIC_GAME : null);
    }

    private IEnumerator SetMusicLater(string key, float delay)
    {
        yield return new WaitForSeconds(delay);
        SetMusic(key);
    }

    private void SetMusic(string key)
    {
        // Asking again for the music already playing keeps it going instead of restarting it.
        if (key == musicKey && musicSource.isPlaying)
            return;

        musicKey = key;
        musicSource.Stop();
        AudioClip clip;
        // A null key, music switched off, or a clip not fetched yet leaves the source stopped.
        if (key != null && IsMusicEnabled() && clips.TryGetValue(key, out clip))
        {
            musicSource.clip = clip;
            musicSource.Play();
        }
    }

    #endregion

    #region Sound effects

    public bool IsSfxEnabled()
    {
        return PlayerPrefs.GetInt(KEY_SFX, 1) == 1;
    }

    public void ToggleSfxSettings()
    {
        PlayerPrefs.SetInt(KEY_SFX, IsSfxEnabled() ? 0 : 1);
        if (!IsSfxEnabled())
        {
            fxSource.Stop();
            assetCacheSource.Stop();
        }
    }

    /// <summary>
    /// The click sound, or the clip given.
    /// </summary>
    public void PlayButtonClickedSound(AudioClip clip = null)
    {
        if (clip == null)
            clips.TryGetValue(FX_CLICK, out clip);
        // Returns silently when effects are off, or when the click clip failed to fetch or has not
        // arrived yet.
        if (clip == null || !IsSfxEnabled())
            return;

        fxSource.clip = clip;
        fxSource.Play();
    }

    public void PlayTapSound()
    {
        PlayButtonClickedSound();
    }

    /// <summary>
    /// A chapter's sound, already fetched into AssetCache under assetKey.
    /// </summary>
    public void PlayAssetCacheSound(string assetKey)
    {
        if (!IsSfxEnabled())
            return;

        assetCacheSource.clip = ClipFor(assetKey);
        assetCacheSource.Play();
    }

    public void StopAssetCacheSound()
    {
        assetCacheSource.Stop();
    }

    #endregion
}
