/*
 * Drives the round scoring cards in the game screen; the class derives from
 * zfMonoBehaviourSingleton. Setup clears the slots and spawns one card per round scoring into
 * ScoringSlots by index, making each card clickable. It then marks the current round's cards and
 * picks the round display that fits the player count. ShowInfo opens and closes ScoringInfo
 * panels, either for one card or for the set listed by a round panel, and it advances two tutorial
 * steps. Pulse coroutines scale the highlighted card, or each tutorial card until it is opened.
 * ScoringSlots, ScoringInfos and ScoringFrames all share the same scoring index.
 */
using System;
using Assets.Scripts;
using GalleLix.Util;
using ddNet.Logic.IXS.Model;
using Promises;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoringController : zfMonoBehaviourSingleton<ScoringController>
{
    [SerializeField]
    private Transform[] ScoringSlots;

    [SerializeField]
    private ScoringInfo[] ScoringInfos;

    [SerializeField]
    private GameObject[] ScoringFrames;

    /// <summary>
    /// The button whose click last opened info panels; a second click on that same button closes
    /// them instead.
    /// </summary>
    private Button activeInfo;

    [SerializeField]
    private zfUGUITweener roundTween;

    [SerializeField]
    private RoundDisplay roundDisplay;
    [SerializeField]
    private RoundDisplay roundDisplay5;

    /// <summary>
    /// Index into ScoringSlots and ScoringFrames used by the highlight pulse and GainScoreFromCard;
    /// HighlightScoringCard sets it without any range check.
    /// </summary>
    private int highlightedScoringCard;
    private bool highlight;



    /// <summary>
    /// Cached copy of CurrentRoundIndex, refreshed only by UpdateAvailableScoring.
    /// </summary>
    private int round;

    public Color[] scoringColors;

    public bool scrollScoring;
    
    /// <summary>
    /// Card indexes the tutorial still wants opened; each tutorial pulse loop runs while its index
    /// remains here.
    /// </summary>
    List<int> tutorialScorings;

    /// <summary>
    /// Set by every accepted ShowInfo call and cleared 0.5 s later, so clicks inside that window
    /// are ignored.
    /// </summary>
    bool delayInfo;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Show(bool show)
    {
        GetComponent<zfUGUITweener>().StartTransition(show ? "Enter" : "Exit");
    }

    public void ShowRound(bool show)
    {
        roundTween.StartTransition(show ? "Enter" : "Exit");
    }
    
    /// <summary>
    /// Children are gathered first and despawned afterwards, so despawning never happens while a
    /// slot's child list is being walked.
    /// </summary>
    void Clear()
    {
        List<GameObject> remove = new List<GameObject>();
        for (int i = 0; i < ScoringSlots.Length; i++)
        {
            foreach (Transform child in ScoringSlots[i])
            {
                remove.Add(child.gameObject);
            }
        }

        foreach (var child in remove)
        {
            TrashMan.despawn(child);
        }
    }

    public void Setup()
    {
        Clear();

        activeInfo = null;

        scrollScoring = false;
        delayInfo = false;

        GameData<Game, Player, Statistics> data = GameHolder.Instance.GetCurrentGameData();

        for (int i = 0; i < data.Data.RoundScorings.Count; i++)
        {
            // Card i goes into slot i, so there must be at least as many slots as round scorings.
            GameObject clone =  TrashMan.spawn(Prefabholder.Instance.GetScoringTilePrefab(data.Data.RoundScorings[i].Id));
            clone.transform.SetParent(ScoringSlots[i]);
            clone.transform.localScale = Vector3.one;
            clone.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            
            var btn = clone.AddComponent<Button>();
            btn.transition = Selectable.Transition.None;
            // The copy gives each handler its own index; the shared loop variable would hold Count
            // by the time any click arrives.
            int index = i;
            btn.onClick.AddListener(() => {ShowInfo(new List<int>() { index }, btn, false);});
        }

        UpdateAvailableScoring();

        // Fewer than five players uses roundDisplay, otherwise roundDisplay5;
        // UpdateAvailableScoring uses the same test.
        if(data.Data.PlayerGuidsSorted.Count < 5)
        {
            roundDisplay5.gameObject.SetActive(false);
            roundDisplay.gameObject.SetActive(true);

            roundDisplay.Setup(this);
        }
        else
        {
            roundDisplay5.gameObject.SetActive(true);
            roundDisplay.gameObject.SetActive(false);

            roundDisplay5.Setup(this);
        }
    }

    /// <summary>
    /// In multi mode every interactable panel is set from scratch: listed panels show on a fresh
    /// click and all others hide. A repeat click on the same button hides them all. For example, a
    /// round panel listing {0,2} shows infos 0 and 2 and hides 1 and 3; clicking it again hides
    /// everything. In single mode only the listed card toggles, and only when it is not
    /// mid-animation.
    /// </summary>
    public void ShowInfo(List<int> infos, Button btn, bool isMulti)
    {
        if(delayInfo)
        {
            return;
        }

        bool primeInteract = btn != activeInfo;

        // activeInfo changes only when at least one panel was interactable, so clicks while
        // interaction is off do not alter toggle state.
        bool interactedInfo = false;

        for (int i = 0; i < ScoringInfos.Length; i++)
        {
            var info = ScoringInfos[i];

            if (info.Interactable)
            {
                interactedInfo = true;

                if (isMulti)
                {
                    bool show = infos.Contains(i) && primeInteract;

                    if(show)
                    {
                        // A panel is activated before it animates in, so the animation is visible.
                        info.gameObject.SetActive(true);
                    }

                    // A hidden panel is deactivated only after its hide animation finishes.
                    info.ShowInfo(show).Done(() => { if (!show) { info.gameObject.SetActive(false); } });

                    // A repeat click on the same round panel is what advances step 5 of the
                    // Finishing tutorial.
                    if (infos.Contains(i) && !primeInteract)
                    {
                        if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Finishing && MainGameScreenManager.Instance.TutorialStep == 5)
                        {
                            TutorialHelper.Instance.AdvanceTutorial(false);
                        }
                    }
                }
                else
                {
                    if (infos.Contains(i) && !info.animate)
                    {
                        bool show = !info.showing;

                        if (show)
                        {
                            info.gameObject.SetActive(true);
                        }

                        info.ShowInfo(show).Done(() => { if (!show) { info.gameObject.SetActive(false); } });

                        // At step 3 each card opened is struck from tutorialScorings; its pulse
                        // then winds down, and the tutorial advances once all four are gone.
                        if (MainGameScreenManager.Instance.Tutorial == (int)TutorialHelper.TutorialType.Finishing && MainGameScreenManager.Instance.TutorialStep == 3)
                        {
                            if(tutorialScorings != null)
                            {
                                if (tutorialScorings.Contains(i))
                                {
                                    tutorialScorings.Remove(i);

                                    if (tutorialScorings.Count == 0)
                                    {
                                        TutorialHelper.Instance.AdvanceTutorial(true);
                                    }
                                }
                            }  
                        }
                    }
                }
            }
        }

        if (interactedInfo)
        {
            if (primeInteract)
            {
                activeInfo = btn;
            }
            else
            {
                activeInfo = null;
            }
        }

        // The lockout starts even when no panel was interactable.
        delayInfo = true;
        Run.After(0.5f, () => { delayInfo = false; });
    }

    /// <summary>
    /// While false, ShowInfo skips every panel.
    /// </summary>
    public void SetInteraction(bool interactable)
    {
        for (int i = 0; i < ScoringInfos.Length; i++)
        {
            ScoringInfos[i].Interactable = interactable;
        }
    }

    public void UpdateScoringInfos(Player activePlayer)
    {
        GameData<Game, Player, Statistics> data = GameHolder.Instance.GetCurrentGameData();

        // Clearing activeInfo makes the next click count as a fresh open.
        activeInfo = null;

        for (int i = 0; i < data.Data.RoundScorings.Count; i++)
        {
            var info = ScoringInfos[i];
            int scoringId = data.Data.RoundScorings[i].Id;
            // An open panel is hidden first and gets its new content only after the hide
            // animation, then it is deactivated; a closed panel is refreshed at once.
            if (info.showing)
            {
                info.ShowInfo(false).Done(() => {   info.SetupInfo(activePlayer, scoringId);
                                                    info.gameObject.SetActive(false); });
            }
            else
            {
                info.SetupInfo(activePlayer, scoringId);
            }           
        }
    }

    /// <summary>
    /// Rounds[round] lists the scoring indexes used this round. Those slots and frames grow to 1.2
    /// and the frames show, while the rest return to 1 and their frames hide. For example, if the
    /// round lists 0 and 2, only cards 0 and 2 are enlarged.
    /// </summary>
    public void UpdateAvailableScoring()
    {
        GameData<Game, Player, Statistics> data = GameHolder.Instance.GetCurrentGameData();

        round = data.Data.CurrentRoundIndex;

        for (int i = 0; i < ScoringSlots.Length; i++)
        {
            RectTransform slot = ScoringSlots[i].GetComponent<RectTransform>();

            float scale = data.Data.Rounds[round].Contains(i) ? 1.2f : 1;

            ScoringFrames[i].SetActive(data.Data.Rounds[round].Contains(i));

            Go.to(ScoringFrames[i].transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().scale(scale));

            Go.to(slot, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().scale(scale));
        }

        if (data.Data.PlayerGuidsSorted.Count < 5)
        {
            roundDisplay.SetupRound(round);
        }
        else
        {
            roundDisplay5.SetupRound(round);
        }
    }

    public int GetRound()
    {
        return round;
    }

    public int GetHighlightedScoringCard()
    {
        return highlightedScoringCard;
    }

    public void HighlightScoringCard(int scoringIndex)
    {
        highlightedScoringCard = scoringIndex;
    }

    /// <summary>
    /// Setting false lets the running Pulse leave its loop and shrink the card back.
    /// </summary>
    public void ShowHighlight(bool show)
    {
        highlight = show;

        if(show)
        {
            StartCoroutine(Pulse());
        }
    }

    /// <summary>
    /// The same ping-pong as RoundDisplay's pulse, up to 1.1 here. highlightedScoringCard is read
    /// every frame, so the pulse follows the index as it stands.
    /// </summary>
    IEnumerator Pulse()
    {
        float timer = 0;
        int direction = 1;

        float speed = 1.5f;
        float targetScale = 1.1f;

        while (highlight)
        {
            timer += Time.deltaTime * direction * speed;

            ScoringSlots[highlightedScoringCard].localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
            ScoringFrames[highlightedScoringCard].transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);

            if ((timer <= 0 && direction == -1) || (timer >= 1 && direction == 1))
            {
                direction *= -1;
            }

            yield return 0;
        }

        // The fade-back runs at 1 per second, and Lerp clamps the final overshoot to exactly scale
        // 1.
        while (timer > 0)
        {
            timer -= Time.deltaTime;

            ScoringSlots[highlightedScoringCard].localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
            ScoringFrames[highlightedScoringCard].transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
            
            yield return 0;
        }
    }

    /// <summary>
    /// Only the roundDisplay instance is passed the flag; roundDisplay5 receives none.
    /// </summary>
    public void ShowRoundIncomeTutorial(bool show)
    {
        roundDisplay.HighlightMarkers(show);
    }

    /// <summary>
    /// All four indexes are re-armed, and one pulse runs per card until ShowInfo removes that
    /// card's index.
    /// </summary>
    public void StartTutorialPulse()
    {
        tutorialScorings = new List<int>() { 0, 1, 2, 3};

        StartCoroutine(Pulse(0));
        StartCoroutine(Pulse(1));
        StartCoroutine(Pulse(2));
        StartCoroutine(Pulse(3));
    }

    /// <summary>
    /// The loop condition reads tutorialScorings, which only StartTutorialPulse fills.
    /// </summary>
    IEnumerator Pulse(int scoringIndex)
    {
        float timer = 0;
        int direction = 1;

        float speed = 1.5f;
        float targetScale = 1.1f;

        while (tutorialScorings.Contains(scoringIndex))
        {
            timer += Time.deltaTime * direction * speed;

            ScoringSlots[scoringIndex].localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
            ScoringFrames[scoringIndex].transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);

            if ((timer <= 0 && direction == -1) || (timer >= 1 && direction == 1))
            {
                direction *= -1;
            }

            yield return 0;
        }

        while (timer > 0)
        {
            timer -= Time.deltaTime;

            ScoringSlots[scoringIndex].localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
            ScoringFrames[scoringIndex].transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);

            yield return 0;
        }
    }

    /// <summary>
    /// The token starts at the highlighted card's position. The returned promise resolves only
    /// after GainScore's animation completes, so callers can chain the next scoring step on it.
    /// </summary>
    public Promise GainScoreFromCard(Guid playerId, int score)
    {
        
        Deferred def = new Deferred();
        GameObject scoreToken = TokenAnimationHelper.instance.GetScoreToken(ScoringSlots[highlightedScoringCard].transform.position, score, 1.5f);

        SoundManager.Instance.Play("ScoreBroch");
        TokenAnimationHelper.Instance.GainScore(playerId, score, scoreToken).Done(() => {
            def.Resolve();
        });

        return def.Promise();
    }
}
