/*
 * Sets the due time of the first player the game awaits input from and replaces the game's time
 * quotas; the network game data is left untouched. A missing game id changes nothing, and the
 * promise still resolves.
 */
using Assets.Scripts.Commands;
using ddNet.Logic.IXS.Model;
using Promises;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Commands.Displays
{
    public class DisplaySetDueTimyCommand : ICommand
    {
        private Dictionary<Guid, TimeSpan> _quotas;

        private Guid _gameId;

        /// <summary>
        /// Holds the ticks of the next due time, which Execute turns back into a UTC DateTime.
        /// </summary>
        private long _nextTurntimeInTicks;

        public DisplaySetDueTimyCommand(Guid gameid, Dictionary<Guid, TimeSpan> quotas, long duetime)
        {
            this._quotas = quotas;
            this._gameId = gameid;
            this._nextTurntimeInTicks = duetime;
        }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new();
            try
            {
                if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games.ContainsKey(_gameId))  
                {
                    // Only AwaitingInputFromPlayers[0] is updated, and the other players' due
                    // times stay as they were. An empty awaiting list, or ticks outside the
                    // DateTime range, throws, which rejects the promise.
                    zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[this._gameId].Data.MetaGameInfos.PlayerDueTimes[zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[this._gameId].Data.AwaitingInputFromPlayers[0]] = new DateTime(_nextTurntimeInTicks, DateTimeKind.Utc);

                    zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[this._gameId].Data.MetaGameInfos.PlayerTurnTimeQuotas = this._quotas;
                }

                def.Resolve();
            }
            catch (Exception ex)
            {
                def.Reject(ex);
            }
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }


}
