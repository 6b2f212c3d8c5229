/*
 * Opens a recorded game for replay. Execute registers fresh game data under the replay's game id,
 * makes it current, gives it the recorded turn steps and swaps the menu for the match screen. It
 * then chains screen init, the PlayStart transition, the start animations, the player start
 * overlay and StartGame. Only at the end of that chain is ReplayManager set to play from the first
 * action and step, with its controls shown, and the first advance is requested from
 * MessageManager. The returned promise resolves after that.
 */
using ddNet.BaseLogic.BaseModel;
using ddNet.Logic.Base;
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Commands
{
    public abstract class DisplayReplayGameCommandBase<TGame, TPlayer, TStatistics> : global::Assets.Scripts.Commands.ICommand
        where TGame : IBaseGame<TGame, TPlayer, TStatistics>
        where TPlayer : IBasePlayer<TPlayer, TStatistics>
        where TStatistics : IGameStatistics
    {
        protected GameReplayData data;

        protected abstract Promise AdditionalStartGameAnimations();

        protected abstract GameData<TGame, TPlayer, TStatistics> CreateGameData();

        public DisplayReplayGameCommandBase(GameReplayData data)
        {
            this.data = data;
        }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new();
            try
            {
                // Any earlier entry under this id is replaced. The game is then read back through
                // the holder typed for the IXS model, and it also becomes the current game there.
                zfMonoBehaviourSingleton<GameHolderBase<TGame, TPlayer, TStatistics>>.Instance.Games[data.GameId] = CreateGameData();
                zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.CurrentGameGuid = data.GameId;
                var game = zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.Games[data.GameId].Data;
                // The replay's steps replace whatever turn steps the new game data held, so the
                // replay follows data.
                game.TurnSteps = data.TurnSteps;
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading = true;
                zfMonoBehaviourSingleton<MenuScreenManagerBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.gameObject.SetActive(false);
                // The menu background is optional and is hidden only when its singleton exists.
                if (zfMonoBehaviourSingleton<MenuBackroundSingleton>.Instance != null)
                {
                    zfMonoBehaviourSingleton<MenuBackroundSingleton>.Instance.gameObject.SetActive(false);
                }
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.gameObject.SetActive(true);
                zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.InitGameScreen(true, false, game.Id).Done(() =>
                {
                    zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("PlayStart", () =>
                    {
                        AdditionalStartGameAnimations().Done(() =>
                        {
                            // Without a seat order, one is built from the first and last player in
                            // Players. With a single player, that key is added twice, and the
                            // start overlay then gets that player twice.
                            if (game.PlayerGuidsSorted == null || game.PlayerGuidsSorted.Count == 0)
                            {
                                game.PlayerGuidsSorted = new List<Guid>();
                                game.PlayerGuidsSorted.Add(game.Players.First().Key);
                                game.PlayerGuidsSorted.Add(game.Players.Last().Key);
                            }

                            var list = new List<ddNet.BaseLogic.BaseModel.IBasePlayerBase>();
                            // Players are listed in seat order. A guid missing from Players throws
                            // inside this callback, which runs outside the try and does not reach
                            // its catch.
                            foreach (var playerguid in game.PlayerGuidsSorted)
                            {
                                list.Add(game.Players[playerguid]);
                            }

                            zfMonoBehaviourSingleton<GameOverlaysManager>.Instance.DoStartAnimation(list).Done(() =>
                            {
                                StartGame().Done(() =>
                                {
                                    zfMonoBehaviourSingleton<ReplayManager>.Instance.Playing = true;
                                    zfMonoBehaviourSingleton<ReplayManager>.Instance.ActionIndex = 0;
                                    zfMonoBehaviourSingleton<ReplayManager>.Instance.TurnStepIndex = 0;
                                    zfMonoBehaviourSingleton<ReplayManager>.Instance.ToggleControls(true);
                                    zfMonoBehaviourSingleton<MessageManager>.Instance.InteractionAdvanceReplay();
                                    def.Resolve();
                                });
                            });
                        });
                    });
                });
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

        /// <summary>
        /// The default starts the game logic with the live MessageManager and resolves
        /// synchronously, so the replay setup continues at once. An override may return a promise
        /// that resolves later, which holds the setup back until then.
        /// </summary>
        protected virtual Promise StartGame()
        {
            Deferred def = new();

            var game = zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.Games[data.GameId].Data;
            Bridges.GameControllerBridge.StartGame(game, zfMonoBehaviourSingleton<MessageManager>.Instance);

            def.Resolve();

            return def.Promise();
        }
    }
}
