/*
 * A request naming a game by id and, optionally, a player. The parameterless constructor lets the
 * ids be set by initializer, as the matchmaking code does with GameId alone.
 */
using System;

namespace ddNet.BaseLogic.ddNetMessaging.Signals.Games
{
    public class GameSignal : ddNetBaseSignal<GameSignal>
    {
        public Guid PlayerId { get; set; }
        public Guid GameId { get; set; }

        public GameSignal()
        {
        }

        public GameSignal(Guid playerId, Guid gameId)
        {
            PlayerId = playerId;
            GameId = gameId;
        }
    }
}
