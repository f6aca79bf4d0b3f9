/*
 * Progression states; Undefined is 0 and the default, then Start, Complete, Fail.
 */
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }
}
