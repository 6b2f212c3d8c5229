/*
 * A test of replays: a ranked game is surrendered and played out by the AI, its stored turn-step
 * count is read from the server, and the game is then replayed through the downloader menu.
 * ReplayManager's TurnStepIndex and ActionIndex together mark the playback position, which the
 * test checks to hold while paused, to move forward by one step, and to reach the server's step
 * count at the end.
 */
using Xunit;

public class ReplayTests
{
    [Fact]
    public void AFinishedGamePlaysBackPausesTakesOneStepAndGoesOnToItsEnd()
    {
        var game = OnlineTests.RankedGame("rita@example.org");
        StartTests.Type("click MenuButton", "wait 1", "click SurrenderButton", "wait 1", "click YesButton");
        // The match screen shows the AI playing the surrendered seat to the end first.
        PlatformTests.Until(() => game.MetaGameInfos.GameEnded && MessageManager.Instance.AreQueuesEmpty());
        // The server's number of turn steps is the position playback must reach at the end.
        var steps = Scene.Server.FindGame(game.Id).Game.TurnSteps.Count;
        var replay = ReplayManager.Instance;
        StartTests.Type("menu GameDownloader \"ShowReplay\" GameId=" + game.Id);
        // Playback has started and has passed its first step, so there is a position to pause at.
        PlatformTests.Until(() => replay.Playing && replay.TurnStepIndex > 0);
        var output = StartTests.Type("click ReplayPauseButton", "wait 2", "screen");
        Assert.Contains("ReplayStepButton \"Step\"", output);
        // The position is a (turn step, action) pair. Tuples compare by the first item and then by
        // the second, so a later action in the same step counts as further along.
        var paused = (replay.TurnStepIndex, replay.ActionIndex);
        StartTests.Type("wait 2");
        // Two seconds more while paused must not move the position.
        Assert.Equal(paused, (replay.TurnStepIndex, replay.ActionIndex));
        StartTests.Type("click ReplayStepButton", "wait 2");
        Assert.True((replay.TurnStepIndex, replay.ActionIndex).CompareTo(paused) > 0);
        // One step must not reach the end, or the final playback check would prove nothing.
        Assert.True(replay.TurnStepIndex < steps);
        StartTests.Type("click ReplayPlayButton");
        // Up to 120 one-second waits are allowed, and the loop stops early once playback reaches
        // the last step.
        for (int i = 0; i < 120 && replay.TurnStepIndex < steps; i++)
            StartTests.Type("wait 1");
        Assert.Equal(steps, replay.TurnStepIndex);
        // Throughout the replay, the current game is still the replayed game's id.
        Assert.Equal(game.Id, GameHolder.Instance.CurrentGameGuid);
        // The replay drops the surrendered seat out, as the server did.
        Assert.True(GameHolder.Instance.GetCurrentGameData().Data.Players[Assets.__ddNetVNext.Identity.IdentityManager.ddNetIdentityManagervNext.Instance.ddNetId].DroppedOut);
    }
}
