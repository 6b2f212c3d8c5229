using ddNet.Logic.IXS.Model;

/// <summary>
/// The matchmaking choice the top bar's matchmaker button opens: its panel enters, and with
/// joinQueue set the ranked queue is joined at once.
/// </summary>
public class MatchmakingSelectManager : zfMonoBehaviourSingleton<MatchmakingSelectManager>
{
    public void Init(bool joinQueue)
    {
        GetComponent<zfUGUITweener>().StartTransition("Enter");
        if (joinQueue)
            zfMonoBehaviourSingleton<MatchMakingManagerBase<Game, Player, Statistics>>.Instance.JoinQueueClicked();
    }
}
