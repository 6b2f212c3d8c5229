/*
 * Plays a ranked online game to a surrender and checks the rating change, the end screen and the
 * rate prompt. The game is looked up on Scene.Server and driven through StartTests.Type scripts.
 * PlatformTests.Until runs frames until the game is scored and the screen shows the new rating.
 * Mine re-reads this identity's rating result at each use.
 */
using System.Linq;
using Assets.__ddNetVNext.Identity.IdentityManager;
using ddNet.BaseLogic.Mechanics.ELO_Rating;
using Xunit;

public class EloTests
{
    [Fact]
    public void ASurrenderedRankedGameShowsTheRatingsOnTheEndScreenAndTheRateUsPromptOpens()
    {
        var online = Scene.Server.FindGame(OnlineTests.RankedGame("elo@example.org").Id);
        StartTests.Type("click MenuButton", "wait 1", "click SurrenderButton", "wait 1", "click YesButton");
        // The AI plays the surrendered seat on; frames run until the game has ended and its ratings show.
        var screen = "";
        // The assignment inside the condition keeps the dump that passed, so the later checks read
        // that same screen.
        PlatformTests.Until(() => online.Scored && (screen = StartTests.Type("screen")).Contains("NewELO \"" + Mine(online).RankingPoints + "\""));
        Assert.Equal(1000, Mine(online).RankingPointsOld);
        Assert.True(Mine(online).RankingPoints < 1000);
        Assert.Contains("OldELO \"1000\"", screen);
        Assert.Contains("NewELO \"" + Mine(online).RankingPoints + "\"", screen);
        Assert.Contains("Rank" + Mine(online).RankName.Substring(4), screen);
        // The end screen shows the game as the AI played it on: its scores, the other seat the winner.
        var me = online.Game.Players[ddNetIdentityManagervNext.Instance.ddNetId];
        var other = online.Game.Players.Values.Single(p => p != me);
        Assert.Equal(other.Id, online.Game.MetaGameInfos.WinnerId);
        Assert.Contains("titleText \"" + me.Name + " surrendered.\"", screen);
        Assert.Contains("TotalScore \"" + me.Score + "\"", screen);
        Assert.Contains("TotalScore \"" + other.Score + "\"", screen);
        var prompts = UniRate.Instance.PromptsShown;
        StartTests.Type("click RateButton");
        // The Rate button must open the prompt exactly once.
        Assert.Equal(prompts + 1, UniRate.Instance.PromptsShown);
        var menu = StartTests.Type("click EndGameScreen/EndButton", "wait 4", "screen");
        Assert.Contains("PlayButton \"Play\"", menu);
        Assert.DoesNotContain("EndGameScreen", menu);
    }

    /// <summary>
    /// Single fails the test unless exactly one result carries this device's identity.
    /// </summary>
    private static ELOMatchResult Mine(Server.OnlineGame online)
    {
        return online.Game.NetworkGameInfos.EloMatchResults.Single(r => r.AccountId == ddNetIdentityManagervNext.Instance.ddNetId);
    }
}
