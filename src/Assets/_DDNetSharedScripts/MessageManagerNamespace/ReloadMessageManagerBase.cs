namespace Assets._DDNetSharedScripts.MessageManagerNamespace
{
    /// <summary>
    /// Replays a game's recorded messages, one at a time in their recorded order, onto Game without
    /// showing anything; used to rebuild a game from its turn steps.
    /// </summary>
    public abstract class ReloadMessageManagerBase<TGame>
    {
        public TGame Game { get; set; }

        public abstract void HandleMessage(object concreteStreamMessage);
    }
}
