/*
 * Stores new turn due times and time quotas on a held game. The due times are kept in two forms:
 * as ticks in the network game data and as DateTime values in the meta info. An unknown game id
 * leaves everything unchanged, and the promise still resolves.
 */
using Assets.Scripts.Commands;
using ddNet.Logic.IXS.Model;
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Commands.Displays
{
    public class DisplaySetDueTimeCommand : ICommand
    {
        private Guid _gameId;
        /// <summary>
        /// Both dictionaries are public and settable, so they can be replaced before Execute runs.
        /// </summary>
        public Dictionary<Guid, TimeSpan> _quotas { get; set; }

        public Dictionary<Guid, DateTime> _duetimes { get; set; }

        public DisplaySetDueTimeCommand(Guid gameid, Dictionary<Guid, TimeSpan> quotas, Dictionary<Guid, DateTime> duetime)
        {
            this._quotas = quotas;
            this._gameId = gameid;
            this._duetimes = duetime;
        }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new();
            try
            {
                if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games.ContainsKey(_gameId))  
                {
                    // Each DateTime becomes its Ticks count, so its kind is not kept. A null
                    // _duetimes makes ToDictionary throw, which rejects the promise.
                    zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[this._gameId].Data.NetworkGameInfos.AdditionalGameData.PlayerDueTimes = _duetimes.ToDictionary(pair => pair.Key, pair => pair.Value.Ticks);
                    // The meta info gets the passed dictionary itself, not a copy, and the quota
                    // line below does the same.
                    zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[this._gameId].Data.MetaGameInfos.PlayerDueTimes = _duetimes;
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
