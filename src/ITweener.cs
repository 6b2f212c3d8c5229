/*
 * Base type through which transition group members start, snap to or refresh named transitions on
 * any tweener component.
 */
using System;
using UnityEngine;

public abstract class ITweener : MonoBehaviour
{
    public abstract void StartTransition(string transitionname, Action onComplete = null);

    public abstract void GoToTransition(string transitionname);

    public abstract void UpdateAllTransitions();
}
