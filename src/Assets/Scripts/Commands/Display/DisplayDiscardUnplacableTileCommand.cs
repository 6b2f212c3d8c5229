using System;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// A tile that fits nowhere on the board is discarded like any other.
    /// </summary>
    public class DisplayDiscardUnplacableTileCommand : DisplayDiscardedTileCommand
    {
        public DisplayDiscardUnplacableTileCommand(Guid playerId, int tileId) : base(playerId, tileId)
        {
        }
    }
}
