namespace ddNet.BaseLogic
{
    /// <summary>
    /// Whether the computer plays every local seat, as the AI holder was set up.
    /// </summary>
    public static class AlwaysAIBridge
    {
        public static bool AlwaysAI;
    }
}
