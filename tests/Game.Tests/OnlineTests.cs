/*
 * Runs the client against the game server reached through Scene.Server, checking sign-in,
 * connection state, online turns, invitations, timeouts, chat and surrender. SignIn registers an
 * account through the interface and RankedGame queues it for a match. OtherDevice creates a second
 * account, gets a bearer token over HTTP and connects it under its own connection name, which
 * Invite then uses to invite the signed-in account; Accept and Open drive the running games list
 * until the match takes input. Replies and AI seats arrive asynchronously, so each change is
 * awaited with PlatformTests.Until and checked on both the server's and the client's copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Assets.__ddNetVNext.Identity.IdentityManager;
using BestHTTP.SignalR;
using ddNet.BaseLogic.MatchMaking;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.Chat;
using ddNet.BaseLogic.ddNetMessaging.Signals.Games;
using ddNet.Logic.IXS.Messages.Messages;
using ddNet.Logic.IXS.Messages.Signals;
using ddNet.Logic.IXS.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests
{
    private static Server.GameServer Server
    {
        get { return Scene.Server; }
    }

    /// <summary>A text as the screen shows it in the language in use.</summary>
    private static string Term(string term)
    {
        // Expected screen texts go through the same localization as the interface, so the
        // assertions hold in whichever language is active.
        return I2.Loc.ScriptLocalization.Get(term);
    }

    private static Guid Me
    {
        // The signed-in account's id, Guid.Empty while signed out, as the wrong-password test
        // checks.
        get { return ddNetIdentityManagervNext.Instance.ddNetId; }
    }

    /// <summary>From the main menu, registers a new account through the running games' sign-in panel.</summary>
    public static string SignIn(string email)
    {
        StartTests.ToMenu();
        // Every account registered here gets the same password; the wait that follows is for the
        // SignalR session to report online, and the returned dump is taken before it.
        var output = StartTests.Type("click RunningButton", "wait 1", "type Email " + email, "type Password secret1", "click RegisterButton");
        PlatformTests.Until(() => SRManager.Instance.IsOnline);
        return output;
    }

    /// <summary>Signs in, joins the ranked queue and waits until an AI opponent fills the other seat and the game shows.</summary>
    public static Game RankedGame(string email)
    {
        SignIn(email);
        StartTests.Type("click RunningGames/BackButton", "wait 1.5", "click MenuManager.PlayClicked", "wait 1.5", "click IXSMatchmakingManager.JoinQueueClicked");
        // The AI's priced turn comes from the server as well: the game is there once the AI's seat is ready too.
        PlatformTests.Until(() => GameHolder.Instance.GetCurrentGameData() != null && GameHolder.Instance.GetCurrentGameData().Data.AwaitingInputFromPlayers.All(id => id == Me) && Ready());
        return GameHolder.Instance.GetCurrentGameData().Data;
    }

    /// <summary>A second player on another device: an account signed in over HTTP and connected to the hubs.</summary>
    public static string OtherDevice(string email)
    {
        // The account is created on the server directly, with a password shared by every
        // second-device account.
        Server.CreateAccount(email, "secret2");
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "grant_type", "password" }, { "username", email }, { "password", "secret2" } });
        // Requests a token with the password grant at the connect/token endpoint and reads the
        // whole reply as a string.
        var reply = new HttpClient().PostAsync(Server.BaseUrl + "connect/token", form).Result.Content.ReadAsStringAsync().Result;
        var connection = "device-" + email;
        // The access token from the JSON reply is sent as a bearer header; Server.Connect must
        // accept it.
        Assert.True(Server.Connect(connection, "bearer " + JObject.Parse(reply)["access_token"]));
        // The connection name, "device-" plus the email, identifies this client in later Invoke
        // calls.
        return connection;
    }

    /// <summary>The friend on the other device invites this account to a game of the two; its id.</summary>
    private static Guid Invite(string friend, string friendName, string myName)
    {
        // The friend takes the first seat, found by name plus the fixed mail domain, and the
        // signed-in account the second.
        var seats = new List<PlayerIdNamePic> { new PlayerIdNamePic { Id = Server.FindAccount(friendName + "@example.org").Id, Name = friendName }, new PlayerIdNamePic { Id = Me, Name = myName } };
        // Calls CustomGame on the game hub as the friend's connection; the reply's Guid field is
        // the new game's id.
        return (Guid)((JToken)Server.Invoke(friend, "ddNetGameIXSHub", "CustomGame", new[] { JToken.FromObject(new CustomGameSignal { Players = seats }) }))["Guid"];
    }

    /// <summary>From the running games after signing in: back to the menu, the running games again, the invitation accepted once it shows; waits for the game's row.</summary>
    private static void Accept(Guid id)
    {
        // Reopens the running games, then polls screen dumps until an AcceptButton is listed.
        StartTests.Type("click RunningGames/BackButton", "wait 1.5", "click RunningButton");
        PlatformTests.Until(() => StartTests.Type("screen").Contains("AcceptButton"));
        StartTests.Type("click AcceptButton");
        // Returns only once a row carries a game with this id.
        PlatformTests.Until(() => IXSOnlinePlayManager.Instance.Rows.Any(r => r.Game != null && r.Game.Id == id));
    }

    /// <summary>Taps the running game's row once it shows and waits until its match shows a prompt and takes input.</summary>
    private static void Open(Guid id)
    {
        PlatformTests.Until(() => StartTests.Type("screen").Contains("RunningGame(Clone)"));
        StartTests.Type("click RunningGame(Clone)");
        // Waits until the opened game is current and Ready holds.
        PlatformTests.Until(() => GameHolder.Instance.CurrentGameGuid == id && Ready());
    }

    /// <summary>The match shows a prompt, takes input and has nothing queued to show.</summary>
    private static bool Ready()
    {
        // All three must hold: a prompt is shown, turn order allows interaction, and no messages
        // are queued.
        return StartTests.Type("screen").Contains("promptText") && TurnOrderController.Instance.InteractionAllowed && MessageManager.Instance.AreQueuesEmpty();
    }

    [Fact]
    public void AWrongPasswordIsRefusedAndTheRightOneGivesAValidToken()
    {
        var account = Server.CreateAccount("bea@example.org", "right1");
        StartTests.ToMenu();
        // The first login uses a wrong password: the error text must show and no account may be
        // signed in.
        StartTests.Type("click RunningButton", "wait 1", "type Email bea@example.org", "type Password wrong1", "click LoginButton");
        PlatformTests.Until(() => StartTests.Type("screen").Contains("MessageText \"The user name or password is incorrect.\""));
        Assert.Equal(Guid.Empty, Me);
        StartTests.Type("click RunningGames/BackButton", "wait 1.5", "click RunningButton", "wait 1", "type Email bea@example.org", "type Password right1", "click LoginButton");
        PlatformTests.Until(() => Me != Guid.Empty);
        Assert.Equal(account.Id, Me);
        Assert.True(ddNetIdentityManagervNext.Instance.CheckCurrentBearerTokenValid());
        // The stored token must be valid and authenticate to the very same account object on the
        // server.
        Assert.Same(account, Server.Authenticate(ddNetIdentityManagervNext.Instance.CurrentTokenInfo.AccessToken));
    }

    [Fact]
    public void TheServerClockKeepsRealTimeAtAFasterGameSpeed()
    {
        SignIn("tim@example.org");
        // Speed3 raises the game speed; across the wait of 4 the server time must advance by 3.5
        // to 4.5 seconds, before Speed1 sets the speed back.
        StartTests.Type("click RunningGames/BackButton", "wait 1.5", "click OptionsButton", "wait 1.5", "click Speed3");
        var before = ServerTimeHolder.Instance.Time;
        StartTests.Type("wait 4", "click Speed1");
        Assert.InRange((ServerTimeHolder.Instance.Time - before).TotalSeconds, 3.5, 4.5);
    }

    [Fact]
    public void TheConnectionShowsGreenComesBackAfterADropShowsANoticeAndObeysAForcedLogout()
    {
        SignIn("carl@example.org");
        var light = Host.FindByPath("TopPanelManager/Connection", false).GetComponent<Image>();
        // The top panel light is green when connected, yellow within a second of the server
        // dropping the connections, and green again once reconnected.
        Assert.Equal(Color.green, light.color);
        Server.DropConnections(Me);
        StartTests.Type("wait 1");
        Assert.Equal(Color.yellow, light.color);
        PlatformTests.Until(() => light.color == Color.green);
        Assert.True(Server.IsConnected(Me));
        // A global notification must appear as a message text on screen.
        Server.GlobalNotification("The servers restart at noon");
        PlatformTests.Until(() => StartTests.Type("screen").Contains("MessageText \"The servers restart at noon\""));
        // A forced logout must bring back the studio logo screen and delete the stored credential
        // key from PlayerPrefs.
        Server.ForceLogout(Me);
        PlatformTests.Until(() => StartTests.Type("screen").Contains("StudioLogo \"Studio\""));
        Assert.False(PlayerPrefs.HasKey("vnext_credtoken"));
    }

    [Fact]
    public void AnOnlineTurnIsSentWhenItEndsAndBothSidesMoveOn()
    {
        var game = RankedGame("dora@example.org");
        Assert.Equal(GamePhase.SetPrice, game.GamePhase);
        StartTests.Type("click EndTurn", "wait 3");
        // Read after the local turn is sent; the server keeps its own game object.
        var online = Server.FindGame(game.Id).Game;
        // The server's AI seat answers from its own thread; frames run until both sides show it.
        PlatformTests.Until(() => online.GamePhase == GamePhase.Purchasing && GameHolder.Instance.GetCurrentGameData().Data.GamePhase == GamePhase.Purchasing
            && online.Players[Me].TilePrices.SequenceEqual(GameHolder.Instance.GetCurrentGameData().Data.Players[Me].TilePrices));
        Assert.Equal(GamePhase.Purchasing, online.GamePhase);
        Assert.Equal(online.GamePhase, GameHolder.Instance.GetCurrentGameData().Data.GamePhase);
        Assert.Equal(online.Players[Me].TilePrices, GameHolder.Instance.GetCurrentGameData().Data.Players[Me].TilePrices);
        // The server's turn steps must hold this player's end-turn message, and no server message
        // may still be queued on the client.
        Assert.Contains(online.TurnSteps.SelectMany(s => s.Actions), m => m is NotifyEndTurnMessage end && end.PlayerId == Me);
        Assert.Empty(MessageManager.Instance.QueuedServerMessages);
    }

    [Fact]
    public void ATurnTheServerRefusesChangesNothingThere()
    {
        var game = RankedGame("emil@example.org");
        // The server's game is serialized before the request so any change to it shows as a
        // different string.
        var before = JsonConvert.SerializeObject(Server.FindGame(game.Id).Game);
        bool refused = false;
        // Sends three prices of 9 straight through the hub instead of the interface; the Fail
        // callback sets the flag when the call is rejected.
        MessageManager.GameHub.EndTurn(new EndTurnSignal { GameId = game.Id, Signals = new List<IddNetSignal> { new RequestSetPriceSignal { Prices = new List<int> { 9, 9, 9 } } } })
            .Fail(() => refused = true);
        PlatformTests.Until(() => refused);
        Assert.Equal(before, JsonConvert.SerializeObject(Server.FindGame(game.Id).Game));
    }

    [Fact]
    public void TheRunningGamesListShowsTheGamesAndAnInvitationThatCanBeAccepted()
    {
        var game = RankedGame("finn@example.org");
        var friend = OtherDevice("gina@example.org");
        var invited = Invite(friend, "gina", "finn");
        StartTests.Type("click MenuButton", "wait 1", "click ToRunningGamesButton");
        // Waits for the invited row; the ranked game's row must show it waits for action, round 1
        // of the game's round count and time left starting at 23:59.
        PlatformTests.Until(() => StartTests.Type("screen").Contains("ActionPending \"" + Term("Invited") + "\""));
        var output = StartTests.Type("screen");
        Assert.Contains("ActionPending \"" + Term("Waiting for Action") + "\"", output);
        Assert.Contains("Turn \"1 / " + game.Rounds.Count + "\"", output);
        Assert.Contains("TimeLeft \"" + Term("Time Left") + " 23:59:", output);
        StartTests.Type("click AcceptButton");
        PlatformTests.Until(() => IXSOnlinePlayManager.Instance.Rows.Count(r => r.Game != null) == 2);
        // Accepting must start the invited game on the server and give two rows with games.
        Assert.True(Server.FindGame(invited).Started);
        // Clicking the ranked game's row leads to the next-game panel titled with the friend's
        // name, whose button must open the invited game.
        Host.Click(IXSOnlinePlayManager.Instance.Rows.Single(r => r.Game != null && r.Game.Id == game.Id).gameObject);
        PlatformTests.Until(() => StartTests.Type("screen").Contains("GoToNextGameManager\n  title \"gina\""));
        StartTests.Type("click GoToNextGameManager");
        PlatformTests.Until(() => GameHolder.Instance.CurrentGameGuid == invited);
    }

    [Fact]
    public void AnOpponentOutOfTimeIsShownAndTakenOverByTheAIWhenTheVictoryIsClaimed()
    {
        SignIn("ida@example.org");
        var friend = OtherDevice("jan@example.org");
        var opponent = Server.FindAccount("jan@example.org").Id;
        var id = Invite(friend, "jan", "ida");
        Accept(id);
        Open(id);
        StartTests.Type("click EndTurn");
        // Waits until the server records the local end turn, so only the opponent's turn is still
        // open.
        PlatformTests.Until(() => Server.FindGame(id).Game.TurnSteps.SelectMany(s => s.Actions).Any(m => m is NotifyEndTurnMessage end && end.PlayerId == Me));
        var clock = Server.Clock;
        // The server clock is moved two days ahead so the opponent's turn time runs out; the
        // finally block puts the original clock back even if a wait fails.
        Server.Clock = () => clock().AddDays(2);
        try
        {
            StartTests.Type("click MenuButton", "wait 1", "click ToRunningGamesButton");
            PlatformTests.Until(() => StartTests.Type("screen").Contains("TimeLeft \"" + Term("Out of Time") + "\""));
            StartTests.Type("click VictoryButton");
            // Claiming victory must hand the opponent's seat to an AI.
            PlatformTests.Until(() => Server.FindGame(id).Game.Players[opponent].IsAI);
        }
        finally
        {
            Server.Clock = clock;
        }
        var game = Server.FindGame(id).Game;
        Assert.True(game.Players[opponent].IsAI);
        Assert.Contains(game.TurnSteps.SelectMany(s => s.Actions), m => m is NotifyAiTakeOverMessage takeover && takeover.PlayerId == opponent);
        // With the AI in the opponent's seat, the game must be in the purchasing phase.
        Assert.Equal(GamePhase.Purchasing, game.GamePhase);
    }

    [Fact]
    public void AnotherAccountSignedInAfterASignOutOpensTheSharedGameAtItsOwnSeat()
    {
        SignIn("ole@example.org");
        var friend = OtherDevice("pia@example.org");
        var pia = Server.FindAccount("pia@example.org").Id;
        var id = Invite(friend, "pia", "ole");
        Accept(id);
        Open(id);
        // Signs out and signs in as the friend's account on this same device.
        StartTests.Type("click SignOutButton", "wait 2", "click connect", "wait 1", "type Email pia@example.org", "type Password secret2", "click LoginButton");
        PlatformTests.Until(() => Me == pia && SRManager.Instance.IsOnline);
        StartTests.Type("click RunningButton");
        Open(id);
        // Only the friend's id may be a local player of the reopened game.
        Assert.Equal(new[] { pia }, GameHolder.Instance.GetCurrentGameData().LocalPlayers);
    }

    [Fact]
    public void MyGameHandedToTheAIShowsItsSeatsRoundAndTime()
    {
        SignIn("rik@example.org");
        var friend = OtherDevice("sue@example.org");
        var id = Invite(friend, "sue", "rik");
        Accept(id);
        // Surrenders from the game's row in the list, without opening the match.
        StartTests.Type("click RunningGame(Clone)/SurrenderButton", "wait 1", "click YesButton");
        // The row must then show the SIMPLE_AI game type, a turn label and time left, and the dump
        // must hold no KeyNotFoundException.
        PlatformTests.Until(() => StartTests.Type("screen").Contains("Gametype \"" + Term("SIMPLE_AI") + "\""));
        var output = StartTests.Type("screen");
        Assert.Contains("Gametype \"" + Term("SIMPLE_AI") + "\"", output);
        Assert.Contains("Turn \"1 / ", output);
        Assert.Contains("TimeLeft \"" + Term("Time Left") + " ", output);
        Assert.DoesNotContain("KeyNotFoundException", output);
        // Sue gives up too: the AIs play the game to its end, and its row offers no surrender.
        Server.Invoke(friend, "ddNetGameIXSHub", "SurrenderGame", new[] { JToken.FromObject(new GuidSignal(id)) });
        // The list is reopened so the row shows the ended state, which must have no surrender
        // button.
        StartTests.Type("click RunningGames/BackButton", "wait 1.5", "click RunningButton");
        PlatformTests.Until(() => StartTests.Type("screen").Contains("ActionPending \"" + Term("Game Ended") + "\""));
        Assert.DoesNotContain("SurrenderButton", StartTests.Type("screen"));
    }

    [Fact]
    public void ALeftQueueFindsNoMatchAndAFriendsAcceptanceStartsTheCustomGame()
    {
        SignIn("kai@example.org");
        var friend = OtherDevice("lea@example.org");
        var lea = Server.FindAccount("lea@example.org");
        Server.MakeFriends(Me, lea.Id);
        // Joins the queue, cancels after two seconds and waits fifteen more: no game may become
        // current.
        StartTests.Type("click RunningGames/BackButton", "wait 1.5", "click MenuManager.PlayClicked", "wait 1.5", "click IXSMatchmakingManager.JoinQueueClicked", "wait 2", "click CancelSearchButton", "wait 15");
        Assert.Equal(Guid.Empty, GameHolder.Instance.CurrentGameGuid);
        StartTests.Type("click IXSNewGameManager.CustomClicked", "wait 1");
        var gate = ParentalLockManager.Instance;
        // The parental gate shows two digits; typing their sum passes it.
        StartTests.Type("type Answer " + (int.Parse(gate.LeftDigit.text) + int.Parse(gate.RightDigit.text)), "click PassButton", "wait 2",
            "drag lea Seat2", "wait 1", "click ScoringSelectionController.Continue", "wait 1", "click MenuManager.StartGameClicked");
        PlatformTests.Until(() => lea.Notifications.Count == 1);
        // The friend's single notification message holds the new game's id; the game must not
        // start before the reply.
        var id = Guid.Parse(lea.Notifications.Single().Message);
        Assert.False(Server.FindGame(id).Started);
        // The friend's acceptance through CustomGameReply must start it, with the local account
        // sorted first and no StartButton left on screen.
        Server.Invoke(friend, "ddNetGameIXSHub", "CustomGameReply", new[] { JToken.FromObject(new CustomGameReplySignal { GameId = id, Accept = true }) });
        PlatformTests.Until(() => StartTests.Type("screen").Contains("Gametype \"" + Term("OnlineInvite") + "\""));
        var output = StartTests.Type("screen");
        Assert.Equal(new[] { Me, lea.Id }, Server.FindGame(id).Game.PlayerGuidsSorted);
        Assert.Contains("Gametype \"" + Term("OnlineInvite") + "\"", output);
        Assert.Contains("playerName \"lea\"", output);
        Assert.DoesNotContain("StartButton", output);
    }

    [Fact]
    public void TheGameChatLoadsWhenTheMatchOpensAndSendsALine()
    {
        SignIn("max@example.org");
        var friend = OtherDevice("nia@example.org");
        var id = Invite(friend, "nia", "max");
        Accept(id);
        // The friend's chat line is sent before the match is opened, so opening the match must
        // load it.
        Server.Invoke(friend, "ddNetGameIXSHub", "ChatInGame", new[] { JToken.FromObject(new ChatInGameSignal { GameId = id, Message = "Good luck!" }) });
        Open(id);
        StartTests.Type("click ChatButton", "wait 1", "type ChatInput \"Thanks, you too\"", "click SendButton");
        // The chat panel shows both lines with their senders, and the server keeps them in the
        // order sent.
        PlatformTests.Until(() => StartTests.Type("screen").Contains("messages \"nia: Good luck! max: Thanks, you too\""));
        Assert.Equal(new[] { "Good luck!", "Thanks, you too" }, Server.FindGame(id).Chat.Select(m => m.Message));
    }

    [Fact]
    public void ARunningGameOpensAgainWhereItStoodAndCanBeSurrenderedOnline()
    {
        var game = RankedGame("hugo@example.org");
        StartTests.Type("click EndTurn", "wait 3", "click MenuButton", "wait 1", "click ToRunningGamesButton");
        Open(game.Id);
        // Reopened after the pricing turn ended, the match must show the purchasing prompt.
        Assert.Contains("promptText \"Purchasing\"", StartTests.Type("screen"));
        StartTests.Type("click MenuButton", "wait 1", "click SurrenderButton", "wait 1", "click YesButton");
        var online = Server.FindGame(game.Id);
        // Waits until the server lists the local account as surrendered; its seat must then be
        // dropped out.
        PlatformTests.Until(() => online.Surrendered.Contains(Me));
        Assert.True(online.Game.Players[Me].DroppedOut);
    }

    [Fact]
    public void AGameLeftForTheRunningGamesWhileTheAIsMovesPlayOpensAgainWithEveryMove()
    {
        var game = RankedGame("uma@example.org");
        StartTests.Type("click EndTurn");
        // Waits until messages are queued, so the AI's moves are still to be shown when the match
        // is left.
        PlatformTests.Until(() => !MessageManager.Instance.AreQueuesEmpty());
        StartTests.Type("click MenuButton", "wait 0.3", "click ToRunningGamesButton", "wait 2");
        // Leaving for the running games must clear the current game at once.
        Assert.Equal(Guid.Empty, GameHolder.Instance.CurrentGameGuid);
        Open(game.Id);
        // Describes each seat, ordered by id, by gold, score and hand size; the reopened client
        // must match the server, so the moves that arrived while away were applied.
        Func<Game, string> seats = g => string.Join(", ", g.Players.Values.OrderBy(p => p.Id).Select(p => p.Gold + " gold " + p.Score + " points " + p.AvailableTiles.Count + " tiles"));
        Assert.Equal(seats(Server.FindGame(game.Id).Game), seats(GameHolder.Instance.GetCurrentGameData().Data));
    }

    [Fact]
    public void SigningOutWhileASurrenderedGamesMovesStillPlayLeavesItWithNoErrorAndNoBadge()
    {
        RankedGame("ivo@example.org");
        // An invitation adds a second game to this account's list besides the ranked one.
        Invite(OtherDevice("jon@example.org"), "jon", "ivo");
        StartTests.Type("click EndTurn", "wait 3", "click MenuButton", "wait 1", "click SurrenderButton", "wait 1", "click YesButton");
        // Waits until the open-games badge is shown while messages from the surrendered game are
        // still queued.
        PlatformTests.Until(() => IXSOnlinePlayManager.Instance.OpenGamesText.gameObject.activeSelf && !MessageManager.Instance.AreQueuesEmpty());
        var output = StartTests.Type("click SignOutButton");
        // Appends the output of each 0.1-second wait until the queues drain and no game is
        // current; the != null test always holds and only serves to run the append.
        PlatformTests.Until(() => (output += StartTests.Type("wait 0.1")) != null && MessageManager.Instance.AreQueuesEmpty() && GameHolder.Instance.CurrentGameGuid == Guid.Empty);
        Assert.DoesNotContain("Exception", output);
        // After signing out the badge must be hidden.
        Assert.False(IXSOnlinePlayManager.Instance.OpenGamesText.gameObject.activeSelf);
    }
}
