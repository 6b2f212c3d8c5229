namespace Assets.Scripts.Shared
{
    /// <summary>
    /// The top UI layer that a dragged card is moved into, so that it is drawn above the lists.
    /// </summary>
    public class MovementLayerManager : zfMonoBehaviourSingleton<MovementLayerManager>
    {
    }
}
