/*
 * Passes only the player and score to DisplayScoreCommand; the resource type, amount and scroll
 * flag are not forwarded.
 */
using System;
using ddNet.Logic.IXS.Model;

namespace Assets.Scripts.Commands.Display
{
    public class DisplayEarnScorePerRessourcesCommand : DisplayScoreCommand
    {
        public DisplayEarnScorePerRessourcesCommand(Guid playerId, LandscapeObjectType ressourcetype, int ressourceamount, int score, bool isScroll) : base(playerId, score)
        {
        }
    }
}
