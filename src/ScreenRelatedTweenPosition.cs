/// <summary>
/// How a saved pose relates to the screen: Custom keeps it as saved, Zero stretches it over its
/// parent at the origin.
/// </summary>
public enum ScreenRelatedTweenPosition
{
    Custom,
    Zero
}
