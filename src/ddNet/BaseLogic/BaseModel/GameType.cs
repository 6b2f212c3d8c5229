/*
 * Kinds of game as numbered values. The numbers are given explicitly, so reordering members does
 * not change any value.
 */
namespace ddNet.BaseLogic.BaseModel
{
    public enum GameType
    {
        Local = 0,
        Tutorial = 1,
        Debug = 2,
        Automatch = 3,
        OnlineInvite = 4,
        OnlineClosed = 5,
        Ranked = 6,
        EloMatch = 7,
        Challenge = 8,
        MultiplayerMatch = 9,
        MultiplayerDuestMatch = 10,
        SIMPLE_AI = 11,
        ddNetVsIXS = 12,
        BetaSessionGame = 13,
        BetaStartSessionGame = 14
    }
}
