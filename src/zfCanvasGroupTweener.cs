/*
 * Stores named alpha snapshots of a CanvasGroup and fades or snaps the group to them by name.
 * Awake copies the serialized Transitions list into a dictionary that StartTransition reads.
 * GoToTransition, OverwriteTransition and DeleteTransition search the list itself, so list edits
 * made after Awake reach only those three. StartTransition calls onComplete at once when it skips,
 * or else when its tween completes, and divides the stored time by the queue manager's Speed.
 */
using System;
using System.Collections.Generic;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class zfCanvasGroupData
{
    public string TransitionName;

    public float Alpha;

    public GoEaseType EaseType;
    public float TransitionTime = 0.5f;

    public ScreenRelatedTweenPosition ScreenRelation = ScreenRelatedTweenPosition.Custom;

    /// <summary>
    /// Only alpha is captured, so overwriting a snapshot keeps its name, ease type, time and screen
    /// relation.
    /// </summary>
    public void SaveData(CanvasGroup data)
    {
        Alpha = data.alpha;
    }
}

[RequireComponent(typeof(CanvasGroup))]
public class zfCanvasGroupTweener : ITweener
{
    [SerializeField]
    private string currentTransition;

    private GoTween Tween;

    private readonly Dictionary<string, zfCanvasGroupData> TransitionDictionary = new Dictionary<string, zfCanvasGroupData>();
    public List<zfCanvasGroupData> Transitions = new List<zfCanvasGroupData>();

    private static int transitionCounter = 0;

    /// <summary>
    /// Transition names must be unique, because a duplicate TransitionName makes Dictionary.Add
    /// throw here.
    /// </summary>
    private void Awake()
    {
        foreach (var t in this.Transitions)
        {
            this.TransitionDictionary.Add(t.TransitionName, t);
        }
    }

    [ContextMenu("Save New Transition")]
    public void SaveNewTransition(string name = "")
    {
        var newdata = new zfCanvasGroupData();

        // An empty name gets "Transition N" from a static counter shared by every instance of this
        // class, so numbers keep rising across components.
        if (name == string.Empty)
            newdata.TransitionName = "Transition " + ++transitionCounter;
        else
            newdata.TransitionName = name;

        newdata.SaveData(GetComponent<CanvasGroup>());
        newdata.EaseType = GoEaseType.QuadInOut;

        this.Transitions.Add(newdata);
    }

    public override void StartTransition(string transitionname, Action onComplete = null)
    {
        // An unknown name still calls back at once, so a group waiting on this member can count it
        // as done.
        if (!TransitionDictionary.ContainsKey(transitionname))
        {
            if (onComplete != null) onComplete();
            return;
        }

        // The call is skipped when the name is already current, or when it contains "Exit" and the
        // object is inactive, since there is nothing to fade out.
        if (transitionname == this.currentTransition || (transitionname.Contains(Transition.TransitionState.Exit.ToString()) && !gameObject.activeSelf))
        {
            if (onComplete != null) onComplete();
            return;
        }

        this.currentTransition = transitionname;
        
        var t = GetComponent<CanvasGroup>();
        var data = TransitionDictionary[transitionname];

        // Only a running tween is stopped, and the new fade starts from whatever alpha the old one
        // reached.
        if (Tween != null && Tween.state == GoTweenState.Running)
        {
            Tween.pause();
            Tween.destroy();
        }

        // Duration is stored time over Speed, so 0.5 seconds at Speed 2 becomes 0.25 seconds.
        Tween = Go.to(t, data.TransitionTime/zfTransitionQueueManager.Instance.Speed, new GoTweenConfig().floatProp("alpha", data.Alpha).setEaseType(data.EaseType)
                                   .onComplete((tween) =>
                                   {
                                       if (onComplete != null) onComplete();
                                   }));
    }

    public override void GoToTransition(string transitionname)
    {
        var data = FindTransition(transitionname);
        if (data == null) return;

        var t = GetComponent<CanvasGroup>();

        t.alpha = data.Alpha;
        currentTransition = transitionname;
    }

    /// <summary>
    /// Alpha snapshots hold no layout, so a screen size change leaves them as they are.
    /// </summary>
    public override void UpdateAllTransitions()
    {
        
    }

    /// <summary>
    /// Linear search that returns the first entry with the name, or null.
    /// </summary>
    private zfCanvasGroupData FindTransition(String transitionname)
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

    public void OverwriteTransition(String transitionname)
    {
        var data = FindTransition(transitionname);
        if (data == null) return;

        data.SaveData(GetComponent<CanvasGroup>());
    }

    public void DeleteTransition(String transitionname)
    {
        var data = FindTransition(transitionname);
        if (data == null) return;

        Transitions.Remove(data);
    }

}
