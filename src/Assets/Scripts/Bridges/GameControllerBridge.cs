using System;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;

namespace Assets.Scripts.Bridges
{
    /// <summary>
    /// The screen's way into the game's rules for starting a game, an AI taking over a seat and a
    /// surrender.
    /// </summary>
    public static class GameControllerBridge
    {
        public static void StartGame(Game game, MessageManager messageManager)
        {
            new GameLogicController().StartGame(game, messageManager);
        }

        public static void AiTakeOver(Game game, Guid playerId, MessageManager messageManager)
        {
            GameLogicController.AITakeOver(game, playerId, messageManager);
        }

        public static void Surrender(Game game, Guid playerId, MessageManager messageManager)
        {
            GameLogicController.Surrender(game, playerId, messageManager);
        }
    }
}
