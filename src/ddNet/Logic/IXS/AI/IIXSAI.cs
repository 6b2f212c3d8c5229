using System;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;

namespace ddNet.Logic.IXS.AI
{
    /// <summary>
    /// A computer player: each method makes the player's move of that phase through the message
    /// manager's Request calls and ends the turn.
    /// </summary>
    public interface IIXSAI
    {
        void DoSetPricePhase(Game game, IIXSMessageManager mm, Guid playerId);
        void DoPurchasePhase(Game game, IIXSMessageManager mm, Guid playerId);
        void DoConstructionPhase(Game game, IIXSMessageManager mm, Guid playerId);
    }
}
