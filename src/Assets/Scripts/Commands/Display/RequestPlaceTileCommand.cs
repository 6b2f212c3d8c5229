/*
 * Requests placing a tile at a grid position with an orientation. In an online game where the
 * placing seat is local, the filled-in signal is added to MessageManager's server queue, which
 * RequestEndTurnCommand sends with the end of turn. The placement is then shown through
 * MessageManager in every game.
 */
using System;
using ddNet.Logic.IXS.Messages.Signals;
using ddNet.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class RequestPlaceTileCommand : ICommand
    {
        private RequestCompletePlacementSignal signal;

        /// <summary>
        /// Values are copied into both the properties and the signal here; setting a property later
        /// changes what is displayed but not the queued signal.
        /// </summary>
        public RequestPlaceTileCommand(Guid playerId, int tileId, int xPos, int yPos, int orientation)
        {
            signal = new RequestCompletePlacementSignal { GameId = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.CurrentGameGuid };
            this.PlayerId = playerId;
            this.TileId = tileId;
            this.XPos = xPos;
            this.YPos = yPos;
            this.Orientation = orientation;
            signal.PlayerId = playerId;
            signal.TileId = tileId;
            signal.XPos = xPos;
            signal.YPos = yPos;
            signal.Orientation = orientation;
        }

        #region Implementation of ICommand

        public Guid PlayerId { get; set; }
        public int TileId { get; set; }
        public int XPos { get; set; }
        public int YPos { get; set; }
        public int Orientation { get; set; }

        public Promises.Promise<Exception> Execute()
        {
            var def = new Promises.Deferred<Exception>();
            try
            {

                var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();

                if (!data.IsLocal && data.LocalPlayers.Contains(PlayerId))
                {
                    zfMonoBehaviourSingleton<MessageManager>.Instance.QueuedServerMessages.Add(this.signal);
                }
                // Resolves whether or not the signal was queued, and before the display call that
                // follows.
                def.Resolve();
                  
                zfMonoBehaviourSingleton<MessageManager>.Instance.DisplayRequestPlaceTile(PlayerId, TileId, XPos, YPos, Orientation, false);
            }
            catch (Exception e)
            {
                def.Reject(e);
            }

            return def.Promise();
        }
        #region Implementation of IMessageSender

        public string MessageAsString()
        {
            return string.Empty;
        }

        #endregion

        #endregion
    }
}
