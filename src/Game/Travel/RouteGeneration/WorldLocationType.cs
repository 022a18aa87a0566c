/*
 * Exposes LocationType.Event as the compile-time constant EventLocation.
 */
namespace NowhereProphet.Travel.RouteGeneration
{
    public static class WorldLocationType
    {
        public const LocationType EventLocation = LocationType.Event;
    }
}
