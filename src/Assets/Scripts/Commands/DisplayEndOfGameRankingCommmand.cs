/*
 * Provides two commands that drive screen changes around a match. DisplayEndOfGameRankingCommand
 * fills the end-game screen with the finished game's winner and dropout state, then its rating
 * results. It does this only when that screen's manager is present. DisplayReadyToPlayCommandBase
 * runs a chain of nested callbacks from the menu into play: switch music, play a loading
 * transition, swap the menu for the game screen, play a start transition and the subclass
 * animation, show the overlay intro, then start the game. Both return a promise that is rejected
 * with any exception caught around their steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Bridges;
using ddNet.BaseLogic.Mechanics.ELO_Rating;
using Promises;

namespace Assets.Scripts.Commands
{
    public class DisplayEndOfGameRankingCommand : ICommand
    {
        /// <summary>
        /// Set only by the second constructor.
        /// </summary>
        private List<ELOMatchResult> eloRanks;
        private System.Guid gameId;
        private System.Guid playerId;
        /// <summary>
        /// With this constructor eloRanks stays null and gameId stays Guid.Empty, and Execute still
        /// reads both.
        /// </summary>
        public DisplayEndOfGameRankingCommand(System.Guid playerId)
        {
            this.playerId = playerId;
        }
        public DisplayEndOfGameRankingCommand(List<ELOMatchResult> eloRanks, System.Guid gameId)
        {
            this.eloRanks = eloRanks;
            this.gameId = gameId;
        }
        /// <summary>
        /// Runs entirely before returning, so the promise it hands back is already resolved or
        /// rejected.
        /// </summary>
        public Promise<Exception> Execute()
        {

            var def = new Deferred<Exception>();
            try
            {
                // When the manager's _ member is null nothing is drawn, but the promise still
                // resolves.
                if(zfMonoBehaviourSingleton<EndGameScreenManager>._ != null)
                {
                    // The end screen is filled for the finished game before its ranking.
                    var game = zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.Games[gameId].Data;
                    // The third argument is true when at least one player of that game has
                    // DroppedOut set.
                    zfMonoBehaviourSingleton<EndGameScreenManager>.Instance.Init(game.MetaGameInfos.WinnerId, true, game.Players.Values.Any(p => p.DroppedOut));
                    zfMonoBehaviourSingleton<EndGameScreenManager>.Instance.UpdateRanking(eloRanks);
                }
                // Reached whether or not the screen was filled.
                def.Resolve();
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }
        public string MessageAsString()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Subclasses add the intro animation and any setup that must happen while the loading
    /// transition is on screen.
    /// </summary>
    public abstract class DisplayReadyToPlayCommandBase : ICommand
    {
        protected System.Guid gameId;

        public DisplayReadyToPlayCommandBase(System.Guid gameid)
        {
            this.gameId = gameid;
        }

        /// <summary>
        /// The promise settles only inside the innermost callbacks, after the overlay intro
        /// finishes, or earlier on an exception caught here.
        /// </summary>
        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                SoundManager.Instance.Stop("Theme");
                SoundManager.Instance.StartPlayingGameMusic();

                // The blocker is hidden before the transition starts, so the transition is what
                // covers the screen switch.
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                try
                {
                    zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("ToLoadingScreen", () =>
                    {
                        // Runs inside the transition callback, before the menu is hidden and the
                        // game screen is activated.
                        AdditionalSetup();
                        zfMonoBehaviourSingleton<MenuScreenManagerBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.gameObject.SetActive(false);
                        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.gameObject.SetActive(true);
                        // The start transition waits until the game screen has finished
                        // initialising for this game.
                        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.InitGameScreen(false, false, gameId).Done(() =>
                        {
                            zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("PlayStart", () =>
                            {
                                // The game is looked up only after the start transition, so it
                                // reflects any change made during initialisation.
                                var game = zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.Games[gameId];
                                this.StartGameAnimation().Done(() =>
                                {
                                    // Fallback order taken from the first and last entries of
                                    // Players; with exactly two players that yields both, with one
                                    // player the same id is listed twice.
                                    if (game.Data.PlayerGuidsSorted == null || game.Data.PlayerGuidsSorted.Count == 0)
                                    {
                                        game.Data.PlayerGuidsSorted = new List<System.Guid>();
                                        game.Data.PlayerGuidsSorted.Add(game.Data.Players.First().Key);
                                        game.Data.PlayerGuidsSorted.Add(game.Data.Players.Last().Key);
                                    }

                                    // The overlay intro receives players in PlayerGuidsSorted
                                    // order.
                                    List<ddNet.BaseLogic.BaseModel.IBasePlayerBase> playerlist = new List<ddNet.BaseLogic.BaseModel.IBasePlayerBase>();
                                    foreach (var playerId in game.Data.PlayerGuidsSorted)
                                    {
                                        playerlist.Add(game.Data.Players[playerId]);
                                    }

                                    zfMonoBehaviourSingleton<GameOverlaysManager>.Instance.DoStartAnimation(playerlist).Done(() =>
                                    {
                                        // A game left during its intro is not started.
                                        if (zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.CurrentGameGuid != gameId)
                                        {
                                            // The promise resolves without StartGame, so Reloading
                                            // is left unchanged on this path.
                                            def.Resolve();
                                            return;
                                        }
                                        this.StartGame().Done(() =>
                                        {
                                            // Reloading is cleared only after the game has
                                            // actually been started.
                                            zfMonoBehaviourSingleton<MainGameScreenManager>._.Reloading = false;
                                            def.Resolve();
                                        });
                                    });
                                });
                            });
                        });
                    });
                }
                catch (Exception e)
                {
                    def.Reject(e);
                }
            }
            catch (Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

        /// <summary>
        /// The returned promise must settle, otherwise the overlay intro and Execute's promise
        /// never follow.
        /// </summary>
        protected abstract Promise StartGameAnimation();

        /// <summary>
        /// Completes synchronously; the promise is resolved before it is returned.
        /// </summary>
        protected virtual Promise StartGame()
        {
            var def = new Deferred();
            GameControllerBridge.StartGame(zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.Games[gameId].Data, zfMonoBehaviourSingleton<MessageManager>.Instance);
            // Read after the bridge call, so it uses the awaiting list as that call leaves it; the
            // first awaited player gets a deadline of server time plus TimeForTurn, e.g. time 1000
            // and TimeForTurn 60 give 1060. It needs at least one awaited player.
            zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.Games[gameId].Data.MetaGameInfos.PlayerDueTimes[zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.Games[gameId].Data.AwaitingInputFromPlayers[0]] = zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time + zfMonoBehaviourSingleton<GameHolderBase<ddNet.Logic.IXS.Model.Game, ddNet.Logic.IXS.Model.Player, ddNet.Logic.IXS.Model.Statistics>>.Instance.Games[gameId].Data.MetaGameInfos.TimeForTurn;
            def.Resolve();
            return def.Promise();
        }

        /// <summary>
        /// Called during the loading transition, before the game screen is initialised.
        /// </summary>
        protected abstract void AdditionalSetup();

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
