/*
 * Stores named local rotation, position and scale snapshots of a Transform and tweens or snaps to
 * them by name, showing the GameObject for Enter transitions and hiding it for Exit transitions.
 * Awake fills a dictionary from the serialized list for StartTransition, while GoToTransition and
 * the editing methods search the list. Start deactivates the object when its saved current
 * transition is exactly "Exit". It derives from MonoBehaviour rather than ITweener, so a
 * transition group member cannot hold it.
 */
using DoozyUI;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class zfTransformData
{
    public string TransitionName;

    public Quaternion LocalRotation;
    public Vector3 LocalPosition;
    public Vector3 LocalScale;

    public GoEaseType EaseType;
    public float TransitionTime = 0.5f;

    /// <summary>
    /// Only local rotation, position and scale are captured; ease type and time stay as they were
    /// set.
    /// </summary>
    public void SaveData(Transform data)
    {
        LocalRotation = new Quaternion(data.localRotation.x, data.localRotation.y, data.localRotation.z, data.localRotation.w);
        LocalPosition = new Vector3(data.localPosition.x, data.localPosition.y, data.localPosition.z);
        LocalScale = new Vector3(data.localScale.x, data.localScale.y, data.localScale.z);
    }
}

public class zfTransformTweener : MonoBehaviour
{
    private GoTween tween;

    [SerializeField]
    private string currentTransition;
    public string CurrentTransition
    {
        get { return this.currentTransition; }
    }

    private readonly Dictionary<string, zfTransformData> TransitionDictionary = new Dictionary<string, zfTransformData>();
    public List<zfTransformData> Transitions = new List<zfTransformData>();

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
        // This is an exact match, unlike the Contains checks below: "Exit" hides the object, but
        // "Menu Exit" does not.
        if (this.currentTransition == DoozyUI.Transition.TransitionState.Exit.ToString())
            gameObject.SetActive(false);
    }

    [ContextMenu("Save New Transition")]
    public void SaveNewTransition()
    {
        var newdata = new zfTransformData();
        // The name always comes from the static counter shared by all instances, since this method
        // takes no name.
        newdata.TransitionName = "Transition " + ++transitionCounter;

        newdata.SaveData(GetComponent<Transform>());
        newdata.EaseType = GoEaseType.QuadInOut;

        this.Transitions.Add(newdata);
    }

    /// <summary>
    /// Passing force skips the checks below, so the current transition can be replayed. An unknown
    /// name returns without calling onComplete.
    /// </summary>
    public void StartTransition(string transitionname, Action onComplete = null, bool force = false)
    {
        if(!TransitionDictionary.ContainsKey(transitionname))
            return;
        
        if(!force)

            if (transitionname == this.currentTransition || (transitionname.Contains(Transition.TransitionState.Exit.ToString()) && !gameObject.activeSelf))
            {
                if (onComplete != null) onComplete();
                return;
            }

        this.currentTransition = transitionname;

        // Before a new tween starts, any earlier one is completed rather than left running on the
        // same transform, and before the activation below, so an earlier Exit cannot hide it again.
        if (tween != null)
            tween.complete();

        // An Enter transition activates the object before the tween starts, so it is visible while
        // it moves in.
        if(transitionname.Contains(Transition.TransitionState.Enter.ToString()))
            gameObject.SetActive(true);

        var t = GetComponent<Transform>();
        var data = TransitionDictionary[transitionname];

        // Duration is stored time over Speed; localScale is tweened as a named property.
        tween = Go.to(t, data.TransitionTime/zfTransitionQueueManager.Instance.Speed, new GoTweenConfig().localRotation(data.LocalRotation).localPosition(data.LocalPosition).vector3Prop("localScale", data.LocalScale).setEaseType(data.EaseType)
                .onComplete((t2) =>
                {
                    // Clearing the reference means a later StartTransition will not try to
                    // complete a tween that has already finished.
                    tween = null;
                    // An Exit transition deactivates the object only after the tween ends, so the
                    // exit movement stays visible.
                    if (transitionname.Contains(Transition.TransitionState.Exit.ToString()))
                        gameObject.SetActive(false);
                    if (onComplete != null) onComplete();
                }));
    }

    /// <summary>
    /// Snaps without a tween and changes neither the active state nor any running tween.
    /// </summary>
    public void GoToTransition(string transitionname)
    {
        var data = FindTransition(transitionname);
        if(data == null) return;

        var t = GetComponent<Transform>();
        t.localRotation = data.LocalRotation;
        t.localPosition = data.LocalPosition;
        t.localScale = data.LocalScale;

        currentTransition = transitionname;
    }

    private zfTransformData FindTransition(String transitionname)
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

        data.SaveData(GetComponent<Transform>());
    }

    public void DeleteTransition(String transitionname)
    {
        var data = FindTransition(transitionname);
        if (data == null) return;

        Transitions.Remove(data);
    }

}
