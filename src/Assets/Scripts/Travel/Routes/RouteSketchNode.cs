/*
 * Sketch-time data for one Voronoi site: path depth, node type, faction, and reward, reachable and
 * secret flags. Terrain defaults to Savannah. The three-argument constructor sets depth,
 * reachability and terrain and leaves the rest at defaults.
 */
using csDelaunay;
using UnityEngine;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteSketchNode
    {
        public int depth;
        public RouteNodeType type;
        public Faction faction;
        public bool isReward;
        public bool isReachable;
        public bool isSecret;
        public TerrainType terrainType = TerrainType.Savannah;

        public RouteSketchNode() {}

        public RouteSketchNode(int depth, bool isReachable, TerrainType terrainType)
        {
            this.depth = depth;
            this.isReachable = isReachable;
            this.terrainType = terrainType;
        }
    }
}
