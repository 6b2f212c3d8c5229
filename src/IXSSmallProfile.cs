/*
 * Loads rank and match statistics for the profile ID from the game hub and writes them into this
 * profile's rank images and text fields. If either request fails, a blocking message with an Ok
 * button is shown, and pressing Ok hides it.
 */
using System;
using ddNet.BaseLogic.ddNetMessaging.Signals;
using I2.Loc;

public class IXSSmallProfile : SmallProfileManager
{
    protected override void GetRank()
    {
        MessageManager.GameHub.Ranking(new GuidSignal(ID)).Done(signal =>
        {
            // The rank number is the rank name with its first four characters dropped, parsed as
            // an integer.
            var rank = Convert.ToInt32(signal.RankingInfo.MyRankName.Substring(4));

            // Exactly one image is shown when the rank is a valid index; an out-of-range rank
            // hides them all.
            for (int i = 0; i < RankImages.Length; i++)
            {
                RankImages[i].gameObject.SetActive(i == rank);
            }
        }).Fail(signal =>
        {
            const string message = "An error occured";
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(message,
                ScriptLocalization.Get("Ok"), action: () =>
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock());
        });
    }

    protected override void GetStatistics()
    {
        // The four counts are written as received, with no formatting.
        MessageManager.GameHub.Statistics(new GuidSignal(ID)).Done(signal =>
        {
            ELOText.text = signal.GameStatistics.CurrentELOScore.ToString();
            GamesWonText.text = signal.GameStatistics.WonMatches.ToString();
            GamesLostText.text = signal.GameStatistics.LostMatches.ToString();
            GamesPlayedText.text = signal.GameStatistics.PlayedMatches.ToString();
        }).Fail(reply =>
        {
            const string message = "An error occured";
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(message,
                ScriptLocalization.Get("Ok"), action: () =>
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock());
		});
    }
}
