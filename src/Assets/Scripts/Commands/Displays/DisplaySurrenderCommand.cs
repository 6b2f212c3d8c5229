/*
 * Applies a surrender to a held game through GameControllerBridge, passing the live
 * MessageManager. It then clears the action prompt and the tile slots when the surrendering player
 * is the one active on screen.
 */
using Assets.Scripts.Bridges;
using Assets.Scripts.Commands;
using ddNet.Logic.IXS.Model;
using Promises;
using System;

namespace Assets.Scripts.Commands.Displays
{
    public class DisplaySurrenderCommand : ICommand
    {
        /// <summary>
        /// Holds the id of the player who gives up; it is both passed to Surrender and compared
        /// with the active local player.
        /// </summary>
        private Guid surrenderid;

        private Guid gameId;

        public DisplaySurrenderCommand(Guid surrenderid, Guid gameid)
        {
            this.surrenderid = surrenderid;
            this.gameId = gameid;
        }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> def = new();
            try
            {
                // An unknown game id skips the surrender, but the screen check below still runs.
                if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games.ContainsKey(gameId)) 
                    GameControllerBridge.Surrender(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games[gameId].Data, surrenderid, zfMonoBehaviourSingleton<MessageManager>.Instance);
                // The seat on screen is no longer played from here: its hand and prompt go.
                if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer == surrenderid)
                {
                    zfMonoBehaviourSingleton<ActionPromptController>.Instance.HideActionPrompt();
                    zfMonoBehaviourSingleton<TileSlotController>.Instance.Clear();
                }
                
                def.Resolve();
            }
            catch (Exception ex)
            {
                def.Reject(ex);
            }
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
