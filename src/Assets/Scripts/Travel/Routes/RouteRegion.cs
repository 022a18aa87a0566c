/*
 * Serializable terrain mesh for one region. It is stored as parallel arrays: vertex x, vertex y
 * and a per-vertex alpha flag share indices, and triangles holds indices into them.
 */
using csDelaunay;
using JsonFx.Json;
using UnityEngine;

namespace NowhereProphet.Travel
{
    public class RouteRegion
    {
        public TerrainType terrain;

        public float[] verticesX;
        public float[] verticesY;
        public bool[] vertexAlphas;
        public int[] triangles;

        public RouteRegion() { }
    }
}
