/*
 * Serializable settings for a route trigger. A new instance starts at level 1 on a medium-quality
 * savannah route that rewards food.
 */
using NowhereProphet.Travel;

namespace NowhereProphet
{
    [System.Serializable]
    public class RouteTriggerData
    {
        public int level = 1;
        public int routeNum;
        public TerrainType terrainType = TerrainType.Savannah;
        public RewardType rewardType = RewardType.Food;
        public RouteQuality quality = RouteQuality.Medium;
        public Faction faction;
        public bool isFortified;

        public RouteTriggerData() { }
    }
}
