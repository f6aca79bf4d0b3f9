/// <summary>
/// Two UI background identifiers, MainMenu at 0 and Characters at 1.
/// </summary>
public enum UIBackgroundIDs
{
    MainMenu,
    Characters
}
