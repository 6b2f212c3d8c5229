/*
 * Starts a player's construction turn. An AI seat places at once through its AI, and a human seat
 * that is not active is skipped. For the active player the tiles are put into the slots, then a
 * chain of animations runs that ends with the board ready for dragging.
 */
using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Asks a player to place tiles: an AI seat places through its AI, the active local player gets the tiles to drag onto the board.
    /// </summary>
    public class InteractionConstructionPhaseCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly List<int> tilesToPlace;
        private readonly bool reload;
        public InteractionConstructionPhaseCommand(Guid playerId, List<int> tilesToPlace, bool reload)
        {
            this.playerId = playerId;
            this.tilesToPlace = tilesToPlace;
            this.reload = reload;
        }

        protected override Promise Show()
        {
            var ai = AIFor(playerId);
            // The AI branch is checked before the active check, so an AI seat never reaches the
            // drag setup.
            if (ai != null)
            {
                ai.DoConstructionPhase(CurrentGame.Data, zfMonoBehaviourSingleton<MessageManager>.Instance, playerId);
                return Resolved();
            }
            if (!IsActive(playerId))
                return Resolved();
            var def = new Deferred();
            var player = CurrentGame.Data.Players[playerId];
            var slots = new List<int>(tilesToPlace);
            // Padded to three entries with -1, the same way as for a draft, because
            // SetupPlayerSlots takes exactly three ids.
            while (slots.Count < 3)
                slots.Add(-1);
            zfMonoBehaviourSingleton<DataHolder>.Instance.SetupPlayerSlots(playerId, slots[0], slots[1], slots[2]);
            // Each step starts when the previous promise is done: the map switches to the
            // construction animation, then the tiles spawn, then construction starts, the prompt
            // appears and the end-turn button is activated for this player. The deferred resolves
            // only at the end, so the command finishes after the whole chain.
            zfMonoBehaviourSingleton<MapController>.Instance.SwitchAnimation(player, "construction", false).Done(() =>
                zfMonoBehaviourSingleton<TileSlotController>.Instance.SpawnTiles(player, false).Done(() =>
                {
                    zfMonoBehaviourSingleton<TileSlotController>.Instance.StartConstruction(true);
                    zfMonoBehaviourSingleton<ActionPromptController>.Instance.ShowActionPrompt(ddNet.Logic.IXS.Model.GamePhase.Construction);
                    zfMonoBehaviourSingleton<EndTurnButton>.Instance.Activate(playerId);
                    def.Resolve();
                }));
            return def.Promise();
        }
    }
}
