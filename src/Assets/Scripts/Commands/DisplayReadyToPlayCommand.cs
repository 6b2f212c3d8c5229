using Promises;

namespace Assets.Scripts.Commands
{
    /// <summary>
    /// Shows a new game: the menu's extra backgrounds go with the menu, the top bar turns to the
    /// game, and the players' intro follows at once.
    /// </summary>
    public class DisplayReadyToPlayCommand : DisplayReadyToPlayCommandBase
    {
        public DisplayReadyToPlayCommand(System.Guid gameid) : base(gameid)
        {
        }

        protected override Promise StartGameAnimation()
        {
            var def = new Deferred();
            def.Resolve();
            return def.Promise();
        }

        protected override void AdditionalSetup()
        {
            MenuManager.Instance.AdditionalBackgrounds.SetActive(false);
            TopPanelManager.Instance.ChangeState(GameState.InGame);
        }
    }
}
