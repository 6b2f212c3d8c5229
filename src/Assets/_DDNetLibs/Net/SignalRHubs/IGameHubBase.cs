namespace Assets._DDNetLibs.Net.SignalRHubs
{
    /// <summary>A game's server hub (GameHubBase), as shared code holds it.</summary>
    public interface IGameHubBase
    {
        string Name { get; }
    }
}
