/*
 * Loads and refreshes the player's online games for the main game screen. MyGamesAPICall fetches
 * all games as turn steps plus the notification chat thread. It rebuilds each game locally by
 * creating it and replaying its turns, sorts the games, collects friendly-game notifications and
 * hands everything to the Fill coroutine. UpdateGame refetches one known game, stores the reply in
 * GameHolder and refreshes the next-game button while a game is open. RefitGame runs on each
 * fetched game before it is stored.
 */
using ddNet.BaseLogic.ddNetMessaging.Signals.Chat;
using System.Collections.Generic;

using _DDNetLibs;
using Assets.Scripts;
using Assets._DDNetSharedScripts.OnlinePlayManagerNamespace;
using Assets.__ddNetVNext.Identity.IdentityManager;


using I2.Loc;
using System;
using System.Linq;
using ddNet.BaseLogic.ddNetMessaging;
using ddNet.Logic.Base.ddNetMessaging;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.BaseLogic.BaseModel;
using ddNet.Logic.IXS.Controller;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.Logic.IXS.Model;
using NetS = Assets._DDNetLibs.Net.Net;


/// <summary>
/// This class loads all the games this player is associated with to show in the MainGameScreen
/// It asks the server for all the games
/// </summary>
public class IXSOnlinePlayManager : OnlinePlayManagerBase<Game, Player, Statistics>
{
    public override void UpdateGame(Guid gameid)
	{
        // Only games already in GameHolder can be updated; an unknown id is logged and ignored.
        if (!GameHolder.Instance.Games.ContainsKey(gameid))
        {
            Db.LogError("OnlinePlayManagerBase::UpdateGame with GameId that is not in gameslist.");
            return;
        }
        MessageManager.GameHub.Game(new GameSignal() { GameId = gameid }).Done(
          reply =>
          {

              // Checked again because the game may have left GameHolder while the request was
              // pending.
              if (!GameHolder.Instance.Games.ContainsKey(gameid))
              {
                  Db.LogError("OnlinePlayManagerBase::UpdateGame::MessageManager.GameHub.Game::Done with GameId that is not in gameslist.");
                  return;
              }

              RefitGame(reply.Game);
              
              GameHolder.Instance.Games[gameid].Data = reply.Game;
              base.UpdateGame(gameid);
              
              // The next-game button is refreshed only while some game is open, that is, when
              // CurrentGameGuid is not empty.
              if (GameHolder.Instance.CurrentGameGuid != Guid.Empty)
              {
                  zfMonoBehaviourSingleton<GoToNextGameManager>.Instance.UpdateData();
              }
          }
        );
    }

    public override void MyGamesAPICall(Guid focusid)
    {
        ddNetIdentityManagervNext.Instance.RegisterOrLogin().Done(() =>
        {
            // The blocker stays up until the Always handler below hides it; its Cancel button
            // restarts the app.
            LoadingBlockerManager.Instance.ShowBlock(LocalizationManager.GetTermTranslation("Loading running games"),
                LocalizationManager.GetTermTranslation("Cancel"), () =>
                {
                    MessageManager._.RestartApp();
                }, 7f);
            // The reply carries three groups: unarchived ended games, running games, and games
            // where the player holds an AI seat. It also carries the server time and the user id.
            MessageManager.GameHub.MyGamesAsTurnSteps(new EmptySignal()).
                Done((mygamessignal) =>
                {

                    // The notification thread for this game's prefix is requested only after the
                    // games reply arrives, and all later work runs inside its handler.
                    NetS.Social.RequestNotificationsThreadForUser(
                            new StringSignal(ddNetIdentityManagervNext._.GamePrefix))
                        .Done((chatThreadSignal =>
                        {
                            List<Game> unarchivedEndedGames = new List<Game>();
                            List<Game> games = new List<Game>();
                            List<Game> AINotJoinedGames = new List<Game>();

                            // One dummy message manager and one controller are shared by all
                            // replays in this reply, while each game gets its own
                            // ReloadMessageManager bound to it.
                            IXSDummyMessageManager messageManagerDummy = new IXSDummyMessageManager();
                            GameLogicController controller = new GameLogicController();
                            foreach (TurnStepAdditionalDataTuple tuple in mygamessignal.UnarchivedEndedGames)
                            {
                                // A failing entry, such as one whose AdditionalGameData is not
                                // IXSAdditionalData, is logged and skipped so the rest still load.
                                try
                                {
                                    var additionalData = (IXSAdditionalData)tuple.AdditionalGameData;
                                    // The game is rebuilt from its creation parameters with
                                    // message queuing off. RepopulateGameByTurnsteps then replays
                                    // the stored turns onto it using the player due times.
                                    Game game = GameLogicController.CreateNewGame(
                                        additionalData.GameType,
                                        additionalData.GameId,
                                        additionalData.TurnTimeInMinutes,
                                        additionalData.SortedPlayerNamePairs,
                                        additionalData.Wanderer,
                                        additionalData.ScoringTiles,
                                        additionalData.RandomSeed,
                                        additionalData.AsyncAIPriceing,
                                        additionalData.AsyncAIConstruction,
                                        queueMessages: false);

                                    var mmDummy = new ReloadMessageManager(false);
                                    mmDummy.Game = game;

                                    RepopulateGameByTurnsteps(controller, game, messageManagerDummy, tuple, mmDummy,
                                        additionalData.PlayerDueTimes);

                                    unarchivedEndedGames.Add(game);
                                }
                                catch (Exception e)
                                {
                                    Db.LogException(e.Message, e);
                                }
                            }

                            // Same rebuild as above, for the games still in progress.
                            foreach (TurnStepAdditionalDataTuple tuple in mygamessignal.Games)
                            {
                                try
                                {
                                    var additionalData = (IXSAdditionalData)tuple.AdditionalGameData;
                                    Game game = GameLogicController.CreateNewGame(
                                        additionalData.GameType,
                                        additionalData.GameId,
                                        additionalData.TurnTimeInMinutes,
                                        additionalData.SortedPlayerNamePairs,
                                        additionalData.Wanderer,
                                        additionalData.ScoringTiles,
                                        additionalData.RandomSeed,
                                        additionalData.AsyncAIPriceing,
                                        additionalData.AsyncAIConstruction,
                                        queueMessages: false);

                                    var mmDummy = new ReloadMessageManager(false);
                                    mmDummy.Game = game;

                                    RepopulateGameByTurnsteps(controller, game, messageManagerDummy, tuple, mmDummy,
                                        additionalData.PlayerDueTimes);

                                    // A game reaches the list only if creation and replay both
                                    // succeeded.
                                    games.Add(game);
                                }
                                catch (Exception e)
                                {
                                    Db.LogException(e.Message, e);
                                }
                            }

                            // Games where the player has an AI seat are not replayed, only
                            // created and marked as simple AI; a bad entry is skipped like above.
                            foreach (TurnStepAdditionalDataTuple tuple in mygamessignal.GamesWithPlayerIsAi)
                            {
                                try
                                {
                                    var additionalData = (IXSAdditionalData)tuple.AdditionalGameData;
                                    Game game = GameLogicController.CreateNewGame(
                                        additionalData.GameType,
                                        additionalData.GameId,
                                        additionalData.TurnTimeInMinutes,
                                        additionalData.SortedPlayerNamePairs,
                                        additionalData.Wanderer,
                                        additionalData.ScoringTiles,
                                        additionalData.RandomSeed,
                                        additionalData.AsyncAIPriceing,
                                        additionalData.AsyncAIConstruction,
                                        queueMessages: false);

                                     // Marked SIMPLE_AI after creation, replacing the type the
                                     // creation data gave.
                                     game.MetaGameInfos.GameType = GameType.SIMPLE_AI;
                                     AINotJoinedGames.Add(game);
                                }
                                catch (Exception e)
                                {
                                    Db.LogException(e.Message, e);
                                }
                            }
                            
                            // Server time is stored in UTC; the user id comes from the same reply.
                            zfMonoBehaviourSingleton<ServerTimeHolder>.Instance.Time = mygamessignal.ServerTime.ToUniversalTime();
                            zfMonoBehaviourSingleton<AccountInformationHolder>.Instance.Id = mygamessignal.UserId;

                            Guid myid = ddNetIdentityManagervNext._.ddNetId;
                            // Ended games are dropped, then games awaiting the local player's
                            // input come first. OrderByDescending on a bool puts true before false
                            // and keeps the order within each group, so A (waiting), B, C
                            // (waiting) becomes A, C, B.
                            games =
                                        games.Where(game => !game.MetaGameInfos.GameEnded).
                                            OrderByDescending(game => game.AwaitingInputFromPlayers.
                                                Contains(myid)).ToList();

                            

                            List<Game> locals = new List<Game>();

                            // Only Tutorial games already in allgames are kept as locals; this
                            // runs before the fetched games are written into allgames.
                            foreach (var game in allgames.Values)
                            {
                          
                                if (game.MetaGameInfos.GameType != GameType.Tutorial)
                                    continue;

                                locals.Add(game);

                            }

                            // Unarchived ended games come first, then the sorted open games. The
                            // AI games stay in their own list and are neither refitted nor put
                            // into allgames.
                            List<Game> Completegames = new List<Game>(unarchivedEndedGames.Concat(games));

                            foreach (Game game in Completegames)
                            {
                                RefitGame(game);
                                // Indexed by id, so a fetched game replaces any older entry with
                                // the same id.
                                allgames[game.Id] = game;
                            }

                            List<NotifyCustomTwoPlayerGameCreated> FriendlyGameNotifications = new List<NotifyCustomTwoPlayerGameCreated>();
                            
                            foreach (ChatThreadMessage item in chatThreadSignal.ChatThread.ChatMessages)
                            {
                                // Chat messages without a notification are skipped.
                                if (item.Notification == null)
                                    continue;

                                // Only notifications whose MessageType names
                                // NotifyCustomTwoPlayerGameCreated and whose GamePrefix matches
                                // this app's prefix are passed on.
                                if (item.Notification.MessageType != "ddNet.BaseLogic.ddNetMessaging.NotifyCustomTwoPlayerGameCreated")
                                    continue;

                                NotifyCustomTwoPlayerGameCreated notification = item.Notification as NotifyCustomTwoPlayerGameCreated;

                                if (notification.GamePrefix != ParameterHolder._.Prefix)
                                    continue;

                                FriendlyGameNotifications.Add(notification);
                            }

                            // Fill runs as a coroutine and receives the lists once all groups are
                            // built.
                            StartCoroutine(Fill(Completegames, locals,AINotJoinedGames, FriendlyGameNotifications, focusid));
                        }));

                }).Always(() => { LoadingBlockerManager.Instance.HideBlock(); });;
        });
    }

	/// <summary>
	/// Empty in this class, so games pass through unchanged where UpdateGame and MyGamesAPICall
	/// call it before storing them.
	/// </summary>
	protected override void RefitGame(Game g)
	{
	}
}
