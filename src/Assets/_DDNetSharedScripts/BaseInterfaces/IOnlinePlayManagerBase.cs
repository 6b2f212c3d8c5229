namespace Assets._DDNetSharedScripts.BaseInterfaces
{
    /// <summary>
    /// The running-games manager as shared code sees it, without the game's own types.
    /// </summary>
    public interface IOnlinePlayManagerBase
    {
        void SetOpenOnlineGames(int count);
    }
}
