/*
 * After and Every create a Run and start its Wait coroutine on one hidden helper component, which
 * is created on first use. Wait sleeps for the initial delay, then calls the action once, or again
 * every repeat seconds, until Abort sets the flag. isDone turns true when the loop ends.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action later on the main loop, once or repeatedly, until aborted.
/// </summary>
public class Run
{
    private class RunHelper : MonoBehaviour
    {
    }

    private static RunHelper helper;

    private bool aborted;

    public bool isDone { get; private set; }

    public static Run After(float delay, Action action)
    {
        var run = new Run();
        Helper.StartCoroutine(run.Wait(delay, 0f, action));
        return run;
    }

    public static Run Every(float initialDelay, float delay, Action action)
    {
        var run = new Run();
        Helper.StartCoroutine(run.Wait(initialDelay, delay, action));
        return run;
    }

    public void Abort()
    {
        aborted = true;
    }

    private static RunHelper Helper
    {
        get
        {
            // Unity's overloaded null check is also true for a helper whose object was destroyed,
            // for example by a scene load, and a new helper is then made.
            if (helper == null)
                helper = new GameObject("Run").AddComponent<RunHelper>();
            return helper;
        }
    }

    private IEnumerator Wait(float delay, float repeat, Action action)
    {
        // A delay of zero or less runs the action in the same frame in which the coroutine starts.
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        // Abort is only seen at a wait boundary. An Abort before the first delay ends stops the
        // action from ever running, and one during a repeat wait stops the next call.
        while (!aborted)
        {
            action();
            // After passes a repeat of 0, so it ends after a single call.
            if (repeat <= 0)
                break;
            yield return new WaitForSeconds(repeat);
        }
        isDone = true;
    }
}
