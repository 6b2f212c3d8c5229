/*
 * End-to-end tests that drive the running client through StartTests.Type command scripts (click,
 * type, wait, screen, push, menu) and check what shows on screen against the state of
 * Scene.Server, which the tests read and change directly. SignIn registers a brand-new account and
 * waits until the client is online. Until is the shared polling loop: it advances frames and
 * sleeps real time so hub and HTTP replies can arrive. OnlineGame builds on both: it briefly sets
 * the server's AI fill delay to zero, joins the queue, waits for the game to open and then leaves
 * it to the main menu. The tests cover achievements, DLC purchase and restore, analytics events,
 * notification taps, password reset, the merge key popups, the developer tools and the road
 * tester.
 */
using System;
using System.Linq;
using Assets.__ddNetVNext.Identity.IdentityManager;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using ddNet.BaseLogic.ddNetMessaging.Signals.Matchmaking;
using ddNet.Logic.IXS.Model;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class PlatformTests
{
    /// <summary>Registers a new account through the overlay's connect button and the sign-in panel.</summary>
    private static string SignIn()
    {
        // The "N" format gives 32 hex digits with no hyphens, so every call uses an address the
        // server has never seen, and tests never share an account.
        var email = Guid.NewGuid().ToString("N") + "@players.example";
        StartTests.Load();
        // The commands run strictly in order, and the waits let each panel appear before it is
        // clicked. RegisterButton creates the account rather than logging in, which works only
        // because the address is new.
        StartTests.Type("wait 4", "click Intro", "wait 2", "click connect", "wait 1", "type Email " + email, "type Password secret1", "click RegisterButton");
        // The address is returned so callers can sign in with it again or match it against the
        // server's mails.
        Until(() => SRManager.Instance.IsOnline);
        return email;
    }

    /// <summary>Runs frames until the condition holds, giving the hub and HTTP replies real time to come (at most three minutes).</summary>
    public static void Until(Func<bool> done)
    {
        // Each pass tests done before the deadline, so a condition that is already true costs no
        // frames. Otherwise the pass advances 0.1 s of game time and then sleeps 10 ms of real
        // time so background replies can land. The loop ends when the condition holds or after 180
        // s.
        for (var end = DateTime.UtcNow.AddSeconds(180); !done() && DateTime.UtcNow < end; System.Threading.Thread.Sleep(10))
            StartTests.Type("wait 0.1");
        // The condition is checked once more, so a timeout fails the test here, at the wait that
        // stalled, and not at some later assertion.
        Assert.True(done());
    }

    /// <summary>
    /// Read fresh on every use, so after SignIn it gives the id of the account that was just
    /// registered.
    /// </summary>
    private static Guid Me
    {
        get { return ddNetIdentityManagervNext.Instance.ddNetId; }
    }

    /// <summary>An online game against the computer, found by matchmaking, opened by the client and left to the main menu; its id.</summary>
    private static Guid OnlineGame()
    {
        // The old delay is saved so the finally block can restore it even if the wait below times
        // out, which keeps other tests from inheriting a zero delay.
        var delay = Scene.Server.AIFillDelay;
        Scene.Server.AIFillDelay = TimeSpan.Zero;
        // One game is requested. With the delay at zero, the server can fill the second seat with
        // the AI at once instead of waiting for a human.
        MessageManager.GameHub.JoinQueue(new JoinQueueSignal { GameRequestCount = 1 });
        var id = Guid.Empty;
        try
        {
            // Each poll asks the server for this account's games. The callback stores the first
            // game's id, which stays Guid.Empty while the list is empty. The condition needs both
            // a non-null result from Done and a non-empty id, so polling goes on until a game is
            // listed.
            Until(() => MessageManager.GameHub.MyGames(new EmptySignal()).Done(reply => id = reply.Games.Select(g => g.Id).FirstOrDefault()) != null && id != Guid.Empty);
        }
        finally
        {
            Scene.Server.AIFillDelay = delay;
        }
        // The client's own match handler holds and opens the game; once it shows, the player leaves it.
        Until(() => GameHolder.Instance.CurrentGameGuid == id && StartTests.Type("screen").Contains("MenuButton"));
        StartTests.Type("click MenuButton", "wait 1", "click ToMainMenuButton");
        // The helper returns only once no game is current and the main menu's Play button shows,
        // so callers start from the menu.
        Until(() => GameHolder.Instance.CurrentGameGuid == Guid.Empty && StartTests.Type("screen").Contains("PlayButton"));
        return id;
    }

    [Fact]
    public void AnAchievementEarnedIsShownMarkedAndReportedOnceWhenTheQueueIsShown()
    {
        // A new account has no achievements, so the unlock below is its first.
        SignIn();
        // The unlock is queued on the client. Nothing is shown until AchievementTestButton shows
        // the queue.
        AchievementsManager.Instance.UnlockAchievement(Me, "Noob", false);
        var output = StartTests.Type("wait 1", "click AchievementTestButton", "screen", "wait 4");
        var notice = I2.Loc.ScriptLocalization.Get("NotificationAchievement");
        // The expected banner text is the localized notice template filled with the localized
        // achievement name, exactly as the client formats it.
        Assert.Contains("NotificationText \"" + string.Format(notice, I2.Loc.ScriptLocalization.Get("Noob")) + "\"", output);
        Assert.Contains("Noob \"Noob\"", output);
        // The platform receives the achievement's platform id, and it is the most recent one
        // reported.
        Assert.Equal("GOOGLE_PLAY_ACHIEVEMENT_ID_NOOB", PlayGamesPlatform.Instance.UnlockedAchievements.Last());
        Assert.Contains("Notification: " + string.Format(notice, "Golden Rake"), output);
        // Unlocking the same name again must queue nothing: the second showing of the queue prints
        // no notification at all.
        AchievementsManager.Instance.UnlockAchievement(Me, "Noob", false);
        Assert.DoesNotContain("Notification", StartTests.Type("wait 1", "click AchievementTestButton", "wait 4"));
    }

    [Fact]
    public void AnOnlineGameLostReportsNoobWhichIsShownOnTheWayToTheMenu()
    {
        // A ranked game is opened for a fresh address. The returned game object is the client's
        // copy, whose end flag is polled below.
        var game = OnlineTests.RankedGame(Guid.NewGuid().ToString("N") + "@players.example");
        // The player surrenders; the AI plays the seat on to the game's end, which the player has lost.
        StartTests.Type("click MenuButton", "wait 1", "click SurrenderButton", "wait 1", "click YesButton");
        // Waiting for the message queues to drain as well as the end flag makes sure the game's
        // last replies have been handled before the player leaves.
        Until(() => game.MetaGameInfos.GameEnded && MessageManager.Instance.AreQueuesEmpty());
        // The six-second wait covers the trip to the main menu, on which the queued achievement
        // notification is shown.
        var output = StartTests.Type("click MenuButton", "wait 1", "click ToMainMenuButton", "wait 6", "screen");
        Assert.Contains("Notification: " + string.Format(I2.Loc.ScriptLocalization.Get("NotificationAchievement"), I2.Loc.ScriptLocalization.Get("Noob")), output);
        Assert.Contains("Noob \"Noob\"", output);
        Assert.Contains("GOOGLE_PLAY_ACHIEVEMENT_ID_NOOB", PlayGamesPlatform.Instance.UnlockedAchievements);
        // The server records achievements per game key, here "ixs", and then by name. Until is
        // used because the report reaches the server after the client shows the notification.
        Until(() => Scene.Server.FindAccount(Me).Achievements.TryGetValue("ixs", out var names) && names.ContainsKey("Noob"));
    }

    [Fact]
    public void AnAchievementTheServerListsAsUnlockedIsNotQueuedAgain()
    {
        SignIn();
        // The server marks the achievement unlocked first, so the client's unlock that follows
        // meets a name the server already lists.
        Scene.Server.UnlockAchievement(Me, "ixs", "Landlord");
        AchievementsManager.Instance.UnlockAchievement(Me, "Landlord", false);
        // The platform's report count is taken before the queue is shown, so the last assertion
        // proves that no report was added.
        var reported = PlayGamesPlatform.Instance.UnlockedAchievements.Count;
        Assert.DoesNotContain("Landlord", StartTests.Type("wait 1", "click AchievementTestButton", "wait 1"));
        Assert.Equal(reported, PlayGamesPlatform.Instance.UnlockedAchievements.Count);
    }

    [Fact]
    public void ADlcIsListedAndActivatesOnlyOncePaid()
    {
        SignIn();
        var dlc = UnityEngine.Object.FindObjectOfType<IXSDLC>();
        // Before payment, the shop lists the product as on sale and shows nothing as owned.
        Assert.Contains("ShopList \"On sale: ixs_dlc_1 / owned: \"", StartTests.Type("click ShopButton", "wait 1", "screen"));
        var output = StartTests.Type("click BuyButton", "wait 1", "click RestoreButton", "wait 1");
        // While the store has the product unpaid, both buying and restoring end in a decline, and
        // the DLC stays inactive.
        Assert.Contains("Payment declined", output);
        Assert.False(dlc.Active);
        // The paid flag lives in the store and outlasts this test, so it is cleared in finally
        // even if the purchase script throws.
        Store.AppStore.SetPaid(Scene.DlcProduct);
        try
        {
            output = StartTests.Type("click BuyButton", "wait 1", "screen");
        }
        finally
        {
            Store.AppStore.SetPaid(Scene.DlcProduct, false);
        }
        // The DLC is active and listed as owned only after the paid purchase.
        Assert.True(dlc.Active);
        Assert.Contains("owned: ixs_dlc_1", output);
    }

    [Fact]
    public void APaidDlcIsRestoredOnAnotherAccount()
    {
        // The account is new and has never bought anything, so only the store's paid flag can make
        // the restore succeed.
        SignIn();
        Store.AppStore.SetPaid(Scene.DlcProduct);
        try
        {
            StartTests.Type("click RestoreButton", "wait 1");
        }
        finally
        {
            Store.AppStore.SetPaid(Scene.DlcProduct, false);
        }
        // The restore alone must activate the DLC, with no purchase made on this account.
        Assert.True(UnityEngine.Object.FindObjectOfType<IXSDLC>().Active);
    }

    [Fact]
    public void BootMatchStartResumeAndMatchStopAreSentAsEvents()
    {
        MatchTests.StartAIGame("Easy AI", "Medium AI");
        // The focus off and on pair makes the client send a second APP_BOOT event, which is
        // expected as the third event below, marked as a resume.
        StartTests.Type("wait 10", "focus off", "focus on", "click MenuButton", "wait 1", "click ToMainMenuButton", "wait 3");
        // Filtering on this boot's session id keeps out events left on the server by earlier
        // tests.
        var session = Assets._DDNetSharedScripts.Amplitude.AmplitudeManager.Instance.app_boot_session_id;
        Until(() => Scene.Server.AnalyticsEvents.Count(e => e.Contains(session)) >= 4);
        var events = Scene.Server.AnalyticsEvents.Where(e => e.Contains(session)).ToList();
        // The regex takes the word after "event_type", so the order of the four events is checked.
        // Any extra events from this session that come later are seen by the Count wait but not by
        // this comparison.
        Assert.Equal(new[] { "APP_BOOT", "MATCH_START", "APP_BOOT", "MATCH_STOP" },
            events.Select(e => System.Text.RegularExpressions.Regex.Match(e, "\"event_type\":\"(\\w+)\"").Groups[1].Value));
        // The match start of a local game of two AIs carries mode Local, no map and no activated
        // DLC.
        Assert.Contains("\"mode\":\"Local\",\"map_id\":\"not_applicable\",\"activated_dlc\":\"null\"", events[1]);
        Assert.Contains("\"launch_method\":\"create\"", events[1]);
        Assert.Contains("\"player_count_human\":\"0\",\"player_count_ai\":\"2\"", events[1]);
        Assert.Contains("resume", events[2]);
        Assert.Contains("\"end_reason\":", events[3]);
        // The client event time has the form of four digits for the year and then two-digit month,
        // day, hours, minutes and seconds.
        Assert.Matches("\"client_event_time\":\"\\d{4}-\\d{2}-\\d{2} \\d{2}:\\d{2}:\\d{2}", events[0]);
    }

    [Fact]
    public void ATappedNotificationSkipsTheIntroOrOpensItsGame()
    {
        StartTests.Load();
        // A push with no game id, sent before any sign-in, skips the intro and lands on the main
        // menu's Play button.
        Assert.Contains("PlayButton \"Play\"", StartTests.Type("wait 1", "push", "wait 3", "screen"));
        SignIn();
        var game = OnlineGame();
        // A push that carries the id of a game the account sits in opens that game.
        StartTests.Type("push " + game);
        Until(() => GameHolder.Instance.CurrentGameGuid == game);
        // A notification of a game this account has no seat in opens nothing, and the match's moves still go out.
        StartTests.Type("push " + Guid.NewGuid());
        // The player can only act once pending messages are sent and the turn controller allows
        // interaction, so EndTurn is not lost.
        Until(() => MessageManager.Instance.AreQueuesEmpty() && TurnOrderController.Instance.InteractionAllowed);
        StartTests.Type("click EndTurn");
        // Proof that the match still works after the unknown push: the server's game holds an
        // end-turn message from this account.
        Until(() => Scene.Server.FindGame(game).Game.TurnSteps.SelectMany(s => s.Actions).Any(m => m is ddNet.Logic.IXS.Messages.Messages.NotifyEndTurnMessage end && end.PlayerId == Me));
    }

    [Fact]
    public void APasswordIsResetWithTheMailedCodeAndAWrongCodeIsRefused()
    {
        var email = SignIn();
        // The part of the address before the '@' goes into the first field. The domain
        // "players.example" is typed in two parts, "players" and "example".
        var name = email.Split('@')[0];
        // ForceClose and the "Clear PlayerPrefs" menu item make the client forget the stored
        // login, so connect opens the sign-in panel, which offers the forgotten-password flow.
        StartTests.Type("click ForceClose", "menu ddNetIdentityManagervNext \"Clear PlayerPrefs\"", "click connect", "wait 1", "click ForgotPasswordButton", "wait 1",
            "type EmailTextField1 " + name, "type EmailTextField2 players", "type EmailTextField3 example", "click RequestCodeButton");
        Until(() => Scene.Server.Mails.Any(m => m.StartsWith(email)));
        // The code is taken as the last space-separated word of the newest mail. The wait above
        // only ensures that a mail to this address exists.
        var code = Scene.Server.Mails.Last().Split(' ').Last();
        var refused = StartTests.Type("type CodeTextField 0", "type PasswordTextField newsecret", "type RepeatTextField newsecret", "click ResetButton");
        // The code "0" is refused with a message, and the form stays open for another try.
        Until(() => StartTests.Type("screen").Contains("MessageText \"The code is wrong.\""));
        // The loading blocker's button dismisses the refusal message before the real code is
        // typed.
        StartTests.Type("click LoadingBlockerManager/Button", "wait 1", "type CodeTextField " + code, "click ResetButton");
        Until(() => StartTests.Type("screen").Contains("Title \"Sign in\""));
        // Success returns to the sign-in panel with no message left over from the refused attempt.
        Assert.DoesNotContain("MessageText", StartTests.Type("screen"));
        StartTests.Type("type Email " + email, "type Password newsecret", "click LoginButton");
        // Logging in with the new password proves the reset took effect.
        Until(() => SRManager.Instance.IsOnline);
    }

    [Fact]
    public void TheMergeKeyIsShownAndThePopupsOpenCleared()
    {
        var email = SignIn();
        StartTests.Type("click MergeKeyButton");
        // The merge key message names the account by its address, followed by the key.
        Until(() => StartTests.Type("screen").Contains("MessageText \"AccountId: " + email + " / Key: "));
        // Each popup is filled in, closed or cancelled, and then opened again. The screen taken at
        // the end shows the state after reopening.
        var output = StartTests.Type("click ChooseLoginButton", "type Login ann", "click PopupChooseALogin/CloseButton", "click ChooseLoginButton",
            "click SignInPopupButton", "type PopupWelcome/Email nothing", "click Newsletter", "click ConfirmButton", "click CancelButton", "click SignInPopupButton", "screen");
        // Reopened popups start cleared: the login and e-mail fields are empty, the newsletter
        // toggle is back on, and the rejected address leaves no validation message.
        Assert.Contains("Login []", output);
        Assert.Contains("Email []", output);
        Assert.Contains("Newsletter \"Newsletter\" (on)", output);
        Assert.DoesNotContain("Enter a valid e-mail address", output);
    }

    [Fact]
    public void TheDeveloperToolsShowTheConnectionAndBuildAndDownloadAGame()
    {
        SignIn();
        var report = StartTests.Type("click \"Report Bug\"", "wait 1", "screen");
        // The bug report shows the live connection id together with the version and build strings
        // checked here.
        Assert.Contains("Info \"Connection: " + SRManager.Instance.ConnectionId + " Version: 1.0.0 Build: debug\"", report);
        var game = OnlineGame();
        StartTests.Type("menu GameDownloader DownloadGame GameId=" + game);
        // The downloader stores the game in GameHolder as a Debug game. The wait covers the
        // download finishing after the menu command returns.
        Until(() => GameHolder.Instance.Games.ContainsKey(game) && GameHolder.Instance.Games[game].Data.MetaGameInfos.GameType == ddNet.BaseLogic.BaseModel.GameType.Debug);
    }

    [Fact]
    public void TheRoadTesterFindsATilesRoadToTheCastleAgain()
    {
        MatchTests.StartAIGame("Easy AI", "Medium AI");
        // Twenty seconds of AI play are needed for some non-start tile to be connected to a
        // castle.
        StartTests.Type("wait 20");
        var game = GameHolder.Instance.GetCurrentGameData().Data;
        var tile = game.LandscapeTiles.First(t => t.ConnectedToCastle && !t.IsStartTile);
        // The seat is found by the board cell at Y * BoardSize + X, the row-major index, that
        // holds this tile's id.
        var seat = game.PlayerOrder.FindIndex(id => game.Players[id].Tiles[tile.Coordinate.Y * Player.BoardSize + tile.Coordinate.X] == tile.Id);
        // The flag is cleared so that the assertion below can only pass if the tester recomputes
        // it.
        tile.ConnectedToCastle = false;
        // TileID is the tile's index in LandscapeTiles, not its Id. PlayerIndex is the seat's
        // position in PlayerOrder.
        Assert.Contains("Is Connected", StartTests.Type("menu TileRoadTester TestItem TileID=" + game.LandscapeTiles.IndexOf(tile) + " PlayerIndex=" + seat));
        Assert.True(tile.ConnectedToCastle);
    }
}
