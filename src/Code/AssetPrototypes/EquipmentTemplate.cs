/*
 * Editor-made asset describing an equipment item: localized name and description, art, item type
 * and rarity, the inclusive level range it can drop in, and its gear effects (card sources, timed
 * buffs and a power).
 */
using UnityEngine;
using Nortevik.Localization;
using NowhereProphet.Convoy;

namespace NowhereProphet.AssetPrototypes
{
	public class EquipmentTemplate : ScriptableObject
	{
		[LocalizerKey(1)]
		public string itemName;
		[LocalizerKey(3)]
		public string description;
		public Sprite image;
		public Equipment.ItemType type;
		public Rarity rarity = Rarity.Common;

		[Header("Drop")]
		public int minLevel;
		public int maxLevel = Config.maxEnemyLevel;

		[Header("Effects")]
		public CardSourcePair[] gearCardSources = new CardSourcePair[0];
		public GearBuffEffect[] gearBuffEffects = new GearBuffEffect[0];
		public GearPowerEffect gearPowerEffect;

		/// <summary>
		/// Both bounds are inclusive, so with the defaults any level from 0 up to
		/// Config.maxEnemyLevel qualifies.
		/// </summary>
		public bool CanDropOnLevel(int level)
		{
			return level >= minLevel && level <= maxLevel;
		}

		/// <summary>
		/// True only when at least one card source is listed; a null array counts as none.
		/// </summary>
		public bool HasConflictCards()
		{
			return gearCardSources != null && gearCardSources.Length > 0;
		}
	}
}
