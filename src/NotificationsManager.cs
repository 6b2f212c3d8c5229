using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short in-app notices: each text is shown for DisplaySeconds, one after another; a click on the
/// notice runs its action.
/// </summary>
public class NotificationsManager : zfMonoBehaviourSingleton<NotificationsManager>
{
    public Text NotificationText;
    public float DisplaySeconds = 3f;

    private readonly System.Collections.Generic.Queue<Tuple<string, Action>> pending = new System.Collections.Generic.Queue<Tuple<string, Action>>();
    private Action current;
    private bool showing;

    public void NewNotification(string text, Action onClick)
    {
        pending.Enqueue(Tuple.Create(text, onClick));
        if (!showing)
            ShowNext();
    }

    public void NotificationClicked()
    {
        current?.Invoke();
    }

    private void ShowNext()
    {
        showing = pending.Count > 0;
        NotificationText.gameObject.SetActive(showing);
        if (!showing)
            return;
        var next = pending.Dequeue();
        NotificationText.text = next.Item1;
        current = next.Item2;
        _DDNetLibs.Db.Log("Notification: " + next.Item1);
        Run.After(DisplaySeconds, ShowNext);
    }
}
