/// <summary>
/// Two color variant categories, GemColorTypes at 0 and RarityColorTypes at 1.
/// </summary>
public enum ColorVariantCategories 
{
    GemColorTypes,
    RarityColorTypes
}
