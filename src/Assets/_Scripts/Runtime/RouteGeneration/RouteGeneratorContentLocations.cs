/*
 * Builds Location objects for route nodes from a location database and fills them with buildings.
 * Init must run first: it fetches the database and starts the list of used unique location names
 * that every later random lookup receives. Each public method creates a Location from the chosen
 * data and copies the node's level. It then adds buildings, first one per effect entry according
 * to its building type, then one per event entry. Camp effects change the node itself instead of
 * adding a building.
 */
using System.Collections.Generic;
using UnityEngine;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.Travel;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.GameEvents;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteGeneratorContentLocations
    {
        LocationDatabase locationDatabase;
        List<string> usedLocationNames;
        System.Random rnd;

        /// <summary>
        /// All random rolls here, including those made inside the database lookup and the factories
        /// that receive it, use this generator.
        /// </summary>
        public RouteGeneratorContentLocations(System.Random rnd)
        {
            this.rnd = rnd;
        }

        /// <summary>
        /// Calling this again also clears the record of used unique names.
        /// </summary>
        public void Init()
        {
            locationDatabase = DatabaseFactory.Instance.GetForGame<LocationDatabase>(string.Empty);
            usedLocationNames = new List<string>();
        }

        public Location GetStartingMilestone(RouteNode node)
        {
            Location loc = new Location();
            // The starting milestone always uses the same fixed database entry, whatever the node.
            loc.SetLocationData(locationDatabase.GetByUuid("_milestone0_camp"));
            loc.level = node.level;

            GenerateBuildings(node, loc);
            return loc;
        }
        public Location GetMilestone(RouteNode node, string name)
        {
            Location loc = new Location();
            loc.SetLocationData(locationDatabase.GetByUuid(name));
            loc.level = node.level;

            GenerateBuildings(node, loc);
            return loc;
        }
        /// <summary>
        /// Returns null when the database has no data for this combination of type, terrain, level,
        /// rarity and map number, so callers must handle a missing location. Unique data has its
        /// name recorded, and later lookups receive that list of used names.
        /// </summary>
        public Location GetRandomLocation(RouteNode node, int mapNum)
        {
            Rarity rarity = GetRandomLocationRarity(node);
            LocationType locationType = GetLocationType(node.nodeType);
            LocationData data = GetRandomLocationData(locationType,
                                                        node.terrainType,
                                                        node.level,
                                                        rarity,
                                                        mapNum);
            if (data == null)
                return null;

            if (data.isUnique && usedLocationNames != null)
                usedLocationNames.Add(data.name);

            Location loc = new Location();
            loc.SetLocationData(data);
            loc.level = node.level;


            // Ordinary locations get a generated town name. Milestones, strongholds and None are
            // not renamed here.
            if (locationType != LocationType.None &&
                locationType != LocationType.Milestone && 
                locationType != LocationType.Stronghold)
            {
                loc.name = NameGenerator.GetRandomTownName();
            }

            GenerateBuildings(node, loc);

            return loc;
        }
        /// <summary>
        /// Node types without their own location type, such as Food, Loot, Camp or Quest, fall
        /// through to Shop.
        /// </summary>
        LocationType GetLocationType(RouteNodeType nodeType)
        {
            switch (nodeType)
            {
                case RouteNodeType.Milestone:
                    return LocationType.Milestone;
                case RouteNodeType.Location:
                    return LocationType.Event;
                case RouteNodeType.Shop:
                    return LocationType.Shop;
                case RouteNodeType.Heal:
                    return LocationType.Heal;
                case RouteNodeType.Recruiting:
                    return LocationType.Recruiting;
                case RouteNodeType.Teacher:
                    return LocationType.Teacher;
                case RouteNodeType.Fortification:
                    return LocationType.Stronghold;
                default:
                    return LocationType.Shop;
            }
        }

        /// <summary>
        /// Worse routes roll rare more often. The rare chance is 0.05 for Great, 0.2 for Medium and
        /// 0.4 for anything else, and a second roll at a tenth of that upgrades to Legendary. For a
        /// Poor node this gives 0.4 × 0.04 = 1.6% Legendary and 38.4% Rare.
        /// </summary>
        Rarity GetRandomLocationRarity(RouteNode node)
        {
            float rareMod;
            if (node.quality == RouteQuality.Great)
            {
                rareMod = 0.05f;
            }
            else if (node.quality == RouteQuality.Medium)
            {
                rareMod = 0.2f;
            }
            else
            {
                rareMod = 0.4f;
            }

            if (rnd.NextDouble() <= rareMod)
            {
                if (rnd.NextDouble() <= rareMod * 0.1f)
                {
                    return Rarity.Legendary;
                }
                return Rarity.Rare;
            }

            return Rarity.Common;
        }
        
        LocationData GetRandomLocationData(LocationType locationType, 
                                           TerrainType terrainType,
                                           int level,
                                           Rarity rarity,
                                           int routeNum)
        {
            return locationDatabase.GetRandomLocation(locationType,
                                                      terrainType,
                                                      level,
                                                      usedLocationNames,
                                                      rarity,
                                                      routeNum,
                                                      rnd);
        }  

        /// <summary>
        /// Effect buildings are added before event buildings in the location's list.
        /// </summary>
        void GenerateBuildings(RouteNode node,
                               Location location)
        {

         
            LocationData locationData = location.linkedData.Asset;

            for (int i = 0; i < locationData.buildingsEffect.Length;i++)
            {
                AddEffectBuilding(node, location, locationData, locationData.buildingsEffect[i]);
            }

            SetEventBuildings(location,locationData);

        }

        void AddEffectBuilding(RouteNode node, Location location,
                               LocationData data,
                               BuildingDataEffect effectConfig)
        {

            // Only Shop, Camp, Teacher and Recruiting entries are handled; any other building type
            // adds nothing.
            switch (effectConfig.buildingType)
            {
                case Building.BuildingType.Shop:
                    SetShopBuilding(location, 
                                    data,
                                    effectConfig.shopInventory,
                                    effectConfig.isMajor);
                    break;
                case Building.BuildingType.Camp:
                    SetCamp(node,location,effectConfig.isMajor);
                    break;
                case Building.BuildingType.Teacher:
                    SetTeacherBuilding(location, data,effectConfig.isMajor);
                    break;
                case Building.BuildingType.Recruiting:
                    SetRecruitingBuilding(location, data, node,effectConfig.isMajor);
                    break;
            }
        }

        /// <summary>
        /// Adds no building and sets flags on the node instead. The major flag only ever turns on,
        /// so a node hit by several camp effects stays major if any of them was major. Rest uses
        /// come from Config, which is told whether the location is a milestone or stronghold.
        /// </summary>
        void SetCamp(RouteNode node, Location location, bool major)
        {
            node.hasCamp = true;
            node.isMajorCamp = node.isMajorCamp || major;

     
            node.numCampUses = Config.GetRestUses(node.isMajorCamp,
                                                    location != null &&
                                                     (location.LocationType == LocationType.Milestone || 
                                                      location.LocationType == LocationType.Stronghold));
        }

        /// <summary>
        /// Each event entry becomes a one-use Event building linked to its game event. These are
        /// built directly, not through GetEmptyBuilding, so their level isn't set from the
        /// location.
        /// </summary>
        void SetEventBuildings(Location location, LocationData data)
        {
            if (data.buildingsEvent == null || data.buildingsEvent.Length == 0)
                return;

            for(int l=0;l< data.buildingsEvent.Length;l++)
            {
                Building b = new Building();
                b.buildingType = Building.BuildingType.Event;
                b.uses = 1;
                b.nameKey = data.buildingsEvent[l].name;
                b.iconType = data.buildingsEvent[l].icon;
                b.isDangerous = data.buildingsEvent[l].isDangerous;
                b.buildingEvent = new AssetLink<GameEvent>(data.buildingsEvent[l].buildingEvent);
                location.buildings.Add(b);
            }
          
        }

        Building GetEmptyBuilding(Location location, LocationData data)
        {
            Building b = new Building();
  
            b.level = location.level;

            return b;
        }
        /// <summary>
        /// Sets uses to -1, unlike the single use of teacher and recruiting buildings. The cards
        /// and food cost scale with the location level and the major flag.
        /// </summary>
        void SetShopBuilding(Location location,
                             LocationData data,
                             RewardType[] shopInventory,
                             bool major)
        {

            Building b = GetEmptyBuilding(location, data);
            b.buildingType = Building.BuildingType.Shop;
            b.isMajor = major;
            b.shopCards = Factory<RewardFactory>.Instance.GetShopCards(shopInventory,
                                                                      location.level,
                                                                      major);
            b.uses = -1;
            b.useCost = Config.GetShopFoodCost(location.level, major);
            location.buildings.Add(b);
        
        }
        /// <summary>
        /// The teacher sits two levels above its location and offers one random operator class.
        /// </summary>
        void SetTeacherBuilding(Location location, LocationData data, bool major)
        {
            Building b = GetEmptyBuilding(location, data);
            b.buildingType = Building.BuildingType.Teacher;
            b.isMajor = major;
            b.uses = 1;
            b.useCost = Config.GetTeacherLearnCost(location.level, major);
            b.operatorClass = new AssetLink<OperatorClass>(Factory<OperatorFactory>.Instance.GetRandomOperatorClass(rnd));
            b.level += 2;

            location.buildings.Add(b);

        }
        /// <summary>
        /// The recruits' faction is the data's override faction when the data asks for one, and the
        /// node's faction otherwise.
        /// </summary>
        void SetRecruitingBuilding(Location location,
                                           LocationData data,
                                           RouteNode node,
                                           bool major)
        {
            Building b = GetEmptyBuilding(location, data);
            b.buildingType = Building.BuildingType.Recruiting;
            b.isMajor = major;
            b.uses = 1;
            b.faction = data.overrideNodeFaction ? data.factionToOverride : node.faction;
            b.followerCards = Factory<FollowerFactory>.Instance.GetFollowerShopCards(b.faction,
                                                                    location.level,
                                                                    major,
                                                                    rnd);
            location.buildings.Add(b);
        }
    }
}
