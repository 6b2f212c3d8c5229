/*
 * Drives the tutorial's on-screen guidance, with MainGameScreenManager holding the current chapter
 * and step. ShowTutorial shows a localized speech bubble in one of four corners with one of two
 * avatars. It can use this object's Image as a click blocker, and it arms the advance flag at once
 * or after a delay. AdvanceTutorial uses that flag, so each shown bubble allows one advance, and
 * it asks the manager for the next step after a short pause. A caller can park a Deferred with
 * HoldPromiseForAdvance; it is resolved when the manager reaches the stored step, or when the
 * player exits. A Tutorial value of -1 on the manager means no tutorial is running, and the
 * matchmaking button is re-enabled whenever that is set.
 */
using System;
using System.Collections;
using I2.Loc;
using Promises;
using UnityEngine;
using UnityEngine.UI;

public class TutorialHelper : zfMonoBehaviourSingleton<TutorialHelper> {
    [SerializeField] private Texture MacLeod;
    [SerializeField] private Texture MacDonald;
    /// <summary>
    /// This Button component is only enabled or disabled; the separate matchmakingButton
    /// RectTransform is the one scaled by the highlight pulse.
    /// </summary>
    [SerializeField] private Button matchMakingButton;

    //Dialogs
    [SerializeField] private zfUGUITweener topLeftTween;
    [SerializeField] private RawImage topLeftAvatar;
    [SerializeField] private Text topLeftText;
    [SerializeField] private zfUGUITweener botLeftTween;
    [SerializeField] private RawImage botLeftAvatar;
    [SerializeField] private Text botLeftText;
    [SerializeField] private zfUGUITweener topRightTween;
    [SerializeField] private RawImage topRightAvatar;
    [SerializeField] private Text topRightText;
    [SerializeField] private zfUGUITweener botRightTween;
    [SerializeField] private RawImage botRightAvatar;
    [SerializeField] private Text botRightText;
    
    //Highlight buttons
    [SerializeField] private RectTransform historyButton;
    [SerializeField] private RectTransform settingButton;
    [SerializeField] private RectTransform matchmakingButton;

    /// <summary>
    /// One flag shared by every running Pulse coroutine, so clearing it in AdvanceTutorial winds
    /// down all active highlights together.
    /// </summary>
    private bool pulse;
    /// <summary>
    /// Image on this same GameObject; while its raycastTarget is on, it catches clicks over the
    /// area it covers.
    /// </summary>
    private Image blockImage;
    /// <summary>
    /// Set only by ShowTutorial, either directly or after its delay, and cleared by Hide and
    /// AdvanceTutorial; while it is false, AdvanceTutorial does not move the step on.
    /// </summary>
    private bool advance;
    private bool holdingPromise;
    private Deferred<Exception> heldPromise;
    private int resolvePromiseAt; //Need this so we can't get the tutorial advancing with the wrong promise
    [SerializeField] private Button exitButton;
    [SerializeField] private Button backButton;
    /// <summary>
    /// Set when the player confirms leaving and reset by Init; while it is true,
    /// HoldPromiseForAdvance resolves a new deferred at once instead of waiting for its step.
    /// </summary>
    private bool exit;

    public enum Corner {
        TopLeft,
        BotLeft,
        TopRight,
        BotRight
    }

    /// <summary>
    /// The four chapters, in the order the tutorial menu offers them.
    /// </summary>
    public enum TutorialType {
        Basic,
        Placement,
        Scoring,
        Finishing
    }

    // The steps of each chapter, numbered in the order the chapter shows them.
    public const int Step_Tutorial1_Start = 0;
    public const int Step_Tutorial1_CandleLight = 1;
    public const int Step_Tutorial1_OilLamp = 2;
    public const int Step_Tutorial1_IceCream = 3;
    public const int Step_Tutorial1_Ferris = 4;
    public const int Step_Tutorial1_TilePool = 5;
    public const int Step_Tutorial1_ScoringPotential = 6;
    public const int Step_Tutorial1_EmptySlot = 7;
    public const int Step_Tutorial1_Region = 8;
    public const int Step_Tutorial1_RoundIndicator = 9;
    public const int Step_Tutorial1_IndustryPip = 10;
    public const int Step_Tutorial1_CulturalPip = 11;
    public const int Step_Tutorial1_CommercePip = 12;
    public const int Step_Tutorial1_ResourceIndicator = 13;
    public const int Step_Tutorial1_PawnPieces = 14;
    public const int Step_Tutorial1_GoldTileReserves = 15;
    public const int Step_Tutorial1_ReservePieces = 16;
    public const int Step_Tutorial1_DrawablePieces = 17;
    public const int Step_Tutorial1_Tradition = 18;
    public const int Step_Tutorial1_City = 19;
    /// <summary>
    /// Each chapter's LastStep constant is the value right after that chapter's final named step.
    /// </summary>
    public const int Step_Tutorial1_LastStep = 20;

    public const int Step_Tutorial2_Choices = 0;
    public const int Step_Tutorial2_SelectPlace = 1;
    public const int Step_Tutorial2_Place = 2;
    public const int Step_Tutorial2_Cancel = 3;
    public const int Step_Tutorial2_SelectSameTile = 4;
    public const int Step_Tutorial2_PlaceAsHouse = 5;
    public const int Step_Tutorial2_PlaceAsCommerce = 6;
    public const int Step_Tutorial2_Kitchen = 7;
    public const int Step_Tutorial2_Industry = 8;
    public const int Step_Tutorial2_Cultural = 9;
    public const int Step_Tutorial2_Commerce = 10;
    public const int Step_Tutorial2_Qualified = 11;
    public const int Step_Tutorial2_LastStep = 12;

    public const int Step_Tutorial3_ScoreTiles = 0;
    public const int Step_Tutorial3_ScoreSelection = 1;
    public const int Step_Tutorial3_ScoreHistoryCost = 2;
    public const int Step_Tutorial3_PlaceCity = 3;
    public const int Step_Tutorial3_PlayCity = 4;
    public const int Step_Tutorial3_Scoring = 5;
    public const int Step_Tutorial3_Round = 6;
    public const int Step_Tutorial3_Income = 7;
    public const int Step_Tutorial3_Goal = 8;
    public const int Step_Tutorial3_Pawns = 9;
    public const int Step_Tutorial3_Cultural = 10;
    public const int Step_Tutorial3_Industrial = 11;
    public const int Step_Tutorial3_Commerce = 12;
    public const int Step_Tutorial3_History = 13;
    public const int Step_Tutorial3_ForSale = 14;
    public const int Step_Tutorial3_StartOffer = 15;
    public const int Step_Tutorial3_Payment = 16;
    public const int Step_Tutorial3_BuyPlacedTile = 17;
    public const int Step_Tutorial3_NextPlayer = 18;
    public const int Step_Tutorial3_Incorrect = 19;
    public const int Step_Tutorial3_Resolve = 20;
    public const int Step_Tutorial3_Outcome = 21;
    public const int Step_Tutorial3_Done = 22;
    public const int Step_Tutorial3_Pricing = 23;
    public const int Step_Tutorial3_Scale = 24;
    public const int Step_Tutorial3_Purchase = 25;
    public const int Step_Tutorial3_LastStep = 26;

    public const int Step_Tutorial4_ScoreInfo = 0;
    public const int Step_Tutorial4_ScoreBar = 1;
    public const int Step_Tutorial4_ScoreSelect = 2;
    public const int Step_Tutorial4_ScoreDrawSelect = 3;
    public const int Step_Tutorial4_ScoreRound = 4;
    public const int Step_Tutorial4_ScoreIncome = 5;
    public const int Step_Tutorial4_ScoreSummary = 6;
    public const int Step_Tutorial4_ScoreMap = 7;
    public const int Step_Tutorial4_ScorePact = 8;
    public const int Step_Tutorial4_Peter = 9;
    public const int Step_Tutorial4_ScoreSimulation = 10;
    public const int Step_Tutorial4_ScoreHistory = 11;
    public const int Step_Tutorial4_ScoreInteraction = 12;
    public const int Step_Tutorial4_History = 13;
    public const int Step_Tutorial4_Settings = 14;
    public const int Step_Tutorial4_Turns = 15;
    public const int Step_Tutorial4_LeftOver = 16;
    public const int Step_Tutorial4_LastStep = 17;

    private void Start () {
        // Needs an Image on the same GameObject, and clicks start unblocked.
        blockImage = GetComponent<Image>();
        blockImage.raycastTarget = false;
        advance = false;
        MainGameScreenManager._.Tutorial = -1;
        SetMatchMaking(true);
    }

    private void Update () {
    }

    //Step 1, reset all tutorial lines to be off, and hide canvas
    public void Init () {
        backButton.gameObject.SetActive(false);
        exitButton.gameObject.SetActive(false);
        // Clearing exit here lets a new run hold promises again instead of resolving them at once.
        exit = false;
        Hide();
    }
    
    public void Hide () {
        // All four bubbles play their exit transition, whichever of them are showing.
        topLeftTween.StartTransition("Exit");
        botLeftTween.StartTransition("Exit");
        topRightTween.StartTransition("Exit");
        botRightTween.StartTransition("Exit");
        advance = false;
        blockImage.raycastTarget = false;
        MapController.Instance.StopPulse();
    }

    public void EndOfTutorial () {
        // Stores a completion flag per chapter, for example key "Tutorial2" set to 1, using the
        // chapter index before either answer resets it to -1.
        PlayerPrefs.SetInt("Tutorial" + MainGameScreenManager.Instance.Tutorial, 1);
        YesNoActionPanelManager.Instance.Init(ScriptLocalization.Get("ContinueTutorial"), // Question to ask the player
            () => {
                // The next chapter is read before Tutorial is reset to -1; swapping these two
                // lines would start chapter 0.
                int next = MainGameScreenManager.Instance.Tutorial + 1;
                MainGameScreenManager._.Tutorial = -1;
                SetMatchMaking(true);
                MessageManager.Instance.DisplayStartTutorial(next);
            },   // Code to run on the player pressing yes
            () => {
                MainGameScreenManager.Instance.End_Reason = "objective_completed";
                MainGameScreenManager.Instance.ToMainMenuClicked();
                MainGameScreenManager._.Tutorial = -1;
                SetMatchMaking(true);
            } // Code to run on the player pressing no
            );
        // Both buttons are hidden at once, before the player answers the question.
        exitButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
    }

    public void ExitTutorialClicked () {
        YesNoActionPanelManager.Instance.Init(ScriptLocalization.Get("EndTutorialText"), // Question to ask the player
            () => {
                Hide();
                _DDNetLibs.Db.LogWarning("Exit Tutorial");
                MainGameScreenManager._.Tutorial = -1;
                SetMatchMaking(true);
                // exit is set before the held deferred is resolved, so any HoldPromiseForAdvance
                // call made while leaving also resolves at once.
                exit = true;
                if (holdingPromise) {
                    heldPromise.Resolve();
                }
                MainGameScreenManager.Instance.ToMainMenuClicked();
            },   // Code to run on the player pressing yes
            () => {
                return; 
            } // Code to run on the player pressing no
            );
    }

    public void SetMatchMaking (bool enabled) {
        matchMakingButton.enabled = enabled;
    }

    /// <summary>
    /// The advance parameter hides the field of the same name, which is why the lambda writes
    /// this.advance. isLocal picks the MacLeod texture, otherwise MacDonald.
    /// </summary>
    public void ShowTutorial (TutorialHelper.Corner position, string textId, bool isLocal = true, bool advance = true, bool block = true, float delay = 1f) {
        SetMatchMaking(false);
        exitButton.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
        // Only the chosen corner enters; the other bubbles are left as they are until Hide.
        switch (position) {
            case Corner.TopLeft:
                topLeftText.text = ScriptLocalization.Get(textId);
                topLeftAvatar.texture = isLocal ? MacLeod : MacDonald;
                topLeftTween.StartTransition("Enter");
                break;
            case Corner.BotLeft:
                botLeftText.text = ScriptLocalization.Get(textId);
                botLeftAvatar.texture = isLocal ? MacLeod : MacDonald;
                botLeftTween.StartTransition("Enter");
                break;
            case Corner.TopRight:
                topRightText.text = ScriptLocalization.Get(textId);
                topRightAvatar.texture = isLocal ? MacLeod : MacDonald;
                topRightTween.StartTransition("Enter");
                break;
            case Corner.BotRight:
                botRightText.text = ScriptLocalization.Get(textId);
                botRightAvatar.texture = isLocal ? MacLeod : MacDonald;
                botRightTween.StartTransition("Enter");
                break;
        }
        // With the default delay of 1, clicks in the first second cannot advance, and the blocking
        // and scroll lock only take effect then. Blocking input also turns off map scrolling, and
        // not blocking turns it back on.
        if (advance) {
            Run.After(delay, () => {
                this.advance = true;
                blockImage.raycastTarget = block;
                MapController.Instance.SetScroll(!block);
            });
        } else {
            blockImage.raycastTarget = block;
            MapController.Instance.SetScroll(!block);
            this.advance = false;
        }

    }

    /// <summary>
    /// Only one deferred is held at a time; a second call replaces the first without resolving it.
    /// </summary>
    public void HoldPromiseForAdvance (Deferred<Exception> def, int releaseStep) {
        holdingPromise = true;
        heldPromise = def;
        resolvePromiseAt = releaseStep;
        if (exit) {
            def.Resolve();
        }
    }

    public void AdvanceTutorial (bool input) {
        // The back button loses its listener and becomes non-interactable on every call, even when
        // nothing advances.
        SetupBackButton(false, null);
        // The held deferred is checked against the manager's current step whether or not advance
        // is armed, so it resolves only on the step it was registered for.
        if (holdingPromise && MainGameScreenManager.Instance.TutorialStep == resolvePromiseAt) {
            heldPromise.Resolve();
            holdingPromise = false;
        }
        if (advance) {
            advance = false;
            // With input the bubbles stay 3 seconds before hiding, so the next step comes after
            // 3.75 seconds; without input it comes after 0.75. In both paths the blocker is on
            // during the 0.75-second gap, so clicks hit the block image until the next step is
            // shown.
            if (input) {
                Run.After(3, () => {
                    Hide();
                    blockImage.raycastTarget = true;
                    Run.After(0.75f, () => {
                        MainGameScreenManager.Instance.AdvanceTutorial();
                    });
                });
            } else {
                Hide();
                blockImage.raycastTarget  = true;
                Run.After(0.75f, () => {
                    MainGameScreenManager.Instance.AdvanceTutorial();
                });
                
            }

            // Highlights stop only when an armed advance went through.
            pulse = false;
        }
    }

    public void SetupBackButton (bool activate, UnityEngine.Events.UnityAction action) {
        backButton.interactable = activate;
        // Old listeners are always cleared, so actions from earlier steps don't pile up; when
        // activate is false, the action is ignored.
        backButton.onClick.RemoveAllListeners();
        if (activate) {
            backButton.onClick.AddListener(action);
        }
    }

    public void HighlightHistory () {
        // Each call starts a new coroutine, so highlighting the same button twice leaves two loops
        // writing its scale.
        StartCoroutine(Pulse(historyButton));
    }

    public void HighlightSettings () {
        StartCoroutine(Pulse(settingButton));
    }

    public void HighlightQueue () {
        StartCoroutine(Pulse(matchmakingButton));
    }

    //pulse between a scale of one and some scale
    private IEnumerator Pulse (RectTransform button) {
        float timer = 0;
        int direction = 1;
        float speed = 1.5f; //Speed and target scale are arbitrary, change it if you want.
        float targetScale = 1.1f;
        pulse = true;
        while (pulse) {
            // At speed 1.5 the timer crosses 0 to 1 in about 0.67 seconds; Lerp clamps it, so the
            // scale stays between 1 and 1.1 even when the timer overshoots.
            timer += Time.deltaTime * direction * speed;
            button.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.one, UnityEngine.Vector3.one * targetScale, timer);
            // The direction flips only after the timer has passed a bound, so the next frame pulls
            // it back into range.
            if (timer <= 0 && direction == -1 || timer >= 1 && direction == 1) {
                direction *= -1;
            }
            // Yielding 0 waits one frame before the next step.
            yield return 0;
        }

        //Pulse has ended - return the button to normal scale
        while (timer > 0) {
            // The wind-down runs at speed 1 from wherever the timer stopped; a timer at 0.6 takes
            // about 0.6 seconds to return the button to scale 1.
            timer -= Time.deltaTime;
            button.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.one, UnityEngine.Vector3.one * targetScale, timer);
            yield return 0;
        }
    }

}
