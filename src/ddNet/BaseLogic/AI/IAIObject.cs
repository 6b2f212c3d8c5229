namespace ddNet.BaseLogic.AI
{
    /// <summary>
    /// A computer player as the AI holder keeps it: set up for a seat, then asked for its AI.
    /// </summary>
    public interface IAIObject<TAI, TGame>
    {
        TAI AI { get; }

        void Init(int playernumber);

        void Init(int playernumber, TGame game, bool forceinit);
    }
}
