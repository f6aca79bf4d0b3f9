/// <summary>
/// Six bubble colors, valued 0 through 5 in declared order, Blue first.
/// </summary>
public enum BubbleColorTypes
{
    Blue,
    Purple,
    Red,
    Orange,
    Yellow,
    Green
}
