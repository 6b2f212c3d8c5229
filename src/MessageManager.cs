/*
 * Turns this game's events into commands and routes them to the client's display, interaction and
 * request paths, and feeds server messages back in. SetSpecificGameReferences prepares identity
 * with the "ixs" prefix, opens the hub connection and fills BaseManagerHolder. RegisterListeners
 * then subscribes to LPManager. Each move listener either shows the move for the game the client
 * has open, or applies it to another stored game through GameLogicController with a throwaway
 * IXSDummyMessageManager and then refreshes the menu or GoToNextGameManager. Most Display methods
 * wrap their arguments in a command of matching name and pass it to TryDisplay.
 */
using Assets.__ddNetVNext.Identity.IdentityManager;
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Commands;
using Assets.Scripts.Commands.Display;
using Assets.Scripts.IXSHubs;
using _DDNetSharedScripts.MessageManagerNamespace;
using Assets._DDNetLibs.Net.SignalRHubs;
using Assets._DDNetSharedScripts.OnlinePlayManagerNamespace;
using Assets._DDNetSharedScripts.Helpers;
using ddNet.Logic.IXS.Controller;
using ddNet.Logic.IXS.Messages.Messages;
using ddNet.Logic.IXS.Model;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.MatchMaking;

public class MessageManager : ClientMessageManagerBase<Game, Player, Statistics, MessageManager>, IIXSMessageManager
{
    /// <summary>
    /// Static, so every instance shares one hub; it stays null until SetSpecificGameReferences
    /// creates it, and GetGameHub returns whatever is stored here.
    /// </summary>
    public static garvoVoGameIXSHub GameHub;

    public string GamePrefix;

    /// <summary>
    /// With priority the command goes to TryDisplay, otherwise to TryInteraction, the path the
    /// NotifyEndTurnMessage listener also uses for the open game; the other Request-echo display
    /// methods below follow the same split.
    /// </summary>
    public void DisplayRequestEndTurn(Guid playerId, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRequestEndTurnCommand(playerId));
        }
        else
        {
            TryInteraction(new DisplayRequestEndTurnCommand(playerId));
        }
    }

    /// <summary>
    /// Same priority split as DisplayRequestEndTurn; the coordinates and orientation pass into the
    /// command unchanged, with no range check here.
    /// </summary>
    public void DisplayRequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRequestPlaceTileCommand(playerId, tileId, xPos, yPos, orientation));
        }
        else
        {
            TryInteraction(new DisplayRequestPlaceTileCommand(playerId, tileId, xPos, yPos, orientation));
        }
    }
    /// <summary>
    /// Same priority split; fromPlayer and tileIndex reach the command as given, with no check
    /// here.
    /// </summary>
    public void DisplayRequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRequestPurchaseCommand(playerId, fromPlayer, tileIndex));
        }
        else
        {
            TryInteraction(new DisplayRequestPurchaseCommand(playerId, fromPlayer, tileIndex));
        }
    }

    /// <summary>
    /// Unlike the move echoes this has no priority flag and always goes through TryDisplay.
    /// </summary>
    public void DisplayStartGame(bool local, GameType gameType, Guid[] aiplayers, List<PlayerIdNamePic> playerIdNamePics, Guid[] localplayers, Guid gameid, int turntimeminutes, IAdditionalGameData additionalGameData)
    {
        TryDisplay(new DisplayStartGameCommand(local, gameType, aiplayers, playerIdNamePics, localplayers, gameid, turntimeminutes, additionalGameData));
    }

    /// <summary>
    /// Opens a running game on the match screen, rebuilt from its setup and turn steps; it runs
    /// outside the queues, as its last moves wait for them to empty.
    /// </summary>
    public void DisplayReloadGame(Guid gameId)
    {
        // The indexer is read without the ContainsKey check the listeners make, so gameId must
        // already be in Games.
        var data = GameHolderBase<Game, Player, Statistics>.Instance.Games[gameId];
        new DisplayReloadGameV2Command(data.Data, data.IsLocal).Execute();
    }

    public void DisplayStartTutorial(int tutindex)
    {
        TryDisplay(new DisplayStartTutorialCommand(tutindex));
    }

    public void DisplayRequestSetPrice(Guid playerId, List<int> prices, bool priority = false)
    {
        if (priority)
        {
            TryDisplay(new DisplayRequestSetPriceCommand(playerId, prices));
        }
        else
        {
            TryInteraction(new DisplayRequestSetPriceCommand(playerId, prices));
        }
    }
    /// <summary>
    /// Left empty, so a call has no effect; the NotifyAiTakeOverMessage listener below does the
    /// take-over work itself.
    /// </summary>
    public void DisplayAITakeOver(Guid userId)
    {
    }

    /// <summary>
    /// Returns the static hub, which is null if SetSpecificGameReferences has not yet run.
    /// </summary>
    public override IGameHubBase GetGameHub()
    {
        return GameHub;
    }

    protected override void SetSpecificGameReferences()
    {
        // The assembly holding the game's model types is what SRManager receives along with the
        // hub.
        Assembly assembly = typeof(ddNet.Logic.IXS.Model.Player).Assembly;
        // Init is called before the prefix is set; the prefix "ixs" matches the one given to
        // SetConnection below.
        ddNetIdentityManagervNext.Instance.Init();
        ddNetIdentityManagervNext.Instance.SetGamePrefix("ixs");

        //create game hub
        GameHub = new Assets.Scripts.IXSHubs.garvoVoGameIXSHub();
        // GameHub is assigned before the connection is set, so the hub given to SRManager is the
        // same object GetGameHub later returns.
        SRManager._.SetConnection<Assets.Scripts.IXSHubs.garvoVoGameIXSHub>(assembly, "ixs", GameHub);

        // Publishes the generic singletons for this game's types to BaseManagerHolder, for code
        // that reads them through that holder.
        BaseManagerHolder.OnlinePlayManager = OnlinePlayManagerBase<Game, Player, Statistics>.Instance;
        BaseManagerHolder.GameHolder = GameHolderBase<Game, Player, Statistics>.Instance;
    }

    /// <summary>
    /// Each listener casts args.Message to the type it registered for, then acts on where the game
    /// stands: not in Games, the game the client has open, or another stored game. args.Priority is
    /// passed on only for the open game.
    /// </summary>
    protected override void RegisterListeners()
    {
        // Example: with games A and B stored and A open, a move for B is applied to B's data and
        // GoToNextGameManager.UpdateData is called. With no game open (CurrentGameGuid is
        // Guid.Empty), the menu's UpdateGame(B) runs instead. A move for A is only displayed.
        LPManager._.AddListener(typeof(RequestPlaceTileMessage), (sender, args) =>
        {
            var msg = (RequestPlaceTileMessage)args.Message;
            if (GameHolderBase<Game, Player, Statistics>._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid)
                {
                    // A new IXSDummyMessageManager is passed instead of this manager, so the
                    // rules' calls go to that object rather than to this class's Display methods.
                    GameLogicController.RequestPlaceTile(GameHolderBase<Game, Player, Statistics>._.Games[msg.GameId].Data, msg.PlayerId, new IXSDummyMessageManager(), msg.TileId, msg.XPos, msg.YPos, msg.Orientation);

                    //only update game if not in game. otherwise game update will be replayed in GoToNextGameManager
                    if (GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid == System.Guid.Empty)
                    {
                        // MenuScreenManagerBase.Instance is the same singleton
                        // MenuManager.Instance casts, so this reaches the menu manager of this
                        // game.
                        MenuScreenManagerBase<Game, Player, Statistics>.Instance.UpdateGame(msg.GameId);
                    }
                    else
                    {
                        GoToNextGameManager._.UpdateData();
                    }
                }
                //If currentGame(in which Client currently is) == to GameID of Move then display Message
                else  if(GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid == msg.GameId)
                {
                    // For the open game the move is shown, not applied here; args.Priority chooses
                    // TryDisplay or TryInteraction inside DisplayRequestPlaceTile.
                    DisplayRequestPlaceTile(msg.PlayerId, msg.TileId, msg.XPos, msg.YPos, msg.Orientation, args.Priority);
                }
            }
            else
            {
                // Messages for unknown games are only logged; the message is otherwise dropped.
                _DDNetLibs.Db.Log("Message Received for game that does not exist on client", null);
            }
        });
        // Same three cases as the place-tile listener, with the purchase rule applied to
        // background games.
        LPManager._.AddListener(typeof(RequestPurchaseMessage), (sender, args) =>
        {
            var msg = (RequestPurchaseMessage)args.Message;
            if (GameHolderBase<Game, Player, Statistics>._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid)
                {
                    GameLogicController.RequestPurchase(GameHolderBase<Game, Player, Statistics>._.Games[msg.GameId].Data, msg.PlayerId, new IXSDummyMessageManager(), msg.FromPlayer, msg.TileIndex);

                    //only update game if not in game. otherwise game update will be replayed in GoToNextGameManager
                    if (GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid == System.Guid.Empty)
                    {
                        MenuScreenManagerBase<Game, Player, Statistics>.Instance.UpdateGame(msg.GameId);
                    }
                    else
                    {
                        GoToNextGameManager._.UpdateData();
                    }
                }
                //If currentGame(in which Client currently is) == to GameID of Move then display Message
                else if (GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid == msg.GameId)
                {
                    // As with placing, the open game only gets the display command, routed by
                    // args.Priority.
                    DisplayRequestPurchase(msg.PlayerId, msg.FromPlayer, msg.TileIndex, args.Priority);
                }
            }
            else
            {
                _DDNetLibs.Db.Log("Message Received for game that does not exist on client", null);
            }
        });
        // Same three cases again; the message's Prices list object is handed on as it is, either
        // to the rules or to the display command.
        LPManager._.AddListener(typeof(RequestSetPriceMessage), (sender, args) =>
        {
            var msg = (RequestSetPriceMessage)args.Message;
            if (GameHolderBase<Game, Player, Statistics>._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId != GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid)
                {
                    GameLogicController.RequestSetPrice(GameHolderBase<Game, Player, Statistics>._.Games[msg.GameId].Data, msg.PlayerId, new IXSDummyMessageManager(), msg.Prices);

                    //only update game if not in game. otherwise game update will be replayed in GoToNextGameManager
                    if (GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid == System.Guid.Empty)
                    {
                        MenuScreenManagerBase<Game, Player, Statistics>.Instance.UpdateGame(msg.GameId);
                    }
                    else
                    {
                        GoToNextGameManager._.UpdateData();
                    }
                }
                //If currentGame(in which Client currently is) == to GameID of Move then display Message
                else if (GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid == msg.GameId)
                {
                    DisplayRequestSetPrice(msg.PlayerId, msg.Prices, args.Priority);
                }
            }
            else
            {
                _DDNetLibs.Db.Log("Message Received for game that does not exist on client", null);
            }
        });
        // Unlike the three move listeners, a background game is refreshed through
        // OnlinePlayManagerBase.UpdateGame whether or not another game is open, and a message for
        // the open game is queued or displayed by priority.
        LPManager._.AddListener(typeof(NotifyEndTurnMessage), (sender, args) =>
        {
            var msg = (NotifyEndTurnMessage)args.Message;
            GameData<Game, Player, Statistics> data;
            // TryGetValue finds the stored game and its data in one lookup; the background branch
            // uses that data.
            if (!GameHolderBase<Game, Player, Statistics>._.Games.TryGetValue(msg.GameId, out data))
            {
                _DDNetLibs.Db.Log("Message Received for game that does not exist on client", null);
            }
            else if (msg.GameId == GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid && args.Priority)
            {
                // args.Priority is true here, so DisplayRequestEndTurn sends the command through
                // TryDisplay.
                DisplayRequestEndTurn(msg.PlayerId, args.Priority);
            }
            else if (msg.GameId == GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid)
            {
                // Behind the server's moves before it in their queue, so it does not start while the last of them is still in the rules.
                TryInteraction(new DisplayRequestEndTurnCommand(msg.PlayerId));
            }
            else
            {
                // The end turn is applied to the stored data with a dummy manager, then the online
                // play manager refreshes that game.
                GameLogicController.RequestEndTurn(data.Data, msg.PlayerId, new IXSDummyMessageManager());
                OnlinePlayManagerBase<Game, Player, Statistics>.Instance.UpdateGame(msg.GameId);
            }
        });
        // A game another player started with this account (an accepted invitation) joins the running games.
        LPManager._.AddListener(typeof(ddNet.BaseLogic.ddNetMessaging.NotifyGameCreatedMessage), (sender, args) =>
            OnlinePlayManagerBase<Game, Player, Statistics>.Instance.MyGamesAPICall(((ddNet.BaseLogic.ddNetMessaging.NotifyGameCreatedMessage)args.Message).GameId));
        // A ranked game's ELO results come after its last moves, so the end screen they go to is
        // queued behind them.
        LPManager._.AddListener(typeof(ddNet.BaseLogic.ddNetMessaging.NotifyEloMatchResultsMessage), (sender, args) =>
        {
            var msg = (ddNet.BaseLogic.ddNetMessaging.NotifyEloMatchResultsMessage)args.Message;
            // Results for any game other than the open one are ignored, with nothing logged.
            if (msg.GameId == GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid)
            {
                TryInteraction(new DisplayEndOfGameRankingCommand(msg.EloMatchResults, msg.GameId));
            }
        });
        // Only the open game is changed here; a take-over message for another stored game does
        // nothing, and an unknown game is logged.
        LPManager._.AddListener(typeof(NotifyAiTakeOverMessage), (sender, args) =>
        {
            var msg = (NotifyAiTakeOverMessage)args.Message;
            if (GameHolderBase<Game, Player, Statistics>._.Games.ContainsKey(msg.GameId))
            {
                if (msg.GameId == GameHolderBase<Game, Player, Statistics>._.CurrentGameGuid)
                {
                    // The match screen's end reason is set to "time_up" before any rules run.
                    MainGameScreenManager.Instance.End_Reason = "time_up";
                    // The seat is out of the game, surrendered or out of time, as on the server.
                    GameHolderBase<Game, Player, Statistics>._.Games[msg.GameId].Data.Players[msg.PlayerId].DroppedOut = true;

                    // DroppedOut is already set when the rules take the seat over, and this
                    // manager is passed rather than a dummy.
                    GameLogicController.AITakeOver(GameHolderBase<Game, Player, Statistics>._.Games[msg.GameId].Data, msg.PlayerId, this);

                    // EndPhase runs only when the taken-over seat is one of this client's local
                    // players; for a remote seat nothing further happens here.
                    if (GameHolderBase<Game, Player, Statistics>._.Games[msg.GameId].LocalPlayers.Contains(msg.PlayerId))
                    {
                        GameLogicController.EndPhase(GameHolderBase<Game, Player, Statistics>._.Games[msg.GameId].Data, this);
                    }
                }
            }
            else
            {
                _DDNetLibs.Db.Log("Message Received for game that does not exist on client", null);
            }
        });
    }

    /// <summary>
    /// Empty; a call has no effect.
    /// </summary>
    public void DisplayAITakeover(Guid playerId)
    {
        
    }

    /// <summary>
    /// This overload ignores both arguments; only the single-argument overload below sends a
    /// command.
    /// </summary>
    public void InteractionPlayerTurn(Guid playerId, bool tracktoretract)
    {
    }

    public void InteractionPlayerTurn(Guid playerId)
    {
        TryDisplay(new InteractionPlayerTurnCommand(playerId));
    }

    public void RequestDummy(Guid PlayerId)
    {
    }

    public void DisplayDummy(Guid PlayerId)
    {
    }
    /// <summary>
    /// scoreorder goes into the command unchanged, with no sorting here.
    /// </summary>
    public void DisplayVictory(List<System.Guid> scoreorder)
    {
        TryDisplay(new DisplayVictoryCommand(scoreorder));
    }

    /// <summary>
    /// Override left empty, so a due-time end produces no command from this class.
    /// </summary>
    public override void DisplayEndGameBecauseOfDueTime(int winnerid, Guid gameid, bool priority)
    {

    }

    /// <summary>
    /// From here on, each Display and Interaction method only wraps its arguments in a command of
    /// matching name for TryDisplay, with no priority choice and no checks.
    /// </summary>
    public void DisplayPlacedTile(Guid playerId, int tileId, int xPos, int yPos, int orientation)
    {
        TryDisplay(new DisplayPlacedTileCommand(playerId, tileId, xPos, yPos, orientation));
    }

    public void DisplayIncome(Guid playerId, int totalincome, int newgold)
    {
        TryDisplay(new DisplayIncomeCommand(playerId, totalincome, newgold));
    }

    public void DisplayPlayerTurnEnded(Guid playerId)
    {
        TryDisplay(new DisplayPlayerTurnEndedCommand(playerId));
    }

    public void DisplayTilePurchased(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost)
    {
        TryDisplay(new DisplayTilePurchasedCommand(buyingplayerId, fromplayerId, pieceId, cost));
    }

    public void DisplayTileSaved(Guid playerId, int tileId)
    {
        TryDisplay(new DisplayTileSavedCommand(playerId, tileId));
    }

    public void DisplayDraftedTiles(Guid playerId, List<int> tiles)
    {
        TryDisplay(new DisplayDraftedTilesCommand(playerId, tiles));
    }

    public void DisplayFocusPlayer(Guid playerId, int round, GamePhase phase)
    {
        TryDisplay(new DisplayFocusPlayerCommand(playerId, round, phase));
    }

    public void DisplaySetTilePrices(Guid playerId, List<int> prices)
    {
        TryDisplay(new DisplaySetTilePricesCommand(playerId, prices));
    }

    public void DisplayDiscardedTile(Guid playerId, int discardTileId)
    {
        TryDisplay(new DisplayDiscardedTileCommand(playerId, discardTileId));
    }

    public void DisplayDiscardUnplacableTile(Guid playerId, int tileId)
    {
        TryDisplay(new DisplayDiscardUnplacableTileCommand(playerId,tileId));
    }

    public void InteractionSetPricePhase(Guid playerId)
    {
        TryDisplay(new InteractionSetPricePhaseCommand(playerId));
    }

    /// <summary>
    /// reload is passed through to the command unchanged; this class does not read it.
    /// </summary>
    public void InteractionPurchasingPhase(Guid playerId, bool reload)
    {
        TryDisplay(new InteractionPurchasingPhaseCommand(playerId, reload));
    }

    public void InteractionEndTurn(Guid playerId)
    {
        TryDisplay(new InteractionEndTurnCommand(playerId));
    }

    public void InteractionConstructionPhase(Guid playerId, List<int> tilesToPlace, bool reload)
    {
        TryDisplay(new InteractionConstructionPhaseCommand(playerId, tilesToPlace, reload));
    }

    /// <summary>
    /// Player actions leave through TryRequest, a third path beside TryDisplay and TryInteraction;
    /// messages of the matching Request types are handled by the listeners in RegisterListeners.
    /// </summary>
    public void RequestEndTurn(Guid playerId)
    {
        TryRequest(new RequestEndTurnCommand(playerId));
    }

    public void RequestPlaceTile(Guid playerId, int tileId, int xPos, int yPos, int orientation)
    {
        TryRequest(new RequestPlaceTileCommand(playerId, tileId, xPos, yPos, orientation));
    }

    public void RequestPurchase(Guid playerId, Guid fromPlayer, int tileIndex)
    {
        TryRequest(new RequestPurchaseCommand(playerId, fromPlayer, tileIndex));
    }

    public void RequestSetPrice(Guid playerId, List<int> prices)
    {
        TryRequest(new RequestSetPriceCommand(playerId, prices));
    }

    public void DisplayTileConnectedByRoadToCaslte(Guid playerId, int tileId,int coordinateX, int coordinateY)
    {
        TryDisplay(new DisplayTileConnectedByRoadToCaslteCommand(playerId, tileId, coordinateX, coordinateY));
    }

    public void DisplayPlayerIncomeIncreased(Guid playerId, int byamount, int newamount)
    {
        TryDisplay(new DisplayPlayerIncomeIncreasedCommand(playerId, byamount, newamount));
    }

    public void DisplayAddedLandscapeObjects(Guid playerId, List<int> newObjects)
    {
        TryDisplay(new DisplayAddedLandscapeObjectsCommand(playerId, newObjects));
    }

    public void DisplayCompletedRegion(Guid playerId, int regionid)
    {
        TryDisplay(new DisplayCompletedRegionCommand(playerId, regionid));
    }

    public void DisplayEvaluatingScoringCard(int scoringcardIndex)
    {
        TryDisplay(new DisplayEvaluatingScoringCardCommand(scoringcardIndex));
    }

    public void DisplayTileSquareScore(Guid playerId,int topleftindex, int toprightindex, int bottomleftindex, int bottomrightindex, int score)
    {
        TryDisplay(new DisplayTileSquareScoreCommand(playerId, topleftindex, toprightindex, bottomleftindex, bottomrightindex, score));
    }
    public void DisplayRegionScore(Guid playerId, int regionId, int score)
    {
        TryDisplay(new DisplayRegionScoreCommand(playerId, regionId, score));
    }

    public void DisplayBroochFarmLighthouseSetScore(Guid playerId, int score)
    {
        TryDisplay(new DisplayBroochFarmLighthouseSetScoreCommand(playerId, score));
    }

    /// <summary>
    /// The resource type, amount and isScroll pass to the command as given; no score is computed
    /// here.
    /// </summary>
    public void DisplayEarnScorePerRessources(Guid playerId, LandscapeObjectType ressourcetype, int ressourceamount, int score, bool isScroll)
    {
        TryDisplay(new DisplayEarnScorePerRessourcesCommand(playerId, ressourcetype, ressourceamount, score,isScroll));
    }

    public void DisplayBrochsOnMountainsScore(Guid playerId, int regionId, int score)
    {
        TryDisplay(new DisplayBrochsOnMountainsScoreCommand(playerId, regionId, score));
    }

    public void DisplayEarnScoreForMostRessources(Guid playerId, int rank, int score)
    {
        TryDisplay(new DisplayEarnScoreForMostRessourcesCommand(playerId, rank,score));
    }

    public void DisplayFarmAnimalScoring(Guid playerId, int scoreforfarm, List<int> fieldindexes)
    {
        TryDisplay(new DisplayFarmAnimalScoringCommand(playerId, scoreforfarm, fieldindexes));
    }

    public void DisplayCattleOnCastleRoadScore(Guid playerId, int tileId, int score)
    {
        TryDisplay(new DisplayCattleOnCastleRoadScoreCommand(playerId, tileId, score));
    }

    public void DisplayCastleRoadScore(Guid playerId, int tileId, int score)
    {
        TryDisplay(new DisplayCastleRoadScoreCommand(playerId, tileId, score));
    }

    public void DisplayEarnScoreForShipLighthouseRegion(Guid playerId, int regionId, int score)
    {
        TryDisplay(new DisplayEarnScoreForShipLighthouseRegionCommand(playerId, regionId, score));
    }

    public void DisplayScoreForVerticalLine(Guid playerId, List<int> tileIds, int score)
    {
        TryDisplay(new DisplayScoreForVerticalLineCommand(playerId, tileIds, score));
    }

    public void DisplayLargestSeaScore(Guid playerId, int regionId, int score)
    {
        TryDisplay(new DisplayLargestSeaScoreCommand(playerId, regionId, score));
    }

    public void DisplayScrollScoring(Guid playerId, int regionId, int fieldId, bool doubled)
    {
        TryDisplay(new DisplayScrollScoringCommand(playerId, regionId, fieldId, doubled));
    }

    public void DisplayGoldToScoreEndgame(Guid playerId, int score)
    {
        TryDisplay(new DisplayGoldToScoreEndgameCommand(playerId, score));
    }

    /// <summary>
    /// Empty: an undo request sends nothing.
    /// </summary>
    public void RequestUndo()
    {
    }

    /// <summary>
    /// Empty: the message string is dropped.
    /// </summary>
    public void DisplayAIThinking(string message)
    {
    }

    /// <summary>
    /// The implicit conversion requires AchievementsManager to implement IIXSAchievementsManager;
    /// each read returns the current singleton instance.
    /// </summary>
    public IIXSAchievementsManager Achievements
    {
        get { return zfMonoBehaviourSingleton<AchievementsManager>.Instance; }
    }
}
