using ddNet.BaseLogic.AI;
using ddNet.Logic.IXS.AI;
using ddNet.Logic.IXS.Model;

namespace Assets.Scripts.AIBehaveRuntime
{
    /// <summary>
    /// The game's AI holder: its prefabs carry one AI object per AI level.
    /// </summary>
    public class AIHolder : AIHolderBase<IAIObject<IIXSAI, Game>, IIXSAI, Game>
    {
    }
}
