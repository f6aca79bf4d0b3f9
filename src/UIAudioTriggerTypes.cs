/// <summary>
/// Eight UI audio trigger kinds, from In at 0 through NotSure at 7.
/// </summary>
public enum UIAudioTriggerTypes 
{
    In,
    Out,
    Tick,
    Off,
    Purchase,
    Start,
    Custom,
    NotSure
}
