/*
 * Resource flow direction: Undefined 0 as the default, Source 1, Sink 2.
 */
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }
}
