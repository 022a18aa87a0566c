/*
 * Turns a route sketch of Delaunay sites and its terrain regions into a playable Route. It first
 * builds nodes and two-way roads from the core path and side paths, then copies the region meshes.
 * After that it fills in node difficulty, locations, event types and road event steps, and finally
 * reveals part of the map. SetData must be called before GenerateRoute, because routeConfig and
 * routeOption are read during generation. The single System.Random passed in is also handed to the
 * road and location generators.
 */
using csDelaunay;
using UnityEngine;
using System.Collections.Generic;
using System;
using NowhereProphet.GameEvents;

namespace NowhereProphet.Travel.RouteGeneration
{
	public class RouteGeneratorConvert
	{
		private readonly RouteGeneratorContentRoads roadGenerator;
		private readonly RouteGeneratorContentLocations locationGenerator;

		// Data
		private List<RouteSketchRegion> regions;
		private RouteSketch sketch;
		private Route route;
		/// <summary>
		/// Maps each sketch site to its node so that a site crossed by several paths becomes one
		/// shared node. routeNodes holds the same nodes in creation order, core path first.
		/// </summary>
		private Dictionary<Site, RouteNode> routeNodesMapped;
		private List<RouteNode> routeNodes;
		private RouteMapConfig routeConfig;
		private RouteOption routeOption;
		private System.Random rnd;

		public RouteGeneratorConvert(System.Random rnd)
		{
			this.rnd = rnd;
			roadGenerator = new RouteGeneratorContentRoads(rnd);
			locationGenerator = new RouteGeneratorContentLocations(rnd);
			locationGenerator.Init();
		}

		public void SetData(RouteOption routeOption, RouteMapConfig config)
		{
			this.routeConfig = config;
			this.routeOption = routeOption;
		}

		/// <summary>
		/// The order of steps matters. BuildRoute looks up the start and end sites in the map
		/// filled by BuildRouteNodes. Event types are set after GenerateLocations, because that
		/// step may turn location-type nodes into camps. Road steps and uncovering need the roads
		/// to exist already.
		/// </summary>
		public Route GenerateRoute(RouteSketch s, List<RouteSketchRegion> r)
		{
			this.sketch = s;
			this.regions = r;

			BuildRouteNodes();
			BuildRoute();
			BuildRegions();
			GenerateDifficulty(routeConfig.difficulty, routeConfig.difficultyEnd);
			GenerateLocations(routeOption.mapNum, routeOption.targetLocationAssetName);
			GenerateNodeEventTypes();
			GenerateRoadSteps();
			UncoverRoute();

			if (route != null)
			{
				route.StartNode.isKnown = true;
				route.StartNode.isVisited = true;
			}

			return route;
		}

		private void BuildRouteNodes()
		{
			routeNodesMapped = new Dictionary<Site, RouteNode>();
			routeNodes = new List<RouteNode>();

			// The core path is converted first, so a node it shares with a side path keeps the
			// core path's quality and visibility.
			ConvertPath(sketch.corePath);

			for (int i = 0; i < sketch.sidePaths.Count; i++)
				ConvertPath(sketch.sidePaths[i]);
		}

		private void ConvertPath(RouteSketchPath path)
		{
			Site currSite;
			RouteNode targetNode = null;
			RouteNode sourceNode = null;

			for (int i = 0; i < path.sites.Count; i++)
			{
				currSite = path.sites[i];
				targetNode = GetNode(currSite, path);

				// Each consecutive pair of sites gets a road whose quality comes from the current
				// path. A side path joining a core node therefore gets side-path quality on that
				// road.
				if (i > 0)
					ConnectLocations(sourceNode, targetNode, GetQualityFromPath(path));

				sourceNode = targetNode;

				// A site already in the map still gets connected above, but it is not added twice.
				if (!routeNodesMapped.ContainsKey(currSite))
				{
					routeNodesMapped.Add(currSite, targetNode);
					routeNodes.Add(targetNode);
				}
			}
		}

		private RouteNode GetNode(Site site, RouteSketchPath path)
		{
			RouteNode node;
			routeNodesMapped.TryGetValue(site, out node);

			if (node == null)
				node = GetNodeFromSketch(site, sketch.GetNode(site), path);

			return node;
		}

		/// <summary>
		/// A node starts known only when its path generation is at or below uncoverPathGeneration
		/// and it is not secret. For example, with a setting of 1, the core path and
		/// first-generation side paths start visible.
		/// </summary>
		private RouteNode GetNodeFromSketch(Site site, RouteSketchNode sketchNode, RouteSketchPath path)
		{
			return new RouteNode()
			{
				faction = sketchNode.faction,
				nodeType = sketchNode.type,
				terrainType = sketchNode.terrainType,
				rewardType = GetRewardTypeFromSketch(sketchNode),
				positionX = site.x,
				positionY = site.y,
				quality = GetQualityFromPath(path),
				isKnown = path.generation <= routeConfig.uncoverPathGeneration && !sketchNode.isSecret,
				isSecret = sketchNode.isSecret
			};
		}

		/// <summary>
		/// Only Loot maps to ValuableTrash; every other node type falls back to Food.
		/// </summary>
		private RewardType GetRewardTypeFromSketch(RouteSketchNode sketchNode)
		{
			if (sketchNode.type == RouteNodeType.Food)
				return RewardType.Food;
			if (sketchNode.type == RouteNodeType.Loot)
				return RewardType.ValuableTrash;
			return RewardType.Food;
		}

		/// <summary>
		/// Secret paths are always Poor. Otherwise generation 0 gives Great, generations 1 to 2
		/// give Medium, and 3 or more give Poor.
		/// </summary>
		private RouteQuality GetQualityFromPath(RouteSketchPath path)
		{
			if (path.isSecret)
				return RouteQuality.Poor;
			if (path.generation == 0)
				return RouteQuality.Great;
			if (path.generation <= 2)
				return RouteQuality.Medium;

			return RouteQuality.Poor;
		}

		/// <summary>
		/// One RouteRoad object is shared by both endpoints. The boolean passed to Connect is true
		/// only on the source side.
		/// </summary>
		private void ConnectLocations(RouteNode sourceNode, RouteNode targetNode, RouteQuality quality)
		{
			RouteRoad road = new RouteRoad();
			sourceNode.Connect(targetNode, road, true);
			targetNode.Connect(sourceNode, road, false);
			road.ConnectToNodes(sourceNode, targetNode, quality, routeConfig.roadNoise);
		}

		private Route BuildRoute()
		{
			route = new Route();
			// Used as the denominator in GenerateDifficulty, so a node's progress is positionX
			// divided by the end site's x.
			route.length = sketch.endSite.x;
			// Indexing throws KeyNotFoundException if the start or end site lies on no converted
			// path.
			route.StartNode = routeNodesMapped[sketch.startSite];
			route.EndNode = routeNodesMapped[sketch.endSite];

			for (int i = 0; i < routeNodes.Count; i++)
				route.AddNode(routeNodes[i]);

			return route;
		}

		private void BuildRegions()
		{
			for (int i = 0; i < regions.Count; i++)
			{
				route.routeRegions.Add(new RouteRegion());
				route.routeRegions[i].terrain = regions[i].terrain;
				// Vertices are split below into parallel X and Y float arrays of equal length.
				route.routeRegions[i].triangles = regions[i].triangles.ToArray();
				route.routeRegions[i].vertexAlphas = regions[i].vertexAlphas.ToArray();
				route.routeRegions[i].verticesX = new float[regions[i].vertices.Count];
				route.routeRegions[i].verticesY = new float[regions[i].vertices.Count];

				for (int k = 0; k < regions[i].vertices.Count; k++)
				{
					route.routeRegions[i].verticesX[k] = regions[i].vertices[k].x;
					route.routeRegions[i].verticesY[k] = regions[i].vertices[k].y;
				}
			}
		}

		private void GenerateDifficulty(int startDifficulty, int endDifficulty)
		{
			RouteNode node;
			float currDifficulty;
			int nodeDifficulty;

			for (int i = 0; i < route.routeNodes.Count; i++)
			{
				node = route.routeNodes[i];
				// Start and end nodes use the given start and end difficulty
				if (node == route.StartNode)
					nodeDifficulty = startDifficulty;
				else if (node == route.EndNode)
					nodeDifficulty = endDifficulty;
				else
				{
					// Set the difficulty depending on the x-coordinate, aswell as a bit of noise
					currDifficulty = Mathf.Lerp(startDifficulty, endDifficulty, node.positionX / route.length);
					// Example with start 1, end 5, node halfway and Medium quality: the lerp gives
					// 3, and the quality modifier brings it to 2.6. Noise in the range -0.1 to 0.1
					// then shifts it, say to 2.65.
					currDifficulty += DiffModifierFromQuality(node.quality);
					currDifficulty += -0.1f + (float)rnd.NextDouble() * 0.2f;

					nodeDifficulty = Mathf.FloorToInt(currDifficulty);
					// Probabilistic rounding keeps the expected level equal to the fractional
					// value. For 2.65 the floor is 2, with a 65% chance of becoming 3.
					if (rnd.NextDouble() <= currDifficulty - nodeDifficulty)
						nodeDifficulty++;
				}

				// A fortification will always be at least one level higher than normal
				if (node.nodeType == RouteNodeType.Fortification)
					nodeDifficulty++;

				// The cap is applied after the fortification bonus, so no node ends above
				// endDifficulty, not even the start node.
				node.SetLevel(Mathf.Min(endDifficulty, nodeDifficulty));
			}
		}

		/// <summary>
		/// Great, and any other quality, adds nothing to the difficulty.
		/// </summary>
		private float DiffModifierFromQuality(RouteQuality quality)
		{
			switch (quality)
			{
				case RouteQuality.Medium: return -0.4f;
				case RouteQuality.Poor: return -0.8f;
				default: return 0;
			}
		}

		private void GenerateLocations(int mapNum, string targetLocationName)
		{
			Location location;

			// Only the first map gives the start node a location. On later maps the start node is
			// skipped by the loop and keeps none.
			if (mapNum == 0)
			{
				location = locationGenerator.GetStartingMilestone(route.StartNode);
				route.StartNode.SetLocation(location);
			}

			location = locationGenerator.GetMilestone(route.EndNode, targetLocationName);
			route.EndNode.SetLocation(location);

			for (int i = 0; i < route.routeNodes.Count; i++)
			{
				if (route.routeNodes[i].location != null)
					continue;
				if (route.routeNodes[i] == route.StartNode)
					continue;

				if (route.routeNodes[i].nodeType == RouteNodeType.Milestone)
				{
					Debug.Log("Map " + mapNum + " node ");
				}

				// If the location generator returns null, the node falls through and becomes a
				// minor camp below.
				if (route.routeNodes[i].IsLocationType())
				{
					location = locationGenerator.GetRandomLocation(route.routeNodes[i], mapNum);
					if (location != null)
					{
						route.routeNodes[i].SetLocation(location);
						continue;
					}
				}

				if (route.routeNodes[i].nodeType == RouteNodeType.Camp || route.routeNodes[i].IsLocationType())
				{
					route.routeNodes[i].nodeType = RouteNodeType.Camp;
					route.routeNodes[i].hasCamp = true;
					route.routeNodes[i].isMajorCamp = false;
					route.routeNodes[i].numCampUses = Config.GetRestUses(false, route.routeNodes[i].location != null && route.routeNodes[i].location.LocationType == LocationType.Milestone);
				}
			}
		}

		/// <summary>
		/// Types without a case here, such as Camp or Milestone, keep their existing event type.
		/// </summary>
		private void GenerateNodeEventTypes()
		{
			for (int i = 0; i < route.routeNodes.Count; i++)
			{
				switch (route.routeNodes[i].nodeType)
				{
					case RouteNodeType.None: route.routeNodes[i].eventType = GetRandomCampEventType(); break;
					case RouteNodeType.Fortification: route.routeNodes[i].eventType = GameEventType.Fortification; break;
					case RouteNodeType.Food:
						route.routeNodes[i].eventType = GameEventType.Reward;
						route.routeNodes[i].rewardType = RewardType.Food; break;
					case RouteNodeType.Loot:
						route.routeNodes[i].eventType = GameEventType.Reward;
						route.routeNodes[i].rewardType = RewardType.ValuableTrash; break;
				}
			}
		}

		private GameEventType GetRandomCampEventType()
		{
			// The thresholds give 60% Encounter, 30% Mixed, 5% Reward and 5% Fluff.
			double r = rnd.NextDouble();
			if (r < 0.6f)
				return GameEventType.Encounter;
			else if (r < 0.9f)
				return GameEventType.Mixed;
			else if (r < 0.95f)
				return GameEventType.Reward;

			return GameEventType.Fluff;
		}

		private void GenerateRoadSteps()
		{
			// Each road, including roads on hidden paths, gets its own random event steps.
			for (int i = 0; i < route.routeRoads.Count; i++)
				route.routeRoads[i].eventSteps = roadGenerator.GetRandomSteps(route.routeRoads[i]);
		}

		/// <summary>
		/// Breadth-first reveal starting from every known node. It uncovers up to
		/// guaranteedUncovers roads that are unknown and unlocked, along with their end nodes.
		/// </summary>
		private void UncoverRoute()
		{
			route.StartNode.isKnown = true;

			if (routeConfig.guaranteedUncovers <= 0)
				return;

			int uncoveredNodePaths = 0;
			RouteNode tempCurrNode;
			RouteRoad tempCurrRoad;
			Queue<RouteRoad> roadQueue = new Queue<RouteRoad>();

			// Queue all the known nodes roads
			for (int i = 0; i < route.routeNodes.Count; i++)
			{
				// All pre-uncovered nodes
				if (route.routeNodes[i].isKnown)
					EnqueRoads(roadQueue, route.routeNodes[i].GetOutgoingRoads());
			}

			// A road reachable from two nodes can be queued twice. The second dequeue finds it
			// already known, so it is not counted again.
			while (roadQueue.Count > 0 && uncoveredNodePaths < routeConfig.guaranteedUncovers)
			{
				tempCurrRoad = roadQueue.Dequeue();
				tempCurrNode = route.GetNodeByUID(tempCurrRoad.endNodeUID);

				// Only a newly revealed road counts toward the limit. Locked roads are never
				// revealed.
				if (!tempCurrRoad.isKnown && !tempCurrRoad.isLocked && tempCurrNode != null)
				{
					tempCurrRoad.isKnown = true;
					tempCurrNode.isKnown = true;
					uncoveredNodePaths++;
				}

				// Note that the road might be pre-uncovered, by letting the logic lie in the if-clause we allow crawling on un-generated nodes to continue
				if (tempCurrRoad.isKnown)
					EnqueRoads(roadQueue, tempCurrNode.GetOutgoingRoads());
			}
		}

		/// <summary>
		/// Roads already known or locked are filtered out, so the search never walks through locked
		/// roads.
		/// </summary>
		private void EnqueRoads(Queue<RouteRoad> queue, List<RouteRoad> roads)
		{
			for (int i = 0; i < roads.Count; i++)
			{
				if (!roads[i].isKnown && !roads[i].isLocked)
					queue.Enqueue(roads[i]);
			}
		}
	}
}
