/// <summary>
/// Three overlap handling choices; None is last, valued 2, not 0.
/// </summary>
public enum overlapHandlingChoices
{
    Follow_The_Edge,
    Cut_After_Collision,
    None
}
