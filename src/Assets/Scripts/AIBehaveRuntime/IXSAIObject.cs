using ddNet.BaseLogic.AI;
using ddNet.Logic.IXS.AI;
using ddNet.Logic.IXS.Model;
using UnityEngine;

namespace Assets.Scripts.AIBehaveRuntime
{
    /// <summary>
    /// The AI prefab's component: one AI level, played by the game's own AI.
    /// </summary>
    public class IXSAIObject : MonoBehaviour, IAIObject<IIXSAI, Game>
    {
        public int Level;

        public IIXSAI AI { get; private set; }

        public void Init(int playernumber)
        {
            AI = new SimpleAI(Level);
        }

        public void Init(int playernumber, Game game, bool forceinit)
        {
            if (AI == null || forceinit)
                AI = new SimpleAI(Level);
        }
    }
}
