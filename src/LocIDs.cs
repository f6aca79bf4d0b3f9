/// <summary>
/// Values are explicit in places, so gaps exist; never renumber stored ids.
/// </summary>
public enum LocIDs
{
    /// <summary>
    /// None is 0, the default for an unassigned field.
    /// </summary>
    None = 0,
    /// <summary>
    /// Value 1 is skipped, so Confirm_Yes is 2.
    /// </summary>
    Confirm_Yes = 2,
    Confirm_No,
    Confirm_Ok,
    Confirm_Cancel,
    Play,
    Language,
    RateUs_Review,
    RateUs_Enjoying,
    RateUs_Later,
    RateUs_Rate,
    Current_Language_Name,
    Restore_Purchases,
    Haptics,
    Privacy_Policy,
    Terms_Of_Service,
    Credits,
    Purchase,
    Achievements,
    New,
    Free,
    Settings,
    Pencil,
    Pen,
    Rainbow,
    Failed,
    Purchase_Failed,
    Success,
    Purchase_Restore_Success,
    Purchase_Restore_Fail,
    Aqua_Pencil,
    Blue_Pen,
    Green_Highlighter,
    Grey_Pencil,
    Orange_Pencil,
    Paintbrush,
    Pink_Pen,
    Purple_Pen,
    Sunset,
    Yellow_Highlighter,
    Carrot,
    Cloud,
    Crayon,
    Fairy,
    Glitter,
    Glue,
    Gold,
    Heart,
    Honey,
    Icing,
    Rocket,
    Snowman,
    Star,
    Sword,
    Syringe,
    TNT,
    Train,
    Feather,
    Unicorn,
    UseHint,
    /// <summary>
    /// HintPrompt is 61; 62 to 135 are unused.
    /// </summary>
    HintPrompt,
    /// <summary>
    /// Restarts at 136, so Level is 137.
    /// </summary>
    LevelComplete = 136,
    Level,
    /// <summary>
    /// AdUnavailable is 140 and MustEarnCoins 143.
    /// </summary>
    AdUnavailable = 140,
    Unavailable,
    NoCoinsEarned,
    MustEarnCoins,
    /// <summary>
    /// EORStarAd is 153; Generic_Quit ends at 155.
    /// </summary>
    EORStarAd = 153,
    Popup_Quit,
    Generic_Quit,
    /// <summary>
    /// Snake is 157, so Laser is 161.
    /// </summary>
    Snake = 157,
    Piranha,
    Wizard,
    Icicle,
    Laser,
    /// <summary>
    /// Appended, so Restore_Success is 162. BLANK is None, the value a TextField is sent before
    /// any other, which leaves its label's line as it is.
    /// </summary>
    Restore_Success,
    Restore_Error,
    Restore_Sucess_desc,
    Restore_Error_Desc,
    BLANK = None
}
