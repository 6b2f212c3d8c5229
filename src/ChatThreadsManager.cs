using System.Collections.Generic;
using System.Linq;
using ddNet.BaseLogic.ddNetMessaging.Signals.Chat;
using UnityEngine.UI;

/// <summary>The player's chats with friends, as the server last listed them, and the unread count.</summary>
public class ChatThreadsManager : zfMonoBehaviourSingleton<ChatThreadsManager>
{
    public Text UnreadText;

    public List<ChatThreadWithFriendInfo> Threads { get; private set; } = new List<ChatThreadWithFriendInfo>();

    public void Init(IEnumerable<ChatThreadWithFriendInfo> threads)
    {
        Threads = threads.ToList();
        var unread = Threads.Sum(t => t.UnreadMessages);
        UnreadText.text = unread > 0 ? unread.ToString() : string.Empty;
    }
}
