/*
 * Provides helpers that pick among the three difficult terrain kinds (mountains, desert and
 * swamp). They return either one random kind, or several through GetRandomPicks, optionally using
 * a caller-supplied System.Random.
 */
using NowhereProphet.Save;
using System;
using UnityEngine;

namespace NowhereProphet.Travel
{
    static class TerrainTypeMethods
    {
        public static TerrainType[] GetDifficultTerrainList()
        {
            // A new array is built on every call, so callers may modify the result without
            // affecting later calls.
            return new TerrainType[3] { TerrainType.Mountains, TerrainType.Desert, TerrainType.Swamp };
        }

        public static TerrainType GetRandomDifficultTerrain()
        {
            return GetDifficultTerrainList().GetRandom();
        }

        public static TerrainType[] GetRandomDifficultTerrain(int numPicks)
        {
            return GetDifficultTerrainList().GetRandomPicks(numPicks);
        }

        public static TerrainType[] GetRandomDifficultTerrain(int numPicks, System.Random rnd)
        {
            return GetDifficultTerrainList().GetRandomPicks(numPicks, rnd);
        }
    }
}
