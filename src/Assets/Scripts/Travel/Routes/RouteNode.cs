/*
 * A node on the travel route map. It holds its identity, content (location, node and event type,
 * faction, camp), its position, its discovery state and a list of connections. Each connection
 * pairs a neighbouring node with the road leading to it, plus an outgoing flag. JsonFx serializes
 * the node. Live references such as the view, target node and target road are marked JsonIgnore,
 * while each connection also keeps the target guids. Connect adds at most one connection per
 * target node. CanTravelTo, GetRoadTo and the Get…Nodes/Roads helpers all scan that connection
 * list in order.
 */
using NowhereProphet.GameEvents;
using NowhereProphet.Travel.Views;
using Nortevik.Localization;
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

namespace NowhereProphet.Travel
{
    public class RouteNode
    {
        // identification
        public string guid;
        // location comes loaded from globallocationdata
        // and encompasses everything about that site that 
        // is currently tracked (also what locations there are inside)
        public string overrideGameEventID;
        /// <summary>
        /// Holds a localization key, not display text; GetOverrideHint resolves it through
        /// Localizer.Get.
        /// </summary>
        [LocalizerKey]
        public string overrideHint;
        /// <summary>
        /// Set without limits by Init, but SetLevel clamps it to at least 1.
        /// </summary>
        public int level;
        public RouteQuality quality;
        public TerrainType terrainType;
        public RouteNodeType nodeType;
        public GameEventType eventType;
        public RewardType rewardType;
        public bool hasCamp;
        public bool isMajorCamp;
        public int numCampUses;
        public Faction faction;
        public Location location;
        // connections
        public List<RouteNodeConnection> connections = new List<RouteNodeConnection>();
        /// <summary>
        /// Not read or written by any method of this class; only the connections list is used by
        /// Connect and the lookups.
        /// </summary>
        public List<RouteNodeConnection> incomingNodeConnections = new List<RouteNodeConnection>();
        public List<RouteNodeConnection> outgoingNodeConnections = new List<RouteNodeConnection>();
        // positions
        public float positionX;
        public float positionY;
        // state
        public bool isKnown;
        /// <summary>
        /// With isKnown, this decides whether RouteUncoverer walks through the node: a secret node
        /// that is not yet known stops the walk.
        /// </summary>
        public bool isSecret;
        public bool isVisited;
        public bool isExhausted;
        /// <summary>
        /// Kept out of JSON, so after loading it is null until something assigns a view.
        /// </summary>
        [JsonIgnore]
        public RouteNodeView view;

        /// <summary>
        /// Each new node gets a fresh GUID string. Connections store it as targetNodeUID, and roads
        /// store it as startNodeUID and endNodeUID.
        /// </summary>
        public RouteNode()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Unlike SetLevel, this stores the value unclamped and leaves connected roads untouched.
        /// </summary>
        public void Init(int diff)
        {
            level = diff;
        }

        public void SetPosition(Vector2 newPosition)
        {
            positionX = newPosition.x;
            positionY = newPosition.y;
        }

        /// <summary>
        /// The faction is replaced only when the location's linked asset asks for an override.
        /// nodeType becomes None for a null location and Milestone for a milestone location, and
        /// otherwise stays as it was. eventType is set to Scripted in every case, even when the
        /// location is null.
        /// </summary>
        public void SetLocation(Location newLocation)
        {
            location = newLocation;
            if(newLocation != null && newLocation.linkedData.Asset.overrideNodeFaction)
            {
                faction = newLocation.linkedData.Asset.factionToOverride;
            }
            if (newLocation == null) nodeType = RouteNodeType.None;
            else if (newLocation.LocationType == LocationType.Milestone) nodeType = RouteNodeType.Milestone;
            eventType = GameEventType.Scripted;
        }

        public bool CanBeEntered()
        {
            return true;
        }

        /// <summary>
        /// True for any node with a camp or a location, whatever its nodeType.
        /// </summary>
        public bool DoAutoEnter()
        {
            return hasCamp || location != null;
        }

        public bool HasLocation()
        {
            return location != null;
        }

        /// <summary>
        /// Judged by nodeType alone, so it can disagree with HasLocation, for example for a
        /// Shop-type node whose location is null.
        /// </summary>
        public bool IsLocationType()
        {
            return nodeType == RouteNodeType.Shop ||
                nodeType == RouteNodeType.Heal ||
                nodeType == RouteNodeType.Location ||
                nodeType == RouteNodeType.Teacher ||
                nodeType == RouteNodeType.Recruiting ||
                nodeType == RouteNodeType.Milestone;
        }

        public LocationType? GetLocationType()
        {
            if (location == null) return null;
            return location.LocationType;
        }

        public bool HasOverrideEvent()
        {
            return !string.IsNullOrEmpty(overrideGameEventID);
        }

        public bool HasOverrideHint()
        {
            return !string.IsNullOrEmpty(overrideHint);
        }

        /// <summary>
        /// Returns the localized text for the key, or null when no key is set.
        /// </summary>
        public string GetOverrideHint()
        {
            if (!string.IsNullOrEmpty(overrideHint)) return Localizer.Get(overrideHint, true);
            return null;
        }

        /// <summary>
        /// Only Food and Loot nodes count as rewards; the other reward-like node types do not.
        /// </summary>
        public bool IsReward()
        {
            return nodeType == RouteNodeType.Food || nodeType == RouteNodeType.Loot;
        }

        /// <summary>
        /// Values below 1 are raised to 1, so 0 or −3 become 1. The level is then copied to the
        /// road of every connection whose isOutgoing flag is false. Roads on outgoing connections
        /// keep their own level.
        /// </summary>
        public void SetLevel(int level)
        {
            if (level < 1) level = 1;
            this.level = level;

            for (int i = 0; i < connections.Count; i++)
            {
                if (connections[i].isOutgoing == false)
                {
                    connections[i].targetRoad.level = level;
                }
            }
        }

        /// <summary>
        /// Does nothing if any connection to targetNode already exists, whatever its road or
        /// direction. A second road to the same neighbour is therefore dropped, and each neighbour
        /// appears once.
        /// </summary>
        public void Connect(RouteNode targetNode, RouteRoad targetRoad, bool isOutgoing)
        {
            if (CanTravelTo(targetNode)) return;
            connections.Add(new RouteNodeConnection(targetNode, targetRoad, isOutgoing));
        }

        public bool CanTravelTo(RouteNode targetNode)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                if (connections[i].targetNode == targetNode) return true;
            }
            return false;
        }

        /// <summary>
        /// isFortified is derived from nodeType being Fortification; the other fields are copied as
        /// they are.
        /// </summary>
        public RouteTriggerData GetTriggerData()
        {
            return new RouteTriggerData()
            {
                level = level,
                terrainType = terrainType,
                rewardType = rewardType,
                isFortified = nodeType == RouteNodeType.Fortification,
                faction = faction,
                quality = quality
            };
        }

        public Vector2 GetPosition()
        {
            return new Vector2(positionX, positionY);
        }

        /// <summary>
        /// Returns the road of the first connection to targetNode, or null when the nodes are not
        /// linked.
        /// </summary>
        public RouteRoad GetRoadTo(RouteNode targetNode)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                if (connections[i].targetNode == targetNode)
                {
                    return connections[i].targetRoad;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new list on each call, containing only neighbours whose connection is flagged
        /// outgoing.
        /// </summary>
        public List<RouteNode> GetOutgoingNodes()
        {
            List<RouteNode> nodes = new List<RouteNode>();
            for (int i = 0; i < connections.Count; i++)
            {
                if (connections[i].isOutgoing)
                {
                    nodes.Add(connections[i].targetNode);
                }
            }
            return nodes;
        }

        public List<RouteRoad> GetOutgoingRoads()
        {
            List<RouteRoad> roads = new List<RouteRoad>();
            for (int i = 0; i < connections.Count; i++)
            {
                if (connections[i].isOutgoing)
                {
                    roads.Add(connections[i].targetRoad);
                }
            }
            return roads;
        }

        /// <summary>
        /// Returns every neighbour, incoming and outgoing, in connection order.
        /// </summary>
        public List<RouteNode> GetConnectedNodes()
        {
            List<RouteNode> nodes = new List<RouteNode>();
            for (int i = 0; i < connections.Count; i++)
            {
                nodes.Add(connections[i].targetNode);
            }
            return nodes;
        }
    }

    /// <summary>
    /// One end of a link between two nodes, stored on the node it belongs to. The UID strings
    /// duplicate the JsonIgnore references, so only the UIDs and the flag are written to JSON.
    /// </summary>
    public class RouteNodeConnection
    {
        public string targetNodeUID;
        [JsonIgnore]
        public RouteNode targetNode;
        public string targetRoadUID;
        [JsonIgnore]
        public RouteRoad targetRoad;

        public bool isOutgoing;

        /// <summary>
        /// Leaves both references and both UIDs null and isOutgoing false.
        /// </summary>
        public RouteNodeConnection() { }

        /// <summary>
        /// Leaves isOutgoing false. node and road must be non-null because their guids are read
        /// immediately.
        /// </summary>
        public RouteNodeConnection(RouteNode node, RouteRoad road)
        {
            targetNode = node;
            targetNodeUID = node.guid;
            targetRoad = road;
            targetRoadUID = road.guid;
        }

        public RouteNodeConnection(RouteNode node, RouteRoad road, bool isOutgoing)
        {
            targetNode = node;
            targetNodeUID = node.guid;
            targetRoad = road;
            targetRoadUID = road.guid;
            this.isOutgoing = isOutgoing;
        }
    }
}
