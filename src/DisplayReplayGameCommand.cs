/*
 * Builds a fresh game from the replay's setup for DisplayReplayGameCommandBase.
 * GameLogicController creates it from the stored type, id, turn time, players, scoring tiles and
 * seed with message queueing off, and the replay's version and setup become its network infos. The
 * returned data is local with no local or AI players, and the start animations are skipped by
 * returning a resolved promise.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Commands;
using ddNet.BaseLogic.BaseModel;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using Promises;

/// <summary>
/// Shows a finished game from its replay data: the game as created from its setup, with the
/// players' names and pictures, watched with no seat of its own.
/// </summary>
public class DisplayReplayGameCommand : DisplayReplayGameCommandBase<Game, Player, Statistics>
{
    public DisplayReplayGameCommand(GameReplayData data) : base(data)
    {
    }

    protected override GameData<Game, Player, Statistics> CreateGameData()
    {
        // AdditionalGameData must be an IXSAdditionalData; any other type throws here.
        var setup = (IXSAdditionalData)data.AdditionalGameData;
        var game = GameLogicController.CreateNewGame(setup.GameType, data.GameId, setup.TurnTimeInMinutes, setup.SortedPlayerNamePairs,
            setup.Wanderer, setup.ScoringTiles, setup.RandomSeed, setup.AsyncAIPriceing, setup.AsyncAIConstruction, queueMessages: false);
        game.NetworkGameInfos = new NetworkGameInfos { Version = data.Version, AdditionalGameData = setup, PlayerIds = new List<Guid>(game.PlayerGuidsSorted) };
        foreach (var player in game.Players.Values)
        {
            ReplayPlayerInfo info;
            // Players absent from PlayerDict, or all players when PlayerDict is null, keep the
            // names the game was created with.
            if (data.PlayerDict != null && data.PlayerDict.TryGetValue(player.Id, out info))
            {
                player.Name = info.Name;
                player.ImageUrl = info.ProfilePic;
            }
        }
        return new GameData<Game, Player, Statistics>
        {
            Data = game,
            IsLocal = true,
            LocalPlayers = new List<Guid>(),
            AiPlayers = new List<Guid>()
        };
    }

    protected override Promise AdditionalStartGameAnimations()
    {
        return DisplayReloadGameCommand.Resolved();
    }
}
