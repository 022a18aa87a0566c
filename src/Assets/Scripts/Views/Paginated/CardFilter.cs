/*
 * Filter settings for a card list: search text, group flags, and per-rarity and per-cost toggles.
 */
namespace NowhereProphet.Convoy.Views
{
	public struct CardFilter
	{
		public string filterText;

		public bool showKnownCards;
		public bool showUnknownCards;
		public bool showLeaderCards;
		public bool showConvoyCards;

		public bool showEquipTool;
		public bool showEquipGear;
		public bool showValaubleLuxury;
		public bool showValuableTrash;

		public bool[] rarityFilter;
		public bool[] costFilter;

		public bool isFilterDirty;

		public bool IsRarityInFilter(Rarity rarity)
		{
			if (rarityFilter == null)
				return true;

			// Rarity values start at 1, so Common (1) maps to index 0. An unknown rarity (0), or
			// one beyond the array, counts as shown.
			int index = RarityHelper.GetRarityValue(rarity) - 1;
			if (index < 0 || index >= rarityFilter.Length)
				return true;

			return rarityFilter[index];
		}
	}
}
