using System;
using System.Collections.Generic;
using Assets._DDNetSharedScripts.Commands.Display;
using Assets.Scripts.Bridges;
using Assets.Scripts.Commands;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Model;
using Promises;

/// <summary>
/// Opens a held game on the match screen by setting it up from its start and showing every
/// recorded move again.
/// </summary>
public class DisplayReloadGameCommand : DisplayReloadGameCommandBase<Game, Player, Statistics>
{
    public DisplayReloadGameCommand(Game game, bool isLocal) : base(game, isLocal)
    {
    }

    /// <summary>
    /// The game as created from its stored setup, with the held game's turn steps, due times and
    /// pictures, put into the holder as the current game (this account as its local player when
    /// online). A game without stored setup (a local one) is used as it is.
    /// </summary>
    public static Game Rebuild(Game held, bool isLocal)
    {
        var game = held;
        var setup = held.NetworkGameInfos == null ? null : held.NetworkGameInfos.AdditionalGameData as IXSAdditionalData;
        if (setup != null)
        {
            game = GameLogicController.CreateNewGame(setup.GameType, setup.GameId, setup.TurnTimeInMinutes, setup.SortedPlayerNamePairs,
                setup.Wanderer, setup.ScoringTiles, setup.RandomSeed, setup.AsyncAIPriceing, setup.AsyncAIConstruction, queueMessages: false);
            game.TurnSteps = held.TurnSteps;
            game.NetworkGameInfos = held.NetworkGameInfos;
            game.MetaGameInfos.GameType = held.MetaGameInfos.GameType;
            game.MetaGameInfos.PlayerDueTimes = held.MetaGameInfos.PlayerDueTimes;
            game.MetaGameInfos.PlayerTurnTimeQuotas = held.MetaGameInfos.PlayerTurnTimeQuotas;
            foreach (var player in game.Players.Values)
                if (held.Players.ContainsKey(player.Id))
                    player.ImageUrl = held.Players[player.Id].ImageUrl;
        }

        var holder = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance;
        GameData<Game, Player, Statistics> data;
        if (!holder.Games.TryGetValue(game.Id, out data))
            holder.Games[game.Id] = data = new GameData<Game, Player, Statistics> { IsLocal = isLocal };
        data.Data = game;
        if (!isLocal && data.LocalPlayers.Count == 0)
            data.LocalPlayers.Add(zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id);
        data.AiPlayers = data.AiPlayers ?? new List<Guid>();
        holder.CurrentGameGuid = game.Id;
        return game;
    }

    /// <summary>
    /// Ends the reload: the awaited player gets the due time held for it, the screen takes input.
    /// </summary>
    public static void Unlock(Game game)
    {
        if (game.AwaitingInputFromPlayers.Count == 0)
        {
            zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading = false;
            return;
        }
        DateTime due;
        if (!game.MetaGameInfos.PlayerDueTimes.TryGetValue(game.AwaitingInputFromPlayers[0], out due))
            due = zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time + game.MetaGameInfos.TimeForTurn;
        new DisplayUnlockReloadCommand(null, due).Execute();
    }

    public static void LeaveMenu()
    {
        zfMonoBehaviourSingleton<MenuScreenManagerBase<Game, Player, Statistics>>.Instance.gameObject.SetActive(false);
        if (zfMonoBehaviourSingleton<MenuBackroundSingleton>.Instance != null)
            zfMonoBehaviourSingleton<MenuBackroundSingleton>.Instance.gameObject.SetActive(false);
        TopPanelManager.Instance.ChangeState(GameState.InGame);
    }

    public static Promise Resolved()
    {
        var def = new Deferred();
        def.Resolve();
        return def.Promise();
    }

    protected override void AdditonalSetup()
    {
        game = Rebuild(game, isLocal);
        if (game.GamePhase == GamePhase.MatchterStarts)
            new GameLogicController().StartGame(game, new IXSDummyMessageManager());
        LeaveMenu();
    }

    protected override void DisplayReloadedGame()
    {
        Unlock(game);
    }

    protected override Promise AdditionalStartGameAnimations()
    {
        return Resolved();
    }

    /// <summary>
    /// Takes back a move made on this client that the server has not been sent.
    /// </summary>
    protected override bool SetToPreviousState()
    {
        return GameLogicController.RequestUndo(game);
    }

    protected override bool CheckIfReloading()
    {
        return zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Reloading;
    }
}
