using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._DDNetSharedScripts.BaseInterfaces;
using Assets._DDNetSharedScripts.MessageManagerNamespace;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.Logic.IXS.Controller;
using UnityEngine;
using UnityEngine.UI;
using IXSGame = ddNet.Logic.IXS.Model.Game;

namespace Assets._DDNetSharedScripts.OnlinePlayManagerNamespace
{
    /// <summary>
    /// The running-games list: every online game of this player, rebuilt from its turn steps, one row
    /// per game or friend invitation. A row opens its game, answers an invitation, surrenders or
    /// claims a victory over a player out of time.
    /// </summary>
    public abstract class OnlinePlayManagerBase<T, Q, R> : zfMonoBehaviourSingleton<OnlinePlayManagerBase<T, Q, R>>, IOnlinePlayManagerBase
        where T : IBaseGame<T, Q, R>
        where Q : IBasePlayer<Q, R>
        where R : IGameStatistics
    {
        public Transform RunningGamesContainer;
        public RunningGameBase<T, Q, R> RunningGamePrefab;
        /// <summary>The badge with the number of games and invitations waiting for this player.</summary>
        public Text OpenGamesText;

        protected Dictionary<Guid, T> allgames = new Dictionary<Guid, T>();
        private readonly List<RunningGameBase<T, Q, R>> rows = new List<RunningGameBase<T, Q, R>>();
        private int fills;

        public IEnumerable<RunningGameBase<T, Q, R>> Rows
        {
            get { return rows; }
        }

        public void SetOpenOnlineGames(int count)
        {
            OpenGamesText.text = count > 0 ? count.ToString() : string.Empty;
            OpenGamesText.gameObject.SetActive(count > 0);
        }

        /// <summary>
        /// Shows the game held under gameId again in its row.
        /// </summary>
        public virtual void UpdateGame(Guid gameId)
        {
            var data = GameHolderBase<T, Q, R>.Instance.Games[gameId].Data;
            allgames[gameId] = data;
            foreach (var row in rows.Where(r => r.Game != null && r.Game.Id == gameId))
                row.Init(data, false);
        }

        public abstract void MyGamesAPICall(Guid focusId);

        protected virtual void RefitGame(T game)
        {
        }

        /// <summary>
        /// Starts the freshly created game, replays every recorded move of its turn steps onto it and
        /// sets the players' due times (ticks, UTC).
        /// </summary>
        protected void RepopulateGameByTurnsteps(GameLogicController controller, T game, IIXSMessageManager dummy,
            TurnStepAdditionalDataTuple tuple, ReloadMessageManagerBase<T> reloadMM, Dictionary<Guid, long> playerDueTimes)
        {
            var g = (IXSGame)(object)game;
            controller.StartGame(g, dummy);
            foreach (var step in tuple.TurnSteps)
                foreach (var action in step.Actions)
                    reloadMM.HandleMessage(action);
            g.TurnSteps = tuple.TurnSteps;
            g.NetworkGameInfos = g.NetworkGameInfos ?? new NetworkGameInfos { PlayerIds = g.PlayerGuidsSorted.ToList() };
            g.NetworkGameInfos.AdditionalGameData = tuple.AdditionalGameData;
            foreach (var due in playerDueTimes)
                g.MetaGameInfos.PlayerDueTimes[due.Key] = new DateTime(due.Value, DateTimeKind.Utc);
        }

        /// <summary>
        /// Puts the games into the holder (this account as their local player) and fills the list:
        /// invitations first, then running, local and not yet joined AI games, one row a frame.
        /// </summary>
        protected IEnumerator Fill(List<T> games, List<T> localGames, List<T> aiNotJoinedGames,
            List<NotifyCustomTwoPlayerGameCreated> invites, Guid focusId)
        {
            // A newer fill replaces one still adding its rows.
            var fill = ++fills;
            foreach (var row in rows)
                Destroy(row.gameObject);
            rows.Clear();

            var me = zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id;
            var holder = GameHolderBase<T, Q, R>.Instance;
            foreach (var game in games.Concat(aiNotJoinedGames))
            {
                if (!holder.Games.ContainsKey(game.Id))
                    holder.Games[game.Id] = new GameData<T, Q, R> { AiPlayers = new List<Guid>() };
                holder.Games[game.Id].LocalPlayers = new List<Guid> { me };
                holder.Games[game.Id].Data = game;
            }

            foreach (var invite in invites)
            {
                AddRow().Init(invite);
                yield return null;
                if (fill != fills)
                    yield break;
            }
            foreach (var game in games.Concat(localGames).Concat(aiNotJoinedGames))
            {
                AddRow().Init(game, game.Id == focusId);
                yield return null;
                if (fill != fills)
                    yield break;
            }

            SetOpenOnlineGames(invites.Count + games.Count(game => WaitsForMe((IXSGame)(object)game, me)));
        }

        private static bool WaitsForMe(IXSGame game, Guid me)
        {
            return !game.MetaGameInfos.GameEnded && game.AwaitingInputFromPlayers.Contains(me);
        }

        private RunningGameBase<T, Q, R> AddRow()
        {
            var row = Instantiate(RunningGamePrefab, RunningGamesContainer);
            row.gameObject.SetActive(true);
            rows.Add(row);
            return row;
        }

        /// <summary>
        /// Opens a game of the list on the match screen.
        /// </summary>
        public void OpenGame(T game)
        {
            SoundManager.Instance.Play("Click");
            MenuScreenManagerBase<T, Q, R>.Instance.ReloadGame(game);
        }

        /// <summary>
        /// Accepts or rejects a friend's invitation; an accepted game is loaded into the list.
        /// </summary>
        public void AnswerInvite(NotifyCustomTwoPlayerGameCreated invite, bool accept)
        {
            MessageManager.GameHub.CustomGameReply(new CustomGameReplySignal { GameId = invite.GameId, Accept = accept })
                .Done(() => MyGamesAPICall(accept ? invite.GameId : Guid.Empty));
        }

        public void Surrender(T game)
        {
            zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("Surrender Popup"),
                () => MessageManager.GameHub.SurrenderGame(new GuidSignal(game.Id)).Done(() => MyGamesAPICall(Guid.Empty)),
                () => { });
        }

        /// <summary>
        /// Ends a game in which another player ran out of time, in this player's favour.
        /// </summary>
        public void ClaimVictory(T game)
        {
            MessageManager.GameHub.EndGameBecauseOfDueTime(new GuidSignal(game.Id)).Done(() => MyGamesAPICall(Guid.Empty));
        }
    }
}
