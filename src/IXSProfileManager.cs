/*
 * Loads the profile's game statistics from the server and shows them on the profile screen and in
 * StatisticsManager. On failure it shows an error blocker whose Ok button hides it and calls
 * ProfileClicked.
 */
using ddNet.Logic.IXS.Model;
using ddNet.BaseLogic.ddNetMessaging.Signals;

public class IXSProfileManager : ProfileManagerBase
{
    protected override void LoadStatistics()
    {
        // StatisticsManager is cleared before the request and filled by Init only when the reply
        // succeeds.
        StatisticsManager<Statistics>.Instance.Clear();
        MessageManager.GameHub.Statistics(new GuidSignal(ID)).
            Done(
                signal =>
                {
                    // Each chained assignment writes the same value to the profile text and the
                    // matching StatisticsManager text; the friendly match counts below go only to
                    // the profile.
                    ELOText.text = StatisticsManager<Statistics>.Instance.HighestELOText.text = signal.GameStatistics.CurrentELOScore.ToString();
                    GamesWonText.text = StatisticsManager<Statistics>.Instance.WonMatchesText.text = signal.GameStatistics.WonMatches.ToString();
                    GamesLostText.text = StatisticsManager<Statistics>.Instance.LostMatchesText.text = signal.GameStatistics.LostMatches.ToString();
                    GamesPlayedText.text = StatisticsManager<Statistics>.Instance.PlayedMatchesText.text = signal.GameStatistics.PlayedMatches.ToString();

                    FriendlyGamesLostText.text = signal.GameStatistics.LostFriendlyMatches.ToString();
                    FriendlyGamesPlayedText.text = signal.GameStatistics.PlayedFriendlyMatches.ToString();
                    FriendlyGamesWonText.text = signal.GameStatistics.WonFriendlyMatches.ToString();
                    
                    // GameStatistics is cast to this game's Statistics type, which Init requires.
                    StatisticsManager<Statistics>.Instance.Init((Statistics)signal.GameStatistics);
                }).Fail(
                    (reply) =>
                    {
                        
                        string message = "An error occured";

                        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(
                            message, I2.Loc.ScriptLocalization.Get("Ok"),
                            () =>
                            {
                                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                                ProfileClicked();
                            });
                    });
    }
}
