/*
 * Gender values; Undefined is 0 and so the default, then male, female.
 */
namespace GameAnalyticsSDK
{
    public enum GAGender
    {
        Undefined,
        male,
        female
    }
}
