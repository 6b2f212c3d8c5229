namespace Assets._DDNetSharedScripts.BaseInterfaces
{
    /// <summary>
    /// The game holder as shared code sees it, without the game's own types.
    /// </summary>
    public interface IGameHolderBase
    {
    }
}
