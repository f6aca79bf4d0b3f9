/// <summary>
/// Seven haptic feedback kinds, from Selection at 0 to HeavyImpact at 6.
/// </summary>
public enum HapticTypes
{
    Selection,
    Success,
    Warning,
    Failure,
    LightImpact,
    MediumImpact,
    HeavyImpact
}
