/*
 * Picks a random grid setup that is legal for the given faction, terrain and level.
 */
using System.Collections.Generic;
using UnityEngine;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.Travel;

namespace NowhereProphet.AssetPrototypes
{
	public class GridSetupDatabase : Database<GridSetupData>
	{
		public GridSetupData GetRandomGridSetup(Faction faction, TerrainType terrain, int level)
		{
			List<GridSetupData> possible = data.FindAll(item => item.IsLegal(faction, terrain, level));
			// When nothing is legal, it logs a warning and draws from every entry instead, so a
			// grid setup is still returned.
			if (possible.Count == 0)
			{
				Debug.LogWarning("[GridSetupDatabase] No grid setup for " + faction + ", " + terrain + ", level " + level + ". Using any.");
				possible = data;
			}
			return possible[Random.Range(0, possible.Count)];
		}
	}
}
