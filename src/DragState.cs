/// <summary>
/// Where a pressed card is in its drag: waiting, still below the trigger distance, dragging, or
/// handed to the scroll view.
/// </summary>
public enum DragState
{
    None,
    Waiting,
    TriggerDist,
    Dragging,
    NoLongClick
}
