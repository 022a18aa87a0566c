/*
 * Builds a complete Journey from a JourneyShape graph, one generated Route per shape edge.
 * GenerateJourney creates a single System.Random that is shared by the shape choice, the
 * RouteGenerator, the per-edge RouteOptions and the boss picks. A given seed therefore reproduces
 * a journey only while the order of these draws stays the same. Options for all edges and the boss
 * event of every shape node are settled before any route is generated. Then each edge's route is
 * built from its option and a copied config, given its journey data, and tagged with the boss of
 * its target node. If any route fails, the whole journey is null.
 */
using System;
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using UnityEngine;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class JourneyGenerator
    {
        private System.Random rnd;
        /// <summary>
        /// Set at the start of GenerateJourney and read by the private helpers below, so those
        /// helpers only work during or after that call.
        /// </summary>
        JourneyShape shape;
        Journey journey;

        public JourneyGenerator()
        {

        }

        public Journey GenerateJourney(GameMode gameMode, int? randomSeed, JourneyShape overrideShape = null)
        {
            // Without a seed the Random is unseeded, and the resulting journey cannot be
            // reproduced.
            rnd = randomSeed.HasValue ? new System.Random(randomSeed.Value) : new System.Random();
            // An explicit shape wins; otherwise Config picks one for the game mode, which already
            // consumes draws from rnd.
            shape = overrideShape ?? Config.GetJourneyShape(gameMode, rnd);
            RouteGenerator gen = new RouteGenerator();
            gen.Init(rnd);

            journey = new Journey();
            // Must run before BuildRouteOptions, which reads journey.nodes through
            // GetLocationForNode to name each edge's target location.
            journey.SetJourneyShape(shape, rnd);

            Route route;
            RouteOption option;
            RouteMapConfig config;
            JourneyShape.Edge edge;
            // Options are indexed like shape.edges, so options[i] belongs to edges[i].
            RouteOption[] options = BuildRouteOptions();
            // Boss overrides are indexed by shape node id and read through edge.outgoingId.
            string[] bossOverrides = GetBossOverrides();
            for (int i = 0; i < shape.edges.Length; i++)
            {
                edge = shape.edges[i];

                // Fetch the Route Options of this edge
                option = options[i];

                // Apply difficulty of target location to configuration data
                config = GetChangedConfig(edge.data.routeConfig, option);

                // Generate the actual route
                route = gen.GenerateRoute(option, config);

                // No partial journey is returned; routes already added for earlier edges are
                // dropped along with it.
                if (route == null)
                    return null;

                // Assign journey data to the generated route
                route.SetJourneyData(edge.data);

                // Set the Boss
                route.EndNode.overrideGameEventID = bossOverrides[edge.outgoingId];
                // Edges into the same target node get the same boss event. The hint stays null
                // when the node has no override, or when the id has no mapping, as with the crypt
                // approach event.
                route.EndNode.overrideHint = GetHintForBossOverride(bossOverrides[edge.outgoingId]);

                option.bossOverrideName = route.EndNode.overrideHint;

                // Only edges whose source node lies left of x = 1 and whose target lies at or
                // before x = 1 in the shape's node positions get their event location revealed.
                if (shape.nodes[edge.incomingId].pos.x < 1f && shape.nodes[edge.outgoingId].pos.x <= 1f)
                {
                    RouteNode eventLocation = GetEventLocationRouteNode(route);
                    // Skipped when the route has no event-location node or that node's location
                    // has no linked asset to take a display type from.
                    if (eventLocation != null && eventLocation.location.linkedData.Asset != null)
                    {
                        eventLocation.isKnown = true;
                        option.eventLocationDisplayName = eventLocation.location.linkedData.Asset.displayType;
                    }
                }

                // Add the journey to the overall list of Journeys that must be run.
                journey.AddRouteToEdge(i, route, option);
            }

            return journey;
        }

        /// <summary>
        /// Generate a RouteGenerationConfig.MapData from the previously generated options that is used to create the actual Routes
        /// </summary>
        private RouteMapConfig GetChangedConfig(RouteMapConfig config, RouteOption option)
        {
            // The JsonUtility round trip yields a fresh RouteMapConfig. ModifyConfig then alters
            // this copy and not the config held by the edge's JourneyData. Only fields JsonUtility
            // serializes survive the copy.
            String data = JsonUtility.ToJson(config);

            RouteMapConfig retVal = JsonUtility.FromJson<RouteMapConfig>(data);
            option.ModifyConfig(retVal, rnd);

            return retVal;
        }

        /// <summary>
        /// Build the Route Options for every edge, indexed like the edges of the shape
        /// </summary>
        private RouteOption[] BuildRouteOptions()
        {
            RouteOption[] result = new RouteOption[shape.edges.Length];
            // mapNumbers[i] counts the maps lying before shape node i; 0 doubles as "not reached
            // yet", so nodes with no incoming edge keep 0.
            int[] mapNumbers = new int[shape.nodes.Length];

            // Determine how many maps lie before each node
            for (int i = 0; i < shape.nodes.Length; i++)
            {
                int next = mapNumbers[i] + 1;
                JourneyShape.Edge[] outgoing = shape.GetOutgoingEdges(i);
                for (int j = 0; j < outgoing.Length; j++)
                {
                    int target = outgoing[j].outgoingId;
                    // Nodes are relaxed once, in index order. Example: for edges 0→1, 0→2 and 1→2,
                    // node 0 sets map[1] = 1 and map[2] = 1. Node 1 then offers 2 for node 2,
                    // which is not smaller, so map[2] stays 1.
                    if (mapNumbers[target] == 0 || next < mapNumbers[target])
                        mapNumbers[target] = next;
                }
            }

            for (int i = 0; i < shape.nodes.Length; i++)
            {
                JourneyShape.Edge[] outgoing = shape.GetOutgoingEdges(i);
                // Both lookups scan edges in the same order with the same test, so indices[j] is
                // the edge-array position of outgoing[j].
                int[] indices = shape.GetOutgoingEdgeIndices(i);
                // Sibling edges leaving one node are generated together, so they draw their
                // faction and terrain picks as one set. Each takes the source node's map number as
                // its mapNum.
                RouteOption[] nodeOptions = GenerateRouteOptions(outgoing, mapNumbers[i]);
                for (int j = 0; j < outgoing.Length; j++)
                    result[indices[j]] = nodeOptions[j];
            }

            return result;
        }

        private RouteOption[] GenerateRouteOptions(JourneyShape.Edge[] edges, int gen = 0)
        {
            RouteOption[] result = new RouteOption[edges.Length];
            // Each list is indexed with Mathf.Min against its last element, so a shorter returned
            // array reuses its last entry for the remaining edges.
            Faction[] factions = FactionMethods.GetRandomFaction(edges.Length, rnd);
            TerrainType[] terrains = TerrainTypeMethods.GetRandomDifficultTerrain(edges.Length, rnd);

            for (int i = 0; i < result.Length; i++)
                result[i] = BuildRouteOptionFromEdge(edges[i], factions[Mathf.Min(factions.Length - 1, i)], terrains[Mathf.Min(terrains.Length - 1, i)], gen);

            return result;
        }

        private RouteOption BuildRouteOptionFromEdge(JourneyShape.Edge edge, Faction faction, TerrainType terrain, int gen = 0)
        {
            // Names the option after the edge's target node location; both names stay null when
            // that id is outside journey.nodes.
            LocationData node = GetLocationForNode(edge.outgoingId);

            RouteOption result = new RouteOption();
            result.mapNum = gen;
            result.difficulty = edge.difficulty;
            result.difficultyEnd = edge.difficultyEnd;
            result.targetLocationAssetName = node != null ? node.name : null;
            result.targetLocationDisplayName = node != null ? node.displayType : null;

            // The mutator forces every option to unexplored, whatever the edge's own flag says.
            if (ConvoyHolder.HasMutator(Mutator.RouteGeneration_AllUnexplored))
                result.isExplored = false;
            else
                result.isExplored = edge.isExplored;

            if (edge.overrideFaction)
            {
                result.faction = edge.faction;
            }
            else
            {
                result.faction = faction;
            }

            if (edge.overrideTerrain)
            {
                result.difficultTerrain = edge.terrain;
                result.amountOfTerrain = edge.terrainAmount;
            }
            else
            {
                result.difficultTerrain = terrain;
                // Without a terrain override the terrain amount is a random value in [0, 1).
                result.amountOfTerrain = (float)rnd.NextDouble();
            }

            return result;
        }

        private LocationData GetLocationForNode(int nodeId)
        {
            // An out-of-range id logs a warning and gives null instead of throwing.
            if (nodeId >= 0 && nodeId < journey.nodes.Length)
                return journey.nodes[nodeId].locationAsset.Asset;

            Debug.LogWarning("JourneyShape.NodeID " + nodeId + " is not present without the Journey.Nodes");
            return null;
        }

        private RouteNode GetEventLocationRouteNode(Route route)
        {
            for(int i = 0; i < route.routeNodes.Count; i++)
            {
                // Returns the first node in list order whose location is an EventLocation, or null
                // when there is none.
                if (route.routeNodes[i].location != null && route.routeNodes[i].location.LocationType == WorldLocationType.EventLocation)
                    return route.routeNodes[i];
            }

            return null;
        }

        private string[] GetBossOverrides()
        {
            string[] bossEvents =
            {
                "SCRIPTED_MILESTONEBOSS_BANDITS",
                "SCRIPTED_MILESTONEBOSS_BEASTS",
                "SCRIPTED_MILESTONEBOSS_CRUSADERS",
                "SCRIPTED_MILESTONEBOSS_CULTISTS",
                "SCRIPTED_MILESTONEBOSS_DRONES",
                "SCRIPTED_MILESTONEBOSS_HILLTRIBE",
                "SCRIPTED_MILESTONEBOSS_LEPERS",
                "SCRIPTED_MILESTONEBOSS_MACHINISTS",
                "SCRIPTED_MILESTONEBOSS_RAJGUARD",
                "SCRIPTED_MILESTONEBOSS_WORKERS",
            };

            int bossCount = 0;
            // One boss is needed per Milestone node in the shape.
            for (int i = 0; i < shape.nodes.Length; i++)
                if (shape.nodes[i].nodeType == JourneyShape.Node.NodeType.Milestone)
                    bossCount++;

            bossEvents = bossEvents.GetRandomPicks(bossCount, rnd);
            string[] retVal = new string[shape.nodes.Length];

            for(int i = 0; i < shape.nodes.Length; i++)
            {
                // Picks are handed out from the back. For example, with Milestone nodes at ids 1,
                // 3 and 5 and picks [A, B, C], node 1 gets C, node 3 gets B and node 5 gets A. The
                // bossCount > 0 test stops once the count is used up.
                if (shape.nodes[i].nodeType == JourneyShape.Node.NodeType.Milestone && bossCount > 0)
                {
                    bossCount--;
                    retVal[i] = bossEvents[bossCount];
                }
                else if (shape.nodes[i].location != null && shape.nodes[i].location.name == "_milestone4_crypt")
                {
                    // A non-milestone node whose location has this asset name gets a fixed event.
                    // Every other node keeps null, which means no boss override.
                    retVal[i] = "MILESTONE4_CRYPTGATE_APPROACH";
                }
            }

            return retVal;
        }

        private string GetHintForBossOverride(string bossOverride)
        {
            // A null override yields a null hint before the table is built.
            if (bossOverride == null)
                return null;

            Dictionary<string, string> overridesToHints = new Dictionary<string, string>()
            {
                { "SCRIPTED_MILESTONEBOSS_BANDITS", "ENEMY_BANDIT_BOSS2" },
                { "SCRIPTED_MILESTONEBOSS_BEASTS", "ENEMY_BEAST_BOSS2" },
                { "SCRIPTED_MILESTONEBOSS_CRUSADERS", "ENEMY_CRUSADER_BOSS2" },
                { "SCRIPTED_MILESTONEBOSS_CULTISTS", "ENEMY_CULTIST_BOSS2" },
                { "SCRIPTED_MILESTONEBOSS_DRONES", "ENEMY_DRONE_BOSS2" },
                { "SCRIPTED_MILESTONEBOSS_HILLTRIBE", "ENEMY_HILLTRIBE_BOSS2" },
                { "SCRIPTED_MILESTONEBOSS_LEPERS", "ENEMY_LEPER_BOSS2" },
                { "SCRIPTED_MILESTONEBOSS_MACHINISTS", "ENEMY_MACHINIST_BOSS2" },
                { "SCRIPTED_MILESTONEBOSS_RAJGUARD", "ENEMY_ROYALGUARD_BOSS2" },
                { "SCRIPTED_MILESTONEBOSS_WORKERS", "ENEMY_WORKER_BOSS2" },
            };

            string retVal;
            // An id missing from the table, such as the crypt approach event, leaves retVal null.
            overridesToHints.TryGetValue(bossOverride, out retVal);
            return retVal;
        }
    }
}
