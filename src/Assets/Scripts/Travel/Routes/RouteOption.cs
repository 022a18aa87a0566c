/*
 * A selectable route with a difficulty range, target names, faction and difficult terrain.
 * ModifyConfig writes the route's values into a RouteMapConfig before generation.
 */
using NowhereProphet.Travel.RouteGeneration;
using System;
using UnityEngine;

namespace NowhereProphet.Travel
{
    [Serializable]
    public class RouteOption
    {
        public int mapNum;
        public int difficulty;
        public int difficultyEnd;
        public string targetLocationAssetName;
        public string targetLocationDisplayName;
        public Faction faction;
        public TerrainType difficultTerrain;
        public float amountOfTerrain = 0.2f;
        public string eventLocationDisplayName;
        public string bossOverrideName;
        public bool isExplored;

        public RouteOption() { }

        /// <summary>
        /// Changes config in place. The number of regions is Mathf.RoundToInt(amountOfTerrain ×
        /// 10), so the default 0.2 gives 2 regions and 0 gives none. Each region uses the single
        /// difficultTerrain, always applies (chance 1), expands twice and gets a random position.
        /// </summary>
        public void ModifyConfig(RouteMapConfig config, System.Random rnd)
        {
            config.difficulty = difficulty;
            config.difficultyEnd = difficultyEnd;
            config.baseFaction = faction;
            config.regions = new RouteGeneratorRegions.RegionDefinition[Mathf.RoundToInt(amountOfTerrain * 10)];
            
            // An explored route uncovers one generation further and guarantees two fewer uncovers,
            // never below 0 (6 becomes 4, 1 becomes 0). Because config is changed in place,
            // applying this twice to the same config stacks the change.
            if(isExplored)
            {
                config.uncoverPathGeneration++;
                config.guaranteedUncovers = Mathf.Max(0, config.guaranteedUncovers - 2);
            }
            for(int i = 0; i < config.regions.Length; i++)
            {
                config.regions[i] = new RouteGeneratorRegions.RegionDefinition();
                config.regions[i].chance = 1;
                config.regions[i].numExpansions = 2;
                config.regions[i].terrainTypes = new TerrainType[] { difficultTerrain };
                // Both coordinates are drawn from the caller's generator in [0, 1), independent of
                // the map size.
                config.regions[i].position = new Vector2((float)rnd.NextDouble(), (float)rnd.NextDouble());
            }
        }
    }
}
