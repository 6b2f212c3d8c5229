/// <summary>
/// The menu's background; hidden while a game is shown.
/// </summary>
public class MenuBackroundSingleton : zfMonoBehaviourSingleton<MenuBackroundSingleton>
{
}
