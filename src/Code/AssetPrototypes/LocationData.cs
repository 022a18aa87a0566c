/*
 * Database entry for a location: display texts, background and music layer, the rules that decide
 * where route generation may place it, and its content (an enter event, building effects and
 * building events). Candidates are matched through IsLegal.
 */
using UnityEngine;
using Nortevik.Localization;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.GameEvents;
using NowhereProphet.Travel;

namespace NowhereProphet.AssetPrototypes
{
	public class LocationData : BaseModel
	{
		[LocalizerKey(1)]
		public string displayName;
		[LocalizerKey(1)]
		public string displayType;
		[LocalizerKey(3)]
		public string locationHint;
		public Sprite background;
		public Config.MusicType musicLayer;

		[Header("Generation")]
		public LocationType locationType;
		public Rarity rarity = Rarity.Common;
		public TerrainType terrainTypes;
		public int minRouteNum;
		/// <summary>
		/// The route range is inclusive, so with the defaults every route number from 0 to 99
		/// qualifies.
		/// </summary>
		public int maxRouteNum = 99;
		public bool isUnique;
		public bool canLeave = true;
		public bool overrideNodeFaction;
		public Faction factionToOverride;

		[Header("Content")]
		public GameEvent enterEvent;
		public BuildingDataEffect[] buildingsEffect = new BuildingDataEffect[0];
		public BuildingDataEvent[] buildingsEvent = new BuildingDataEvent[0];

		public GameEvent GetEnterEvent()
		{
			return enterEvent;
		}

		/// <summary>
		/// Type and rarity must match exactly, while terrain only needs one shared flag;
		/// minRouteNum 2 with maxRouteNum 4 accepts routes 2, 3 and 4.
		/// </summary>
		public bool IsLegal(LocationType type, TerrainType terrain, Rarity targetRarity, int routeNum)
		{
			return locationType == type &&
				rarity == targetRarity &&
				(terrainTypes & terrain) != 0 &&
				routeNum >= minRouteNum && routeNum <= maxRouteNum;
		}
	}
}
