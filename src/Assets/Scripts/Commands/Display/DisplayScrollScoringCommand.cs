using System;
using Promises;

namespace Assets.Scripts.Commands.Display
{
    /// <summary>
    /// Marks the scroll whose points follow, so the board can show where they come from.
    /// </summary>
    public class DisplayScrollScoringCommand : GameDisplayCommand
    {
        private readonly Guid playerId;
        private readonly int fieldId;

        public DisplayScrollScoringCommand(Guid playerId, int regionId, int fieldId, bool doubled)
        {
            this.playerId = playerId;
            this.fieldId = fieldId;
        }

        protected override Promise Show()
        {
            zfMonoBehaviourSingleton<MapController>.Instance.PrepareScroll(playerId, fieldId);
            return Resolved();
        }
    }
}
