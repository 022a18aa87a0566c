/*
 * Picks and lists location assets held in the database's data collection. The random pick keeps
 * only legal entries whose names are not already used. It lowers the requested rarity one step at
 * a time until something matches or no rarity is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NowhereProphet.Travel;
using Nortevik.ScriptableObjectDatabase;

namespace NowhereProphet.AssetPrototypes
{
	public class LocationDatabase : Database<LocationData>
	{
		public LocationDatabase() { }

		public LocationData GetRandomLocation(LocationType locationType, TerrainType terrainType, int level, List<string> usedLocationNames, Rarity targetRarity, int routeNum, Random rnd)
		{
			List<LocationData> possible = new List<LocationData>();

			// The loop runs only while nothing has matched and the rarity is still above None, so
			// a target at or below None skips it and the method returns null.
			while (possible.Count == 0 && targetRarity > Rarity.None)
			{
				possible = data.Where(b => b.IsLegal(locationType, terrainType, targetRarity, routeNum) && (usedLocationNames == null || !usedLocationNames.Contains(b.name))).ToList();
				
				if (possible.Count == 0)
				{
					// The rarity drops from Mythic to Legendary to Rare to Common, and any other
					// rarity goes straight to None, which ends the loop. For example, Rare with no
					// match tries Common next, then stops.
					if (targetRarity == Rarity.Mythic)
						targetRarity = Rarity.Legendary;
					else if (targetRarity == Rarity.Legendary)
						targetRarity = Rarity.Rare;
					else if (targetRarity == Rarity.Rare)
						targetRarity = Rarity.Common;
					else
						targetRarity = Rarity.None;
				}
			}

			if (possible.Count == 0)
				return null;
			return possible.GetRandom(rnd);
		}

		public List<LocationData> GetAllLocations(LocationType type)
		{
			return data.Where(b => b.locationType == type).ToList();
		}

		public List<LocationData> GetAllLocations(LocationType type, bool includeImpossible)
		{
			return data.Where(b => b.locationType == type && (includeImpossible || b.rarity != Rarity.Impossible)).ToList();
		}
	}
}
