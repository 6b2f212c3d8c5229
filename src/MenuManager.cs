/*
 * Supplies this game's additions to the shared menu manager: a typed Instance and, for each
 * started game, extra data read from the new-game manager.
 */
using ddNet.BaseLogic.BaseModel;
using ddNet.Logic.IXS.Model;
using System;
using System.Linq;

public class MenuManager : MenuScreenManagerBase<Game, Player, Statistics>
{
    public UnityEngine.GameObject AdditionalBackgrounds;

    public static new MenuManager Instance
    {
        // A null base instance gives null; a base instance of another type throws
        // InvalidCastException.
        get { return (MenuManager)MenuScreenManagerBase<Game, Player, Statistics>.Instance; }
    }

    protected override void AdditionalSetup()
    {
        
    }

    protected override IAdditionalGameData CreateAdditionalGameData(bool stripped)
    {
        // The cast lets the shared NewGameManager singleton be read as the IXS-specific manager; it
        // throws if the scene holds another type.
        var newManager = (IXSNewGameManager)NewGameManager._;

        // RandomSeed casts the long tick count to int, which keeps its low 32 bits in an unchecked
        // context, so the seed may be negative.
        return new IXSAdditionalData
        {
            Wanderer = false,
            ScoringTiles = newManager.ScoringTiles.ToList(),
            RandomSeed = (int)DateTime.Now.Ticks,
            AsyncAIPriceing = newManager.AsyncAIPricing,
            AsyncAIConstruction = newManager.AsyncAIConstruction
        };
    }

    protected override void LocalOrCustomGameStartedAnalytics(IAdditionalGameData addData, GameType gameType)
    {
    }
}
