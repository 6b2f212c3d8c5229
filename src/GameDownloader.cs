/*
 * Editor context-menu tools for debugging games, driven by inspector fields. One set of actions
 * fetches a game by GameId from the game hub and adds it as a local debug game. Another writes
 * game JSON as <id>.gam files under /games, taken either from the current open game or from a log
 * service chosen by FromDev. ShowReplay plays a stored replay of GameId, or rebuilds one from the
 * game itself.
 */
using System;
using System.Linq;
using Assets.__ddNetVNext.Identity.IdentityManager;
using Assets._DDNetLibs.Net;
using BestHTTP;
using ddNet.BaseLogic.BaseModel;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.BaseLogic.ddNetMessaging.Signals.Social;
using ddNet.Logic.IXS.Model;
using UnityEngine;
using UnifiedIO;

public class GameDownloader : MonoBehaviour
{
    /// <summary>
    /// Several actions parse this with new Guid, so a string that is not a GUID makes them throw a
    /// FormatException before any request is sent.
    /// </summary>
    public string GameId;
    public string BugGuid;
    public bool FromDev;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    [ContextMenu("DownloadGame")]
    private void DownloadGame()
    {
        MessageManager.GameHub.Game(new GameSignal(Guid.Empty,new Guid(GameId))).Done((signal)=>
            {
                var game = signal.Game;
                // Clears PreviousState and retypes the game as Debug before adding it locally.
                game.PreviousState = null;
                game.MetaGameInfos.GameType = GameType.Debug;
                MessageManager.Instance.AddLocalGameForDebugging(game);
            });

    }

    [ContextMenu("Download Game with Replay")]
    private void DownloadGameWithReplay()
    {
        MessageManager.GameHub.Game(new GameSignal(Guid.Empty,new Guid(GameId))).Done(signal =>
        {
            var game = signal.Game;
            // Unlike DownloadGame, this keeps PreviousState and marks the game Ranked. It then
            // makes the local client the first player awaiting input, through both the identity
            // manager's debug id and AccountInformationHolder.Id. First throws if no player is
            // awaiting input.
            game.MetaGameInfos.GameType = GameType.Ranked;
            MessageManager.Instance.AddLocalGameForDebugging(game);
            ddNetIdentityManagervNext.Instance.SetDebugId(signal.Game.AwaitingInputFromPlayers.First());
            AccountInformationHolder.Instance.Id = signal.Game.AwaitingInputFromPlayers.First();
        });
    }

    [ContextMenu("Delete all local games")]
    private void DeleteAllLocalGames()
    {
        // Clears the directory that SaveGameFromJsonToLocalDir writes its .gam files into.
        string dir = "/games";
        Directory.DeleteContents(dir);
    }

    private void SaveGameFromJsonToLocalDir(string json)
    {
        string dir = "/games";
        // The JSON is parsed as a DummyGame only to read its Id, which names the file.
        DummyGame dGame = Assets._DDNetLibs.Net.JsonHelper.Deserialize<DummyGame>(json);
        Guid gameId = dGame.Id;


        Directory.Create(dir);
        // Plain text replacement turns GameType 0, 1 and 4 into 2, matching only this exact
        // spacing. Apart from that, the saved file is the input JSON unchanged.
        string jsonReplaced = json.Replace("\"GameType\": 0", "\"GameType\": 2");
        jsonReplaced = jsonReplaced.Replace("\"GameType\": 1", "\"GameType\": 2");
        jsonReplaced = jsonReplaced.Replace("\"GameType\": 4", "\"GameType\": 2");
        File.WriteText(dir + "/" + gameId + ".gam", jsonReplaced);
    }

    [ContextMenu("Copy current open game and save it as local game")]
    private void AddCurrentOpenGameAsLocalGame()
    {

        // GetCurrentGameData returns null when there is no current game, and reading Data then
        // throws a NullReferenceException.
        var gameToSave = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData().Data;

        var json = Assets._DDNetLibs.Net.JsonHelper.SerializePretty(gameToSave);
        SaveGameFromJsonToLocalDir(json);
    }

    [ContextMenu("Add Local Game From Json")]
    private void AddLocalGameFromJson()
    {
        string blob;
        if (!FromDev)
        {
            blob = "https://live.gameservice.example:4443/ClientLog/GameAsJson?blobname=" + this.BugGuid;
        }
        else
        {
            blob = "https://dev.gameservice.example:4443/ClientLog/GameAsJson?blobname=" + this.BugGuid;
        }

        // FromDev picks the backend. Only a successful response's text is saved.
        new HTTPRequest(new Uri(blob), (r,x)=> { if (x != null && x.IsSuccess) SaveGameFromJsonToLocalDir(x.DataAsText); }).Send();
    }

    [ContextMenu("ShowReplay")]
    private void ShowReplay()
    {
        // First asks the social service for a stored replay of GameId. The choice between showing
        // that replay and rebuilding one runs inside the loading-screen transition.
        Net.Social.ConcreteReplay(new ddNet.BaseLogic.ddNetMessaging.Signals.GuidSignal( new Guid( this.GameId)))
            .Done(((GameReplayDataSignal sig1) =>
            {
                zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () =>
                {
                    // A replay counts as present only when it exists and has a GameId that is not
                    // empty; otherwise the game itself is fetched and turned into replay data.
                    if (sig1.Replay != null && sig1.Replay.GameId != Guid.Empty)
                    {
                        MessageManager.Instance.DisplayReplayGame(sig1.Replay);
                    }
                    else
                    {
                        MessageManager.GameHub.Game(new GameSignal(Guid.Empty, new Guid(GameId)))
                            .Done(((signal) =>
                            {
                                var g = signal.Game;
                                // Elo takes the player's first ranking points from the match
                                // results, or -1 when there are none for the player.
                                var DictPlayerInfos =
                                    g.NetworkGameInfos.PlayerIds.ToDictionary(
                                        (guid) => guid,
                                        (guid) =>
                                            new ReplayPlayerInfo()
                                            {
                                                Name = g.Players[guid].Name,
                                                ProfilePic = g.Players[guid].ImageUrl,
                                                Elo = (g.NetworkGameInfos.EloMatchResults != null
                                                    ? g.NetworkGameInfos.EloMatchResults
                                                        .Where(result => result.AccountId == guid)
                                                        .Select(result => result.RankingPoints)
                                                        .DefaultIfEmpty(-1).First()
                                                    : (-1))
                                            });
                                // GameEndTime is the moment this data is built, not a value from
                                // the game, while the start time and version come from the game.
                                var replayinfo = new GameReplayData()
                                {
                                    GameId = g.Id,
                                    PlayerDict = DictPlayerInfos,
                                    AdditionalGameData = g.NetworkGameInfos.AdditionalGameData,
                                    GameEndTime = DateTime.UtcNow,
                                    GameStartTime = g.MetaGameInfos.GameStartDate,
                                    Version = g.NetworkGameInfos.Version
                                };

                                // PlayerOrder starts as a list of its own, so the adds below do
                                // not append to the game's sorted list.
                                if (replayinfo.PlayerOrder == null)
                                {
                                    replayinfo.PlayerOrder = new System.Collections.Generic.List<Guid>();
                                }

                                // PlayerGuidsSorted must hold at least two entries. Empty GUIDs
                                // are left out of PlayerOrder, so it can end up with zero, one or
                                // two players.
                                if (g.PlayerGuidsSorted[0] != Guid.Empty)
                                {
                                    replayinfo.PlayerOrder.Add(g.PlayerGuidsSorted[0]);
                                }

                                if (g.PlayerGuidsSorted[1] != Guid.Empty)
                                {
                                    replayinfo.PlayerOrder.Add(g.PlayerGuidsSorted[1]);
                                }

                                // GetAllTurnSteps supplies the steps the replay walks. The replay
                                // manager is paused before a second loading transition shows the
                                // result.
                                replayinfo.TurnSteps = g.GetAllTurnSteps();
                                ReplayManager.Instance.Pause();
                                zfTransitionQueueManager.Instance.Play("ToLoadingScreen", () => { MessageManager.Instance.DisplayReplayGame(replayinfo); });
                            }));
                    }
                });
            }));
    }
}
