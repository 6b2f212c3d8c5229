/*
 * Fills the player's three slots in DataHolder from the drawn tiles and resolves at once.
 */
using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Puts the tiles a player drew into that player's slots.
    /// </summary>
    public class DisplayDraftedTilesCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly List<int> tiles;
        public DisplayDraftedTilesCommand(Guid playerId, List<int> tiles)
        {
            this.playerId = playerId;
            this.tiles = tiles;
        }

        protected override Promise Show()
        {
            var slots = new List<int>(tiles);
            // SetupPlayerSlots always takes three tile ids, so a short draft is padded with -1:
            // drafting [7, 12] fills the slots with 7, 12, -1. A longer list only ever shows its
            // first three entries.
            while (slots.Count < 3)
                slots.Add(-1);
            zfMonoBehaviourSingleton<DataHolder>.Instance.SetupPlayerSlots(playerId, slots[0], slots[1], slots[2]);
            return Resolved();
        }
    }
}
