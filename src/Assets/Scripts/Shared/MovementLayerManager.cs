namespace Assets.Scripts.Shared
{
    /// <summary>
    /// The top layer of the match screen: dragged and flying objects are parented to its transform
    /// so they draw above everything, and its children are destroyed when the match is left.
    /// </summary>
    public class MovementLayerManager : zfMonoBehaviourSingleton<MovementLayerManager>
    {
    }
}
