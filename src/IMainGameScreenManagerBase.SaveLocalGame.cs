using ddNet.Logic.IXS.Model;
using UnifiedIO;

public abstract partial class IMainGameScreenManagerBase<T, TGame, TPlayer, TStatistics>
{
    /// <summary>
    /// Writes the current local game to the local games folder, as "/games/&lt;id&gt;.gam", from
    /// where it is opened again.
    /// </summary>
    protected void SaveLocalGame()
    {
        var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        if (game == null || !game.IsLocal)
            return;
        Directory.Create("/games");
        File.WriteText("/games/" + game.Data.Id + ".gam", Assets._DDNetLibs.Net.JsonHelper.SerializePretty(game.Data));
    }
}
