using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.GameEvents;
using NowhereProphet.GameEvents.Data;
using UnityEngine;

namespace NowhereProphet.Travel
{
    /// <summary>
    /// Container for the node/road network that represents where the Convoy traverses
    /// </summary>
    public class Route
    {
        #region CLASS MEMBERS

        /// <summary>
        /// The list of RouteNodes that are in the network.
        /// </summary>
        public List<RouteNode> routeNodes = new List<RouteNode>();

        /// <summary>
        /// The list of RouteRoads that are in the network.
        /// </summary>
        public List<RouteRoad> routeRoads = new List<RouteRoad>();

        /// <summary>
        /// The list of RouteRegions that are represented in this route.
        /// Mostly used for visualisation, NOT definition.
        /// </summary>
        public List<RouteRegion> routeRegions = new List<RouteRegion>();

        /// <summary>
        /// Background data for this journey - what world should be drawn, what faction, etc
        /// </summary>
        public AssetLink<JourneyData> JourneyData;

        /// <summary>
        /// The estimated length of this Route in Miles.
        /// </summary>
        public float length;

        #region INTERNAL CACHES AND REFERENCES

        /// <summary>
        /// Lookup tables by guid. They are not serialized, so after a load they stay empty until
        /// RelinkNodes fills them. During generation, AddNode and AddRoad keep them in step with
        /// the lists.
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute] private Dictionary<string, RouteNode> mappedNodes = new Dictionary<string, RouteNode>();

        [JsonFx.Json.JsonIgnoreAttribute] private Dictionary<string, RouteRoad> mappedRoads = new Dictionary<string, RouteRoad>();

        /// <summary>
        /// Object caches for the UID fields below. They are not serialized and are resolved lazily
        /// from the maps.
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute] private RouteNode _startNode;

        [JsonFx.Json.JsonIgnoreAttribute] private RouteNode _endNode;

        [JsonFx.Json.JsonIgnoreAttribute] private RouteNode _currentNode;

        [JsonFx.Json.JsonIgnoreAttribute] private RouteRoad _currentRoad;

        /// <summary>
        /// These UID strings are what gets saved. An empty string means "none" and makes the
        /// matching property return null.
        /// </summary>
        public string _startNodeUID = string.Empty;
        public string _endNodeUID = string.Empty;
        public string _currentNodeUID = string.Empty;
        public string _currentRoadUID = string.Empty;

        #endregion

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Get/Set the start node via internal references
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute]
        public RouteNode StartNode
        {
            get
            {
                // An empty UID takes priority over any cached object and clears it.
                if (_startNodeUID == string.Empty)
                    _startNode = null;
                else
                {
                    // A null cache is looked up on every read, so a UID missing from the map logs
                    // a warning each time. CurrentNode and CurrentRoad below follow the same
                    // pattern.
                    if (_startNode == null)
                        _startNode = GetNodeByUID(_startNodeUID);
                }

                return _startNode;
            }
            set
            {
                // Keeps the cache and the UID together. Assigning null stores an empty UID.
                _startNode = value;
                _startNodeUID = value != null ? value.guid : string.Empty;
            }
        }

        /// <summary>
        /// Get/Set the end node via internal references
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute]
        public RouteNode EndNode
        {
            get
            {
                if (_endNodeUID == string.Empty)
                    _endNode = null;
                else
                {
                    if (_endNode == null)
                        _endNode = GetNodeByUID(_endNodeUID);
                }

                return _endNode;
            }
            set
            {
                _endNode = value;
                _endNodeUID = value != null ? value.guid : string.Empty;
            }
        }

        /// <summary>
        /// Get/Set the current node via internal references
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute]
        public RouteNode CurrentNode
        {
            get
            {
                if (_currentNodeUID == string.Empty)
                    _currentNode = null;
                else
                {
                    if (_currentNode == null)
                        _currentNode = GetNodeByUID(_currentNodeUID);
                }

                return _currentNode;
            }
            set
            {
                _currentNode = value;
                _currentNodeUID = value != null ? value.guid : string.Empty;
            }
        }

        /// <summary>
        /// Get/Set the current road via internal references
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute]
        public RouteRoad CurrentRoad
        {
            get
            {
                if (_currentRoadUID == string.Empty)
                    _currentRoad = null;
                else
                {
                    if (_currentRoad == null)
                        _currentRoad = GetRoadByUID(_currentRoadUID);
                }

                return _currentRoad;
            }
            set
            {
                _currentRoad = value;
                _currentRoadUID = value != null ? value.guid : string.Empty;
            }
        }

        /// <summary>
        /// Get the current location of the convoy
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute]
        public Location CurrentLocation
        {
            get
            {
                // Null while on a road, because EnterRoadTo clears the current node.
                return CurrentNode == null ? null : CurrentNode.location;
            }
        }

        #endregion

        #region SETUP

        /// <summary>
        /// Initialise this route after it has been created by the Route Generation
        /// </summary>
        public void Init()
        {
            // Throws when routeNodes is empty. The convoy is placed on the first listed node by
            // list position, not by StartNode.
            CurrentNode = routeNodes[0];
            CurrentRoad = null;
        }

        /// <summary>
        /// Assign the journey data of this route
        /// </summary>
        public void SetJourneyData(JourneyData data)
        {
            JourneyData = new AssetLink<JourneyData>(data);
        }

        /// <summary>
        /// Helper function to add a node and its connections to the route.
        /// </summary>
        /// <param name="node"> The node to add. </param>
        public void AddNode(RouteNode node)
        {
            // Duplicate guids are ignored, which also stops a road shared by two nodes from being
            // added twice.
            if (mappedNodes.ContainsKey(node.guid))
                return;

            routeNodes.Add(node);
            mappedNodes.Add(node.guid, node);

            // Only roads are added here. Nodes at the far end of these roads need their own
            // AddNode call.
            List<RouteRoad> outgoing = node.GetOutgoingRoads();
            for (int i = 0; i < outgoing.Count; i++)
                AddRoad(outgoing[i]);
        }

        /// <summary>
        /// Helper function to add a road to the route.
        /// </summary>
        /// <param name="road"> The road to add. </param>
        public void AddRoad(RouteRoad road)
        {
            if (mappedRoads.ContainsKey(road.guid))
                return;

            routeRoads.Add(road);
            mappedRoads.Add(road.guid, road);
        }

        /// <summary>
        /// When generating a route replace the start node with a less 'random' node.
        /// To simulate that we already arrived at a location before starting the journey.
        /// </summary>
        /// <param name="newNode"></param>
        public void ReplaceStartNode(RouteNode newNode)
        {
            // Fields are copied onto the existing start node instead of swapping the object, so
            // its guid, its connections and any roads pointing at it stay valid. Throws if
            // StartNode is null.
            StartNode.eventType = newNode.eventType ;
            StartNode.faction = newNode.faction;
            StartNode.hasCamp = newNode.hasCamp;
            StartNode.isExhausted = newNode.isExhausted;
            StartNode.isKnown = newNode.isKnown;
            StartNode.isSecret = newNode.isSecret;
            StartNode.isMajorCamp = newNode.isMajorCamp;
            StartNode.isVisited = newNode.isVisited;
            StartNode.level = newNode.level;
            StartNode.nodeType = newNode.nodeType;
            StartNode.numCampUses = newNode.numCampUses;
            StartNode.quality = newNode.quality;
            StartNode.rewardType = newNode.rewardType;
            StartNode.terrainType = newNode.terrainType;
            StartNode.SetLocation(newNode.location);
        }

        #endregion

        #region RELATIONSHIPS

        /// <summary>
        /// After the Journey Load we have references to UIDs.
        /// Connect those UIDs to the actual references in this scene.
        /// </summary>
        public void RelinkNodes()
        {
            // Uses Add, so both maps must be empty first. Calling this twice, or after
            // AddNode/AddRoad, throws on the repeated guid.
            for (int i = 0; i < routeNodes.Count; i++)
                mappedNodes.Add(routeNodes[i].guid, routeNodes[i]);

            for (int i = 0; i < routeRoads.Count; i++)
                mappedRoads.Add(routeRoads[i].guid, routeRoads[i]);

            // Connections are resolved only after both maps are complete, since a connection can
            // point at any node or road in the route.
            for(int i = 0; i < routeNodes.Count; i++)
                for (int j = 0; j < routeNodes[i].connections.Count; j++)
                    RelinkNodeConnection(routeNodes[i].connections[j]);
        }

        /// <summary>
        /// Relink a single node connection that has been loaded.
        /// </summary>
        private void RelinkNodeConnection(RouteNodeConnection connection)
        {
            connection.targetNode = GetNodeByUID(connection.targetNodeUID);
            connection.targetRoad = GetRoadByUID(connection.targetRoadUID);
        }

        /// <summary>
        /// Get a node with the given UID.
        /// </summary>
        /// <param name="guid"> The unique ID to search for. </param>
        /// <returns> A RouteNode with this UID, or null otherwise. </returns>
        public RouteNode GetNodeByUID(string guid)
        {
            // A null guid passes this check and makes TryGetValue throw.
            if (guid == string.Empty)
            {
                Debug.LogWarning("Trying to look for Node but no guid given.");
                return null;
            }

            RouteNode retVal;
            mappedNodes.TryGetValue(guid, out retVal);
            // A miss returns null with a warning rather than throwing.
            if (retVal == null)
            {
                Debug.LogWarning("Trying to look for Node " + guid + ", but none found.");
            }
            return retVal;
        }

        /// <summary>
        /// Get a road with the given UID.
        /// </summary>
        /// <param name="guid"> The unique ID to search for. </param>
        /// <returns> A RouteRoad with this UID, or null otherwise. </returns>
        public RouteRoad GetRoadByUID(string guid)
        {
            if (guid == string.Empty)
            {
                Debug.LogWarning("Trying to look for Road but no guid given.");
                return null;
            }

            RouteRoad retVal;
            mappedRoads.TryGetValue(guid, out retVal);
            if (retVal == null)
            {
                Debug.LogWarning("Trying to look for Road " + guid + ", but none found.");
            }
            return retVal;
        }

        #endregion

        #region MOVEMENT
        /// <summary>
        /// False while standing on a node, since CurrentRoad is null there.
        /// </summary>
        public bool CanStep()
        {
            return CurrentRoad != null && CurrentRoad.CanStep();
        }

        /// <summary>
        /// Commence a journey from our current node to a given neighbouring node.
        /// If none exists, no journey will start and we will remain at our current node.
        /// </summary>
        public void EnterRoadTo(RouteNode targetNode)
        {
            if (CurrentNode != null && CurrentNode.CanTravelTo(targetNode))
            {
                // The road is looked up before CurrentNode is cleared, because GetRoadTo is called
                // on the current node. It is used without a null check once CanTravelTo has
                // passed.
                CurrentRoad = CurrentNode.GetRoadTo(targetNode);
                CurrentRoad.EnterTowards(targetNode);

                // Only one of CurrentNode and CurrentRoad is set at a time, so CurrentLocation is
                // null for the whole trip.
                CurrentNode = null;
            }
        }

        /// <summary>
        /// Do a journey step along our current road, decreasing the step counter by 1.
        /// When this reaches 0 we will have reached the next RouteNode.
        /// </summary>
        public void DoTravelStep()
        {
            if (!CanStep())
                return;

            CurrentRoad.DoStep();
            if (HasReachedEndOfRoad())
            {
                // The destination is resolved by UID. An unknown UID enters a null node, leaving
                // both the current node and the current road empty.
                EnterNode(GetNodeByUID(CurrentRoad.GetDestinationNodeUID()));
            }
        }

        public void EnterNode(RouteNode targetNode)
        {
            // Marks the road just left as travelled. The road is cleared before the node is set,
            // so the two are never both set.
            if (CurrentRoad != null)
                CurrentRoad.isTravelled = true;
            CurrentRoad = null;
            CurrentNode = targetNode;
        }

        /// <summary>
        /// Check if we are currently traveling along a road and have reached its end.
        /// If this is the case, a new node needs to be "entered" to progress along the journey.
        /// </summary>
        public bool HasReachedEndOfRoad()
        {
            return CurrentRoad != null && CurrentRoad.HasReachedEndOfRoad();
        }

        public RouteStep GetCurrentStep()
        {
            if (CurrentRoad == null)
                return null;

            return CurrentRoad.GetCurrentEventStep();
        }


        #endregion

        /// <summary>
        /// Get if we have reached the final destination.
        /// </summary>
        public bool HasReachedEndOfRoute()
        {
            // The null check stops an unset current node from counting as arrival.
            return CurrentNode != null && CurrentNode == EndNode;
        }

        #region QUEST APPEAR MECHANIC

        /// <summary>
        /// Find a listof nodes, so that the last one is suitable for a quest node to appear.
        /// The second to last one is the existing node that we will build the route around.
        /// </summary>
        public List<RouteNode> GetQuestNodePath(QuestNodeGameEvent delayedNode)
        {
            // The event's StartNode data decides which candidate nodes are legal. The result is
            // null when neither the secret nor the regular pass finds one.
            GameEvent baseEvent = GameEventFactory.Instance.GetEventByUID(delayedNode.gameEventID);

            // Secret nodes first
            List<RouteNode> retVal = GetTargetNodePath(baseEvent.StartNode, delayedNode.minNodeDistance, true, delayedNode.legalOnTargetNode);
            // Fallback on regular nodes
            if (retVal == null)
            {
                retVal = GetTargetNodePath(baseEvent.StartNode, delayedNode.minNodeDistance, false, delayedNode.legalOnTargetNode);
            }

            return retVal;
        }

        public void SetAsQuestNode(RouteNode node, QuestNodeGameEvent nodeEvent)
        {
            // Only the event, the hint and the type are overridden. All other node fields keep
            // their values.
            node.overrideGameEventID = nodeEvent.gameEventID;
            node.overrideHint = nodeEvent.nodeHint;
            node.nodeType = RouteNodeType.Quest;
        }

        public void UnlockNodePath(List<RouteNode> path)
        {
            RouteRoad road;
            for (int i = 0; i < path.Count; i++)
            {

                // The final node of the path is always revealed, whatever its state.
                if (i == path.Count - 1)
                {
                    path[i].isKnown = true;
                    if (path[i].view != null)
                        path[i].view.UncoverNode();
                }
                else
                {
                    // Intermediate nodes that are already known and not secret are left untouched.
                    if (path[i].isSecret || !path[i].isKnown)
                    {
                        path[i].isKnown = true;
                        if (path[i].view != null)
                            path[i].view.UncoverNode();
                    }

                    // Unlocks and reveals the road between consecutive path nodes. A missing road
                    // is skipped.
                    road = path[i].GetRoadTo(path[i + 1]);
                    if (road != null)
                    {
                        road.isLocked = false;
                        road.isKnown = true;
                        if (road.view != null)
                            road.view.UncoverRoad();
                    }
                }
            }
        }

        /// <summary>
        /// Weighted search: stepping onto a secret node costs 2, any other node 1. Example: start
        /// (0) → secret node (2) → basic node (3). With minDistance 3, only the basic node
        /// qualifies. Returns a path from the starting node to one randomly chosen candidate, or
        /// null if there is none.
        /// </summary>
        private List<RouteNode> GetTargetNodePath(StartNodeData node, int minDistance, bool onlySecret, bool onlyIfLegal = true)
        {
            List<RouteNode> nodes = new List<RouteNode>();

            // Find suitable nodes
            Queue<RouteNode> nodeQueue = new Queue<RouteNode>();
            Dictionary<RouteNode, RouteNode> sources = new Dictionary<RouteNode, RouteNode>();
            Dictionary<RouteNode, int> distance = new Dictionary<RouteNode, int>();
            RouteNode first;

            // If we're on a node, get the path from the node
            // If we're on a road, get the path from the node at the end of the road
            if (CurrentNode != null)
                first = CurrentNode;
            else if (CurrentRoad != null)
                first = GetNodeByUID(CurrentRoad.GetDestinationNodeUID());
            else
                return null;

            // first never gets an entry in sources, which is what ends the walk back below.
            RouteNode tmp = first;
            nodeQueue.Enqueue(tmp);
            distance.Add(tmp, 0);

            List<RouteNode> fromNodes;
            RouteNode node2;
            RouteTriggerData triggerData;

            while (nodeQueue.Count > 0)
            {
                tmp = nodeQueue.Dequeue();

                // A candidate must be unvisited, match onlySecret in secrecy, be of Basic type and
                // lie at least minDistance away. With minDistance 0 the starting node itself can
                // qualify, giving a one-node path.
                if (!tmp.isVisited && tmp.isSecret == onlySecret && tmp.nodeType == RouteNodeType.Basic && distance[tmp] >= minDistance)
                {
                    triggerData = tmp.GetTriggerData();
                    if(!onlyIfLegal || node.IsLegal(triggerData))
                        nodes.Add(tmp);
                }


                fromNodes = tmp.GetOutgoingNodes();


                for (int i = 0; i < fromNodes.Count; i++)
                {
                    node2 = fromNodes[i];
                    // A node already recorded as a candidate is never given a new distance or
                    // source.
                    if (node2 == null || nodes.Contains(node2))
                        continue;

                    // A shorter distance found later re-queues the node, so a node can be
                    // processed more than once.
                    int dist = distance[tmp] + (node2.isSecret ? 2 : 1);

                    if (!distance.ContainsKey(node2))
                    {
                        nodeQueue.Enqueue(node2);
                        distance.Add(node2, dist);
                        sources.Add(node2, tmp);
                    }
                    else
                    {
                        if (dist < distance[node2])
                        {
                            nodeQueue.Enqueue(node2);
                            distance[node2] = dist;
                            sources[node2] = tmp;
                        }
                    }
                }
            }

            // No suitable nodes?
            if (nodes.Count == 0)
            {
                return null;
            }

            // Build a path once we have found a suitable node.
            RouteNode target = nodes.GetRandom();

            nodes = new List<RouteNode>();
            nodes.Add(target);
            tmp = target;
            // Follows sources back to first, then reverses. Index 0 is then the starting node and
            // the last entry is the target, which is the order UnlockNodePath treats as the path's
            // end.
            while (tmp != first)
            {
                tmp = sources[tmp];
                nodes.Add(tmp);
            }

            nodes.Reverse();
            return nodes;
        }



        #endregion
    }
}
