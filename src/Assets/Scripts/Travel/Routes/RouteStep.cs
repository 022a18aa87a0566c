/*
 * One event on a road, placed at a step index (default event type Fluff). RouteRoad compares
 * position with its current step when travelling and with each index when printing.
 */
using NowhereProphet.GameEvents;
using UnityEngine;

namespace NowhereProphet.Travel
{
    public class RouteStep
    {
        public int position;
        public GameEventType eventType = GameEventType.Fluff;

        public RouteStep() { }

        public override string ToString()
        {
            return string.Format("[RouteStep] Position: {0}, EventType: {1}", position, eventType);
        }
    }
}
