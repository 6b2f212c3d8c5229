/*
 * Starts the set-price phase for one seat and decides who sets its prices. Seats the computer
 * plays get their prices from a queued AI job, or from a fixed request in the scoring tutorial.
 * These are AI seats in a local game, or local seats when AlwaysAI is on. The active local human
 * seat gets the pricing screen built step by step, and any other seat is left alone. The returned
 * promise resolves once this choice is made, and for the human seat only once the pricing controls
 * are on screen; an exception thrown on the way rejects it.
 */
using System;
using System.Collections.Generic;
using ddNet.BaseLogic.AI;
using ddNet.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class InteractionSetPricePhaseCommand : ICommand
    {
        /// <summary>
        /// Seat whose phase this command starts; set once in the constructor and read by every
        /// branch of Execute and by the queued AI job.
        /// </summary>
        private System.Guid playerId;

        public InteractionSetPricePhaseCommand(System.Guid pId)
        {
            playerId = pId;
        }

        #region Implementation of ICommand

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {
                // Runs before the branch choice, so it happens for every seat, whether AI, human
                // or skipped.
                zfMonoBehaviourSingleton<DataHolder>.Instance.StoreAllPlayers();
                var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
                // For example, in a local game a seat listed in AiPlayers takes this branch; in an
                // online game a seat takes it only when AlwaysAI is set and the seat is one of
                // LocalPlayers.
                if ((data.IsLocal && data.AiPlayers.Contains(playerId))
                    || ( zfMonoBehaviourSingleton<Assets.Scripts.AIBehaveRuntime.AIHolderBase<IAIObject<ddNet.Logic.IXS.AI.IIXSAI, Game>, ddNet.Logic.IXS.AI.IIXSAI, Game>>.Instance.AlwaysAI
                         && data.LocalPlayers.Contains(playerId)))
                {
                    // Seat index in the sorted player order, taken now and captured by the queued
                    // job below; IndexOf gives -1 when the guid is not in the list.
                    var playernumber = data.Data.PlayerGuidsSorted.IndexOf(this.playerId);
                    // In the scoring tutorial no AI is run: fixed prices are requested and the
                    // turn is ended straight after, both through MessageManager.
                    if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == (int)TutorialHelper.TutorialType.Scoring)
                    {
                        zfMonoBehaviourSingleton<MessageManager>.Instance.RequestSetPrice(playerId,
                            new List<int> { 2, -1, 2 });
                        zfMonoBehaviourSingleton<MessageManager>.Instance.RequestEndTurn(playerId);
                    }
                    else
                    {
                        // The commerce panel is refreshed with this seat's data only when the game
                        // has no local seats and this AI seat is the one marked active.
                        if (data.LocalPlayers.Count == 0
                            && zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer == playerId)
                        {
                            zfMonoBehaviourSingleton<CommerceController>.Instance.UpdateData(
                                data.Data.Players[this.playerId], false);
                        }
                        // The AI runs on the main loop's next frame, as it touches the scene and the
                        // command queues. The promise below resolves before the AI has chosen, and
                        // it passes its prices back through MessageManager. Game data is read again
                        // inside the job to get the current state.
                        UnityMainThreadDispatcher.Instance.Enqueue(() =>
                        {
                            try
                            {
                                var aiObject = zfMonoBehaviourSingleton<Assets.Scripts.AIBehaveRuntime.AIHolderBase<IAIObject<ddNet.Logic.IXS.AI.IIXSAI, Game>, ddNet.Logic.IXS.AI.IIXSAI, Game>>.Instance.SelectedAI(playernumber, zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data, false);
                                aiObject.AI.DoSetPricePhase(
                                    zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data,
                                    zfMonoBehaviourSingleton<MessageManager>.Instance, playerId);
                                
                            }
                            catch (Exception e)
                            {
                                // An exception in the queued job has no caller to reach, so it is
                                // only logged and the turn goes on without prices.
                                global::_DDNetLibs.Db.LogException(e.Message, e, null);
                            }
                        });
                    }
                    // Resolves before the queued AI job has run; in the tutorial it resolves right
                    // after the two requests are made.
                    def.Resolve();
                }
                // A seat the computer took over, or that dropped out, is not asked on screen: the rules price it.
                else if (playerId == zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer && !data.Data.Players[playerId].IsAI && !data.Data.Players[playerId].DroppedOut)
                {
                    zfMonoBehaviourSingleton<TurnOrderController>.Instance.UpdateInfos();
                    zfMonoBehaviourSingleton<PlayerShopController>.Instance.UpdateShops(false);
                    var player = data.Data.Players[playerId];
                    // The player must hold at least three available tiles; a shorter list throws
                    // here and the outer catch rejects the promise.
                    zfMonoBehaviourSingleton<DataHolder>.Instance.SetupPlayerSlots(playerId, player.AvailableTiles[0],
                        player.AvailableTiles[1], player.AvailableTiles[2]);
                    zfMonoBehaviourSingleton<ScoringController>.Instance.UpdateAvailableScoring();
                    zfMonoBehaviourSingleton<MapController>.Instance.SwitchAnimation(data.Data.Players[playerId],
                                                                                      "set price", false);
                    zfMonoBehaviourSingleton<CommerceController>.Instance.UpdateData(player, false);
                    // Tiles are spawned first and the pricing controls shown next. Only after both
                    // promises finish are the prompts, sound and end-turn pricing button enabled
                    // and the command resolved, so if either promise never finishes this command
                    // stays pending.
                    zfMonoBehaviourSingleton<TileSlotController>.Instance.SpawnTiles(data.Data.Players[playerId], true, false)
                        .Done(
                            () =>
                            zfMonoBehaviourSingleton<CommerceController>.Instance.ShowPricingControls().Done(() =>
                                {

                                    zfMonoBehaviourSingleton<TurnOrderController>.Instance.WaitForPlayers();
                                    zfMonoBehaviourSingleton<MapZoom>.Instance.ZoomToManual();
                                    zfMonoBehaviourSingleton<PlayerShopController>.Instance.ShowShops();
                                    zfMonoBehaviourSingleton<ActionPromptController>.Instance.ShowActionPrompt(
                                        GamePhase.SetPrice);
                                    zfMonoBehaviourSingleton<TurnOrderController>.Instance.SetInteraction(true);
                                    zfMonoBehaviourSingleton<ScoringController>.Instance.SetInteraction(true);
                                    MonoBehaviourSingleton<SoundManager>.Instance.Play("TurnStart");
                                    zfMonoBehaviourSingleton<global::EndTurnButton>.Instance.ActivatePricing(playerId);
                                    def.Resolve();
                                }));
                     }
                else
                {
                    // A seat that is neither run by the AI here nor the active local human needs
                    // no action, so the command resolves at once.
                    def.Resolve();
                }

            }
            catch (Exception e)
            {
                    // Catches exceptions thrown while the branches run in order, including those
                    // from the tutorial requests and from the UI setup that comes before the
                    // promise chain.
                    def.Reject(e);
            }

            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }

        #endregion
    }
}
