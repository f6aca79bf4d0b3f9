/// <summary>
/// Lists three channel kinds, Default, Music and Ambience, valued 0, 1 and 2.
/// </summary>
public enum AudioChannelType
{
    Default,
    Music,
    Ambience
}
