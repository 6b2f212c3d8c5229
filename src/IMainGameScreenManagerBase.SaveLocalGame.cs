using ddNet.BaseLogic.BaseModel;
using ddNet.Logic.IXS.Model;
using Assets._DDNetLibs.Net;
using UnifiedIO;

public abstract partial class IMainGameScreenManagerBase<T, TGame, TPlayer, TStatistics>
{
    /// <summary>
    /// Writes the current local game to the local games folder, as "/games/&lt;id&gt;.gam", from
    /// where the menu opens it again; its AI seats are saved as played by the computer. Only a
    /// running game is kept to continue: a tutorial is not saved, an ended game's save is removed.
    /// </summary>
    protected void SaveLocalGame()
    {
        var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        if (game == null || !game.IsLocal || game.Data.MetaGameInfos.GameType == GameType.Tutorial)
            return;
        if (game.Data.MetaGameInfos.GameEnded)
        {
            File.Delete("/games/" + game.Data.Id + ".gam");
            return;
        }
        var saved = JsonHelper.Deserialize<Game>(JsonHelper.Serialize(game.Data));
        foreach (var ai in game.AiPlayers)
            saved.Players[ai].IsAI = true;
        Directory.Create("/games");
        File.WriteText("/games/" + game.Data.Id + ".gam", JsonHelper.SerializePretty(saved));
    }
}
