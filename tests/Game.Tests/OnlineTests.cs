using System;
using System.Linq;
using ddNet.Logic.IXS.Model;
using Xunit;
using Xunit.Abstractions;

public class OnlineTests
{
    private readonly ITestOutputHelper log;
    public OnlineTests(ITestOutputHelper log) { this.log = log; }

    /// <summary>From the main menu, registers a new account through the running games' sign-in.</summary>
    public static string SignIn(string email, string password = "secret1")
    {
        StartTests.ToMenu();
        return StartTests.Type("click RunningButton", "wait 1", "type Email " + email, "type Password " + password, "click RegisterButton", "wait 3");
    }

    [Fact]
    public void Scratch()
    {
        SignIn("anna@example.org");
        var o = StartTests.Type("click RunningGames/BackButton", "wait 1.5", "click MenuManager.PlayClicked", "wait 1.5", "click IXSMatchmakingManager.JoinQueueClicked", "wait 17");
        var data = GameHolder.Instance.GetCurrentGameData();
        log.WriteLine(string.Join(",", data.LocalPlayers) + " active " + MainGameScreenManager.Instance.ActiveLocalPlayer + " phase " + data.Data.GamePhase + " awaiting " + string.Join(",", data.Data.AwaitingInputFromPlayers) + " ai " + string.Join(",", data.AiPlayers) + " queues " + MessageManager.Instance.AreQueuesEmpty());
        foreach (var q in new[] { "displayQueue", "interactionQueue", "requestQueue" })
        {
            var queue = typeof(MessageManager).BaseType.GetField(q, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(MessageManager.Instance);
            var cmds = (System.Collections.IEnumerable)queue.GetType().GetField("commands", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(queue);
            log.WriteLine(q + ": " + queue.GetType().GetField("running", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(queue) + " " + string.Join(",", cmds.Cast<object>().Select(c => c.GetType().Name)));
        }
        var screen = StartTests.Type("screen");
        log.WriteLine(screen.Substring(screen.IndexOf("TileSlots"), 400));
        o = StartTests.Type("click EndTurn", "wait 3", "screen");
        var server = Scene.Server.FindGame(data.Data.Id).Game;
        log.WriteLine("server: phase " + server.GamePhase + " round " + server.CurrentRoundIndex + " prices " + string.Join(";", server.Players.Values.Select(p => p.Name + ":" + string.Join(",", p.TilePrices))) + " awaiting " + string.Join(",", server.AwaitingInputFromPlayers));
        log.WriteLine("client: phase " + data.Data.GamePhase + " prices " + string.Join(";", data.Data.Players.Values.Select(p => p.Name + ":" + string.Join(",", p.TilePrices))) + " awaiting " + string.Join(",", data.Data.AwaitingInputFromPlayers));
        log.WriteLine(o);
    }
}
