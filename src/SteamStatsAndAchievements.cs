/// <summary>
/// Singleton component that declares no members beyond what its base supplies.
/// </summary>
public class SteamStatsAndAchievements : zfMonoBehaviourSingleton<SteamStatsAndAchievements>
{

}
