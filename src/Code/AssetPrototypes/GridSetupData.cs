/*
 * Database entry saying which conflict grids it may furnish, through faction and terrain flag sets
 * and an inclusive level range, plus the follower pools and weathers drawn from when a grid is
 * built. GridSetupDatabase filters entries with IsLegal; the chosen entry then supplies a random
 * unit for each obstacle slot type and a random weather.
 */
using UnityEngine;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.Conflict;
using NowhereProphet.Travel;

namespace NowhereProphet.AssetPrototypes
{
	public class GridSetupData : BaseModel
	{
		[Header("Legal for")]
		public Faction factions;
		public TerrainType terrains;
		public int minLevel;
		public int maxLevel = Config.maxEnemyLevel;

		[Header("Units")]
		public CardFollower[] obstacles = new CardFollower[0];
		public CardFollower[] lootables = new CardFollower[0];
		public CardFollower[] hazards = new CardFollower[0];
		public CardFollower[] advantages = new CardFollower[0];

		[Header("Weather")]
		public string[] weathers = new string[0];

		/// <summary>
		/// Faction and terrain are bit flags, so an entry with two terrain flags set matches either
		/// one; both level bounds are inclusive.
		/// </summary>
		public bool IsLegal(Faction faction, TerrainType terrain, int level)
		{
			return (factions & faction) != 0 && (terrains & terrain) != 0 && level >= minLevel && level <= maxLevel;
		}

		public CardFollower GetObstacleOfType(ConflictGridConfig.SlotObstacleType type)
		{
			switch (type)
			{
				case ConflictGridConfig.SlotObstacleType.Obstacle:
					return GetRandomUnit(obstacles);
				case ConflictGridConfig.SlotObstacleType.Lootable:
					return GetRandomUnit(lootables);
				case ConflictGridConfig.SlotObstacleType.Hazard:
					return GetRandomUnit(hazards);
				case ConflictGridConfig.SlotObstacleType.Advantage:
					return GetRandomUnit(advantages);
				// Slot types without a pool here get no unit.
				default:
					return null;
			}
		}

		public string GetRandomWeather()
		{
			// Random.value lies in 0..1, so with a hard weather chance of 0.25 about three calls
			// in four return no weather.
			if (weathers.Length == 0 || Random.value > Config.hardWeatherChance)
				return string.Empty;
			return weathers[Random.Range(0, weathers.Length)];
		}

		/// <summary>
		/// Shared picker for the four pools; an empty pool yields null, and the int overload of
		/// Random.Range excludes its upper bound, which keeps the index inside the array.
		/// </summary>
		private CardFollower GetRandomUnit(CardFollower[] units)
		{
			if (units.Length == 0)
				return null;
			return units[Random.Range(0, units.Length)];
		}
	}
}
