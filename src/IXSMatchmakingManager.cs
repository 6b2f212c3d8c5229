
using ddNet.Logic.IXS.Model;

/// <summary>
/// This class extends the MatchMakingManagerBase class.
/// </summary>
public class IXSMatchmakingManager : MatchMakingManagerBase<Game, Player, Statistics>
{
    /// <summary>
    /// Left empty, so direct invites from matchmaking do nothing in this game.
    /// </summary>
    public override void InvitePlayerForGame(string playerid)
    {
    }
}
