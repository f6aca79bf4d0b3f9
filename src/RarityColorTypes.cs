/// <summary>
/// Three rarity color slots, Common 0, Rare 1, Epic 2, the same order as DWTD4.Rarity.
/// </summary>
public enum RarityColorTypes
{
    Common,
    Rare,
    Epic
}
