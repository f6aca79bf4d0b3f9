/// <summary>
/// Three foot surface kinds; Generic is 0 and so the default, then Wood, Metal.
/// </summary>
public enum FootSurfaceTypes
{
    Generic,
    Wood,
    Metal
}
