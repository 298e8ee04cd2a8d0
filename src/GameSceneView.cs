/*
 * Keeps two snapshots of a scene: one being built and one already on screen. It animates the
 * change between them: character slots, the background, a blurred copy of the background, and
 * camera filters. A caller first runs CustomInit, then for each scene calls StartAdding, fills the
 * new snapshot through the setters (background, characters, focus, zoom, filters, face), and
 * finally calls Anim_ApplyNewSceneView. That method runs in two timed phases. The first fades out
 * what changed and closes filters. The second, started by name with Invoke, opens the new
 * background and brings in new characters, zoom, scroll and the speaking animation. The arrays of
 * Spine instances, home positions and scales are shared across all of these steps, and DOTween
 * tweens and MonoBehaviour.Invoke timers carry the timing.
 */
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;
using System;
using ThirdParty.Mediation;

public class GameSceneView : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at whichever instance awoke last; CleanForEndOfChapter goes
    /// through it.
    /// </summary>
    public static GameSceneView instance;

    /// <summary>
    /// Background fade durations. They are returned as wait times so callers know how long each
    /// phase takes. The fade-out time also delays HideAllCharacters and RemoveAnimationObjects.
    /// </summary>
    const float TIME_NEW_BACKGROUND_FADEIN_TIME = 2f;
    const float TIME_OLD_BACKGROUND_FADEOUT_TIME = 2f;

    /// <summary>
    /// Used only for static sprite characters. Their scale is the NPC scale factor times 0.765
    /// times 1500 divided by the texture height; for example, a factor of 1 and a 1500-pixel-high
    /// texture give a scale of 0.765.
    /// </summary>
    const float SCALE_CHARACTERS_FACTOR = 0.765f;

    const float ANIM_TIME_CHARACTER_FADE_IN = 1.0f;
    const float ANIM_TIME_CHARACTER_FADE_OUT = 0.3f;
    const float ANIM_TIME_CHARACTER_MOVE_IN = 1f;

    const float ANIM_TIME_ZOOM_IN = 0.7f;

    /// <summary>
    /// The x gap between slot 0 and slot 1, captured once in CustomInit. ShowTo multiplies it by a
    /// slot index to scroll every slot together.
    /// </summary>
    float distanceBetweenCharacters;

    /// <summary>
    /// Size of every per-slot array here and in GameSceneViewState. imgCharacter must hold at least
    /// this many objects, or Awake and CustomInit index past its end.
    /// </summary>
    const int MAX_CHARACTERS = 10;

    /// <summary>
    /// One Spine instance per slot. An entry is null for sprite slots and after the instance has
    /// been destroyed.
    /// </summary>
    Spine.Unity.SkeletonAnimation[] animCharacter = new Spine.Unity.SkeletonAnimation[MAX_CHARACTERS];
    SpriteRenderer[] spRenderer = new SpriteRenderer[MAX_CHARACTERS];
    /// <summary>
    /// Home world positions, already lowered by the NPC scale offset in CustomInit. ShowTo, ZoomOut
    /// and Anim_SceneAnimNew all position characters relative to these.
    /// </summary>
    Vector3[] baseLocCharacter = new Vector3[MAX_CHARACTERS];
    /// <summary>
    /// Local positions captured when the drunk effect starts; each DrunkEffect tick jitters
    /// characters around these, not around their current spot.
    /// </summary>
    Vector3[] drunkCharacterLocation = new Vector3[MAX_CHARACTERS];

    /// <summary>
    /// currState is filled by the setters; prevState describes what is currently on screen. Every
    /// animation decision compares the two.
    /// </summary>
    GameSceneViewState currState;
    GameSceneViewState prevState;

    public GameObject imgBackground = null;
    public GameObject imgBackgroundBlurred = null;
    public GameObject[] imgCharacter;

    SpriteRenderer sprBackground = null;
    SpriteRenderer sprBackgroundBlurred = null;
    public SpriteRenderer sprBlood = null;

    public Camera camera;
    public Grayscale cameraGrayscale;
    public SepiaTone cameraSepiaTone;
    ColorCorrectionCurves[] cameraColorCorrectionCurves;
    public VignetteAndChromaticAberration cameraVignetteAndChromaticAberration;
    public BlurOptimized cameraBlurOptimized;
    public BloomOptimized cameraBloomOptimized;

    Spine.Unity.SkeletonAnimation currentSpeakAnimCharacter;

    /// <summary>
    /// Caches the sprite renderers, deactivates the whole object, hides the blurred backdrop and
    /// collects the camera's ColorCorrectionCurves. Index 0 is later driven by the flashback filter
    /// and index 1 by the blood filter, so the camera needs at least two.
    /// </summary>
    void Awake()
    {
        instance = this;

        currState = new GameSceneViewState();
        prevState = new GameSceneViewState();

        if(spRenderer == null)
            spRenderer = new SpriteRenderer[MAX_CHARACTERS];

        for(int n=0; n<MAX_CHARACTERS; n++) {
            spRenderer[n] = imgCharacter[n].GetComponent<SpriteRenderer>();
        }

        sprBackground = imgBackground.GetComponent<SpriteRenderer>();
        sprBackgroundBlurred = imgBackgroundBlurred.GetComponent<SpriteRenderer>();

        EnableDisable(false);

        imgBackgroundBlurred.gameObject.SetActive(false);

        cameraColorCorrectionCurves = camera.GetComponents<ColorCorrectionCurves>();
    }

    /// <summary>
    /// Base scales for sprite and Spine characters before the configured NPC scale factor is
    /// applied.
    /// </summary>
    const float STATIC_CHARACTER_BASE_SCALE = 0.77f;
    const float ANIMATION_CHARACTER_BASE_SCALE = 0.58f;
    /// <summary>
    /// The y of the most recently spawned Spine instance. ZoomOut returns every Spine character to
    /// this height.
    /// </summary>
    float baseLocAnimCharacter_y;
    Vector3[] baseAnimScale;
    Vector3[] baseScale;

    bool wasBaseInit = false;
    /// <summary>
    /// The first call captures home positions and base scales. Each home y is lowered by (1 -
    /// factor) * 2.5; a factor of 0.8 lowers it by 0.5. Every call then clears both snapshots, puts
    /// each slot back at its home and baseScale, recentres the background layers and hides all
    /// characters. baseScale entries are rewritten by Anim_SceneAnimNew, so later calls restore
    /// those rewritten values.
    /// </summary>
    public void CustomInit()
    {
        if (!wasBaseInit) {
            wasBaseInit = true;

            for (int n = 0; n < MAX_CHARACTERS; n++) {
                baseLocCharacter[n] = imgCharacter[n].transform.position;
                baseLocCharacter[n].y -= (1f - Assets.Scripts.Api.Config.GetConfigNPCScaleFactor()) * 2.5f;
            }

            // Assumes evenly spaced slots with slot 1 to the right of slot 0; a negative gap would
            // reverse the scroll direction in ShowTo.
            distanceBetweenCharacters = baseLocCharacter[1].x - baseLocCharacter[0].x;

            baseScale = new Vector3[MAX_CHARACTERS] {
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * STATIC_CHARACTER_BASE_SCALE, 1f)
            };

            baseAnimScale = new Vector3[MAX_CHARACTERS] {
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, 1f),
                new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * ANIMATION_CHARACTER_BASE_SCALE, 1f)
            };
        }

        // Both snapshots are cleared, so the next Anim_ApplyNewSceneView treats every character
        // and the background as new.
        currState.Reset();
        prevState.Reset();

        for (int n = 0; n < MAX_CHARACTERS; n++) {
            imgCharacter[n].transform.position = baseLocCharacter[n];
            imgCharacter[n].transform.localScale = baseScale[n];
        }

        imgBackground.transform.localPosition = new Vector3(0, 0, imgBackground.transform.localPosition.z);
        imgBackgroundBlurred.transform.localPosition = new Vector3(0, 0, imgBackgroundBlurred.transform.localPosition.z);

        imgBackground.gameObject.SetActive(false);

        HideAllCharacters();
    }

    /// <summary>
    /// Loads a fixed Spine prefab and parents it under the character container. It is not stored in
    /// animCharacter, so no other method here fades, moves or destroys it.
    /// </summary>
    void AddTestSpinePrefab()
    {
        GameObject spineBoyContainer = imgCharacter[0].transform.parent.gameObject;
        string s = "NpcAnimations/" + "NpcAnim_" + "Britney";
        GameObject spineBoy = (GameObject)Instantiate(Resources.Load(s));
        spineBoy.transform.parent = spineBoyContainer.transform;
    }

    /// <summary>
    /// Makes every character invisible at once and clears the previous snapshot's names. As a
    /// result, Anim_SceneAnimNew treats each named character in the next scene as new and fades it
    /// in again. The loop runs to imgCharacter.Length while the state arrays hold MAX_CHARACTERS
    /// entries.
    /// </summary>
    private void HideAllCharacters()
    {
        for (int n = 0; n < imgCharacter.Length; n++)
        {
            spRenderer[n].DOFade(0f, 0f);
            prevState.chName[n] = string.Empty;
            prevState.chNpcId[n] = -1;
            imgCharacter[n].gameObject.SetActive(false);
        }
    }

    public void SetBackground(Sprite sp)
    {
        currState.spBackground = sp;
    }

    /// <summary>
    /// Must precede the setters for each scene: the snapshot just shown becomes the previous one,
    /// and the current one starts empty.
    /// </summary>
    public void StartAdding()
    {
        currState.CopyTo(prevState);
        currState.Reset();
    }

    /// <summary>
    /// Add methods write at index numberOfCharacters, so this value decides which slot the next
    /// added character takes.
    /// </summary>
    public void SetNumberOfCharacters(int n)
    {
        currState.numberOfCharacters = n;
    }

    /// <summary>
    /// Appends a Spine character to the next free slot. A repeated npc_id is ignored, but only the
    /// first numberOfCharacters slots are checked. An eleventh add indexes past the arrays.
    /// </summary>
    public void AddCharacterAnimation(string characterName, int npc_id, string animationName)
    {
        for(int n=0; n<currState.numberOfCharacters; n++) {
            if (currState.chNpcId[n] == npc_id)
                return;
        }

        // Stored name becomes the resource path "NpcAnimations/<name>_anim" in Anim_SceneAnimNew.
        currState.animations[currState.numberOfCharacters] = animationName;
        currState.chName[currState.numberOfCharacters] = characterName;
        currState.chNpcId[currState.numberOfCharacters] = npc_id;
        currState.isAnim[currState.numberOfCharacters] = true;
        currState.numberOfCharacters++;
    }

    /// <summary>
    /// Same append and duplicate rule as AddCharacterAnimation, but the slot is marked as a static
    /// sprite.
    /// </summary>
    public void AddCharacterImage(string characterName, int npc_id, Sprite sp)
    {
        for (int n = 0; n < currState.numberOfCharacters; n++)
        {
            if (currState.chNpcId[n] == npc_id)
                return;
        }

        currState.sp[currState.numberOfCharacters] = sp;
        currState.chName[currState.numberOfCharacters] = characterName;
        currState.chNpcId[currState.numberOfCharacters] = npc_id;
        currState.isAnim[currState.numberOfCharacters] = false;
        currState.numberOfCharacters++;
    }

    public void SetFocusOn(string chName)
    {
        currState.chFocus = chName;
    }

    /// <summary>
    /// Looks the name up among characters already added, so the character must be added first. An
    /// unknown name stores -1 (no zoom) while blur is still switched on.
    /// </summary>
    public void SetZoomInCharacter(string chName)
    {
        currState.zoomed = FindCharacterIdByName(chName);
        currState.filterBlur = true;
    }

    /// <summary>
    /// An empty or unknown name does nothing; otherwise the scroll takes one second.
    /// </summary>
    public void ScrollToCharacter(string chName)
    {
        if (chName.Length > 0)
        {
            int n = FindCharacterIdByName(chName);
            if (n != -1)
            {
                ShowTo(n, 1);
            }
        }
    }

    /// <summary>
    /// Shifts every slot left by gap times whichCharacter so the chosen slot lands on slot 0's home
    /// x. With a gap of 4 and whichCharacter 2, slot 2 (home x0+8) moves to x0. Spine slots without
    /// an instance are skipped.
    /// </summary>
    public void ShowTo(int whichCharacter, int time)
    {
        for (int n = 0; n < MAX_CHARACTERS; n++)
        {
            if (currState.isAnim[n])
            {
                if (animCharacter[n] != null)
                {
                    animCharacter[n].transform.DOMoveX(baseLocCharacter[n].x - distanceBetweenCharacters * whichCharacter, time);
                }
            }
            else
            {
                imgCharacter[n].transform.DOMoveX(baseLocCharacter[n].x - distanceBetweenCharacters * whichCharacter, time);
            }
        }
    }

    /// <summary>
    /// Searches the previous snapshot; it returns 1, not -1, when no name matches.
    /// </summary>
    private int FindPrevCharacterIdByName(string chName)
    {
        for(int n=0; n<prevState.chName.Length; n++) {
            if (chName.Equals(prevState.chName[n]))
                return n;
        }

        return 1;
    }

    /// <summary>
    /// Returns the first matching slot or -1. Empty slots hold string.Empty, so an empty name
    /// returns the first empty slot.
    /// </summary>
    private int FindCharacterIdByName(string chName)
    {
        for (int n = 0; n < currState.chName.Length; n++)
        {
            if (chName.Equals(currState.chName[n]))
                return n;
        }

        return -1;
    }

    /// <summary>
    /// Zero-duration tweens jump straight to the zoomed pose: y -3.28 and 1.32 times base scale.
    /// Spine characters also get -3.28 here, whereas ZoomIn moves them to -9.67.
    /// </summary>
    private void ApplyZoomImmediately(int n)
    {
        if (currState.isAnim[n])
        {
            if (animCharacter[n] != null)
            {
                animCharacter[n].transform.DOMoveY(-3.28f, 0);
                animCharacter[n].transform.DOScaleX(1.32f * baseAnimScale[n].x, 0f);
                animCharacter[n].transform.DOScaleY(1.32f * baseAnimScale[n].y, 0f);
            }
        }
        else
        {
            imgCharacter[n].transform.DOMoveY(-3.28f, 0);
            imgCharacter[n].transform.DOScaleX(1.32f * baseScale[n].x, 0f);
            imgCharacter[n].transform.DOScaleY(1.32f * baseScale[n].y, 0f);
        }
    }

    /// <summary>
    /// Tweens the slot to the zoomed pose over 0.7 s and returns that time. Spine slots without an
    /// instance are skipped but still report the wait.
    /// </summary>
    private float ZoomIn(int n)
    {
        float wait = ANIM_TIME_ZOOM_IN;

        if (currState.isAnim[n])
        {
            if (animCharacter[n] != null)
            {
                animCharacter[n].transform.DOMoveY(-9.67f, wait);
                animCharacter[n].transform.DOScaleX(1.32f * baseAnimScale[n].x, wait);
                animCharacter[n].transform.DOScaleY(1.32f * baseAnimScale[n].y, wait);
            }
        }
        else
        {
            imgCharacter[n].transform.DOMoveY(-3.28f, wait);
            imgCharacter[n].transform.DOScaleX(1.32f * baseScale[n].x, wait);
            imgCharacter[n].transform.DOScaleY(1.32f * baseScale[n].y, wait);
        }

        return wait;
    }

    /// <summary>
    /// Fades the blurred backdrop from transparent to opaque and activates it. The fade lasts 0.7
    /// s, or 2 s when Anim_OpenNewBackground has flagged a new background.
    /// </summary>
    private float BlurIn()
    {
        float wait = ANIM_TIME_ZOOM_IN;

        if (currState.isSceneFadeInEffect)
            wait = 2f;

        sprBackgroundBlurred.color = new Color(1, 1, 1, 0);
        sprBackgroundBlurred.DOColor(new Color(1, 1, 1, 1), wait).SetEase(Ease.Linear);

        imgBackgroundBlurred.gameObject.SetActive(true);

        return wait;
    }

    /// <summary>
    /// Tweens back to the unzoomed pose over 0.5 s. Sprite slots return to their own home y; Spine
    /// slots go to baseLocAnimCharacter_y.
    /// </summary>
    private float ZoomOut(int n)
    {
        float wait = 0.5f;

        if (currState.isAnim[n])
        {
            if (animCharacter[n] != null)
            {
                animCharacter[n].transform.DOMoveY(baseLocAnimCharacter_y, wait);
                animCharacter[n].transform.DOScaleX(baseAnimScale[n].x, wait);
                animCharacter[n].transform.DOScaleY(baseAnimScale[n].y, wait);
            }
        }
        else
        {
            imgCharacter[n].transform.DOMoveY(baseLocCharacter[n].y, wait);
            imgCharacter[n].transform.DOScaleX(baseScale[n].x, wait);
            imgCharacter[n].transform.DOScaleY(baseScale[n].y, wait);
        }

        return wait;
    }

    /// <summary>
    /// Fades the blurred backdrop out over 0.7 s and deactivates it once that time has passed.
    /// </summary>
    private float BlurOut()
    {
        float wait = ANIM_TIME_ZOOM_IN;

        sprBackgroundBlurred.DOColor(new Color(1, 1, 1, 0), wait).SetEase(Ease.Linear);
        Invoke("HideBlurredBack", wait);

        return wait;
    }

    void HideBlurredBack()
    {
        imgBackgroundBlurred.gameObject.SetActive(false);
    }

    /// <summary>
    /// Empties every name and the zoom so the next apply fades all characters out. Counts, isAnim
    /// flags and sprites are left as they are.
    /// </summary>
    public void ForceNoCharacters()
    {
        currState.zoomed = -1;

        for (int n = 0; n < MAX_CHARACTERS; n++)
        {
            currState.chName[n] = string.Empty;
        }
    }

    /// <summary>
    /// First phase: slots whose name changed, or that are empty, fade out. Then the old background
    /// closes, a previous zoom is undone and filters that were turned off are closed. The longest
    /// of these becomes maxWait. The new background and filters start after maxWait, and characters
    /// arrive after maxWait plus the background fade-in; that total is returned.
    /// </summary>
    public float Anim_ApplyNewSceneView()
    {
        float maxWait = 0f;

        for (int n = 0; n < MAX_CHARACTERS; n++)
        {
            // Slots that are empty in both snapshots also match here. If such a slot was a sprite
            // slot, maxWait becomes at least 0.3 s.
            if (!currState.chName[n].Equals(prevState.chName[n]) || currState.chName[n].Length == 0)
            {
                // A character needs to fade out 
                if (prevState.isAnim[n])
                {
                    // Copied into locals so the completion callback acts on the instance and slot
                    // captured now, even after animCharacter changes.
                    Spine.Unity.SkeletonAnimation skeletonAnimation = animCharacter[n];
                    int idx = n;

                    DOTween.To(() => skeletonAnimation.skeleton.A, (float v2) => { skeletonAnimation.skeleton.A = v2; }, 0f, ANIM_TIME_CHARACTER_FADE_OUT)
                        .OnComplete(() => {
                            // Unity's Destroy takes effect at the end of the frame, so the object
                            // can still be detached from its parent on the next line.
                            Destroy(skeletonAnimation.gameObject);
                            skeletonAnimation.gameObject.transform.parent = null;
                            animCharacter[idx] = null;
                        });
                }
                else
                {
                    spRenderer[n].DOFade(0f, ANIM_TIME_CHARACTER_FADE_OUT);
                    // Only sprite fades count toward maxWait; Spine fade-outs run without delaying
                    // the next phase.
                    maxWait = Math.Max(maxWait, ANIM_TIME_CHARACTER_FADE_OUT);
                }
            }
        }

        // Close old background image with a timer        
        maxWait = Math.Max(maxWait, Anim_CloseOldBackground());

        // Zoom out a character if necessary
        if (prevState.zoomed != currState.zoomed && prevState.zoomed != -1)
            maxWait = Math.Max(maxWait, ZoomOut(prevState.zoomed));

        // Thought implies blur. It is set before the filters are closed so that a blur kept by the
        // thought filter is not faded out.
        if (currState.filterThought)
            currState.filterBlur = true;        

        // Close any filters that are required
        maxWait = Math.Max(maxWait, Anim_CloseSceneFilters());

        // Calculate the time to open a new background
        float waitToSecondSection = maxWait + Calc_OpenNewBackground();

        // Call the general open background method if there is work to do        
        if (maxWait > 0f)
        {
            // The methods are run by name once the close phase is over.
            Invoke("Anim_OpenNewBackground", maxWait);
            Invoke("Anim_StartSceneFilters", maxWait);
        }
        else
        {
            Anim_OpenNewBackground();
            Anim_StartSceneFilters();
        }

        if (waitToSecondSection > 0f)
        {
            Invoke("Anim_SceneAnimNew", waitToSecondSection);
        }
        else
        {
            Anim_SceneAnimNew();
        }

        return waitToSecondSection;
    }

    /// <summary>
    /// Acts only when the background changed and an old one existed. It hides the banner, which
    /// Anim_SceneAnimNew shows again, and starts the outgoing transition. After 2 s every character
    /// is hidden and all Spine instances are destroyed, so each character in the new scene is
    /// spawned fresh.
    /// </summary>
    private float Anim_CloseOldBackground()
    {
        // Close old background image
        if (currState.spBackground != prevState.spBackground && prevState.spBackground != null)
        {
            MediationManager.SharedInstance.HideBanner();

            Transitioner.Instance.TransitionOutWithoutChangingScene();

            Invoke("HideAllCharacters", TIME_OLD_BACKGROUND_FADEOUT_TIME);
            Invoke("RemoveAnimationObjects", TIME_OLD_BACKGROUND_FADEOUT_TIME);

            return TIME_OLD_BACKGROUND_FADEOUT_TIME;
        }

        return 0f;
    }

    /// <summary>
    /// Adds the 2 s fade-in only when the background changed to a non-null sprite; a change to null
    /// adds nothing.
    /// </summary>
    private float Calc_OpenNewBackground()
    {
        float maxWait = 0f;

        // Open new background image, if background image has changed and background image exists
        if (currState.spBackground != prevState.spBackground && currState.spBackground != null)
            maxWait = TIME_NEW_BACKGROUND_FADEIN_TIME;

        return maxWait;
    }

    /// <summary>
    /// Compares against the sprite actually displayed, not the previous snapshot. A null background
    /// shows black. Otherwise the sprite is scaled to 1035 units of height; a 2070-pixel-high
    /// texture gets 0.5.
    /// </summary>
    private void Anim_OpenNewBackground()
    {
        // Open new background image, if background image has changed and background image exists
        if (sprBackground.sprite != currState.spBackground)
        {
            if (currState.spBackground == null)
            {
                sprBackground.sprite = null;
                sprBackground.color = Color.black;
            }
            else
            {
                sprBackground.sprite = currState.spBackground;
                sprBackground.color = Color.white;

                float s = 1035f / currState.spBackground.texture.height;

                imgBackground.transform.localScale = new Vector3(s, s, 1f);

                // The blurred texture is smaller by 2^downsample, so its sprite is scaled up by
                // the same factor to cover the same area; downsample 2 gives 4.
                float blurScale = (1 << BlurTextureGen.downsample);
                imgBackgroundBlurred.transform.localScale = new Vector3(s * blurScale, s * blurScale, 1f);

                if (currState.spBackground != null)
                {
                    BlurTextureGen blurTextureGen = new BlurTextureGen();
                    Texture2D texBlurred = blurTextureGen.GenerateBlurredTexture(currState.spBackground.texture);

                    // The old blurred sprite and its texture were created at runtime, so both are
                    // destroyed before being replaced.
                    if (sprBackgroundBlurred.sprite != null)
                    {
                        Destroy(sprBackgroundBlurred.sprite.texture);
                        Destroy(sprBackgroundBlurred.sprite);
                    }
                    sprBackgroundBlurred.sprite = Sprite.Create(texBlurred, new Rect(0, 0, texBlurred.width, texBlurred.height), new Vector2(0.5f, 0.5f), 100);
                    sprBackgroundBlurred.color = new Color(0, 0, 0, 0);
                } else
                {
                    sprBackgroundBlurred.sprite = null;
                    sprBackgroundBlurred.color = new Color(0, 0, 0, 0);
                }
            }
        }

        imgBackground.gameObject.SetActive(true);

        // Uses the previous snapshot, so this runs even if the displayed sprite already matched.
        // The flag lengthens a later BlurIn to 2 s.
        if (currState.spBackground != prevState.spBackground)
        {
            currState.isSceneFadeInEffect = true;
            sprBackgroundBlurred.color = Color.black;

            Transitioner.Instance.TransitionInWithoutChangingScene();
        }
    }

    /// <summary>
    /// Handles only blur, trauma and drunk turning off, returning the longest wait. Turning filters
    /// on, and the other filters in both directions, happens in Anim_StartSceneFilters.
    /// </summary>
    private float Anim_CloseSceneFilters()
    {
        float maxWait = 0f;

        if (prevState.filterBlur != currState.filterBlur && !currState.filterBlur)
        {
            maxWait = Math.Max(maxWait, BlurOut());            
        }

        if (prevState.filterTrauma != currState.filterTrauma && !currState.filterTrauma)
        {
            // Stops the repeating jitter; the background is recentred once the 0.7 s wait has
            // passed.
            CancelInvoke("TraumaEffect");

            Invoke("CancelTraumaEffect", ANIM_TIME_ZOOM_IN);

            maxWait = Math.Max(maxWait, ANIM_TIME_ZOOM_IN);
        }

        if (prevState.filterDrunk != currState.filterDrunk && !currState.filterDrunk)
        {
            // Cancels both the pending start and the repeating ticks, recentres after 0.5 s and
            // fades the blurred layer out.
            CancelInvoke("DrunkEffect");
            CancelInvoke("InitDrunkEffect");

            Invoke("CancelDrunkEffect", 0.5f);

            maxWait = Math.Max(maxWait, 0.5f);

            maxWait = Math.Max(maxWait, BlurOut());
        }

        return maxWait;
    }

    /// <summary>
    /// Black, grayscale, flashback, blood and trauma follow every change in either direction. Blur
    /// and drunk are only started here.
    /// </summary>
    private void Anim_StartSceneFilters()
    {
        if(prevState.filterBlack != currState.filterBlack)
        {
            imgBackground.gameObject.SetActive(true);
            sprBackground.color = currState.filterBlack ?  Color.black : Color.white;
            sprBackgroundBlurred.color = currState.filterBlack ?  Color.black : Color.white;
            sprBackground.gameObject.SetActive(true);
        }
        if (prevState.filterBlackAndWhite != currState.filterBlackAndWhite)
            cameraGrayscale.enabled = currState.filterBlackAndWhite;
        if (prevState.filterFlashback != currState.filterFlashback)
        {
            cameraSepiaTone.enabled = currState.filterFlashback;
            cameraColorCorrectionCurves[0].enabled = currState.filterFlashback;
        }
        if (prevState.filterBlur != currState.filterBlur && currState.filterBlur)
            BlurIn();
        if (prevState.filterBlood != currState.filterBlood)
        {
            sprBlood.enabled = currState.filterBlood;
            cameraColorCorrectionCurves[1].enabled = currState.filterBlood;
        }
        if(prevState.filterTrauma != currState.filterTrauma)
        {
            cameraBlurOptimized.enabled = currState.filterTrauma;
            if (currState.filterTrauma)
                InvokeRepeating("TraumaEffect", 0.5f, 0.5f);
        }
        if(prevState.filterDrunk != currState.filterDrunk && currState.filterDrunk)
        {
            BlurIn();
            // The drunk jitter begins one second after the blur fade-in starts.
            Invoke("InitDrunkEffect", 1f);
        }
    }

    /// <summary>
    /// Each tick tweens the camera blur size to a random value from 0 to 3 over 0.5 s. It also
    /// moves both background layers by one random offset of up to 0.12, so they stay aligned.
    /// </summary>
    private void TraumaEffect()
    {
        float currentBlur = UnityEngine.Random.Range(0f, 3f);
        DOTween.To(() => cameraBlurOptimized.blurSize, x => cameraBlurOptimized.blurSize = x, currentBlur, 0.5f);

        float currNegX = UnityEngine.Random.Range(-0.12f, 0.12f);
        float currNegY = UnityEngine.Random.Range(-0.12f, 0.12f);

        imgBackground.transform.DOLocalMoveX(currNegX, 0.25f);
        imgBackground.transform.DOLocalMoveY(currNegY, 0.25f);

        imgBackgroundBlurred.transform.DOLocalMoveX(currNegX, 0.25f);
        imgBackgroundBlurred.transform.DOLocalMoveY(currNegY, 0.25f);
    }

    /// <summary>
    /// Snapshots character positions first, so every DrunkEffect tick offsets from the same origin;
    /// ticks then repeat every 0.33 s.
    /// </summary>
    public void InitDrunkEffect()
    {
        for (int n=0; n<MAX_CHARACTERS; n++)
        {
            drunkCharacterLocation[n] = imgCharacter[n].transform.localPosition;
        }

        InvokeRepeating("DrunkEffect", 0.33f, 0.33f);
    }

    /// <summary>
    /// Each tick sets a random opacity for the blurred layer. The sharp background jitters by up to
    /// 0.12 and the blurred one independently by up to 0.3, so the two layers drift apart. All
    /// characters share one offset. Each tween lasts 0.25 to 0.3 s, shorter than the 0.33 s tick.
    /// </summary>
    public void DrunkEffect()
    {
        float currentBlurBackTransparency = UnityEngine.Random.Range(0f, 1f);
        sprBackgroundBlurred.DOColor(new Color(1,1,1, currentBlurBackTransparency), ANIM_TIME_CHARACTER_FADE_OUT).SetEase(Ease.Linear);

        float currNegX = UnityEngine.Random.Range(-0.12f, 0.12f);
        float currNegY = UnityEngine.Random.Range(-0.12f, 0.12f);

        // Background drunk
        imgBackground.transform.DOLocalMoveX(currNegX, 0.25f);
        imgBackground.transform.DOLocalMoveY(currNegY, 0.25f);

        float currNegX2 = UnityEngine.Random.Range(-0.3f, 0.3f);
        float currNegY2 = UnityEngine.Random.Range(-0.3f, 0.3f);
        imgBackgroundBlurred.transform.DOLocalMoveX(currNegX2, 0.25f);
        imgBackgroundBlurred.transform.DOLocalMoveY(currNegY2, 0.25f);

        // Character drunk
        float currNegX3 = UnityEngine.Random.Range(-0.12f, 0.12f);
        float currNegY3 = UnityEngine.Random.Range(-0.12f, 0.12f);
        for (int n=0; n<MAX_CHARACTERS; n++)
        {
            imgCharacter[n].transform.DOLocalMoveX(drunkCharacterLocation[n].x+currNegX3, 0.3f);
            imgCharacter[n].transform.DOLocalMoveY(drunkCharacterLocation[n].y + currNegY3, 0.3f);
        }
    }

    /// <summary>
    /// Only the two background layers are recentred here; character positions are not touched.
    /// </summary>
    void CancelDrunkEffect()
    {
        imgBackground.transform.localPosition = new Vector3(0, 0, imgBackground.transform.localPosition.z);
        imgBackgroundBlurred.transform.localPosition = new Vector3(0, 0, imgBackgroundBlurred.transform.localPosition.z);
    }

    void CancelTraumaEffect()
    {
        imgBackground.transform.localPosition = new Vector3(0, 0, imgBackground.transform.localPosition.z);
        imgBackgroundBlurred.transform.localPosition = new Vector3(0, 0, imgBackgroundBlurred.transform.localPosition.z);
    }

    /// <summary>
    /// Second phase. A new Spine character is loaded from its resource and parented under the
    /// character container. It is placed at its slot's home x and faded in from alpha 0 over one
    /// second while looping "stay". A sprite slot gets its sprite every time, but is faded in and
    /// rescaled only when its name is new.
    /// </summary>
    public void Anim_SceneAnimNew()
    {
        for (int n = 0; n < MAX_CHARACTERS; n++)
        {
            if (currState.chName[n].Length > 0)
            {
                if (currState.isAnim[n])
                {
                    if (!currState.chName[n].Equals(prevState.chName[n]))
                    {
                        GameObject spineBoyContainer = imgCharacter[0].transform.parent.gameObject;
                        string s = "NpcAnimations/" + currState.animations[n] + "_anim";
                        GameObject spineBoy = (GameObject)Instantiate(Resources.Load(s));
                        spineBoy.gameObject.transform.parent = spineBoyContainer.transform;
                        spineBoy.transform.position = new Vector3(baseLocCharacter[n].x, spineBoy.transform.position.y, spineBoy.transform.position.z);
                        // Overwritten by every spawned Spine character, so the last one spawned
                        // sets the height ZoomOut returns to.
                        baseLocAnimCharacter_y = spineBoy.transform.position.y;
                        spineBoy.transform.localScale = baseAnimScale[n];

                        Spine.Unity.SkeletonAnimation skeletonAnimation = spineBoy.GetComponent<Spine.Unity.SkeletonAnimation>();

                        animCharacter[n] = skeletonAnimation;
                        animCharacter[n].loop = true;
                        animCharacter[n].AnimationName = "stay";

                        animCharacter[n].skeleton.A = 0;

                        DOTween.To(() => skeletonAnimation.skeleton.A, (float v2) => { skeletonAnimation.skeleton.A = v2; }, 1f, ANIM_TIME_CHARACTER_FADE_IN);
                    }
                }
                else
                {
                    spRenderer[n].sprite = currState.sp[n];
                    spRenderer[n].gameObject.SetActive(true);

                    if (!currState.chName[n].Equals(prevState.chName[n]))
                    {
                        spRenderer[n].color = new Color(1, 1, 1, 0f);
                        spRenderer[n].DOFade(1f, ANIM_TIME_CHARACTER_FADE_IN);

                        if (currState.sp[n] != null && currState.sp[n].texture != null)
                        {
                            // Example: factor 1 and a 1000-pixel-high texture give 0.765 * 1500 /
                            // 1000 = 1.1475. The result replaces baseScale, which zoom and
                            // CustomInit reuse.
                            float s = Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * SCALE_CHARACTERS_FACTOR * 1500f / currState.sp[n].texture.height;
                            baseScale[n] = new Vector3(s, s, 1);
                            imgCharacter[n].transform.localScale = baseScale[n];
                            imgCharacter[n].transform.position = baseLocCharacter[n];
                        } else
                        {
                            baseScale[n] = new Vector3(Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * SCALE_CHARACTERS_FACTOR, Assets.Scripts.Api.Config.GetConfigNPCScaleFactor() * SCALE_CHARACTERS_FACTOR, 1);
                            imgCharacter[n].transform.localScale = baseScale[n];
                            imgCharacter[n].transform.position = baseLocCharacter[n];
                        }
                    }
                }

                // The zoomed slot snaps to its zoomed pose whenever the previous scene had any
                // zoom.
                if (currState.zoomed == n && prevState.zoomed != -1)
                    ApplyZoomImmediately(n);
            }
        }

        // Tweens the zoom only when the zoom target changed to a real slot.
        if (prevState.zoomed != currState.zoomed && currState.zoomed != -1)
            ZoomIn(currState.zoomed);

        ScrollToCharacter(currState.chFocus);

        Debug.Log("face=" + currState.face);

        // Face names are mapped to animation prefixes: "zoom" and empty become "stay", and
        // "inlove" becomes "love". "inlove" thus plays "love_speak".
        if (currState.face.Equals("zoom"))
        {
            currState.face = "stay";
        }

        if (currState.face.Equals("inlove"))
        {
            currState.face = "love";
        }

        if (currState.face.Length == 0)
        {
            currState.face = "stay";
        }

        currentSpeakAnimCharacter = null;
        // The speaking animation applies only when the focused name resolves to a Spine slot with
        // a live instance; StopSpeakAnimation later reverts that instance.
        int chFocusIdx = FindCharacterIdByName(currState.chFocus);
        if (chFocusIdx >= 0 && currState.isAnim[chFocusIdx] && animCharacter[chFocusIdx] != null)
        {
            currentSpeakAnimCharacter = animCharacter[chFocusIdx];
            currentSpeakAnimCharacter.AnimationName = currState.face + "_speak";
        }

        MediationManager.SharedInstance.ShowBanner();
    }

    public void SetFilter_Black()
    {
        currState.filterBlack = true;
    }
    public void SetFilter_Grayscale()
    {
        currState.filterBlackAndWhite = true;
    }
    public void SetFilter_Blood()
    {
        currState.filterBlood = true;
    }
    public void SetFilter_Flashback()
    {
        currState.filterFlashback = true;
    }
    public void SetFilter_Blur()
    {
        currState.filterBlur = true;
    }
    public void SetFilter_Trauma()
    {
        currState.filterTrauma = true;
    }
    public void SetFilter_Drunk()
    {
        currState.filterDrunk = true;
    }
    public void SetFilter_Thought()
    {
        currState.filterThought = true;
    }

    public void EnableDisable(bool v)
    {
        gameObject.SetActive(v);
    }

    /// <summary>
    /// Clearing the name makes the slot fade out on the next apply. Its other per-slot data is left
    /// in place, and focus is dropped so no one speaks.
    /// </summary>
    public void SetHideCharacter(string chName)
    {
        currState.hideCharacterShowVoice = true;
        currState.chFocus = string.Empty;
        int pos = FindCharacterIdByName(chName);
        if (pos != -1)
        {
            currState.chName[pos] = string.Empty;
        }
    }

    /// <summary>
    /// The loaded sprite is assigned through the shared instance, and then spBackground on this
    /// object is set to null. When instance is this object, the scene ends with no background,
    /// which Anim_OpenNewBackground shows as black.
    /// </summary>
    public void CleanForEndOfChapter()
    {
        Sprite s = Resources.Load<Sprite>("Default/chapter-background");
        GameSceneView.instance.SetBackground(s);
        currState.spBackground = null;
        sprBackgroundBlurred.gameObject.SetActive(false);
    }

    /// <summary>
    /// One scene snapshot. Its arrays are allocated once per object; CopyTo copies elements into
    /// the target's own arrays, so the two snapshots never share an array.
    /// </summary>
    class GameSceneViewState
    {
        public int numberOfCharacters = 0; // Number of characters on screen
        public int zoomed; // -1 means no zoom, else it should be the index of the character
        public string [] chName = new string[MAX_CHARACTERS];
        public int[] chNpcId = new int[MAX_CHARACTERS];
        public string[] animations = new string[MAX_CHARACTERS];
        public Sprite[] sp = new Sprite[MAX_CHARACTERS];
        public bool[] isAnim = new bool[MAX_CHARACTERS];
        /// <summary>
        /// Name of the character scrolled to and given the speaking animation.
        /// </summary>
        public string chFocus;

        public bool filterBlack;
        public bool filterBlackAndWhite;
        public bool filterBlood;
        public bool filterFlashback;
        public bool filterBlur;
        public bool filterTrauma;
        public bool filterDrunk;
        public bool filterThought;
        /// <summary>
        /// Set by Anim_OpenNewBackground on a background change; lengthens BlurIn to 2 s.
        /// </summary>
        public bool isSceneFadeInEffect;
        public bool hideCharacterShowVoice;

        public Sprite spBackground;

        public string face;

        public GameSceneViewState()
        {

        }

        /// <summary>
        /// Copies every field, element by element for the per-slot arrays.
        /// </summary>
        public void CopyTo(GameSceneViewState t)
        {
            t.numberOfCharacters = this.numberOfCharacters;
            t.zoomed = this.zoomed;
            for (int n = 0; n < MAX_CHARACTERS; n++)
            {
                t.chName[n] = this.chName[n];
                t.chNpcId[n] = this.chNpcId[n];
                t.sp[n] = this.sp[n];
                t.animations[n] = this.animations[n];
                t.isAnim[n] = this.isAnim[n];
            }
            t.chFocus = this.chFocus;
            t.filterBlack = this.filterBlack;
            t.filterBlackAndWhite = this.filterBlackAndWhite;
            t.filterBlood = this.filterBlood;
            t.filterFlashback = this.filterFlashback;
            t.filterBlur = this.filterBlur;
            t.filterTrauma = this.filterTrauma;
            t.filterDrunk = this.filterDrunk;
            t.filterThought = this.filterThought;
            t.hideCharacterShowVoice = this.hideCharacterShowVoice;
            t.spBackground = this.spBackground;
            t.isSceneFadeInEffect = this.isSceneFadeInEffect;
            t.face = this.face;
        }

        /// <summary>
        /// Strings are reset to string.Empty, not null, because other methods call Equals and
        /// Length on them. Id -1 marks an empty slot for the duplicate check.
        /// </summary>
        public void Reset()
        {
            numberOfCharacters = 0; // Number of characters on screen
            zoomed = -1; // -1 means no zoom, else it should be the index of the character
            for (int n = 0; n < MAX_CHARACTERS; n++)
            {
                chName[n] = string.Empty;
                chNpcId[n] = -1;
                sp[n] = null;
                animations[n] = null;
                isAnim[n] = false;
            }
            chFocus = string.Empty;
            filterBlack = false;
            filterBlackAndWhite = false;
            filterBlood = false;
            filterFlashback = false;
            filterBlur = false;
            filterTrauma = false;
            filterDrunk = false;
            filterThought = false;
            hideCharacterShowVoice = false;
            spBackground = null;
            isSceneFadeInEffect = false;
            face = string.Empty;
        }
    }

    /// <summary>
    /// Stored as given; Anim_SceneAnimNew maps it to an animation prefix.
    /// </summary>
    public void SetFace(string face)
    {
        currState.face = face;
    }

    /// <summary>
    /// Cuts the name at the first "_speak", so "love_speak" becomes "love". It does nothing when no
    /// one is speaking or the name lacks the suffix.
    /// </summary>
    public void StopSpeakAnimation()
    {
        if (currentSpeakAnimCharacter != null)
        {
            string currAnimationName = currentSpeakAnimCharacter.AnimationName;
            int pos = currentSpeakAnimCharacter.AnimationName.IndexOf("_speak");
            if (pos >= 0)
            {
                currAnimationName = currAnimationName.Substring(0, pos);
                currentSpeakAnimCharacter.AnimationName = currAnimationName;
            }
        }
    }

    /// <summary>
    /// Destroys every tracked Spine instance and clears its slot. Because Destroy is deferred to
    /// the end of the frame, the object can still be detached right after the call.
    /// </summary>
    public void RemoveAnimationObjects()
    {
        for (int n = 0; n < MAX_CHARACTERS; n++)
        {
            if (animCharacter[n] != null)
            {
                Destroy(animCharacter[n].gameObject);
                animCharacter[n].gameObject.transform.parent = null;
                animCharacter[n] = null;
            }
        }
    }
}
