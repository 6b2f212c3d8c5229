using System;
using System.Collections.Generic;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Turns the screen to the player who acts next (on a shared device the curtain passes it on), and
    /// moves the sidebar to a new first player.
    /// </summary>
    public class DisplayFocusPlayerCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int round;
        private readonly ddNet.Logic.IXS.Model.GamePhase phase;
        public DisplayFocusPlayerCommand(Guid playerId, int round, ddNet.Logic.IXS.Model.GamePhase phase)
        {
            this.playerId = playerId;
            this.round = round;
            this.phase = phase;
        }

        protected override Promise Show()
        {
            var game = CurrentGame;
            if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.SetActiveLocalPlayer(playerId, false, "focus player") && game.LocalPlayers.Count > 1)
                HotSeatBlend._.Show(true);
            zfMonoBehaviourSingleton<TurnOrderController>.Instance.UpdateInfos();
            zfMonoBehaviourSingleton<ScoringController>.Instance.UpdateAvailableScoring();
            return zfMonoBehaviourSingleton<TurnOrderController>.Instance.UpdateTurnOrder();
        }
    }
}
