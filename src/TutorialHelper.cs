using System;
using System.Collections;
using I2.Loc;
using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial driver: shows character dialogs in four screen corners, blocks or frees input, and
/// keeps game flow waiting on a held promise until the right step.
/// </summary>
public class TutorialHelper : zfMonoBehaviourSingleton<TutorialHelper> {
    [SerializeField] private Texture MacLeod;
    [SerializeField] private Texture MacDonald;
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

    private bool pulse;
    private Image blockImage;
    private bool advance;
    private bool holdingPromise;
    private Deferred<Exception> heldPromise;
    /// <summary>
    /// Only resolved when the current tutorial step equals this value, so an earlier tap cannot
    /// release a promise meant for a later step.
    /// </summary>
    private int resolvePromiseAt; //Need this so we can't get the tutorial advancing with the wrong promise
    [SerializeField] private Button exitButton;
    [SerializeField] private Button backButton;
    private bool exit;

    public enum Corner {
        TopLeft,
        BotLeft,
        TopRight,
        BotRight
    }

    /// <summary>
    /// Starts with no tutorial running (-1) and matchmaking enabled; the blocking image never eats
    /// clicks until a dialog asks for it.
    /// </summary>
    private void Start () {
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
        // Back and exit stay hidden until a dialog is shown; exit is cleared so a new run does not
        // auto-resolve held promises.
        backButton.gameObject.SetActive(false);
        exitButton.gameObject.SetActive(false);
        exit = false;
        Hide();
    }
    
    public void Hide () {
        topLeftTween.StartTransition("Exit");
        botLeftTween.StartTransition("Exit");
        topRightTween.StartTransition("Exit");
        botRightTween.StartTransition("Exit");
        advance = false;
        blockImage.raycastTarget = false;
        MapController.Instance.StopPulse();
    }

    /// <summary>
    /// Both answers reset the tutorial to -1 and re-enable matchmaking; "yes" starts the next
    /// tutorial from the current index plus one, read before the reset.
    /// </summary>
    public void EndOfTutorial () {
        YesNoActionPanelManager.Instance.Init(ScriptLocalization.Get("ContinueTutorial"), // Question to ask the player
            () => {
                MessageManager.Instance.DisplayStartTutorial(MainGameScreenManager.Instance.Tutorial + 1);
                MainGameScreenManager._.Tutorial = -1;
                SetMatchMaking(true);
            },   // Code to run on the player pressing yes
            () => {
                MainGameScreenManager.Instance.End_Reason = "objective_completed";
                MainGameScreenManager.Instance.ToMainMenuClicked();
                MainGameScreenManager._.Tutorial = -1;
                SetMatchMaking(true);
            } // Code to run on the player pressing no
            );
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
                exit = true;
                // Releases any waiting game flow so it does not stay blocked after leaving; exit
                // also makes later held promises resolve at once.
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
    /// Passing advance=true lets a tap continue only after the delay, so the dialog's enter
    /// transition is not skipped; block both catches clicks and disables map scrolling.
    /// </summary>
    public void ShowTutorial (TutorialHelper.Corner position, string textId, bool isLocal, bool advance, bool block, float delay = 1f) {
        SetMatchMaking(false);
        exitButton.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
        switch (position) {
            case Corner.TopLeft:
                topLeftText.text = ScriptLocalization.Get(textId);
                // The local side always gets the MacLeod portrait, the other side MacDonald.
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
    /// If the player has already exited, the promise resolves immediately so the caller is not left
    /// waiting.
    /// </summary>
    public void HoldPromiseForAdvance (Deferred<Exception> def, int releaseStep) {
        holdingPromise = true;
        heldPromise = def;
        resolvePromiseAt = releaseStep;
        if (exit) {
            def.Resolve();
        }
    }

    /// <summary>
    /// Promise release is checked before the advance flag, so it can happen even when this tap does
    /// not advance the dialog.
    /// </summary>
    public void AdvanceTutorial (bool input) {
        SetupBackButton(false, null);
        if (holdingPromise && MainGameScreenManager.Instance.TutorialStep == resolvePromiseAt) {
            heldPromise.Resolve();
            holdingPromise = false;
        }
        if (advance) {
            advance = false;
            // With input the dialogs stay up 3 seconds before hiding; either way input is blocked
            // during the 0.75 second exit before the next step starts.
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

            // Stops any running button pulse; the coroutine then eases the button back to normal
            // scale.
            pulse = false;
        }
    }

    /// <summary>
    /// Old listeners are always removed so a previous step's action never fires; a disabled button
    /// gets no listener.
    /// </summary>
    public void SetupBackButton (bool activate, UnityEngine.Events.UnityAction action) {
        backButton.interactable = activate;
        backButton.onClick.RemoveAllListeners();
        if (activate) {
            backButton.onClick.AddListener(action);
        }
    }

    public void HighlightHistory () {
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
            timer += Time.deltaTime * (float) direction * speed;
            button.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.one, UnityEngine.Vector3.one * targetScale, timer);
            // Direction flips only when passing an end while moving toward it, so overshoot past 0
            // or 1 cannot flip it twice.
            if (timer <= 0 && direction == -1 || timer >= 1 && direction == 1) {
                direction *= -1;
            }
            yield return 0;
        }

        //Pulse has ended - return the button to normal scale
        while (timer > 0) {
            timer -= Time.deltaTime;
            button.localScale = UnityEngine.Vector3.Lerp(UnityEngine.Vector3.one, UnityEngine.Vector3.one * targetScale, timer);
            yield return 0;
        }
    }

}
