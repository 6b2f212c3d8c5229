/*
 * Singleton that plays named transition queues one at a time, holding back requests that arrive
 * while a queue is playing or while it is locked. Start fills a name-to-queue dictionary, and
 * Awake first tries to restore missing tweener references by object name. Each finished play
 * records the queue name as currentState, so asking for the state already reached completes at
 * once without playing. Update polls the screen size and tells every queue to refresh when it
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GalleLix.Util;
using _DDNetLibs;

[Serializable]
public class zfTransitionQueueManager : zfMonoBehaviourSingleton<zfTransitionQueueManager>
{
    private readonly Dictionary<string, zfTransitionQueue> transitionQueues = new Dictionary<string, zfTransitionQueue>();

    /// <summary>
    /// locked holds back new plays without stopping one in progress; playing marks that a queue is
    /// running.
    /// </summary>
    private bool locked;
    private bool playing;

    [SerializeField]
    public List<zfTransitionQueue> Queues = new List<zfTransitionQueue>();

    /// <summary>
    /// Pending requests, kept in arrival order, each holding a queue name and its callback.
    /// </summary>
    private Queue<zfTuple<string, Action>> FollowPlay = new Queue<zfTuple<string, Action>>();

    private String currentState = String.Empty;
    
    public float Speed = 1f;

    private float currentscreenwidth;
    private float currentscreenheight;

    protected override void Awake()
    {
        base.Awake();
        FixAllReferences();
        currentscreenheight = Screen.height;
        currentscreenwidth = Screen.width;
    }

    private void Update()
    {
        // Screen sizes are whole pixels, so the 0.1 threshold catches a change of any single
        // pixel.
        if (Math.Abs(currentscreenheight - Screen.height) > 0.1f || Math.Abs(currentscreenwidth - Screen.width) > 0.1f)
        {
            currentscreenheight = Screen.height;
            currentscreenwidth = Screen.width;
            this.ScreenSizeChangedUpdate();
        }
    }

    void Start()
    {
        foreach (var transitionQueue in Queues)
        {
            // Queue names must be unique, because Dictionary.Add throws on a duplicate.
            transitionQueues.Add(transitionQueue.Name, transitionQueue);
        }
    }

    public void Play(string queueName, Action onComplete)
    {
        // An unknown name is only logged: when the manager is free, the request completes at once,
        // and otherwise it is queued and logged again when it is dequeued.
        if(!transitionQueues.ContainsKey(queueName))
            Db.LogError("Missingtransition: " + queueName, null);
        
        if (!playing && !locked)
        {

            playing = true;

            // The current state, or an unknown queue, completes at once through DonePlaying, which
            // stores even an unknown name as currentState and starts the next waiting request.
            if (currentState == queueName || !transitionQueues.ContainsKey(queueName))
            {
                if (onComplete != null)
                    onComplete();
                
                DonePlaying(queueName);
                return;
            }

            // The queue calls onComplete before this return action, so playing is still true then,
            // and a Play call made from onComplete is queued.
            transitionQueues[queueName].Play(() => DonePlaying(queueName), onComplete);
        }
        else
            FollowPlay.Enqueue(new zfTuple<string, Action>(queueName, onComplete));
    }

    public void Play(string queueName)
    {
        Play(queueName, null);
    }

    public void AddQueue()
    {
        Queues.Add(new zfTransitionQueue() { Name = "New Queue" });
    }

    public void DeleteQueue(int index)
    {
        Queues.RemoveAt(index);
    }

    /// <summary>
    /// Only one waiting request is started here, and its own completion starts the next one. If the
    /// manager is locked, Play puts that request back at the end of the queue.
    /// </summary>
    private void DonePlaying(string queueName)
    {
        this.currentState = queueName;
        playing = false;

        if (FollowPlay.Count > 0)
        {
            var t = FollowPlay.Dequeue();
            Play(t.Item1, t.Item2);
        }
    }

    public void ScreenSizeChangedUpdate()
    {
        foreach (var transitionQueue in Queues)
        {
            transitionQueue.ScreenSizeChangedUpdate();
        }
    }

    public void Lock()
    {
        locked = true;
    }

    /// <summary>
    /// Resumes one waiting request when nothing is playing.
    /// </summary>
    public void Unlock()
    {
        locked = false;
        if (!playing && FollowPlay.Count > 0)
        {
            var t = FollowPlay.Dequeue();
            Play(t.Item1, t.Item2);
        }
    }

    [ContextMenu("SetAllNames")]
    public void SetAllNames()
    {
        foreach (var queue in this.Queues)
        {
            foreach (var transitionGroup in queue.TransitionGroups)
            {
                foreach (var transitionGroupMember in transitionGroup.TransitionGroupMembers)
                {
                    if (transitionGroupMember.Tweener == null)
                    {
                        Db.LogError("Empty tweener in " + queue.Name + ":" + transitionGroup.Name, null);
                        continue;
                    }
                    transitionGroupMember.ObjectName = transitionGroupMember.Tweener.gameObject.name;
                }
            }
        }
    }

    [ContextMenu("FixAllReferences")]
    public void FixAllReferences()
    {
        foreach (var queue in this.Queues)
        {
            foreach (var transitionGroup in queue.TransitionGroups)
            {
                foreach (var transitionGroupMember in transitionGroup.TransitionGroupMembers)
                {
                    if (transitionGroupMember.Tweener == null)
                    {
                        if (transitionGroupMember.ObjectName == String.Empty)
                        {
                            Db.LogError("Cant solve missing member in " + queue.Name + ":" + transitionGroup.Name, null);
                            continue;
                        }
                        // GameObject.Find returns an active object with this name, so an inactive
                        // target cannot be restored this way.
                        var o = GameObject.Find(transitionGroupMember.ObjectName);
                        if (o == null)
                        {
                            Db.LogError("Cant find object " + transitionGroupMember.ObjectName, null);
                            continue;
                        }

                        // Any ITweener subclass on the object matches; if there is none, the
                        // reference stays null.
                        transitionGroupMember.Tweener = o.GetComponent<ITweener>();
                        Db.LogWarning("Found something to fix in TransitionQueueManager. Should run FixAllReferences when not in play mode", null);
                    }
                }
            }
        }
    }

}
