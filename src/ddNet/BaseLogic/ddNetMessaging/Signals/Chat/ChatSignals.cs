/*
 * Chat data sent as signals: a line typed in a game, a whole thread of messages with sender and
 * time, and the list of friend threads with their unread counts. The list and thread properties
 * start as new empty objects. A freshly made signal therefore carries an empty thread or list
 * rather than null, and callers can add to it or iterate it without a null check.
 */
using System;
using System.Collections.Generic;

namespace ddNet.BaseLogic.ddNetMessaging.Signals.Chat
{
    public class ChatInGameSignal : ddNetBaseSignal<ChatInGameSignal>
    {
        /// <summary>
        /// The game in whose chat the line is posted.
        /// </summary>
        public Guid GameId { get; set; }
        public string Message { get; set; }
    }

    /// <summary>A chat line, or a notification when Notification is set.</summary>
    public class ChatThreadMessage
    {
        public Guid Sender { get; set; }
        public string Message { get; set; }
        public DateTime Time { get; set; }
        public NotificationBase Notification { get; set; }
    }

    public class ChatThread
    {
        public Guid Id { get; set; }
        public List<ChatThreadMessage> ChatMessages { get; set; } = new List<ChatThreadMessage>();
    }

    public class ChatThreadSignal : ddNetBaseSignal<ChatThreadSignal>
    {
        public ChatThread ChatThread { get; set; } = new ChatThread();
    }

    /// <summary>A chat with a friend, with the count of lines not read yet.</summary>
    public class ChatThreadWithFriendInfo
    {
        public Guid FriendId { get; set; }
        public string FriendName { get; set; }
        public Guid ChatThreadId { get; set; }
        public int UnreadMessages { get; set; }
    }

    public class ChatThreadWithFriendInfosSignal : ddNetBaseSignal<ChatThreadWithFriendInfosSignal>
    {
        public List<ChatThreadWithFriendInfo> ChatThreadWithFriendInfos { get; set; } = new List<ChatThreadWithFriendInfo>();
    }
}
