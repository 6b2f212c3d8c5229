using ddNet.BaseLogic.AI;
using Assets.Scripts;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Bridges;
using Assets.Scripts.Commands;
using ddNet.Logic.Base.ddNetMessaging;
using ddNet.Logic.IXS.Model;
using Promises;

/// <summary>
/// Opens a held game on the match screen: rebuilt unseen up to its last turn step, whose moves are
/// then shown as they arrive live.
/// </summary>
public class DisplayReloadGameV2Command : DisplayReloadGameV2CommandBase<Game, Player, Statistics>
{
    public DisplayReloadGameV2Command(Game game, bool isLocal) : base(game, isLocal)
    {
        ReloadMessageManager = new ReloadMessageManager(false);
    }

    protected override void HandleReloadMessageManagerMessage(ddNetMessageBase action)
    {
        ReloadMessageManager.HandleMessage(action);
    }

    protected override Game CreateGameFromAddtionalData(Game held)
    {
        return game = DisplayReloadGameCommand.Rebuild(held, isLocal);
    }

    protected override void StartGame(Game started)
    {
        GameControllerBridge.StartGame(started, zfMonoBehaviourSingleton<MessageManager>.Instance);
    }

    protected override void AdditonalSetup()
    {
        DisplayReloadGameCommand.LeaveMenu();
    }

    /// <summary>
    /// The loading screen leaves and the match screen comes in, as when a game starts.
    /// </summary>
    protected override Promise AdditionalStartGameAnimations()
    {
        var def = new Deferred();
        zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance.Play("PlayStart", def.Resolve);
        return def.Promise();
    }

    protected override void InitAI(int index)
    {
        zfMonoBehaviourSingleton<AIHolderBase<IAIObject<ddNet.Logic.IXS.AI.IIXSAI, Game>, ddNet.Logic.IXS.AI.IIXSAI, Game>>._.InitAI(index, game, true);
    }

    protected override void DisplayReloadedGame()
    {
        DisplayReloadGameCommand.Unlock(game);
    }

    protected override void DisplayEndGame()
    {
        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.DisplayEndGame();
    }
}
