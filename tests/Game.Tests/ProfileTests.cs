/*
 * Tests of the profile screens with two accounts. This client signs in as the first account, and
 * the second is driven without any UI by calling hub methods through Server.Invoke on its own
 * connection. The second account's statistics are set directly on its server account before its
 * profile is opened, so the shown figures can be checked exactly. WaitFor types a script and then
 * polls the screen through PlatformTests.Until until a text appears, and returns that screen.
 */
using System;
using Assets.__ddNetVNext.Identity.IdentityManager;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.Matchmaking;
using Newtonsoft.Json.Linq;
using Xunit;

public class ProfileTests
{
    private static Server.GameServer Server
    {
        get { return Scene.Server; }
    }

    /// <summary>Types the lines, then runs frames until the screen shows the text; returns the screen.</summary>
    private static string WaitFor(string text, params string[] lines)
    {
        StartTests.Type(lines);
        var screen = "";
        // The screen is stored inside the condition, so the text returned is the very screen that
        // matched, not a later one.
        PlatformTests.Until(() => (screen = StartTests.Type("screen")).Contains(text));
        return screen;
    }

    [Fact]
    public void AnOpponentsSmallProfileShowsRankAndFiguresAndFriendRequestsGoBothWays()
    {
        OnlineTests.SignIn("olga@example.org");
        var me = Server.FindAccount(ddNetIdentityManagervNext.Instance.ddNetId);
        // A second connection for the other account, on which hub calls are made as that account.
        var other = OnlineTests.OtherDevice("paul@example.org");
        var paul = Server.FindAccount("paul@example.org");
        // These figures are read by the small profile when it opens, so they are set before the
        // match is found.
        paul.Elo = 1230;
        paul.Played = 3;
        paul.Won = 2;
        paul.Lost = 1;
        // Arguments go to the hub as JSON tokens, the same form a client sends.
        Server.Invoke(other, "ddNetGameIXSHub", "JoinQueue", new[] { JToken.FromObject(new JoinQueueSignal { GameRequestCount = 1 }) });
        // This friend request waits unanswered. It is why the profile first shows accept and
        // reject buttons instead of a send button.
        Server.Invoke(other, "ddNetSocialHub", "FriendRequest", new[] { JToken.FromObject(new GuidSignal(me.Id)) });
        // The player joins the queue from the play menu and waits until the opponent's name shows
        // in the match.
        WaitFor("playerName \"paul\"", "click RunningGames/BackButton", "wait 1.5", "click MenuManager.PlayClicked", "wait 1.5", "click IXSMatchmakingManager.JoinQueueClicked");

        var screen = WaitFor("GamesPlayed \"3\"", "click paul");
        // Elo 1230 is expected to show as rank 4.
        Assert.Contains("Rank4 \"Rank 4\"", screen);
        Assert.Contains("ELO \"1230\"", screen);
        Assert.Contains("GamesWon \"2\"", screen);
        Assert.Contains("AcceptFriendButton", screen);
        Assert.DoesNotContain("FriendButton \"Send", screen);
        StartTests.Type("click RejectFriendButton", "wait 1");
        // Rejecting the request leaves the other account's friend list without this account.
        Assert.DoesNotContain(me.Id, paul.Friends);

        // Once the request is gone, reopening the profile offers to send one instead.
        screen = WaitFor("FriendButton \"Send", "click SmallProfile/CloseButton", "wait 1", "click paul");
        Assert.DoesNotContain("AcceptFriendButton", screen);
        StartTests.Type("click FriendButton", "wait 1");
        // Sending adds the other account to this account's friends at once.
        Assert.Contains(paul.Id, me.Friends);
        Server.Invoke(other, "ddNetSocialHub", "AcceptFriendRequest", new[] { JToken.FromObject(new GuidSignal(me.Id)) });
        // The friendship becomes mutual only after the other side accepts through the hub.
        Assert.Contains(me.Id, paul.Friends);
    }

    [Fact]
    public void TheProfilesStatisticsStayAfterASmallProfileWasOpened()
    {
        var game = OnlineTests.RankedGame("sami@example.org");
        // The win count is changed on the server after the game is made, so the profile must read
        // it anew when opened.
        Server.FindAccount("sami@example.org").Won = 5;
        Assert.Contains("WonMatches \"5\"", WaitFor("WonMatches \"5\"", "click MenuButton", "wait 1", "click ToMainMenuButton", "wait 3", "click ProfileButton"));
        // A tapped notification opens the game over the profile screen; a small profile is looked at there, then the menu again.
        Assert.Contains("  SmallProfile\n", WaitFor("  SmallProfile\n", "push " + game.Id, "wait 6", "click sami"));
        // The AI seat is the AI's: no account's figures, no friend request.
        var ai = WaitFor("GamesWon \"-\"", "click SmallProfile/CloseButton", "wait 1", "click \"Medium AI\"");
        // The AI seat shows "-" as its games won.
        Assert.Contains("GamesWon \"-\"", ai);
        Assert.DoesNotContain("FriendButton", ai);
        var screen = StartTests.Type("click SmallProfile/CloseButton", "wait 1", "click MenuButton", "wait 1", "click ToMainMenuButton", "wait 3", "screen");
        // The profile is read again after the small profile and the match, and it still shows the
        // count set on the server.
        Assert.Contains("WonMatches \"5\"", screen);
    }
}
