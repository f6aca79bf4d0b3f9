/// <summary>
/// Cover IDs; Length is 1, the number of members declared before it.
/// </summary>
public enum ScreenCoverIDs
{
    Main,
    Length
}
