/*
 * Holds the game's tuning values and the small formulas built on them: rarity rolls, operator
 * level and XP curves, travel, rest, shop and recruit costs, skill-check odds, conflict momentum,
 * hand sizes, enemy scaling, AI surrender odds, daily-run seeds and leaderboard names, music
 * names, UI colors, and string keys for perks, tutorials, resource paths, saves and scene data.
 * Most methods are plain arithmetic on their arguments; the rest also draw from
 * UnityEngine.Random, read perk values or mutators through ConvoyHolder, or read a journey-scoped
 * stat. Rarity calls chain downward: the reward helpers pick the equipment roll or the general
 * roll, and a first roll that passes hands off to a second roll that decides Rare versus
 * Legendary. The only call-order dependency is travel music: SetBaseTravelMusicTrack writes the
 * field that GetTravelMapMusicName returns, which reads Map1 until that setter is called.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Global configuration.
/// Static Config class with some public constant fields for game balance and mechanisms.
/// </summary>
/// <remarks>
/// Right now this works well when there is only a single global configuration for the game. 
/// If we want to eventually establish difficulty settings in the future, or have them be modded,
/// this would need to be reformatted to not be static so that it can be passed around.
/// 
/// Another anticipated possible change, is that things might change in substeps. E.g. difficulty or map settings can change during a game,
/// directly affecting rules that are based in this class. Possibly this would eventually include the Config variables of background cards, locations, and other things too. 
/// Should that happen, instead of static values with const initializers like this, it might be best to keep a list/storage of rule changes,
/// that can be re-read globally.
/// </remarks>
namespace NowhereProphet
{
    /// <summary>
    /// Every member is static. The mutable fields are conferenceVersion, baseMusicTrack and the
    /// three public musicFinalCombat/musicCombatPre/musicCombatPost strings; the arrays and colors
    /// are readonly and the rest are const.
    /// </summary>
    public static class Config
    {
		/*Platform settings*/
		
		/// <summary>
		/// Is this a build that is just for a conference presentation.
		/// </summary>
		public static bool conferenceVersion = false;

		/*Localization*/

		public static readonly string[] availableISOCodes = new[]{ 
  			Nortevik.Localization.LanguageToIsoMapping.GetIsoCodeFor(SystemLanguage.English),
			Nortevik.Localization.LanguageToIsoMapping.GetIsoCodeFor(SystemLanguage.German),
			Nortevik.Localization.LanguageToIsoMapping.GetIsoCodeFor(SystemLanguage.French),
			Nortevik.Localization.LanguageToIsoMapping.GetIsoCodeFor(SystemLanguage.Chinese)};
		
		/// <summary>
		/// Holds the same four codes as availableISOCodes, built through the same
		/// LanguageToIsoMapping lookup; the two arrays are separate, so a language can be listed in
		/// one without the other.
		/// </summary>
		public static readonly string[] completeLanguages = new[]{ 
			Nortevik.Localization.LanguageToIsoMapping.GetIsoCodeFor(SystemLanguage.English),
			Nortevik.Localization.LanguageToIsoMapping.GetIsoCodeFor(SystemLanguage.German),
			Nortevik.Localization.LanguageToIsoMapping.GetIsoCodeFor(SystemLanguage.French),
			Nortevik.Localization.LanguageToIsoMapping.GetIsoCodeFor(SystemLanguage.Chinese)};

		/// <summary>
		/// Both this array and convoyPerkUnlockValues hold three entries that line up by position,
		/// e.g. ConflictsWon with 50 and milestonesReached with 15.
		/// </summary>
		public static readonly string[] convoyPerkUnlockStatKeys = new[]{ "ConflictsWon", "milestonesReached", "ConflictBossesDefeated" };
		public static readonly int[] convoyPerkUnlockValues = new[]{ 50, 15, 25 };
		
		/*Global Numbers*/

        //how much we can alt+enter (edit) a traveler's stats
        public const int maxTravelStat = 100;

		public const int maxFollowerNameChars = 16;
        
		public const int maxOperatorNameChars = 32;
		public const string cannibalFlag = "CANNIBAL";
		public const string slaverFlag = "SLAVER";
		
		public const int maxCardsPerItem = 1;
		public const int maxBuffsPerItem = 3;

		public const float FoodValue = 1.0f;
		public const float FollowerValue = 2.0f;

		public const string meatValuableDataName = "Food_Meat";

		//change this when upgrading the inventory screen space
		public const int maxFollowersPerCard = 8;

		public const string convoyHermitUnlockId = "CONVOY_HERMIT";
		public const string convoyForgottenUnlockId = "CONVOY_FORGOTTEN";
		public const string classNeededForHermit = "Banshee";
		public const int numCardsToForgetForForgotten = 12;

		public const int woundsToKill = 2;

		public const int followerWoundedAttack = 0;
		public const int followerWoundedHealth = -1;
		public const int followerWoundedCost = -1;

		public const int followerBlessedAttack = 1;
		public const int followerBlessedHealth = 0;
		public const int followerBlessedCost = 0;

		#region Rarity
		//chance for a thing to be at least rare. If not a thing is common.
		private const float rarityChanceRare = 10f;
		//If something is considered rare, this is the additional legendary chance.
		private const float rarityChanceLegenday = 10f;
		//mythic is a special rarity for follower cards that are step up a generic legendary. So it is not included in the percentages and redistributed.
		private const float rarityChanceMythic = 2f;

		/// <summary>
		/// Each level above 1 removes this many points from the 100-point roll range in
		/// GetRandomRarity and GetRandomRareRarity; levels 0 and 1 get no reduction because
		/// GetRarityLevelBonus clamps level-1 at zero.
		/// </summary>
		private const int rarityLevelBonusFactor = 3;

		/// <summary>
		/// Random.value lies in 0..1 inclusive, so f spans 0 up to 100 minus the level bonus, and
		/// the rare branch is taken when f is at or below 10. Level 1: range 0..100, about 10%.
		/// Level 5: bonus 12, range 0..88, about 11.4%. From level 31 the range is at most 10
		/// points wide (negative from level 35), so f can no longer exceed 10 and every call moves
		/// on to the rare roll.
		/// </summary>
		public static Rarity GetRandomRarity(int level = 0) {
			float f = UnityEngine.Random.value * (100 - GetRarityLevelBonus(level));
            if (f <= rarityChanceRare) return GetRandomRareRarity(level);
			return Rarity.Common;
		}
		/// <summary>
		/// Uses the same shrinking range, tested against the 10-point legendary cut: about 10%
		/// Legendary at level 1 and 10/88, or 11.4%, at level 5. Called on its own it yields only
		/// Rare or Legendary, never Common.
		/// </summary>
		public static Rarity GetRandomRareRarity(int level = 0) {
			float f = UnityEngine.Random.value * (100 - GetRarityLevelBonus(level));
            if (f <= rarityChanceLegenday) return Rarity.Legendary;
			return Rarity.Rare;
		}
		/// <summary>
		/// Example: level 4 gives (4-1)*3 = 9 points; levels 0 and 1 both give 0 because of
		/// Mathf.Max.
		/// </summary>
		private static int GetRarityLevelBonus(int level) { 
			return Mathf.Max(0, level-1) * rarityLevelBonusFactor;
		}
		public static Rarity GetRandomEventRarity() {
			float f = UnityEngine.Random.value;
            if (f <= maxHealthVariation) return Rarity.Rare;
			return Rarity.Common;
		}	
		/// <summary>
		/// Equipment uses the level-threshold curve of GetRandomEquipmentRarity; every other
		/// RewardType uses the percentage roll of GetRandomRarity.
		/// </summary>
		public static Rarity GetRandomRewardRarity(RewardType rewardType, int level) {
			switch(rewardType) {
				case RewardType.Equipment:
					return GetRandomEquipmentRarity(level);
				default:
					return GetRandomRarity(level);
			}
		}
		/// <summary>
		/// Counterpart of GetRandomRewardRarity for rewards already known to be at least Rare, so
		/// the result is Rare or Legendary.
		/// </summary>
		public static Rarity GetRandomRewardRareRarity(RewardType rewardType, int level) {
			switch(rewardType) {
				case RewardType.Equipment:
					return GetRandomEquipmentRareRarity(level);
				default:
					return GetRandomRareRarity(level);
			}
		}

		//these use whole numbers for clarity even though the level is always a multiple of 3
		public static Rarity GetRandomEquipmentRarity(int level = 0) {
			float f = UnityEngine.Random.value * 100f;
			// Percent chance of reaching at least Rare: (level-3)*10, kept between level/2 and 80.
			// Level 3 gives 1.5, level 6 gives 30, level 9 gives 60, and level 11 and above hit
			// the 80 cap. At level 0 the threshold is 0, so only a roll of exactly 0 escapes
			// Common.
			float threshold = Mathf.Clamp((level - 3) * 10f, level/2f, 80f);
			// A roll above the threshold misses and gives Common; a roll at or below it falls
			// through to the rare-tier roll.
			if (f > threshold) return Rarity.Common;
			return GetRandomEquipmentRareRarity(level);
		}
		public static Rarity GetRandomEquipmentRareRarity(int level = 0) {
			float f = UnityEngine.Random.value * 100f;
			// Percent chance of Legendary: (level-7)*5, kept between level/2 and 40. Level 6: -5
			// is raised to 3. Level 9: 10. Level 15 and above: 40. At level 0 the threshold is 0,
			// so the result is effectively always Rare.
			float threshold = Mathf.Clamp((level - 7) * 5f, level/2f, 40f);
			if (f > threshold) return Rarity.Rare;
			return Rarity.Legendary;
		}
		/// <summary>
		/// Works out how many Legendary and Rare slots a follower reward gets, then fills the array
		/// in that order and uses Common for the rest. A Mythic base gives a fixed 2 Legendary and
		/// 1 Rare. A Legendary base gives 1 Legendary plus rolls for a second Legendary and a Rare.
		/// A Rare base gives 1 Rare plus a Legendary roll. Other bases start with none. Slots
		/// beyond count are dropped, and the array is not shuffled, so index 0 holds the best
		/// rarity.
		/// </summary>
		public static Rarity[] GetFollowerRewardRarities(Rarity baseRarity, int level,int count) {
			Rarity[] rarities = new Rarity[count];
			int legendaries = 0;
			int rares = 0;
			switch(baseRarity) {
				case Rarity.Mythic:
					legendaries = 2;
					rares = 1;
					break;
				case Rarity.Legendary:
					legendaries = 1;
					// Example at level 5: GetRecruitLegendaryChance gives 0.2 + 5*0.04 = 0.4,
					// halved to 0.2, so one call in five adds a second Legendary.
					if (UnityEngine.Random.value < GetRecruitLegendaryChance(false, level) * 0.5f) legendaries++;
					// This roll uses the full recruit rare chance, not half of it: 0.4 +
					// level*0.08, which passes 1 at level 8 and from then on always adds the Rare.
					if (UnityEngine.Random.value < GetRecruitRareChance(false, level)) rares++;
					break;
				case Rarity.Rare:
					rares = 1;
					if (UnityEngine.Random.value < GetRecruitLegendaryChance(false, level) * 0.5f) legendaries++;
					break;
			}
			// Every base rarity, Common included, gets this last roll for one more Rare at half
			// the recruit rare chance; at level 5 that is 0.8 * 0.5 = 0.4.
			if (UnityEngine.Random.value < GetRecruitRareChance(false, level) * 0.5f) rares++;
			for(int i=0; i<count; i++) {
				if (legendaries > 0) { rarities[i] = Rarity.Legendary; legendaries--; }
				else if (rares > 0) { rarities[i] = Rarity.Rare; rares--; }
				else { rarities[i] = Rarity.Common; }
			}
			return rarities;
		}
		/// <summary>
		/// Always returns numCardsWhenRecruiting (3) entries. A guaranteed bonus comes first. With
		/// isMajor true it is a Legendary above level 4 and a Rare otherwise. With isMajor false it
		/// is a Legendary above level 8, a Rare at levels 5 to 8, and nothing below that. Two
		/// independent rolls can then each add one more. Example: isMajor, level 6: one guaranteed
		/// Legendary, a 0.88 Rare chance and a 0.44 Legendary chance, so Legendary, Rare, Common is
		/// the most likely set.
		/// </summary>
		public static Rarity[] GetRecruitRarities(int level, bool isMajor) {
			int rareBonus = 0;
			int legendaryBonus = 0;
			if (isMajor) {
				if (level > 4) {
					legendaryBonus ++;
				} else {
					rareBonus ++;
				}
			} else {
				if (level > 8) legendaryBonus++;
				else if (level > 4) rareBonus++;
			}
            if (UnityEngine.Random.value < GetRecruitRareChance(isMajor, level)) rareBonus++;
			if (UnityEngine.Random.value < GetRecruitLegendaryChance(isMajor, level)) legendaryBonus++;
			var rarities = new List<Rarity>();
			// The fill is best-first, and bonuses that do not fit into the three slots are
			// discarded.
			for(int i = 0; i < numCardsWhenRecruiting; i++) {
				if (legendaryBonus > 0) { rarities.Add(Rarity.Legendary); legendaryBonus--; }
				else if (rareBonus > 0) { rarities.Add(Rarity.Rare); rareBonus--; }
				else { rarities.Add(Rarity.Common); }
			}
			// Because the list was built best-first, Shuffle is called on it before it is copied
			// out to the array.
			rarities.Shuffle();
			return rarities.ToArray();
		}
		/// <summary>
		/// Grows linearly with level: 0.4 at level 0, 0.8 at level 5, and above 1 from level 8,
		/// where rolls against it always succeed.
		/// </summary>
		public static float GetRecruitRareChance(bool isMajor, int level) {
			return 0.4f + level * 0.08f;
		}
		/// <summary>
		/// 0.2 at level 0 and 0.4 at level 5; it reaches 1.0 only at level 20.
		/// </summary>
		public static float GetRecruitLegendaryChance(bool isMajor, int level) {
			return 0.2f + level * 0.04f;
		}
		#endregion

		#region Operator Stats
		public static int GetNumHealthPerLevel(Difficulty diff) {
			switch(diff) {
				case Difficulty.Easy:
					return 2;
				default:
					return 1;
			}
		}
		public static int GetNumFocusPerLevel(int opsLevel, Difficulty diff) {
			// Focus gains double once opsLevel reaches maxOperatorLevel (10).
			if (opsLevel >= maxOperatorLevel) return 2;
			return 1;
		}
		/// <summary>
		/// Starts from talentOptionsUncoverable (3) and adds the perk for the isTeacher case or the
		/// leader-level case. Mathf.Max keeps the result at 1 or more even when perk values are
		/// negative.
		/// </summary>
		public static int GetNumTalentOptionsUncoverable(bool isTeacher) { 
			int baseNum = talentOptionsUncoverable;
			if (isTeacher) baseNum += ConvoyHolder.Instance.GetPerkValue(perkLearnUncoverCards);
			else baseNum += ConvoyHolder.Instance.GetPerkValue(perkLeaderLevelUncoverCards);
			return Mathf.Max(1, baseNum);
		}
		/// <summary>
		/// Levels 0-3 are tier 0, 4-6 are tier 1, 7-9 are tier 2, and 10 or more are tier 3;
		/// negative levels fall to tier 0. GetLevelUpBatteryCost prices levels through these tiers.
		/// </summary>
		public static int GetTierForLevel(int level) {
			if (level >= 10) return 3;
			if (level >= 7) return 2;
			if (level >= 4) return 1;
			return 0;
		}
		/// <summary>
		/// Tiers outside 1 to 3, including negative ones, map to Common.
		/// </summary>
		public static Rarity GetRarityForTier(int tier) {
			if (tier == 3) return Rarity.Mythic;
			if (tier == 2) return Rarity.Legendary;
			if (tier == 1) return Rarity.Rare;
			return Rarity.Common;
		}
		/// <summary>
		/// Returns the cumulative XP needed to reach a level by summing the per-level step for
		/// levels 1 through level. Level 0 or below gives 0, level 4 gives 10+10+15+15 = 50, and
		/// level 10 gives 200.
		/// </summary>
		public static int GetXpForLevel(int level) {
			int total = 0;
			for(int i=1; i <= level; i++) { 
				//10, 10, 15, 15, 20, 20, 25, 25, 30, 30
				total += Mathf.FloorToInt(1f+(i+1)/2f) * 5;
			}
			return total;
		}
		/// <summary>
		/// Priced by tier: level 3 costs 10, level 4 costs 15, level 9 costs 20, and level 10 and
		/// above cost 25.
		/// </summary>
		public static int GetLevelUpBatteryCost(int level) {
			switch(GetTierForLevel(level)) {
				case 3: return 25;
				case 2: return 20;
				case 1: return 15;
				default: 
					return 10;
			}
		}
		#endregion

		#region card uncovering and forgetting
		/// <summary>
		/// Always returns one Focus, whatever the card count or level.
		/// </summary>
		public static Convoy.ConvoyStatChange GetCardForgetCosts(int numCards, int level) {
			return new Convoy.ConvoyStatChange(Convoy.ConvoyStat.Focus, 1);
		}
		#endregion


		/// <summary>
		/// Gets the correct version of the scrap power prototype, given the mutator state. If you modify this, you must double check that no cards have that power explicitly..
		/// </summary>
		/// <returns></returns>
		public static string GetScrapPowerName() {
			// Mutators are checked in a fixed order, so when several scrapping mutators are active
			// the first match wins: DrawOtherDeck, then GainEnergy, then RedrawHand. Each returned
			// string is a resource path under the same prefix as pathPowers.
			if (ConvoyHolder.HasMutator(Mutator.Scrapping_DrawOtherDeck)) return "Powers/_Scrap_DrawOtherDeck";
			if (ConvoyHolder.HasMutator(Mutator.Scrapping_GainEnergy)) return "Powers/_Scrap_GainEnergy";
			if (ConvoyHolder.HasMutator(Mutator.Scrapping_RedrawHand)) return "Powers/_Scrap_RedrawHand";
			return "Powers/_Scrap_Default";
		}

		#region Conflict definition 'polish' mostly for alpha
		/// <summary>
		/// Loss and None give no XP. Any other outcome earns a base amount set by the enemy
		/// leader's type, plus a bonus for dead followers whose ownerSide is 1, scaled by how close
		/// that count comes to the type's goal.
		/// </summary>
		public static int GetConflictXP(Conflict.ConflictData state, Difficulty difficulty) {
			switch (state.CurrentOutcome) {
				case Conflict.ConflictOutcome.Loss:
				case Conflict.ConflictOutcome.None:
					return 0;

				default:
					var deadCards = state.GetAllDeadFollowers();
					int deadFollowers = 0; 
					for(int i=0;i<deadCards.Count;i++) {
						if (deadCards[i].ownerSide == 1) deadFollowers++;
					}
					int baseXp;
					int numFollowers;
					int denominatorGoal;
					// Boss, Elite and any other leader type each set three values: the base XP,
					// the largest possible follower bonus, and the death count that earns the full
					// bonus.
					if (state.GetLeader(Conflict.CombatConstants.EnemySide).enemyType == Conflict.EnemyType.Boss) {
						baseXp = 5;
						numFollowers = 5;
						denominatorGoal = 5;
					} else if (state.GetLeader(Conflict.CombatConstants.EnemySide).enemyType == Conflict.EnemyType.Elite) {
						baseXp = 4;
						numFollowers = 4;
						denominatorGoal = 8;
					} else {
						baseXp = 3;
						numFollowers = 3;
						denominatorGoal = 9;
					}	
					switch(state.CurrentOutcome) {
						case Conflict.ConflictOutcome.WinRecruit:
						case Conflict.ConflictOutcome.WinSurrender:
						case Conflict.ConflictOutcome.WinFlee:
							//cut the xp in half
							baseXp = Mathf.RoundToInt(baseXp * 0.5f);
							break;
						default: break;
					}
					// The bonus is floor(numFollowers * min(1, dead/goal)). Elite with 4 dead: 4 *
					// 0.5 = 2, for a total of 6. Default type with 9 or more dead: +3. Boss with 5
					// dead: 5 + 5 = 10, the highest possible result.
					return baseXp + Mathf.FloorToInt(numFollowers * Mathf.Clamp01(deadFollowers / (float)denominatorGoal));
			}
		}

		/// <summary>
		/// The target grows with level by the check's step size (1, 1.5 or 2). At Normal and easier
		/// it is minBase + floor(level*lvlMod), so Medium at level 5 gives 5 + 7 = 12. Above Normal
		/// the unrounded sum is multiplied by 1.1 before flooring: floor(12.5 * 1.1) = 13. Unlisted
		/// check values use the Medium numbers.
		/// </summary>
		public static int GetMindsetTargetValue(int level, GameEvents.GameEventConditionConvoy.CheckDifficulty checkDiff, Difficulty difficulty) {
			int minBase;
			float lvlMod;
			switch(checkDiff) {
				case GameEvents.GameEventConditionConvoy.CheckDifficulty.Easy:
					minBase = 2;
					lvlMod = 1f;
					break;
				case GameEvents.GameEventConditionConvoy.CheckDifficulty.Medium:
					minBase = 5;
					lvlMod = 1.5f;
					break;
				case GameEvents.GameEventConditionConvoy.CheckDifficulty.Hard:
					minBase = 10;
					lvlMod = 2;
					break;
				default: 
					minBase = 5;
					lvlMod = 1.5f;
					break;
			}
			if (difficulty > Difficulty.Normal) {
				return Mathf.FloorToInt((minBase + level * lvlMod) * 1.1f);
			} else {
				return minBase + Mathf.FloorToInt(level * lvlMod);
			}
		}
		public static int GetCacheMindsetValue(int level, RewardQuantity quantity) {
			// max is 1 plus 3 per quantity step. Integer Random.Range excludes max, so the result
			// runs from half of max, rounded up, to max - 1. Quantity 1: max 4, result 2 or 3.
			// Quantity 0: max 1, and Range(1, 1) returns 1.
			int max = Mathf.CeilToInt(1 + ((int)quantity) * 3);
			return UnityEngine.Random.Range(Mathf.CeilToInt(max*0.5f), max);
		}
		
		/// <summary>
		/// Gives light tints for the three named mindsets and white for any other mindset.
		/// GetMindsetColorDark covers the same three with deeper shades and falls back to grey.
		/// </summary>
		public static UnityEngine.Color GetMindsetColor(Convoy.FollowerMindset mindset) {
			switch(mindset) {
				case Convoy.FollowerMindset.Altruist: return new Color(0.7f,0.9f,1.0f);
				case Convoy.FollowerMindset.Believer: return new Color(1.0f,0.9f,0.7f);
				case Convoy.FollowerMindset.Scholar: return new Color(0.7f,1.0f,0.9f);
				default: return Color.white;
			}
		}
		public static UnityEngine.Color GetMindsetColorDark(Convoy.FollowerMindset mindset) {
			switch(mindset) {
				case Convoy.FollowerMindset.Altruist: return new Color(0.3f,0.6f,1.0f);
				case Convoy.FollowerMindset.Believer: return new Color(1.0f,0.6f,0.3f);
				case Convoy.FollowerMindset.Scholar: return new Color(0.3f,1.0f,0.6f);
				default: return Color.grey;
			}
		}
		#endregion

		#region travel and journey

		public static int GetNumRoadSteps(float distance, Travel.RouteQuality quality) {
			//minumum of three steps per segment - one for entrance, once for the middle, and once for the exit
			return 3;
		}

		/// <summary>
		/// Food costs two per step and hope costs one per step, so GetFoodTravelCost(3) is 6 and
		/// GetHopeTravelCost(3) is 3.
		/// </summary>
		public static int GetFoodTravelCost(int numSteps = 1) { 
			return numSteps * 2;
		}
		public static int GetHopeTravelCost(int numSteps = 1) {
			return numSteps;
		}
		/// <summary>
		/// Below 3 the chance is 0. From 3 on it is lerped from 0.1 to 0.8 over 0..15, and
		/// Mathf.Lerp clamps its factor: 3 gives 0.24, 9 gives 0.52, and 15 or more stays at 0.8.
		/// </summary>
		public static float GetDrainingEventChance(int despairOrHope) {
			if (despairOrHope < 3) { 
				//hopeCoversDespair
				return 0f;
			}
			return Mathf.Lerp(0.1f, 0.8f, despairOrHope / 15f);
		}

		/// <summary>
		/// Map-end locations get two more uses than other locations: 5 versus 3 when isMajor, 3
		/// versus 1 otherwise.
		/// </summary>
		public static int GetRestUses(bool isMajor, bool isMapEndLocation) {
			if (isMapEndLocation) { 
				return isMajor ? 5 : 3;
			} else {
				return isMajor ? 3 : 1;
			}
		}
		/// <summary>
		/// The base heal is 5 for the leader and 3 otherwise, and each is shifted by its own perk
		/// value.
		/// </summary>
		public static int GetRestHealAmount(bool forLeader) {
			if (forLeader) return 5 + ConvoyHolder.Instance.GetPerkValue(perkHealLeaderEffect);
			return 3 + ConvoyHolder.Instance.GetPerkValue(perkHealWoundsEffect);
		}
		/// <summary>
		/// Paid in Food. The base is 5 for the leader and 3 otherwise, plus the matching cost perk,
		/// then 1 less when isMajor, floored at 0. Example: leader, isMajor, perk -2 gives 5 - 2 -
		/// 1 = 2 food.
		/// </summary>
		public static Convoy.ConvoyStatChange GetRestCost(bool isMajor, bool forLeader) {
			int cost;
			if (forLeader) {
				cost = 5 + ConvoyHolder.Instance.GetPerkValue(perkHealLeaderCost);
			} else {
				cost = 3 + ConvoyHolder.Instance.GetPerkValue(perkHealWoundsCost);
			}
			if (isMajor) {
				cost--;
			}
			return new Convoy.ConvoyStatChange(Convoy.ConvoyStat.Food, Mathf.Max(0, cost));
		}
		
		/// <summary>
		/// A fixed 2 Batteries, regardless of level or isMajor.
		/// </summary>
		public static Convoy.ConvoyStatChange GetShopFoodCost(int level, bool isMajor) {
			return new Convoy.ConvoyStatChange(Convoy.ConvoyStat.Batteries, 2);
		}
		/// <summary>
		/// The tier-based level-up battery cost plus the learn-cost perk, floored at 0; level 8
		/// with no perk costs 20.
		/// </summary>
		public static Convoy.ConvoyStatChange GetTeacherLearnCost(int level, bool isMajor) {
			int cost = GetLevelUpBatteryCost(level) + ConvoyHolder.Instance.GetPerkValue(perkLearnCost);
			cost = Mathf.Max(0,cost);
			return new Convoy.ConvoyStatChange(Convoy.ConvoyStat.Batteries, cost);
		}
		public static Convoy.ConvoyStatChange GetTeacherForgetCost(int level, bool isMajor) {
			// Reads the journey-scoped count stored under TeacherFocusPoints, so the price grows
			// as that stored count grows.
			int focusCost = Nortevik.Stats.GameStats.GetInt(Nortevik.Stats.GameStatsScope.Journey, "TeacherFocusPoints");
			focusCost++; //pay this to change this, cause cost to go up.
			// Example: a stored 0 gives 10 + 1*10 = 20 batteries and a stored 2 gives 40, before
			// the perk and the zero floor.
			int cost = 10 + focusCost * 10 + ConvoyHolder.Instance.GetPerkValue(perkLearnForgetCost);
			cost = Mathf.Max(0,cost);
			return new Convoy.ConvoyStatChange(Convoy.ConvoyStat.Batteries, cost);
		}

		public static Convoy.ConvoyStatChange GetRecruitCost(int level, bool isMajor) {
			int cost;
			// level / 3 is integer division, so CeilToInt receives a whole number and the price
			// steps up every third level. With isMajor, level 7 costs 15 + 2*5 = 25; without it,
			// 10 + 2*4 = 18. Both are before the perk and the zero floor.
			if (isMajor) cost = 15 + Mathf.CeilToInt(level / 3) * 5;
			else cost = 10 + Mathf.CeilToInt(level / 3) * 4;
			cost += ConvoyHolder.Instance.GetPerkValue(perkRecruitCost);
			cost = Mathf.Max(0,cost);
			return new Convoy.ConvoyStatChange(Convoy.ConvoyStat.Batteries, cost);
		}

		public static int GetNumRecruitCards(bool isMajor) {
			// numCardsWhenRecruiting (3) plus the recruit-amount perk.
			return numCardsWhenRecruiting + ConvoyHolder.Instance.GetPerkValue(perkRecruitAmount);
		}
		/// <summary>
		/// Trivial checks always succeed. Otherwise the follower's card asset supplies the rarity
		/// and keywords. The keyword bonus applies only when keywordBonus is not None and shares at
		/// least one flag with the card's keywords. A null follower, or a card asset that is not a
		/// CardFollower, falls back to Common with no keyword bonus.
		/// </summary>
		public static float GetSkillCheckChance(GameEvents.Data.SkillCheckNodeData.Difficulty checkDiff, Difficulty difficulty, Convoy.Follower follower, Conflict.Keywords keywordBonus) { 
			if (checkDiff == GameEvents.Data.SkillCheckNodeData.Difficulty.Trivial) return 1;
			var assetCard = follower?.cardLink.Asset as AssetPrototypes.CardFollower;
			if (assetCard) {
				return GetSkillCheckChance(checkDiff, difficulty, assetCard.rarity, keywordBonus != Conflict.Keywords.None && ((keywordBonus & assetCard.keywords) != 0));
			}
			return GetSkillCheckChance(checkDiff, difficulty, Rarity.Common, false);
		}
		/// <summary>
		/// A matching keyword adds 0.25, and Rare, Legendary or Mythic add 0.05, 0.15 or 0.30 on
		/// top of the check's base. No clamp follows: Easy with a keyword and Mythic gives 1.3,
		/// while Hard and Common with no keyword gives 0.35.
		/// </summary>
		private static float GetSkillCheckChance(GameEvents.Data.SkillCheckNodeData.Difficulty checkDiff, Difficulty difficulty, Rarity rarity, bool hasKeyword) {
			float chance;
			switch(checkDiff) {
				case GameEvents.Data.SkillCheckNodeData.Difficulty.Easy:
					chance = 0.75f;
					break;
				case GameEvents.Data.SkillCheckNodeData.Difficulty.Medium:
				default:
					chance = 0.55f;
					break;
				case GameEvents.Data.SkillCheckNodeData.Difficulty.Hard:
					chance = 0.35f;
					break;
			}
			if (hasKeyword) chance += 0.25f;
			switch(rarity) {
				case Rarity.Rare: chance += 0.05f; break;
				case Rarity.Legendary: chance += 0.15f; break;
				case Rarity.Mythic: chance += 0.30f; break;
			}
			return chance;
		}
		#endregion

		#region Combat Values
		
		/// <summary>
		/// StartMax1 is checked before HoldoverMomentum, so with both active the cap is 1. Holdover
		/// alone raises the cap to maxMomentum (10); otherwise it is momentumCapStarting (3).
		/// </summary>
		public static int GetStartingMomentumMax(bool isStartingSide = false) {
			if (ConvoyHolder.HasMutator(Mutator.Momentum_StartMax1)) return 1;
			if (ConvoyHolder.HasMutator(Mutator.Momentum_HoldoverMomentum)) return maxMomentum;
			return momentumCapStarting;
		}

		public static int GetStartingMomentum(bool isStartingSide) {
			// Under HoldoverMomentum the starting side begins with 5 momentum and the other side
			// with 1; without it both get momentumCapStarting (3).
			if (ConvoyHolder.HasMutator(Mutator.Momentum_HoldoverMomentum)) {
				return isStartingSide ? 5 : 1; 
			}
			return momentumCapStarting;
		}

		public static int GetMaxConvoyDeckSize() {
			// 30 cards plus the convoy deck-size perk.
			return 30 + ConvoyHolder.Instance.GetPerkValue(perkConflictDecksizeConvoy);
		}
		public static int GetMaxHandCount(Conflict.DeckType deckType, int side) {
			// Side 0 gets the hand-size perk for its deck type. Any other side uses a flat 6 for
			// Convoy decks and 4 otherwise.
			if (side == 0) {
				if (deckType == Conflict.DeckType.Convoy) return 6 + ConvoyHolder.Instance.GetPerkValue(perkConflictHandsizeConvoy);
				else return 4 + ConvoyHolder.Instance.GetPerkValue(perkConflictHandsizeLeader);
			} else {
				if (deckType == Conflict.DeckType.Convoy) return 6;
				else return 4;
			}
		}
		public static float GetRewardPercentage(int currentEnemyHealth, int startingEnemyHealth) {
			// The lerp factor is the enemy's remaining health fraction, clamped by Mathf.Lerp. An
			// enemy at full health yields 0.3, at half health 0.65, and at zero 1.0.
			return Mathf.Lerp(1f, 0.3f, currentEnemyHealth / (float)startingEnemyHealth);
		}
		/// <summary>
		/// The enemy side always takes 2. Other sides take 2 plus the perk for the deck type, never
		/// below 0.
		/// </summary>
		public static int GetDrawDamage(Conflict.DeckType deckType, int side) {
			if (side == Conflict.CombatConstants.EnemySide) return 2;
			if (deckType == Conflict.DeckType.Leader) return Mathf.Max(0, 2 + ConvoyHolder.Instance.GetPerkValue(perkConflictDrawDamageLeader));
			return Mathf.Max(0, 2 + ConvoyHolder.Instance.GetPerkValue(perkConflictDrawDamageConvoy));
		}
		#endregion

		#region AI
		/// <summary>
		/// Linear in level, with a zero point that moves with difficulty: level 3 above Normal,
		/// level 5 at Normal, level 8 below. Easy at level 4 gives -0.4; above Normal at level 8
		/// gives 0.5.
		/// </summary>
		public static float GetAIClevernessModifier(int level, Difficulty difficulty) {
			
			if (difficulty > Difficulty.Normal) return (level-3) * 0.1f;
			if (difficulty == Difficulty.Normal) return (level-5) * 0.1f;
			return (level - 8) * 0.1f;
		}
		/// <summary>
		/// Adds 0.8 + 0.18*i for each level i from 1, which equals 6 + 0.8L + 0.09L(L+1). Level 3
		/// gives 9.48: 9 at Normal, round(10.9) = 11 above Normal, and round(7.58) = 8 below. Level
		/// 10 gives 23.9, which becomes 24, 27 and 19.
		/// </summary>
		public static int GetEnemyBaseHealth(int level, Difficulty difficulty) { 
			float value = 6;
			for(int i=1; i<=level; i++) {
				value += 0.8f + i*0.18f;
			}
			if (difficulty > Difficulty.Normal) {
				return Mathf.RoundToInt(value * 1.15f);
			} else if (difficulty == Difficulty.Normal) {
				return Mathf.RoundToInt(value);
			} else {
				return Mathf.RoundToInt(value * 0.8f);
			}
		}
		public static int GetEnemyFortressHealthBonus(int level, Difficulty difficulty) { 
			//fortress starts happening at college (3), gets bigger over time & flat modifier
			if (difficulty > Difficulty.Normal) {
				return 2 + Mathf.FloorToInt(level * 0.3f);
			} else if (difficulty == Difficulty.Normal) {
				return 1 + Mathf.FloorToInt(level * 0.25f);
			} else {
				return 1 + Mathf.FloorToInt(level * maxHealthVariation);
			}
		}
		public static int GetEnemyBossHealthBonus(int level, Difficulty difficulty) { 
			//boss starts at four, drops off over time & flat modifier
			float value;
			// Starts at 4 and loses 0.2, 0.3 or 0.4 per level, from harder to easier, never
			// dropping below 0. RoundToInt rounds halves to even, so Normal at level 5 (2.5) gives
			// 2. At level 10 the results are 2 above Normal, 1 at Normal and 0 below.
			if (difficulty > Difficulty.Normal) {
				value = 4 + (float)level * -0.2f;
			} else if (difficulty == Difficulty.Normal) {
				value = 4 + (float)level * -0.3f;
			} else {
				value = 4 + (float)level * -0.4f;
			}
			return Mathf.Max(Mathf.RoundToInt(value), 0);
		}

		//these are values in addition
		public static int GetEnemyLevelModifier(bool isFortified, int level, Difficulty difficulty) {
			// Above Normal enemies gain one level and at Normal none; below Normal they lose one,
			// except at level 1 or below.
			if (difficulty > Difficulty.Normal) return 1;
			if (difficulty == Difficulty.Normal) return 0;
			return level > 1 ? -1 : 0;			
		}
		public static int GetEnemyCardLevelModifier(bool isBoss, bool isFortified, int level, Difficulty difficulty) { 
			// At Normal or above, only fortified enemies gain one card level. Below Normal the
			// reduction is capped at 1 for bosses, 2 for fortified enemies and 3 for others, and
			// never exceeds level itself: level 1 gives -1 in every case, level 5 gives -1, -2 or
			// -3.
			if (difficulty >= Difficulty.Normal) return isFortified ? 1 : 0;
			if (isBoss) return -Mathf.Min(level, 1);
			if (isFortified) return -Mathf.Min(level, 2);
			return -Mathf.Min(level, 3);
		}
		public static float GetAISurrenderChanceBase(float scoreDelta, float initialScore, Difficulty diff) { 
			//every 4 steps in score moves enemy to consider surrender, in proportion to how initial score
			float chance = Mathf.Max(0, -scoreDelta/4f/Mathf.Abs(initialScore));
			// Only a negative scoreDelta produces a chance. Example: delta -8 with an initial
			// score of 4 gives 8/4/4 = 0.5, which becomes 0.45 above Normal and 0.6 below.
			if (diff > Difficulty.Normal) chance *= 0.9f;
			else if (diff < Difficulty.Normal) chance *= 1.2f;
			return chance;
		}
		public static float GetAISurrenderChanceForHealth(float baseChance, int currentEnemyHealth, int startingEnemyHealth) {
			//The more damaged they are the higher chance to surrender
			float modifier = 1f - (float)currentEnemyHealth / (float)startingEnemyHealth;
			//modifier is now 0 half down, and then goes to 1 at zero spot.
			modifier = (modifier - 0.5f) / 0.5f;
			// Example with 25% health left: 1 - 0.25 = 0.75, remapped to 0.5 and squared to 0.25,
			// so the result is a quarter of baseChance. With half or more health left the result
			// is 0.
			modifier = Mathf.Clamp01(modifier);
			//let's square, so that the drop off is slower than the full height.
			return baseChance * (modifier * modifier) ;
		}
		#endregion

		#region Progress System
		private static readonly string[] basicJourneyShapes = new[]{ "pilgrimage-dual", "pilgrimage-sideextreme" };

		public static AssetPrototypes.JourneyShape GetJourneyShape(GameMode gameMode, System.Random rnd) {
			// conferenceVersion forces one fixed shape. Otherwise a name is picked from
			// basicJourneyShapes using rnd and loaded from Resources under JourneyShapes/.
			// Resources.Load returns null when no asset matches.
			if (conferenceVersion) return UnityEngine.Resources.Load<AssetPrototypes.JourneyShape>("JourneyShapes/conference-demo");
			string resourcePath = basicJourneyShapes.GetRandom(rnd);
			return UnityEngine.Resources.Load<AssetPrototypes.JourneyShape>("JourneyShapes/" + resourcePath);
		}
		#endregion

		#region Daily Game Settings
		public static int DailyRandomSeed() {
			// Formats the date from TimeCheck.GetToday as yyyyMMdd and parses it to an eight-digit
			// int, so calls that see the same date get the same seed. The largest possible value
			// still fits in an int.
			return int.Parse(TimeCheck.GetToday().ToString("yyyyMMdd"));
		}
		public static bool CanSaveDailyScore(System.DateTime seedTime, System.DateTime nowTime) {
			// TimeSpan.Days truncates toward zero. A score counts when seedTime is less than 14
			// whole days before nowTime and not a full day after it. For example, 13 days 23 hours
			// back gives -13 and passes, 14 days back gives -14 and fails, and 23 hours ahead
			// gives 0 and passes.
			var diff = seedTime - nowTime;
			return diff.Days > -14 && !(diff.Days > 0); 
		}
		public static string GetLeaderboardName(System.DateTime date) {
			var firstDay = new System.DateTime(2019, 1, 1);
			// Counts whole days since a fixed reference date, reduces them mod 100 and prints
			// three digits, so the names cycle through DAILY_000 to DAILY_099 every 100 days.
			int days = Mathf.FloorToInt((float)(date - firstDay).TotalDays);
			int mod100 = days % 100;
			// C# % keeps the sign of the dividend, so dates before the reference give negative
			// remainders; -3 becomes 97 here.
			if (mod100 < 0) mod100 += 100; // ensure positive result 
			return "DAILY_" + mod100.ToString("D3");
		}
		#endregion
		
		#region MusicAndSFX
		/// <summary>
		/// Shared mutable state: written by SetBaseTravelMusicTrack and read by
		/// GetTravelMapMusicName. It reads Map1 until the setter is first called.
		/// </summary>
		private static string baseMusicTrack = "Map1";
		//These could all be manifests if we needed to swap out tracks.
		
		public static string musicFinalCombat = "Conflict_final";
		public static string musicCombatPre = "Conflict_pre";
		public static string musicCombatPost = "Conflict_post";
		public static void SetBaseTravelMusicTrack(int routeNum) {
			// routeNum 0 maps to Map1 and 4 to Map5; other values are clamped into Map1..Map5.
			int track = routeNum + 1;
			track = Mathf.Clamp(track, 1, 5);
			baseMusicTrack = "Map" + track;
		}
		public static string GetTravelMapMusicName() {
			return baseMusicTrack;
		}
		/// <summary>
		/// Builds names such as Node_civilized; in the same way, GetCombatMusicName(SPIRITUAL)
		/// gives Conflict_spiritual.
		/// </summary>
		public static string GetTravelNodeMusicName(MusicType layerType) {
			return "Node"+GetMusicTypeSuffix(layerType);
		}
		public static string GetCombatMusicName(MusicType layerType) {
			return "Conflict"+GetMusicTypeSuffix(layerType);
		}
		private static string GetMusicTypeSuffix(MusicType layerType) {
			// NONE and any other unlisted value share the default branch with PRIMITIVE and get
			// _primitive. TECHNICAL maps to _technology.
			switch(layerType) {
				case MusicType.CIVILIZED: return "_civilized";
				default:
				case MusicType.PRIMITIVE: return "_primitive";
				case MusicType.TECHNICAL: return "_technology";
				case MusicType.SPIRITUAL: return "_spiritual";
			}
		}
		#endregion

		#region FX/colors
		public static readonly Color focusedColor = Color.white;
		public static readonly Color positiveColor = new Color(0,0.78f,1.0f);
		public static readonly Color positiveColorDark = new Color(0.027f,0.424f,0.560f);
		public static readonly Color warningColor = new Color(0.894f,0.027f,0.074f);
		public static readonly Color warningColorDark = new Color(0.514f,0.027f,0.05f);
		public static readonly Color pogDefaultOutlineColor = new Color(0.510f, 0.361f, 0.255f);
		public static readonly Color pogDefaultBackgroundColor = new Color(0.282f, 0.196f, 0.137f);
		public static readonly Color rewardColor = new Color(0.133f,0.859f,0.337f);
		public static readonly Color xpColor = new Color(1.0f,0.784f,0.098f);
		public static readonly Color legendaryColor = new Color32(220,35,190,255);
		public static readonly Color cardCostDisabled = new Color(0.311f,0.311f,0.311f);
		public static readonly Color colorFollowerAttackNone = new Color(1f,1f,1f,0.5f);
		public static readonly Color colorFollowerHealthDamaged = new Color(1f, 0.5f, 0.5f, 1f);
		
		public enum MusicType
		{
			NONE, //this one is special
			CIVILIZED,
			PRIMITIVE,
			SPIRITUAL,
			TECHNICAL,
		}

		/// <summary>
		/// The player side gets the dark positive color, the enemy side the dark warning color, and
		/// any other side the default pog background. GetPogOutlineColor follows the same pattern
		/// with the lighter shades.
		/// </summary>
		public static Color GetPogBGColor(int side) { 
			if (side == Conflict.CombatConstants.PlayerSide) return positiveColorDark;
			if (side == Conflict.CombatConstants.EnemySide) return warningColorDark;
			return pogDefaultBackgroundColor;
		}

		public static Color GetPogOutlineColor(int side) { 
			if (side == Conflict.CombatConstants.PlayerSide) return positiveColor;
			if (side == Conflict.CombatConstants.EnemySide) return warningColor;
			return pogDefaultOutlineColor;
		}

		//Being at the max is "player behaving as expected", under max is showing the costly nature of the cards; improvement is "players are doing great".
		public static Color GetCardStatColor(int baseStat, int currentStat) {
			// The below-base test runs first, so a stat that dropped to 0 from a positive base
			// shows the damaged color. The half-transparent color appears only when the current
			// value is 0 and not below base, for example base 0 and current 0.
			if (currentStat < baseStat) return colorFollowerHealthDamaged;
			if (currentStat == 0) return colorFollowerAttackNone;
			if (currentStat > baseStat) return rewardColor;
			return Color.white;
		}
		public static Color GetCardMainBarColor(Conflict.DeckType deckType) {
			if (deckType == Conflict.DeckType.Leader) return new Color32(104, 62, 122, 255);
			return new Color32(43,149,171,255);
		}
		public static Color GetCardDescriptionColor(Conflict.DeckType deckType) {
			if (deckType == Conflict.DeckType.Leader) return new Color32(48, 35, 58, 255);
			return new Color32(10, 49, 58, 255);
		}

		public static Color GetCardPogOuterBackground(Rarity rarity) {
			return new Color32(10,49,58,255);
		}
		public static Color GetCardPogInnerBackground(Rarity rarity) {
			// Common and any unlisted rarity share the last color.
			switch(rarity) {
				case Rarity.Mythic: return new Color32(183,148,0,255);
				case Rarity.Legendary: return new Color32(129,56,117,255);
				case Rarity.Rare: return new Color32(19,82,163,255);
				default: 
				case Rarity.Common: return new Color32(25,93,107,255);
			}
		}
		public static Color GetCardRarityColor(Rarity rarity, bool defaultIsWhite = true) {
			// Mythic reuses xpColor. Common and unlisted rarities give white unless defaultIsWhite
			// is false, in which case they give a green.
			switch(rarity) { 
				case Rarity.Mythic: return xpColor;
				case Rarity.Legendary: return new Color32(198,80,176,255);
				case Rarity.Rare: return new Color32(65,130,215,255);
				default: 
				case Rarity.Common: return defaultIsWhite ? Color.white : new Color32(40, 160, 40, 255);
			} 
		}
		public static Color GetBuffSourceColor(AssetPrototypes.Buff.Source source, bool isCritical = false) {
			// Scenario buffs use xpColor and Temporary buffs use legendaryColor; Innate and any
			// other source give positiveColor when isCritical and white otherwise.
			switch(source) {
				case AssetPrototypes.Buff.Source.Scenario: return xpColor;
				case AssetPrototypes.Buff.Source.Temporary: return legendaryColor;
				default:
				case AssetPrototypes.Buff.Source.Innate: return isCritical ? positiveColor : Color.white;
			}
		}
		#endregion

		#region FINAL NUMBERDUMP
		/// <summary>
		/// The number of rarities GetRecruitRarities produces; GetNumRecruitCards adds the recruit
		/// perk on top of this number.
		/// </summary>
		private const int numCardsWhenRecruiting = 3;
		public const int numMinCards = 5;
		public const int minOperatorLevel = 0;
		public const int maxOperatorLevel = 10;
		public const int talentOptionsPerLevel = 5;
		public const int talentOptionsUncoverable = 3;

		public const int numOperatorTiers = 4; //common, rare, legendary, mythic
		
		public const int maxMindsetValue = 100;

		/// <summary>
		/// Several of these keys are read through ConvoyHolder.Instance.GetPerkValue in the
		/// formulas above. There the perk value is added to a base number, so a negative value
		/// lowers that cost, count or size.
		/// </summary>
		public const string perkTravelUncoverBonus = "PERK_TRAVEL_UNCOVER_BONUS";
		public const string perkLeaderLevelUncoverCards = "PERK_LEADER_LEVEL_UNCOVERCARDS";
		public const string perkLearnCost = "PERK_LEARN_COST";
		public const string perkLearnUncoverCards = "PERK_LEARN_UNCOVERCARDS";
		public const string perkLearnForgetCost = "PERK_LEARN_FORGETCOST";
		public const string perkRecruitAmount = "PERK_RECRUIT_AMOUNT";
		public const string perkRecruitCost = "PERK_RECRUIT_COST";
		public const string perkHealWoundsEffect = "PERK_HEAL_WOUNDS_EFFECT";
		public const string perkHealWoundsCost = "PERK_HEAL_WOUNDS_COST";
		public const string perkHealLeaderEffect = "PERK_HEAL_LEADER_EFFECT";
		public const string perkHealLeaderCost = "PERK_HEAL_LEADER_COST";
		public const string perkLuxuryShareEffect = "PERK_LUXURY_SHARE_EFFECT";
		public const string perkConflictDecksizeConvoy = "PERK_CONFLICT_DECKSIZE_CONVOY";
		public const string perkConflictHandsizeLeader = "PERK_CONFLICT_HANDSIZE_LEADER";
		public const string perkConflictHandsizeConvoy = "PERK_CONFLICT_HANDSIZE_CONVOY";
		public const string perkConflictStartHandLeader = "PERK_CONFLICT_STARTHAND_LEADER";
		public const string perkConflictStartHandConvoy = "PERK_CONFLICT_STARTHAND_CONVOY";
		public const string perkConflictDrawDamageLeader = "PERK_CONFLICT_DRAWDAMAGE_LEADER";
		public const string perkConflictDrawDamageConvoy = "PERK_CONFLICT_DRAWDAMAGE_CONVOY";
		public const string perkRewardsFoodBuy = "PERK_REWARDS_FOOD_BUY";
		public const string perkRewardsTrashSell = "PERK_REWARDS_TRASH_SELL";
		public const string perkRewardsLuxuryBuy = "PERK_REWARDS_LUXURY_BUY";
		public const string perkRewardsLuxurySell = "PERK_REWARDS_LUXURY_SELL";
		public const string perkRewardsItemsBuy = "PERK_REWARDS_ITEMS_BUY";

		public const int numRoutes = 5;

		public const int maxItemLevel = 10;
		public const int numLastUsedEvents = 5;
		
		//Node events
		public const string eventNameFirstFight = "SCRIPTED_FIRSTCOMBAT";
		public const string eventNameStarving = "SCRIPTED_STARVING";
		public const string eventNameStarved = "SCRIPTED_STARVED";
		public const string eventNameDespairing = "SCRIPTED_DESPAIRING";
		public const string eventNameDespaired = "SCRIPTED_DESPAIRED";

		public const float chanceEncounters = 6f;
		public const float chanceTravel = 30f;
		public const float chanceNegative = 2f;
		public const float chanceFluff = 2f;

		//This is the name of the location that points to the default basic shop village.
		public const string defaultLocationName = "basic_shop_village";
		
		public const int hopeCostPerStep = 1;
		public const int operatorDamageForDrained = 1;
		public const int operatorMinHealthNonCombat = 5;
		public const int foodPerPurchase = 5;

		//Leader and Convoy Stats curve constants
		public const int momentumCapStarting = 3;
		public const int momentumCapPerRound = 1;
		public const int maxMomentum = 10;
		public const int maxCardCost = 9;
		public const int maxCardPower = 3;
		public const int maxArmor = 99;
		public const int regenCost = 2;

		public const int maxLogEntries = 10;
		//chance for weather to be anything at all
		public const float hardWeatherChance = 0.1f;
		/// <summary>
		/// Declaring these as const requires Conflict.Side.Player and Conflict.Side.Enemy to be
		/// compile-time constants.
		/// </summary>
		public const int playerSide = Conflict.Side.Player;
		public const int enemySide = Conflict.Side.Enemy;
		//flat holdover
		public const int momentumHoldoverPerRound = 5;
		public const int maxEnemyLevel = 10;
		public const int maxEnemyHealth = 99;
		public const float maxHealthVariation = 0.2f;
		public const float maxArmorPercentage = 0.4f; 
		#endregion
		
		#region Tutorial
		public const string tutNameIntroduction = "introduction";
		public const string tutNameConflictBasics = "conflict_basics";
		public const string tutNameConflictCardDeck = "conflict_deck";
		public const string tutNameConflictScrapping = "conflict_scrap";
		public const string tutNameConflictPowers = "conflict_powers";
		public const string tutNameConflictAttack = "conflict_attack";
		public const string tutNameConflictAttackLeader = "conflict_attackleader";
		public const string tutNameConflictDeck = "conflict_deck";
		public const string tutNameConflictOutcome = "conflict_outcome";
		public const string tutNameConflictBlessed = "conflict_blessed";
		public const string tutNameConflictPrep = "conflict_prep";
		public const string tutNameConflictTaunt = "conflict_taunt";
		public const string tutNameConflictUnit = "conflict_unit";
		public const string tutNameConflictUnitMoves = "conflict_unitmoves";
		public const string tutNameConflictUnitDeath = "conflict_unitdeath";
		public const string tutNameConflictPositioningRepeat = "conflict_positioning";
		public const string tutNameConflictLeaderCards = "conflict_leadercards";
		public const string tutNameLeaderBasics = "leader_basics";
		public const string tutNameLeaderNoAction = "leader_noaction";
		public const string tutNameLeaderEquipment = "leader_equipment";
		public const string tutNameLeaderLevelup = "leader_levelup";
		public const string tutNameLeaderLeveled = "leader_leveled";
		public const string tutNameLeaderForget = "leader_forget";
		public const string tutNameLeaderNewSlot = "leader_newslot";
		public const string tutNameFollowerBasics = "follower_basics";
		public const string tutNameFollowerNoAction = "follower_noaction";
		public const string tutNameFollowerWounds = "follower_wounds";
		public const string tutNameFollowerBlessed = "follower_blessed";
		public const string tutNameCargoBasics = "cargo_basics";
		public const string tutNameCargoNoaction = "cargo_noaction";
		public const string tutNameCargoShared = "cargo_shared";
		public const string tutNameCargoCanShare = "cargo_canshare";
		public const string tutNameCargoCanEquip = "cargo_canequip";
		public const string tutNameMindsets = "convoy_mindsets";
		public const string tutNameTravelDrained = "travel_drained";
		public const string tutNameTravelMap = "travel_map";
		public const string tutNameEquipmentDetails = "equipment_details";
		public const string tutNameMenuLanguageIncomplete = "menu_translate";
		#endregion

		#region File path convention
		/// <summary>
		/// Important note!! We must be very careful with this for asset bundling.
		/// You should change the manifest and regenerate the bundles if you alter these. 
		/// </summary>
		public const string pathCards = "Cards/";
		/// <summary>
		/// Both are subfolders of pathCards. The scrap power names returned by GetScrapPowerName
		/// start with the same prefix as pathPowers.
		/// </summary>
		public const string pathCardsConvoy = "Cards/FollowerCard/";
		public const string pathCardsLeader = "Cards/LeaderCard/";
		public const string pathBuffs = "Buffs/";
		public const string pathPowers = "Powers/";
		public const string pathEquipmentMods = "EquipmentMods/";
		public const string pathEquipmentTemplates = "EquipmentTemplates/";
		public const string pathOperatorClass = "Classes/";
		public const string pathEnemyPrototypes = "Enemies/";
		public const string pathFX = "FX/";
		public const string pathPortraits = "Portraits/";
		
		public const string pathGameEventData = "Databases/GameEvent/";
		public const string pathJourneyData = "Databases/JourneyData/";
		public const string pathValuableData = "Databases/ValuableData/";
		public const string pathLocationData = "Databases/LocationData/";
		#endregion
		
		#region scenes and transitions
		public const int menuScene = 1;
		public const int gameScene = 2;
		public const int endScene = 3;
		public const int loadScene = 4;
		public const int errorScene = 5;
		public const int warningScene = 6;
		public const int creditsScene = 7;
		public const int introScene = 8;
		#endregion
		
		#region PlayerPrefs
		//Save and Load Keys
		public const string progressSaveName = "progressData";
		public const string eventSaveName = "eventData";
		public const string travelSaveName = "travelData";
		public const string journeySaveName = "journeyData";
		public const string convoyDataSaveName = "convoyData";
		public const string conflictDataSaveName = "conflict";

		public const string playerPrefsLanguageCode = "languageISOCode";
		public const string playerPrefsSoundVolume = "volumeSound";
		public const string playerPrefsMusicVolume = "volumeMusic";
		public const string playerPrefsHelpDisabled = "helpDisabled";
		public const string playerPrefsTextRevealSpeed = "textRevealSpeed";
		public const string playerPrefsEnemyCardSpeed = "enemyCardSpeed";
		public const string playerPrefsTooltipDelay = "tooltipDelay";
		public const string playerPrefsWeatherDisabled = "combatWeatherDisabled";
		public const string playerPrefsLeaderName = "lastLeaderName";
		public const string playerPrefsLastClass = "lastUsedClass";
		public const string playerPrefsGameMode = "lastUsedGameMode";
		public const string playerPrefsLastConvoy = "lastUsedConvoy";
		public const string playerPrefsDifficulty = "lastUsedDifficulty";
		public const string playerPrefsChangelog = "lastSeenChangelog";
		#endregion
		#region scene loading
		public const string dataTransferLoadGame = "loadGame";
		public const string dataTransferProphetName = "startProphetName";
		public const string dataTransferStartingClass = "startLoadoutClass";
		public const string dataTransferStartingConvoy = "startLoadoutConvoy";
		public const string dataTransferGameMode = "startGameMode";
		public const string dataTransferDifficulty = "startDifficulty";
		public const string dataTransferMutators = "startMutators";
		public const string dataTransferErrorCode = "errorCode";
		public const string dataTransferEndCode = "gameEndCode";
		public const string dataTransferFinalScoreDetails = "gameScoreDetails";
		#endregion
		#region song names
		public const string musicMainMenu = "Menu";
		public const string musicGameOver = "GameOver";
		public const string musicGameWon = "Victory";
		#endregion
		#region error codes
		public const string errorCodeSaveGameBroken = "SAVEGAME_CANTLOAD";
		public const string errorCodeRouteGenerationFail = "ROUTEGENERATOR_CANTGENERATE";
		#endregion

		#region Animations
		public const float outlineFadeDuration = 0.1f;
		#endregion

	}
}
