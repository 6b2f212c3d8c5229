/*
 * Stores named RectTransform layout snapshots and tweens or snaps a UI element to them by name,
 * showing or hiding it through a CanvasGroup instead of deactivating it. Awake fills a dictionary
 * from the serialized list for StartTransition, while GoToTransition and the editing methods
 * search the list. SetCanvasGroup fetches or adds the CanvasGroup on first use, and an element
 * whose saved current transition is exactly "Exit" starts invisible and does not block raycasts.
 * UpdateAllTransitions rebuilds screen-related snapshots and reapplies the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

public class zfUGUITweener : ITweener
{
    [SerializeField]
    private string currentTransition;

    private GoTween Tween;
    /// <summary>
    /// Callback of the running tween, kept so that a replaced tween can still report completion.
    /// </summary>
    private Action tweenComplete;

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    private CanvasGroup cGroup;

    private readonly Dictionary<string, zfRectTransformTransitionHolder> TransitionDictionary = new Dictionary<string, zfRectTransformTransitionHolder>();
    public List<zfRectTransformTransitionHolder> Transitions = new List<zfRectTransformTransitionHolder>();

    private static int transitionCounter = 0;

    private void Awake()
    {
        foreach (var t in this.Transitions)
        {
            this.TransitionDictionary.Add(t.TransitionName, t);
        }
    }

    private void Start()
    {
        SetCanvasGroup();
    }

    void SetCanvasGroup()
    {
        // After the first call this returns at once, so the Exit check below only runs the first
        // time, from Start or StartTransition, whichever comes first.
        if (cGroup != null) return;
        cGroup = GetComponent<CanvasGroup>();
        if (cGroup == null)
            cGroup = gameObject.AddComponent<CanvasGroup>();

        // An exact match: only a saved current transition named "Exit" starts hidden.
        if (currentTransition == Transition.TransitionState.Exit.ToString())
        {
            cGroup.alpha = 0;
            cGroup.blocksRaycasts = false;
        }
    }

    [ContextMenu("Save New Transition")]
    public void SaveNewTransition(string name = "")
    {
        var newdata = new zfRectTransformTransitionHolder();

        if (name == string.Empty)
            newdata.TransitionName = "Transition " + ++transitionCounter;
        else
            newdata.TransitionName = name;

        newdata.SaveData(GetComponent<RectTransform>());
        newdata.EaseType = GoEaseType.QuadInOut;

        // The duplicate check runs after the snapshot is taken, so a clash silently drops the
        // snapshot, while the counter has already advanced.
        if (Transitions.Any(holder => holder.TransitionName == newdata.TransitionName))
            return;

        this.Transitions.Add(newdata);
    }

    public override void StartTransition(string transitionname, Action onComplete = null)
    {
        // An unknown name calls back at once, so a waiting group can still finish.
        if (!TransitionDictionary.ContainsKey(transitionname))
        {
            if (onComplete != null) onComplete();
            return;
        }

        // Skipped when the name is already current, or when it contains "Exit" and the object is
        // inactive.
        if (transitionname == this.currentTransition || (transitionname.Contains(Transition.TransitionState.Exit.ToString()) && !gameObject.activeSelf))
        {
            if (onComplete != null) onComplete();
            return;
        }
        this.currentTransition = transitionname;

        // An Enter transition shows the element and makes it take input before the movement
        // starts; an Exit transition hides it only once its tween completes.
        if (transitionname.Contains(Transition.TransitionState.Enter.ToString()))
        {
            SetCanvasGroup();
            cGroup.alpha = 1;
            cGroup.blocksRaycasts = true;
        }

        var t = GetComponent<RectTransform>();
        var data = TransitionDictionary[transitionname];

        // A running tween is stopped where it stands, and the new tween starts from the current
        // layout. Its caller is still told it is done, so a group waiting on it finishes.
        if (Tween != null && Tween.state == GoTweenState.Running)
        {
            Tween.pause();
            Tween.destroy();
            if (tweenComplete != null) tweenComplete();
        }
        tweenComplete = onComplete;

        // Duration is stored time over Speed, so 0.5 seconds at Speed 2 becomes 0.25 seconds;
        // every layout field is tweened together.
        Tween = Go.to(t, data.TransitionTime/zfTransitionQueueManager.Instance.Speed, new GoTweenConfig().localRotation(data.LocalRotation).localPosition(data.LocalPosition).vector3Prop("localScale", data.LocalScale)
                .vector2Prop("anchorMin", data.AnchorMin).vector2Prop("anchorMax", data.AnchorMax).vector2Prop("anchoredPosition", data.AnchoredPosition)
                .vector2Prop("sizeDelta", data.SizeDelta).vector2Prop("pivot", data.Pivot).setEaseType(data.EaseType)
                .onComplete((tween) =>
                            {
                        if (transitionname.Contains(Transition.TransitionState.Exit.ToString()))
                        {
                            SetCanvasGroup();
                            cGroup.alpha = 0;
                            cGroup.blocksRaycasts = false;
                        }
                                if (onComplete != null) onComplete();
                            }));
    }

    /// <summary>
    /// Snaps at once, with no tween, and changes neither visibility nor a running tween.
    /// </summary>
    public override void GoToTransition(string transitionname)
    {
        var data = FindTransition(transitionname);
        if (data == null) return;

        var t = GetComponent<RectTransform>();
        t.localRotation = data.LocalRotation;
        t.localPosition = data.LocalPosition;
        t.localScale = data.LocalScale;
        t.anchorMin = data.AnchorMin;
        t.anchorMax = data.AnchorMax;
        t.anchoredPosition = data.AnchoredPosition;
        t.sizeDelta = data.SizeDelta;
        t.pivot = data.Pivot;
        currentTransition = transitionname;
    }

    private zfRectTransformTransitionHolder FindTransition(string transitionname)
    {
        foreach (var data in Transitions)
        {
            if (data.TransitionName == transitionname)
            {
                return data;
            }
        }
        return null;
    }

    public void OverwriteTransition(string transitionname)
    {
        var data = FindTransition(transitionname);
        if (data == null) return;

        data.SaveData(GetComponent<RectTransform>());

    }

    public void DeleteTransition(string transitionname)
    {
        var data = FindTransition(transitionname);
        if (data == null) return;

        Transitions.Remove(data);

    }

    /// <summary>
    /// Non-Custom snapshots are rebuilt first, and then the current one is applied at once, even in
    /// the middle of a tween. An empty or unknown current name leaves the layout as it is.
    /// </summary>
    public override void UpdateAllTransitions()
    {
        foreach (var transition in Transitions)
        {
            transition.Update();
        }
        GoToTransition(this.currentTransition);
    }
}
