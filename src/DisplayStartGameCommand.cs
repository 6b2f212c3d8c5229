/*
 * Builds a new game from the options carried in the additional game data, then starts an AI for
 * each AI seat. CreateGameData creates the game and marks its AI seats. InitAIs looks the game up
 * by id in the game holder and sets up each AI by its seat index.
 */
using System;
using System.Collections.Generic;

using ddNet.BaseLogic.AI;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;
using Assets.Scripts.Commands;
using Assets.Scripts.AIBehaveRuntime;

public class DisplayStartGameCommand : DisplayStartGameCommandBase<Game, Player, Statistics>
{
    public DisplayStartGameCommand(bool local, GameType gameType, Guid[] aiplayers, List<PlayerIdNamePic> playerIdNamePics, Guid[] localplayers, Guid gameid, int turntimeminutes, IAdditionalGameData additionalGameData) : base(local, gameType, aiplayers, playerIdNamePics, localplayers, gameid, turntimeminutes, additionalGameData)
    {
    }

    protected override GameData<Game, Player, Statistics> CreateGameData()
    {
        // read the chosen options and pass them to the new game
        var data = (ddNet.Logic.IXS.Model.IXSAdditionalData)additionalGameData;

        var gameData = GameLogicController.CreateNewGame(gameType, gameId, turntimeminutes, PlayerIdNamePics, data.Wanderer, data.ScoringTiles, data.AsyncAIPriceing, data.AsyncAIConstruction);
        // The AI seats are AI seats in the game too, played by this client's AIs, not the rules.
        foreach (var ai in aiplayers)
        {
            // Both flags are set together on each AI seat.
            gameData.Players[ai].IsAI = gameData.Players[ai].ClientAI = true;
        }
        
        // The wrapper's AiPlayers and LocalPlayers lists start empty here. The AI marking lives
        // only on the players inside Data.
        return new GameData<Game, Player, Statistics>()
        {
            Data = gameData,
            IsLocal = local,
            AiPlayers = new List<Guid>(),
            LocalPlayers = new List<Guid>(),
        };
    }
    protected override void InitAIs(Guid gameID)
    {
        var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.Games[gameID];

        foreach (var player in game.AiPlayers)
        {
            // Each AI is identified to the AI holder by the player's position in
            // PlayerGuidsSorted, not by its Guid. For example, the third guid in that list becomes
            // index 2.
            zfMonoBehaviourSingleton<AIHolderBase<IAIObject<ddNet.Logic.IXS.AI.IIXSAI, Game>, ddNet.Logic.IXS.AI.IIXSAI, Game>>._.InitAI(game.Data.PlayerGuidsSorted.IndexOf(player), game.Data, true);
        }
    }
}
