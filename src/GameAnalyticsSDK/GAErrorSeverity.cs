/*
 * Six severity levels; Undefined is 0, so default(GAErrorSeverity) is Undefined.
 */
namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }
}
