using System.Collections.Generic;
using ddNet.Logic.Base.ddNetMessaging;

namespace ddNet.BaseLogic.BaseModel
{
    /// <summary>
    /// The moves recorded in one turn, in the order they were made.
    /// </summary>
    public class TurnStep
    {
        public List<ddNetMessageBase> Actions { get; set; } = new List<ddNetMessageBase>();
    }
}
