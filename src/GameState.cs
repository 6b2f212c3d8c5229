/// <summary>
/// Where the player is: in the menus, in a game, skipping its animations, while the scoring is
/// calculated, or after its end.
/// </summary>
public enum GameState
{
    InMenu,
    InGame,
    Skip,
    Calculation,
    GameEnded
}
