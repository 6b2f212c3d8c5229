// Stand-in for the UnityMainThreadDispatcher script: actions queued from any thread run on the
// engine's main loop, in order, at the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher
{
    private static UnityMainThreadDispatcher instance;
    private readonly Queue<Action> actions = new Queue<Action>();

    public static UnityMainThreadDispatcher Instance
    {
        get
        {
            lock (typeof(UnityMainThreadDispatcher))
            {
                if (instance == null)
                {
                    instance = new UnityMainThreadDispatcher();
                    Host.FrameUpdate += instance.Run;
                }
                return instance;
            }
        }
    }

    public void Enqueue(Action action)
    {
        lock (actions)
            actions.Enqueue(action);
    }

    private void Run()
    {
        while (true)
        {
            Action action;
            lock (actions)
            {
                if (actions.Count == 0)
                    return;
                action = actions.Dequeue();
            }
            action();
        }
    }
}
