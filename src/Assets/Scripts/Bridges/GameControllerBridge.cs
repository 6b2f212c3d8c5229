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
            // Online the seat only drops out here: the server's AI plays it on, its moves coming as the other seats' do.
            if (!GameHolderBase<Game, Player, Statistics>.Instance.Games[game.Id].IsLocal)
            {
                game.Players[playerId].DroppedOut = true;
                return;
            }
            GameLogicController.Surrender(game, playerId, messageManager);
        }
    }
}
