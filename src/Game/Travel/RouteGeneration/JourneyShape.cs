/*
 * Serializable asset describing a journey as a graph. Edges connect nodes by their positions in
 * the nodes array, read here with incomingId as the source and outgoingId as the target. Edges
 * also carry the route definition that generation consumes: journey data, a difficulty range,
 * exploration, and optional faction and terrain overrides. Ids are array positions, so reordering
 * either array changes what every id refers to.
 */
using System.Collections.Generic;
using NowhereProphet;
using NowhereProphet.Travel;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
    [System.Serializable]
    public class JourneyShape: ScriptableObject
    {
        public Edge[] edges;
        public Node[] nodes;

        public JourneyShape.Edge[] GetOutgoingEdges(int id)
        {
            List<JourneyShape.Edge> list = new List<JourneyShape.Edge>();
            // A null edges array yields an empty result instead of an error.
            if (edges != null)
            {
                for (int i = 0; i < edges.Length; i++)
                {
                    if (edges[i].incomingId == id)
                    {
                        list.Add(edges[i]);
                    }
                }
            }
            return list.ToArray();
        }

        public int[] GetOutgoingEdgeIndices(int id)
        {
            List<int> list = new List<int>();
            // Same scan order and test as GetOutgoingEdges, so position j in both results refers
            // to the same edge.
            for (int i = 0; i < this.edges.Length; i++)
            {
                if (this.edges[i].incomingId == id)
                {
                    list.Add(i);
                }
            }
            return list.ToArray();
        }

        public JourneyShape.Node GetNode(int id)
        {
            // Out-of-range ids log a warning and return null.
            if (id >= 0 && id < nodes.Length)
            {
                return this.nodes[id];
            }
            Debug.LogWarning("No Node with id " + id + " found.");
            return null;
        }

        private JourneyShape.Edge GetEdgeById(int id)
        {
            if (id >= 0 && id < edges.Length)
            {
                return this.edges[id];
            }
            Debug.LogWarning("Can not find Edge with id " + id + "!");
            return null;
        }

        public int GetId(JourneyShape.Edge edge)
        {
            for (int i = 0; i < this.edges.Length; i++)
            {
                // Compares references, so only the same Edge instance matches; returns -1 when the
                // instance is not in the array.
                if (this.edges[i] == edge)
                {
                    return i;
                }
            }
            Debug.LogWarning("Can not find id for edge!");
            return -1;
        }

        public int GetId(JourneyShape.Node node)
        {
            for (int i = 0; i < this.nodes.Length; i++)
            {
                if (this.nodes[i] == node)
                {
                    return i;
                }
            }
            Debug.LogWarning("Can not find id for node!");
            return -1;
        }

        [System.Serializable]
        public class Edge
        {
            public int incomingId;
            
            public int outgoingId;

            [Header("Visuals")]
            public Vector2 factionImg;
            public Rect sectorGfx;
            public Vector2[] roadPoints;

            [Header("Definition")]
            public JourneyData data;
            public int difficulty;
            public int difficultyEnd;
            /// <summary>
            /// Edges count as explored unless the asset clears this flag.
            /// </summary>
            public bool isExplored = true;
            public bool overrideFaction;
            public Faction faction;
            public bool overrideTerrain;
            public TerrainType terrain;
            public float terrainAmount;
        }

        [System.Serializable]
        public class Node
        {
            [Header("Visuals")]
            public Vector2 pos;
            
            [Header("Definition")]
            public NodeType nodeType;
            public LocationData location;

            public enum NodeType
            {
                Fixed = 0,
                /// <summary>
                /// An alias with the same value as Fixed, so both names compare equal.
                /// </summary>
                FixedLocation = Fixed,
                Milestone = 1,
                Stronghold = 2,
            }
        }
    }
}
