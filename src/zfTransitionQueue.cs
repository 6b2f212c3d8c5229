/*
 * Plays its transition groups one after another. Each group's completion calls PlayNext, which
 * starts the next group until none are left, and then calls onComplete followed by returnAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class zfTransitionQueue
{
    public String Name;

    public List<zfTransitionGroup> TransitionGroups = new List<zfTransitionGroup>();

    private int currentIndex;

    private Action onCompleteAction;
    private Action returnAction;

    public void Play(Action returnaction, Action onComplete = null)
    {
        currentIndex = 0;
        returnAction = returnaction;
        onCompleteAction = onComplete;

        PlayNext();
    }

    private void PlayNext()
    {
        // An empty queue finishes at once. onComplete may be null, but returnAction is called
        // without a check.
        if (TransitionGroups.Count <= currentIndex)
        {
            if (onCompleteAction != null)
                onCompleteAction();
            returnAction();
            return;
        }
        
        // The post-increment advances the index before the group starts, so a group that completes
        // synchronously moves straight on to the next one.
        TransitionGroups[currentIndex++].PlayTransitionGroup(PlayNext);

    }

    public void AddGroup(String name)
    {
        TransitionGroups.Add(new zfTransitionGroup()
        {
            Name = name
        });
    }

    public void DeleteGroup(int index)
    {
        TransitionGroups.RemoveAt(index);
    }

    public void ApplyState()
    {
        foreach (var transitionGroup in this.TransitionGroups)
        {
            transitionGroup.ApplyState();
        }
    }

    public void ScreenSizeChangedUpdate()
    {
        foreach (var transitionGroup in this.TransitionGroups)
        {
            transitionGroup.ScreenSizeChangedUpdate();
        }
    }

}
