/// <summary>
/// The pointer directions that start dragging a card; other directions scroll its list.
/// </summary>
public enum DragTriggerDir
{
    None,
    Horizontal,
    Vertical,
    Both
}
