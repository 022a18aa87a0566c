/*
 * Builds the travel map graph from a JourneyShape and answers navigation queries over it.
 * SetJourneyShape must run before anything else. It flips all Y coordinates on a coin toss, copies
 * nodes and edges, gives each milestone and stronghold node a random location from the database
 * that no fixed-location node already uses, and registers each edge as an exit of its incoming
 * node. Routes and route options are attached to edges later through AddRouteToEdge. Nodes store
 * exits as edge indices and edges store node indices for both ends, so lookups walk from an edge
 * to its outgoing node and then to that node's exit edges.
 */
using System;
using System.Collections.Generic;

using NowhereProphet.AssetPrototypes;
using Nortevik.ScriptableObjectDatabase;

namespace NowhereProphet.Travel
{
    [System.Serializable]
    public class LocationEventChance
    {
        public float chance;
        public string eventUID;
    }

    [System.Serializable]
    public class Journey
    {
        /// <summary>
        /// Indexed by node id, because SetJourneyShape gives each node the id equal to its array
        /// index.
        /// </summary>
        public Node[] nodes;
        public Edge[] edges;
        /// <summary>
        /// Parallel to edges by index; an entry stays null until AddRouteToEdge sets it.
        /// </summary>
        public Route[] routes;

        /// <summary>
        /// The parameterless constructor leaves id at 0 and exits null; only the shape constructor
        /// sets up a usable node.
        /// </summary>
        [Serializable]
        public class Node
        {
            public readonly int id;
            /// <summary>
            /// Indices into edges for every edge whose incomingId is this node, in the order the
            /// edges were added.
            /// </summary>
            public readonly List<int> exits;
            public readonly float posX;
            public readonly float posY;
            public AssetLink<LocationData> locationAsset;

            public Node()
            {
            }

            public Node(JourneyShape.Node node, int id, bool mirrorY)
            {
                this.id = id;
                this.exits = new List<int>();
                posX = node.pos.x;
                // The same mirrorY flag is applied to every node and edge coordinate, so the
                // flipped map stays consistent.
                posY = mirrorY ? -node.pos.y : node.pos.y;
            }
        }

        [Serializable]
        public class Edge
        {
            public readonly int id;
            public readonly int incomingId;
            public readonly int outgoingId;

            public float[] roadPointsX;
            public float[] roadPointsY;
            public float posFactionX;
            public float posFactionY;    
            /// <summary>
            /// Layout is position x, position y (mirrored with the rest), size x, size y; sizes are
            /// extents and are not negated.
            /// </summary>
            public float[] sectorCoords;
            public RouteOption routeOption;

            public Edge()
            {
            }

            public Edge(JourneyShape.Edge edge, int id, bool mirrorY)
            {
                this.id = id;
                this.incomingId = edge.incomingId;
                this.outgoingId = edge.outgoingId;
                posFactionX = edge.factionImg.x;
                posFactionY = mirrorY ? -edge.factionImg.y : edge.factionImg.y;
                roadPointsX = new float[edge.roadPoints.Length];
                roadPointsY = new float[edge.roadPoints.Length];
                for (int i = 0; i < edge.roadPoints.Length; i++)
                {
                    roadPointsX[i] = edge.roadPoints[i].x;
                    roadPointsY[i] = mirrorY ? -edge.roadPoints[i].y : edge.roadPoints[i].y;
                }
                sectorCoords = new float[] 
                        {edge.sectorGfx.position.x, mirrorY ? -edge.sectorGfx.position.y : edge.sectorGfx.position.y,
                            edge.sectorGfx.size.x, edge.sectorGfx.size.y};
            }
        }

        public void SetJourneyShape(JourneyShape shape, Random rnd)
        {
            // One coin toss per journey decides the vertical flip for the whole map.
            bool mirrorY = rnd.NextDouble() < 0.5;
            nodes = new Node[shape.nodes.Length];
            // These counts decide how many locations to pick, and the loop below also uses them as
            // descending indices into the picked lists.
            int numMilestoneNodes = GetNumNodesOfType(shape.nodes, JourneyShape.Node.NodeType.Milestone);
            int numStrongholdNodes = GetNumNodesOfType(shape.nodes, JourneyShape.Node.NodeType.Stronghold);
            var locDB = DatabaseFactory.Instance.GetForGame<LocationDatabase>(string.Empty);
            // Returns an empty list when there are no nodes of that type or the database is null.
            List<LocationData> milestoneLocs = GetUnusedLocations(locDB, shape.nodes, LocationType.Milestone, numMilestoneNodes, rnd);
            List<LocationData> strongholdLocs = GetUnusedLocations(locDB, shape.nodes, LocationType.Stronghold, numStrongholdNodes, rnd);
            milestoneLocs.Shuffle(rnd);
            strongholdLocs.Shuffle(rnd);
            for (int i = 0; i < shape.nodes.Length; i++)
            {
                nodes[i] = new Node(shape.nodes[i], i, mirrorY);
                if (shape.nodes[i].nodeType == JourneyShape.Node.NodeType.FixedLocation)
                {
                    nodes[i].locationAsset = new AssetLink<LocationData>(shape.nodes[i].location);
                }
                else if (shape.nodes[i].nodeType == JourneyShape.Node.NodeType.Milestone)
                {
                    // The list is consumed from its end. With 3 milestone nodes, the first gets
                    // index 2, the next 1 and the last 0, so no picked location is handed out
                    // twice.
                    numMilestoneNodes--;
                    nodes[i].locationAsset = new AssetLink<LocationData>(milestoneLocs[numMilestoneNodes]);
                }
                else if (shape.nodes[i].nodeType == JourneyShape.Node.NodeType.Stronghold)
                {
                    numStrongholdNodes--;
                    nodes[i].locationAsset = new AssetLink<LocationData>(strongholdLocs[numStrongholdNodes]);
                }
            }
            edges = new Edge[shape.edges.Length];
            routes = new Route[shape.edges.Length];
            for (int i=0; i< shape.edges.Length; i++)
            {
                edges[i] = new Edge(shape.edges[i], i, mirrorY);
                // Needs every node to exist already, which is why the node loop runs first;
                // incomingId indexes into nodes.
                AddExitToMilestone(edges[i].incomingId, i);
            }
        }

        int GetNumNodesOfType(JourneyShape.Node[] nodes, JourneyShape.Node.NodeType type)
        {
            int value = 0;
            for (int i=0; i < nodes.Length; i++)
            {
                if (nodes[i].nodeType == type)
                {
                    value++;
                }
            }
            return value;
        }

        /// <summary>
        /// Picks num random locations of the given type. Any location already placed on a
        /// FixedLocation node is removed first, so it cannot appear a second time on the map.
        /// </summary>
        List<LocationData> GetUnusedLocations(LocationDatabase locDB, JourneyShape.Node[] nodes, LocationType type, int num, Random rnd)
        {
            if (num == 0 || locDB == null)
            {
                return new List<LocationData>();
            }
            List<LocationData> allPossibleLocations = locDB.GetAllLocations(type);
            for (int i=0; i < nodes.Length; i++)
            {
                if (nodes[i].nodeType == JourneyShape.Node.NodeType.FixedLocation && allPossibleLocations.Contains(nodes[i].location))
                {
                    allPossibleLocations.Remove(nodes[i].location);
                }
            }
            return allPossibleLocations.GetRandomPicks(num, rnd);
        }

        void AddExitToMilestone(int milestoneId, int exitId)
        {
            nodes[milestoneId].exits.Add(exitId);
        }

        /// <summary>
        /// edgeId indexes both edges and routes, keeping the two arrays aligned.
        /// </summary>
        public void AddRouteToEdge(int edgeId, Route route, RouteOption option)
        {
            edges[edgeId].routeOption = option;
            routes[edgeId] = route;
        }

        public Edge[] GetOutgoingEdges(int edgeId)
        {
            return GetOutgoingEdges(edges[edgeId]);
        }

        public Edge[] GetOutgoingEdges(Edge edge)
        {
            Node node = GetOutgoingMilestone(edge);
            return GetOutgoingEdges(node);
        }

        /// <summary>
        /// Turns the node's stored exit indices into Edge objects in the same order.
        /// </summary>
        Edge[] GetOutgoingEdges(Node node)
        {
            Edge[] outgoing = new Edge[node.exits.Count];
            for (int i=0; i< node.exits.Count; i++)
            {
                outgoing[i] = edges[node.exits[i]];
            }
            return outgoing;
        }

        public Node GetOutgoingMilestone(int edgeId)
        {
            return GetOutgoingMilestone(edges[edgeId]);
        }

        public Node GetOutgoingMilestone(Edge edge)
        {
            return nodes[edge.outgoingId];
        }

        /// <summary>
        /// True only when the edge leads to a node with two or more exit edges, that is, a point
        /// where the player must choose. A single continuation or a dead end gives false.
        /// </summary>
        public bool HasEdgeEndOptions(Edge edge)
        {
            Node node = GetOutgoingMilestone(edge);
            if (node != null)
            {
                return GetOutgoingEdges(node).Length > 1;
            }
            return false;
        }
    }

}
