/// <summary>
/// Twelve panel identifiers, from Popups at 0 through Jackpot at 11.
/// </summary>
public enum PanelID
{
    Popups,
    HUD,
    MainMenu,
    Settings,
    LevelSelect,
    PencilSelect,
    EOR,
    SketchbookSelect,
    Nav,
    Currency,
    Store,
    Jackpot
}
