/*
 * Runs a set of tweener transitions at the same time and reports when all of them have finished.
 * Each member's callback adds one to a counter, and onComplete fires when the counter reaches the
 * member count. The group can also snap every member to its state, or have members refresh their
 * transitions after a screen size change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class zfTransitionGroup
{

    public String Name = "New Group";
    public List<zfTransitionGroupMember> TransitionGroupMembers = new List<zfTransitionGroupMember>();

    private int playedTransitions;

    public void PlayTransitionGroup(Action onComplete)
    {
        
        // The counter is reset on each play, so the group can be played again.
        playedTransitions = 0;

        // With no members the loop below does nothing, so completion is reported here instead.
        if (TransitionGroupMembers.Count == 0)
        {
            onComplete();
        }
        
        foreach (var member in TransitionGroupMembers)
        {
            // A member skipped by its tweener, or whose name its tweener does not know, calls back
            // synchronously, so the count can reach the total inside this loop.
            member.Tweener.StartTransition(member.TransitionName, () =>
            {
                this.playedTransitions++;
                // With three members, the third callback brings the count to 3 and fires
                // onComplete.
                if(playedTransitions >= TransitionGroupMembers.Count)
                    onComplete();
            });
        }

    }

    /// <summary>
    /// Adds a member with no tweener yet; its transition name defaults to the group's Name.
    /// </summary>
    public void AddTransition()
    {
        TransitionGroupMembers.Add(new zfTransitionGroupMember()
        {
            TransitionName = Name
        });
    }
    public void AddTransition(zfUGUITweener newtween)
    {
        TransitionGroupMembers.Add(new zfTransitionGroupMember()
        {
            TransitionName = Name,
            Tweener = newtween,
            ObjectName = newtween.gameObject.name
        });
    }

    public void AddTransition(zfCanvasGroupTweener newtween)
    {
        TransitionGroupMembers.Add(new zfTransitionGroupMember()
        {
            TransitionName = Name,
            Tweener = newtween,
            ObjectName = newtween.gameObject.name
        });
    }

    public void DeleteTransition(int index)
    {
        TransitionGroupMembers.RemoveAt(index);
    }

    public void ApplyState()
    {
        foreach (var member in TransitionGroupMembers)
        {
            // Snaps each member at once, with no tween.
            member.Tweener.GoToTransition(member.TransitionName);
        }
    }

    public void ScreenSizeChangedUpdate()
    {
        foreach (var member in this.TransitionGroupMembers)
        {
            // Members without a tweener are skipped.
            if (member.Tweener != null)
                member.Tweener.UpdateAllTransitions();
        }
    }
}
