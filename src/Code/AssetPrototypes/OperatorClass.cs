using System;
using System.Collections.Generic;
using NowhereProphet.Convoy;
using UnityEngine;
using Nortevik.Localization;

namespace NowhereProphet.AssetPrototypes
{
	public class OperatorClass : ScriptableObject
	{
		[LocalizerKey(1)]
		public string className;
		[LocalizerKey(5)]
		public string description;

		public PortraitData portraitData;
		public Gender gender;
		public int startingHealth;
		public GearBuffEffect classBuff;

		public TalentOption[] talentsTier1;
		public TalentOption[] talentsTier2;
		public TalentOption[] talentsTier3;
		public TalentOption[] talentsTier4;

		/// <summary>
		/// Builds up to five talent offers from the tiers whose unlock level is within two of the
		/// given level. Example at level 5: tier 1 (level 4) gives 4 and tier 2 (level 7) gives 1,
		/// for 5 in all. A null seed gives different picks on each call.
		/// </summary>
		public TalentOption[] GetTalentsForLevel(int level, int? seed = null)
		{
			int targetLevel;
			TalentOption[] talents;
			int numWantedCards = 5;
			System.Random rnd = seed == null ? new System.Random() : new System.Random(seed.Value);
			List<TalentOption> results = new List<TalentOption>(5);
			
			for (int tier = 0; tier < 4; tier++)
			{
				// Get level required to draw from this tier
				targetLevel = GetTargetLevelForTier(tier);
				if (targetLevel <= 0)
					continue;

				// Get how many cards we want to draw from this tier
				int numWantedCardsFromTier = GetNumCardsFromTier(level, targetLevel);
				if (numWantedCardsFromTier <= 0)
					continue;

				// Get the talents to draw from
				talents = GetTalentsForTier(tier);

				// Only draw as many cards as available talents (minus already obtained talents) in this pool
				numWantedCardsFromTier = Mathf.Min(numWantedCardsFromTier, numWantedCards);
				numWantedCardsFromTier = Mathf.Min(numWantedCardsFromTier, talents.Length);

				// Pick a few talents to offer the player
				results.AddRange(talents.GetRandomPicks(numWantedCardsFromTier, rnd));

				// We reduce the amount of cards we want to draw later
				numWantedCards -= numWantedCardsFromTier;
				// Stops once five offers are collected, so later tiers are never reached.
				if (numWantedCards == 0)
					break;
			}

			return results.ToArray();
		}

		public TalentOption[] GetTalentsForTier(int tier)
		{
			if (tier == 3)
				return talentsTier4;
			if (tier == 2)
				return talentsTier3;
			if (tier == 1)
				return talentsTier2;

			return talentsTier1;
		}

		/// <summary>
		/// -1 for tiers outside 0 to 3 makes the caller skip them.
		/// </summary>
		private int GetTargetLevelForTier(int tier)
		{
			if (tier == 0)
				return 1;
			if (tier == 1)
				return 4;
			if (tier == 2)
				return 7;
			if (tier == 3)
				return 10;

			return -1;
		}

		/// <summary>
		/// Offers peak at 5 when the level equals the tier's unlock level and taper to 1 two levels
		/// below and 2 two levels above. Any wider gap gives 0, so that tier is skipped.
		/// </summary>
		private int GetNumCardsFromTier(int level, int targetLevel)
		{
			switch (level - targetLevel)
			{
				case -2:
					return 1;
				case -1:
					return 3;
				case 0:
					return 5;
				case 1:
					return 4;
				case 2:
					return 2;
				default:
					return 0;
			}
		}
	}
}
