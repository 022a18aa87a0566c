/*
 * An enemy asset from which combat setup reads health and armor, the cards for each deck, and
 * board buffs for a given level and difficulty. Fortified enemies add extra health, armor and
 * buffs on top of the base ones.
 */
using System.Collections.Generic;
using UnityEngine;
using Nortevik.Localization;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.AI;

namespace NowhereProphet.AssetPrototypes
{
	public class EnemyPrototype : ScriptableObject
	{
		[LocalizerKey(1)]
		public string enemyName;
		[LocalizerKey(3)]
		public string description;
		public PortraitData portraitData;
		public Faction faction;
		public bool isBoss;
		public bool canDropRandomly = true;

		[Header("Stats")]
		public int healthModifier;
		public int armor;
		public int fortifiedArmorBonus;

		[Header("Cards")]
		public CardSourcePair[] convoyCards = new CardSourcePair[0];
		public CardSourcePair[] leaderCards = new CardSourcePair[0];

		[Header("Buffs")]
		public GearBuffEffect[] buffs = new GearBuffEffect[0];
		public GearBuffEffect[] fortifiedBuffs = new GearBuffEffect[0];

		[Header("AI")]
		public AIConfig aiConfig;

		/// <summary>
		/// Returns {health, armor}. Health is the configured base for the level plus healthModifier
		/// and any boss or fortress bonus, clamped to between 1 and Config.maxEnemyHealth. Armor
		/// adds fortifiedArmorBonus when fortified and is floored at 0.
		/// </summary>
		public int[] GetStats(int side, int level, bool isFortified, Difficulty difficulty)
		{
			int health = Config.GetEnemyBaseHealth(level, difficulty) + healthModifier;
			int armorValue = armor;
			if (isBoss)
				health += Config.GetEnemyBossHealthBonus(level, difficulty);
			if (isFortified)
			{
				health += Config.GetEnemyFortressHealthBonus(level, difficulty);
				armorValue += fortifiedArmorBonus;
			}

			return new int[] { Mathf.Clamp(health, 1, Config.maxEnemyHealth), Mathf.Max(0, armorValue) };
		}

		public List<Card> GetCombatCards(DeckType deckType, int level, Difficulty difficulty)
		{
			// Any deck type other than Leader uses the convoy cards. Sources with no card for this
			// level are skipped, so the list can be shorter than the array.
			CardSourcePair[] sources = deckType == DeckType.Leader ? leaderCards : convoyCards;
			List<Card> cards = new List<Card>(sources.Length);
			for (int i = 0; i < sources.Length; i++)
			{
				Card card = sources[i].GetCardForLevel(level, difficulty);
				if (card != null)
					cards.Add(card);
			}
			return cards;
		}

		public List<BoardBuff> GetBoardBuffs(int level, bool isFortified, Difficulty difficulty)
		{
			List<BoardBuff> boardBuffs = new List<BoardBuff>();
			AddBoardBuffs(boardBuffs, buffs, level);
			if (isFortified)
				AddBoardBuffs(boardBuffs, fortifiedBuffs, level);
			return boardBuffs;
		}

		private void AddBoardBuffs(List<BoardBuff> boardBuffs, GearBuffEffect[] effects, int level)
		{
			for (int i = 0; i < effects.Length; i++)
			{
				// Null entries and effects without a buff are skipped; fortified buffs come after
				// the base ones.
				if (effects[i] != null && effects[i].HasBuff())
					boardBuffs.Add(effects[i].GetBoardBuff(level));
			}
		}
	}
}
