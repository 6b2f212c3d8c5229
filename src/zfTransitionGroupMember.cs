/*
 * Pairs a tweener with the transition to run, keeping the object's name so a lost reference can be
 * found again.
 */
using System;
using UnityEngine;

[Serializable]
public class zfTransitionGroupMember
{
    public ITweener Tweener;
    public string TransitionName;

    public string ObjectName;
}
