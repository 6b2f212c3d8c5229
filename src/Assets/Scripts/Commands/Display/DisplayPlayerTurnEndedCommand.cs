using System;
using System.Collections.Generic;
using System.Linq;
using ddNet.Logic.IXS.Model;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Marks a player ready in the turn-order sidebar. When the player on screen is done and
    /// another player of this device still has to act in the phase, the curtain passes the screen
    /// on and that player is asked again.
    /// </summary>
    public class DisplayPlayerTurnEndedCommand : GameDisplayCommand
    {
        private readonly Guid playerId;

        public DisplayPlayerTurnEndedCommand(Guid playerId)
        {
            this.playerId = playerId;
        }

        protected override Promise Show()
        {
            zfMonoBehaviourSingleton<TurnOrderController>.Instance.CheckReady(playerId);
            if (!IsActive(playerId))
                return Resolved();
            zfMonoBehaviourSingleton<EndTurnButton>.Instance.Deactivate();
            var game = CurrentGame.Data;
            var next = CurrentGame.LocalPlayers.FirstOrDefault(id => id != playerId && game.AwaitingInputFromPlayers.Contains(id));
            if (next == Guid.Empty || !zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SetActiveLocalPlayer(next, false, "hot seat"))
                return Resolved();
            HotSeatBlend._.Show(true);
            if (game.GamePhase == GamePhase.SetPrice)
                zfMonoBehaviourSingleton<MessageManager>.Instance.InteractionSetPricePhase(next);
            else if (game.GamePhase == GamePhase.Construction)
                zfMonoBehaviourSingleton<MessageManager>.Instance.InteractionConstructionPhase(next, new List<int>(game.Players[next].TilesToPlace), false);
            return Resolved();
        }
    }
}
