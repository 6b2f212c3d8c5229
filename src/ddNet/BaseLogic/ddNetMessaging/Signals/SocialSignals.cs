/*
 * Social signals: a request to remove a game's replay from an account, identified by game prefix
 * and game id, a signal carrying one replay, and a friend list that starts empty.
 */
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.Profile;

namespace ddNet.BaseLogic.ddNetMessaging.Signals
{
    public class RemoveReplayFromAccountSignal : ddNetBaseSignal<RemoveReplayFromAccountSignal>
    {
        public string GamePrefix { get; set; }
        public Guid GameId { get; set; }

        /// <summary>
        /// The empty constructor lets the properties be set by initializer instead.
        /// </summary>
        public RemoveReplayFromAccountSignal()
        {
        }

        public RemoveReplayFromAccountSignal(string gamePrefix, Guid gameId)
        {
            GamePrefix = gamePrefix;
            GameId = gameId;
        }
    }
}

namespace ddNet.BaseLogic.ddNetMessaging.Signals.Social
{
    public class GameReplayDataSignal : ddNetBaseSignal<GameReplayDataSignal>
    {
        public GameReplayData Replay { get; set; }
    }

    public class FriendsSignal : ddNetBaseSignal<FriendsSignal>
    {
        public List<FriendInfo> Friends { get; set; } = new List<FriendInfo>();
    }
}
