/*
 * Location filter for events, made of excluded terrain and faction flags and a route number range.
 */
using System;
using NowhereProphet.Convoy;
using NowhereProphet.Travel;
using UnityEngine;

namespace NowhereProphet.GameEvents
{
	[Serializable]
	public class GameEventConditionLocation
	{
		[EnumFlags] public TerrainType illegalTerrainType;
		[EnumFlags] public Faction illegalFaction;
		
		public int numMinMap;
		public int numMaxMap;
		
		/// <summary>
		/// A null trigger passes. Any shared flag bit excludes; for example, illegal Urban | Crypt
		/// rejects a Crypt trigger. Route bounds are inclusive, and 0 disables a bound.
		/// </summary>
		public bool IsLegal(RouteTriggerData triggerData)
		{
			if (triggerData == null)
			{
				return true;
			}
			if ((int)illegalFaction > 0 && (illegalFaction & triggerData.faction) != 0)
			{
				return false;
			}
			if ((int)illegalTerrainType > 0 && (illegalTerrainType & triggerData.terrainType) != 0)
			{
				return false;
			}
			if (numMinMap > 0 && triggerData.routeNum < numMinMap)
			{
				return false;
			}
			if (numMaxMap > 0 && triggerData.routeNum > numMaxMap)
			{
				return false;
			}
			return true;
		}
	}
}
