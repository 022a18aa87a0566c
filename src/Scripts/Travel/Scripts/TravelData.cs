/*
 * Holds the saved state of the travel phase: progress flags for the current node, queued delayed
 * and quest events, the active route, which journey edges were visited, and the building in use.
 * The building is stored as an index into the current location's buildings so that it survives
 * serialization, with a reference cached on demand.
 */
using JsonFx.Json;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.GameEvents;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Travel
{
    public class TravelData
    {
        public enum TravelScreen
        {
            Rest, Road, Shop, Followers, OperatorDetails, OperatorTalents, OperatorDeck, Cargo, Recruiting, Teacher, RouteDecision
        }

        public Journey journey;

        //Travel Screen
        public bool isTravelling;

        /// <summary>
        /// All three are cleared by TravelController.StartTravel when the convoy leaves a node.
        /// </summary>
        public bool hasTriggeredNodeEvent;
        public bool hasEnteredLocation;
        public bool hasTriggeredLocationEvent;

        public List<DelayedTravelGameEvent> delayedTravelEvents = new List<DelayedTravelGameEvent>();
        public List<QuestNodeGameEvent> questNodeEvents = new List<QuestNodeGameEvent>();

        //Routes
        public int currentRouteId;
        public Route CurrentRoute;
        /// <summary>
        /// Indexed by journey edge id, matching currentRouteId.
        /// </summary>
        public bool[] visitedEdges;

        //Locations
        [System.NonSerialized]
        [JsonIgnore]
        private Building _currentBuilding;

        /// <summary>
        /// -1 means no building is in use.
        /// </summary>
        public int currentBuildingIndex = -1;

        /// <summary>
        /// Returns null when there is no current location. Otherwise it returns the cached
        /// reference, or rebuilds it from the index. For example, index 2 with 3 buildings caches
        /// buildings[2], while index 3 gives null.
        /// </summary>
        [JsonIgnore]
        public Building CurrentBuilding {
            get
            {
                if (CurrentRoute.CurrentLocation == null)
                {
                    return null;
                }
                if (_currentBuilding!=null)
                {
                    return _currentBuilding;
                }
                if (currentBuildingIndex>=0 && currentBuildingIndex < CurrentRoute.CurrentLocation.buildings.Count)
                {
                    _currentBuilding = CurrentRoute.CurrentLocation.buildings[currentBuildingIndex];
                    return _currentBuilding;
                }
                return null;
            }
            // A null value or a missing location clears both fields. A building that is not in the
            // location's list still gets cached, but IndexOf stores -1, so it is lost after saving
            // and loading.
            set
            {
                if (value == null || CurrentRoute.CurrentLocation==null) { 
                    _currentBuilding = null;
                    currentBuildingIndex = -1;
                } else
                {
                    _currentBuilding = value;
                    currentBuildingIndex = CurrentRoute.CurrentLocation.buildings.IndexOf(value);
                }

            }
        }
    }
}
