/*
 * Implements ICommand by storing a player id, a tile id and two coordinates given at construction.
 * Execute returns an already-settled promise, and MessageAsString returns an empty string.
 */
using ddNet.Logic.IXS.AI;
using System;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayTileConnectedByRoadToCaslteCommand : ICommand
    {
        private Guid PlayerId;
        
        private int tileId;
        private int coordinateX, coordinateY;
        public DisplayTileConnectedByRoadToCaslteCommand(Guid playerId, int tileId, int coordinateX, int coordinateY)
        {
            PlayerId = playerId;
            this.tileId = tileId;
            this.coordinateX = coordinateX;
            this.coordinateY = coordinateY;
        }
        /// <summary>
        /// Resolve runs synchronously, so the promise is settled before it is returned and callers
        /// chaining on it continue immediately; it is rejected only if Resolve itself throws.
        /// </summary>
        public Promise<Exception> Execute()
        {
            Deferred<Exception> deferred = new Deferred<Exception>();
            try
            {
                deferred.Resolve();
            }
            catch (Exception ex)
            {
                deferred.Reject(ex);
            }
            return deferred.Promise();
        }

        public string MessageAsString()
        {
            return String.Empty;
        }
    }
}
