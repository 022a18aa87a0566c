/*
 * A road between two route nodes. It holds the endpoint guids, its length, wiggle points for
 * display, event settings, the event steps along it and the current traversal state.
 * ConnectToNodes fills it from two nodes. EnterTowards then picks a direction and start position,
 * and travel repeats CanStep and DoStep, reading GetCurrentEventStep, until HasReachedEndOfRoad.
 * Step positions run from 0 to numSteps − 1. The values −1 and numSteps mark the start and end
 * nodes.
 */
using NowhereProphet.GameEvents;
using NowhereProphet.Travel.Views;
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

namespace NowhereProphet.Travel
{
    public class RouteRoad
    {
        public enum Direction
        {
            StartToEnd,
            EndToStart
        }

        // identification
        public string guid;
        /// <summary>
        /// An empty string means "not yet set". ConnectToNodes fills each UID only while it is
        /// empty, so connecting again keeps the original endpoints.
        /// </summary>
        public string startNodeUID = string.Empty;
        public string endNodeUID = string.Empty;
        public float length;
        public float[] displayPointsX;
        public float[] displayPointsY;
        // event config
        public int level;
        public RouteQuality quality;
        public TerrainType terrainType;
        public Faction faction;
        public List<RouteStep> eventSteps = new List<RouteStep>();
        public bool isKnown;
        public bool isLocked;
        public bool isTravelled;
        /// <summary>
        /// At least 1 once ConnectToNodes has run, so every road has one or more steps.
        /// </summary>
        public int numSteps;
        // state
        public int currentStepPos = -1;
        /// <summary>
        /// Chosen by EnterTowards; it decides whether DoStep moves the position up or down and
        /// which UID GetDestinationNodeUID returns.
        /// </summary>
        public Direction currentDirection;
        [JsonIgnore]
        public RouteRoadView view;

        public RouteRoad()
        {
            guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Terrain comes from the start node unless it is Savannah, then from the end node, and
        /// otherwise stays Savannah. Faction comes from the end node. The road is known only if
        /// both nodes are known and locked if either is secret. Step count is the config value
        /// clamped to at least 1. Display points number ceil(numSteps / 3), so 7 steps give 3
        /// points, and none are made when roadNoise is 0.
        /// </summary>
        public void ConnectToNodes(RouteNode startNode, RouteNode endNode, RouteQuality quality, float roadNoise = 1f)
        {
            if (startNodeUID == string.Empty) startNodeUID = startNode.guid;
            if (endNodeUID == string.Empty) endNodeUID = endNode.guid;
            if (startNode.terrainType != TerrainType.Savannah)
            {
                this.terrainType = startNode.terrainType;
            }
            else if (endNode.terrainType != TerrainType.Savannah)
            {
                this.terrainType = endNode.terrainType;
            }
            else
            {
                this.terrainType = TerrainType.Savannah;
            }
            this.faction = endNode.faction;
            this.quality = quality;
            this.isKnown = startNode.isKnown && endNode.isKnown;
            this.isLocked = startNode.isSecret || endNode.isSecret;
            this.length = Vector2.Distance(startNode.GetPosition(), endNode.GetPosition());
            this.numSteps = Mathf.Max(1, Config.GetNumRoadSteps(this.length, quality));
            if(roadNoise != 0) SetRandomDisplayPoints(Mathf.CeilToInt(numSteps / 3f), quality, roadNoise);
            else SetRandomDisplayPoints(0, quality, roadNoise);
        }

        /// <summary>
        /// Splits [0, 1] into numPoints + 1 equal sectors and places point i at (i + 1) ×
        /// sectorSize, plus or minus half a sector. The jitter ranges of neighbouring points only
        /// touch, so the fractions stay in order. With 3 points, sectorSize is 0.25 and point 0
        /// falls in [0.125, 0.375]. The offset is drawn in ±roadNoise × (15 − quality as int), for
        /// example ±15 at quality 0 with noise 1. UnityEngine.Random is used here, so these points
        /// do not follow the map generator's seed.
        /// </summary>
        private void SetRandomDisplayPoints(int numPoints, RouteQuality quality, float roadNoise)
        {
            float sectorSize = 1f / (numPoints + 1f);
            float deviation = sectorSize * .5f;
            float adjustedNoise = roadNoise * (15f - (int)quality);
            displayPointsX = new float[numPoints];
            displayPointsY = new float[numPoints];
            for (int i = 0; i < numPoints; i++)
            {
                var s = (1+i) * sectorSize + UnityEngine.Random.Range(-deviation, deviation);
                var p = UnityEngine.Random.Range(-adjustedNoise, adjustedNoise);
                displayPointsX[i] = s;
                displayPointsY[i] = p;
            }
        }

        /// <summary>
        /// Pairs the stored fraction and offset arrays into vectors; nothing random is drawn here
        /// despite the name.
        /// </summary>
        public Vector2[] GetRandomDisplayPoints()
        {
            Vector2[] points = new Vector2[displayPointsX.Length];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new Vector2(displayPointsX[i], displayPointsY[i]);
            }
            return points;
        }

        /// <summary>
        /// Entering toward the start node means travelling EndToStart from position numSteps. Any
        /// other node, including one not on this road, is treated as the end, and travel runs
        /// StartToEnd from −1. view is used without a null check, so it must be set before this is
        /// called.
        /// </summary>
        public void EnterTowards(RouteNode targetNode)
        {
            currentDirection = startNodeUID == targetNode.guid ? Direction.EndToStart : Direction.StartToEnd;
            currentStepPos = (currentDirection == Direction.StartToEnd) ? -1 : numSteps;
            view.EnterRoad();
        }

        /// <summary>
        /// True until the position reaches the far sentinel for the current direction: −1 when
        /// going back, numSteps when going forward.
        /// </summary>
        public bool CanStep()
        {
            if (currentDirection == Direction.EndToStart)
            {
                return currentStepPos > -1;
            }
            return currentStepPos < numSteps;
        }

        /// <summary>
        /// Moves one step in the current direction. With numSteps 3 going forward, the position
        /// runs −1 → 0 → 1 → 2 → 3, so four calls reach the end. The view is refreshed only while
        /// the road is not yet marked travelled, and only if a view exists.
        /// </summary>
        public void DoStep()
        {
            if (currentDirection == Direction.StartToEnd)
            {
                currentStepPos++;
            }
            else
            {
                currentStepPos--;
            }
            if (view != null && !isTravelled)
            {
                view.UpdateTravelled();
            }
        }

        public bool HasReachedEndOfRoad()
        {
            if (currentDirection == Direction.EndToStart)
            {
                return currentStepPos == -1;
            }
            return currentStepPos == numSteps;
        }

        /// <summary>
        /// Returns nothing on a road already travelled. Otherwise it returns the first event step
        /// whose position equals the current one, or null at the sentinels and at empty steps.
        /// </summary>
        public RouteStep GetCurrentEventStep()
        {
            if (isTravelled) return null;
            for (int i = 0; i < eventSteps.Count; i++)
            {
                if (eventSteps[i].position == currentStepPos)
                {
                    return eventSteps[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Forward travel heads to the end node's UID, backward travel to the start node's.
        /// </summary>
        public string GetDestinationNodeUID()
        {
            return currentDirection == Direction.StartToEnd ? endNodeUID : startNodeUID;
        }

        /// <summary>
        /// Computed from the position alone, whatever the direction. With numSteps 3, position 1
        /// gives 2 / 4 = 0.5, −1 gives 0, and 3 or beyond gives 1. Travel in the EndToStart
        /// direction therefore begins at 1 and falls toward 0.
        /// </summary>
        public float GetCompletionPercentage()
        {
            if (currentStepPos < 0) return 0f;
            if (currentStepPos > numSteps) return 1f;
            return (currentStepPos + 1f) / (numSteps + 1f);
        }

        /// <summary>
        /// Unlike the node version, rewardType is always Food and no fortification flag is set.
        /// </summary>
        public RouteTriggerData GetRouteTriggerData()
        {
            return new RouteTriggerData()
            {
                level = level,
                terrainType = terrainType,
                rewardType = RewardType.Food,
                faction = faction,
                quality = quality
            };
        }

        /// <summary>
        /// After the summary, writes one character per step from 0 to numSteps − 1: the letter of
        /// the first event at that position, or "_" when there is none.
        /// </summary>
        public override string ToString()
        {
            string str = string.Format("[RouteRoad] Level: {0}, Quality: {1}, TerrainType: {2}, Faction: {3}", level, quality, terrainType, faction );
            str += "\nSteps: ";
            bool foundEvent;
            for (int i = 0; i < numSteps; i++)
            {
                foundEvent = false;
                for (int j = 0; j < eventSteps.Count; j++)
                {
                    if (i == eventSteps[j].position)
                    {
                        str += GetCharForEventType(eventSteps[j].eventType);
                        foundEvent = true;
                        break;
                    }
                }
                if (!foundEvent) str += "_";
            }
            return str;
        }

        /// <summary>
        /// Maps each event type to one letter; any type not listed prints as "?".
        /// </summary>
        private string GetCharForEventType(GameEventType eventType)
        {
            switch(eventType)
            {
                case GameEventType.Fortification: return "F";
                case GameEventType.Encounter: return "E";
                case GameEventType.Fluff: return "L";
                case GameEventType.Mixed: return "M";
                case GameEventType.Negative: return "N";
                case GameEventType.Reward: return "R";
                case GameEventType.Scripted: return "S";
            }
            return "?";
        }
    }
}
