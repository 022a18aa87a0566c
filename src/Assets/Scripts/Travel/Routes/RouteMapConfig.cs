/*
 * Serializable set of tuning values for building a route map. It covers the seed point count and
 * layout, map size and relaxations, terrain regions, start and end placement, side paths and
 * forks, content limits and how far nodes are uncovered. baseFaction, difficulty and difficultyEnd
 * are hidden from the inspector. RouteOption.ModifyConfig writes them at runtime, together with
 * regions and the uncover values. GetRandomFaction draws one faction from the values allowed by
 * the availableFactions bit mask.
 */
using Nortevik.Localization;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Travel.RouteGeneration
{
    [System.Serializable]
    public class RouteMapConfig
    {
        [HideInInspector]
        public Faction baseFaction;

        // general
        public int polygonNumber = 120;
        /// <summary>
        /// Passed as the GenerationType to RouteGeneratorVoronoi; with the default BlueNoise,
        /// polygonNumber is a target and the actual count can differ after rounding.
        /// </summary>
        public RouteGeneratorVoronoi.GenerationType generationType = RouteGeneratorVoronoi.GenerationType.BlueNoise;
        public Vector2 size = new Vector2(1500f, 1500f);
        public int relaxations = 1;

        // route options
        [Header("RouteOption Data")]
        [EnumFlags]
        public Faction availableFactions = Faction.Beast | Faction.Bandit | Faction.Hilltribe | Faction.Drone;
        public RouteNodeType[] guaranteedRewardNodes = new RouteNodeType[] { RouteNodeType.Recruiting, RouteNodeType.Teacher };

        // region
        public RouteGeneratorRegions.RegionDefinition[] regions;
        [Header("Region Config")]
        public TerrainType basicTerrain = TerrainType.Savannah;
        [Header("Milestone Config")]
        public float startNodeYPos;
        public float startNodeYNoise = 0.1f; // multiplier to place startnode according to y percentage
        public float endNodeYPos;
        public float endNodeYNoise = 0.25f; // multiplier to place endnode according to y percentage

        // pathfinding
        [Header("Path Config")]
        public int numMinSidePaths = 5;
        public float connectionSteepness = 0.6f;
        public int numCrossConnections = 4;

        // node config
        public int siteDepth = 3;
        public int numForksGen1 = 6;
        public int numForksGen2 = 5;
        public int numForksGen3 = 3;
        public int gen1ForkLength = 3;
        public int gen2ForkLength = 2;
        public int gen3ForkLength = 1;
        [Range(0, 3)]
        public float roadNoise = 1f;

        // mapped to difficulty
        [HideInInspector]
        public int difficulty;
        [HideInInspector]
        public int difficultyEnd;

        [Header("Content Config")]
        public int numCoreForts = 2;
        public int numCoreRewards = 2;
        public int contentQuadrants = 4;
        public int maxLocations = 2;
        public int maxForts = 5;
        public int maxShops = 2;
        public int maxHeals = 1;
        public int maxTeacher = 1;
        public int maxRecruiting = 1;
        public int maxFoods = 2;
        public int maxLoots = 1;
        public int maxCamps = 3;

        [Header("Uncover Config")]
        public int uncoverPathGeneration = 1;
        public int guaranteedUncovers = 6;

        /// <summary>
        /// With no generator passed, a new unseeded System.Random is created, so the pick cannot be
        /// reproduced from a map seed. A caller that needs determinism must pass its own generator.
        /// A defined value is kept when it shares at least one bit with availableFactions, so a
        /// value of 0 is never kept.
        /// </summary>
        public Faction GetRandomFaction(System.Random rnd = null)
        {
            if(rnd == null)
            {
                rnd = new System.Random();
            }

            // Casting the result of Enum.GetValues to int[] works because the runtime lets an
            // array of an int-backed enum be read as int[]; it depends on Faction's underlying
            // type being int.
            int[] arr = (int[])Enum.GetValues(typeof(Faction));
            List<Faction> allowedFactions = new List<Faction>(arr.Length);
            for(int i = 0; i < arr.Length; i++)
            {
                if ((arr[i] & (int)availableFactions) != 0)
                {
                    allowedFactions.Add((Faction)arr[i]);
                }
            }

            return allowedFactions.GetRandom(rnd);
        }
    }
}
