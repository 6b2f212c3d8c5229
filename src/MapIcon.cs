/*
 * Draws one resource icon on the map and, for scroll icons, makes it clickable so it can open an
 * info panel for a player. Start adds a Button to scroll icons, but a click only reaches
 * ScrollInfoController after SetupInfo has stored a player id. While rotation updating is on,
 * Update turns the icon against its parent's rotation. SetUpdate(false) lets that go on for about
 * one more second before it stops. HighlightScroll plays a scale punch and fades in an orange
 * highlight, and returns a promise that resolves when the fade ends.
 */
using System;
using ddNet.Logic.IXS.Model;
using Promises;
using UnityEngine;
using UnityEngine.UI;

public class MapIcon : MonoBehaviour
{
    public enum IconType
    {
        Barrel,
        Bull,
        Farm,
        Sheep,
        Ship,
        Lighthouse,
        Fortress
    }

    /// <summary>
    /// Kind of resource shown; PlaySound picks its sound from it, and ShowScrollInfo passes it on.
    /// </summary>
    public IconType type;
    public bool isScroll;
    public int region;

    /// <summary>
    /// updateRotation, stop and stopTimer form a small state machine: SetUpdate(true) turns
    /// rotation on, and SetUpdate(false) starts a stop countdown that Update finishes.
    /// </summary>
    private bool updateRotation;
    private bool stop;
    private float stopTimer;
    private RectTransform rect;

    public Image highlight;

    private bool highlighted = false;

    private Guid PlayerId;
    private bool showInfo = false;

    // Use this for initialization
    private void Start()
    {
        // Cached for Update, which rewrites its rotation every frame while updating is on.
        rect = GetComponent<RectTransform>();

        if (isScroll)
        {
            // Only scroll icons get a Button, added at runtime with no visual transition. Its
            // click does nothing until SetupInfo sets showInfo.
            Button b = gameObject.AddComponent<Button>();
            if (b!=null)
            {
                b.transition = Selectable.Transition.None;
                b.onClick.AddListener(ShowScrollInfo);
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (updateRotation)
        {
            // Negates the parent's angles so the icon keeps its screen orientation; a parent at 30
            // degrees on z gives the icon -30, and the two cancel.
            rect.localEulerAngles = rect.parent.localEulerAngles*-1;

            if (stop)
            {
                // Once a stop is requested, counter-rotation keeps running for just over one
                // second of frame time, then both flags are cleared.
                stopTimer += Time.deltaTime;

                if (stopTimer > 1.0f)
                {
                    updateRotation = false;
                    stop = false;
                }
            }
        }
    }

    public void SetupInfo(Guid playerId)
    {
        if (isScroll)
        {
            PlayerId = playerId;
            showInfo = true;
            // Lets the Image take pointer hits, so the Button added in Start can receive clicks.
            GetComponent<Image>().raycastTarget = true;
        }
    }

    public void ShowScrollInfo()
    {
        if (showInfo)
        {
            ScrollInfoController.Instance.ShowInfo(transform, type, highlighted, PlayerId); 
        }

    }

    public void SetUpdate(bool update)
    {
        if (update)
        {
            // Turning updates on again also cancels any stop countdown that is still running.
            updateRotation = true;
            stop = false;
        }
        else
        {
            stopTimer = 0.0f;
            stop = true;
        }
    }

    public void Reset()
    {
        // Same orange as HighlightScroll, with alpha zero, so the highlight is hidden.
        highlight.color = new Color(1.0f, 0.5f, 0.0f, 0.0f);
    }

    public Promise HighlightScroll(LandscapeType type)
    {
        var def = new Deferred();
        if (isScroll)
        {
            if (highlight!=null)
            {
                // The highlight starts as fully transparent orange and the tween below fades it to
                // opaque.
                var color = new Color(1.0f, 0.5f, 0.0f);
                color.a = 0.0f;
                highlight.color = color;
                color.a = 1.0f;
                highlighted = true;
                // Both tweens run for GUIMovementDuration. The promise resolves when the colour
                // tween completes, not when the scale punch ends.
                Go.to(transform, ParameterHolder.Instance.GUIMovementDuration, 
                    new GoTweenConfig().scale(1.3f).setEaseType(GoEaseType.Punch));
                Go.to(highlight, ParameterHolder.Instance.GUIMovementDuration, 
                    new GoTweenConfig().colorProp("color", color).onComplete(tween =>
                    {
                        def.Resolve();
                    }));
            }
        }
        else
        {
            // Icons that are not scrolls have nothing to animate, so their promise resolves at
            // once.
            def.Resolve();
        }
        return def.Promise();
    }

    /// <summary>
    /// Maps a landscape resource to its icon. Whiskey and any unlisted value both give Barrel.
    /// </summary>
    public static IconType GetIconFromRessource(LandscapeObjectType ressource)
    {

        switch (ressource)
        {
            case LandscapeObjectType.Fortress:
                return IconType.Fortress;
            case LandscapeObjectType.GoldenBull:
                return IconType.Bull;
            case LandscapeObjectType.Homestead:
                return IconType.Farm;
            case LandscapeObjectType.Lighthouse:
                return IconType.Lighthouse;
            case LandscapeObjectType.Sheep:
                return IconType.Sheep;
            case LandscapeObjectType.Ship:
                return IconType.Ship;
            case LandscapeObjectType.Whiskey:
                return IconType.Barrel;
            default:
                return IconType.Barrel;
        }
    }

    /// <summary>
    /// Inverse of GetIconFromRessource. Barrel and any unlisted value give Whiskey, so each listed
    /// pair round-trips.
    /// </summary>
    public static LandscapeObjectType GetRessourceFromIcon(IconType icon)
    {

        switch (icon)
        {
            case IconType.Fortress:
                return LandscapeObjectType.Fortress;
            case IconType.Bull:
                return LandscapeObjectType.GoldenBull;
            case IconType.Farm:
                return LandscapeObjectType.Homestead;
            case IconType.Lighthouse:
                return LandscapeObjectType.Lighthouse;
            case IconType.Sheep:
                return LandscapeObjectType.Sheep;
            case IconType.Ship:
                return LandscapeObjectType.Ship;
            case IconType.Barrel:
                return LandscapeObjectType.Whiskey;
            default:
                return LandscapeObjectType.Whiskey;
        }
    }

    /// <summary>
    /// Each of the seven IconType values has its own sound key; Fortress uses "ScoreBroch".
    /// </summary>
    public void PlaySound()
    {
        switch (type)
        {
            case IconType.Barrel:
                SoundManager.Instance.Play("ScoreWhiskey");
                break;
            case IconType.Bull:
                SoundManager.Instance.Play("ScoreBull");
                break;
            case IconType.Farm:
                SoundManager.Instance.Play("ScoreFarm");
                break;
            case IconType.Fortress:
                SoundManager.Instance.Play("ScoreBroch");
                break;
            case IconType.Lighthouse:
                SoundManager.Instance.Play("ScoreLighthouse");
                break;
            case IconType.Sheep:
                SoundManager.Instance.Play("ScoreSheep");
                break;
            case IconType.Ship:
                SoundManager.Instance.Play("ScoreShip");
                break;
        }
    }
}
