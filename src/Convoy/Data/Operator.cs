/*
 * Holds one operator's saved state: name, class, level, experience, damage, four equipment slots,
 * learned cards and buffs, and a temporary buff. Hitpoints, armor, cards, powers and buffs for a
 * conflict are assembled on request from the class asset, the level and whatever is equipped.
 * Equipping moves items between the slots and the convoy's cargo. Level-ups are gated by
 * experience thresholds and a battery cost read from Config. Damage is kept as an amount
 * subtracted from full hitpoints, not as remaining health.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;

namespace NowhereProphet.Convoy
{
    [Serializable]
    public class Operator
    {
        public const int numEquipmentSlots = 4;

        /// <summary>
        /// Slot i takes slotItemTypes[i] and opens at level slotUnlockLevels[i]. Both arrays line
        /// up with numEquipmentSlots, so slots 0 and 1 are open from the start, slot 2 opens at
        /// level 4 and slot 3 at level 7.
        /// </summary>
        private static readonly Equipment.ItemType[] slotItemTypes = { Equipment.ItemType.Tool, Equipment.ItemType.Gear, Equipment.ItemType.Tool, Equipment.ItemType.Gear };
        private static readonly int[] slotUnlockLevels = { 0, 0, 4, 7 };

        public string name;
        public Gender gender;
        public AssetLink<OperatorClass> operatorClass;

        /// <summary>
        /// Level is clamped to the configured min and max; Experience and Damage start at zero with
        /// fixed caps.
        /// </summary>
        public IntContainer Level = new IntContainer(0, Config.minOperatorLevel, Config.maxOperatorLevel);
        public IntContainer Experience = new IntContainer(0, 0, 9999);
        public IntContainer Damage = new IntContainer(0, 0, 999);

        public Equipment[] equipment = new Equipment[numEquipmentSlots];
        public List<CardAssetLink> learnedCards = new List<CardAssetLink>();
        public List<BuffAssetLink> learnedBuffs = new List<BuffAssetLink>();

        public BuffAssetLink temporaryBuff;
        public int temporaryBuffDuration;

        public int numForgetPoints;
        public int numForgottenCards;

        public bool isLevelling;
        public int? levellingTalentSeed;
        public int[] levellingTalentSequence;
        public bool[] uncoveredTalentSequence;

        public event Action<string> onNameChanged;

        public void SetName(string newName)
        {
            name = newName;

            if (onNameChanged != null)
                onNameChanged(name);
        }

        public Sprite GetPortrait(PortraitData.Action action)
        {
            return operatorClass.Asset.portraitData.GetPortrait(action);
        }

        // HITPOINTS & ARMOR

        public int GetBaseHitpoints(int level)
        {
            // Example: startingHealth 20 with 3 health per level at the current difficulty gives
            // 29 at level 3.
            return operatorClass.Asset.startingHealth + level * Config.GetNumHealthPerLevel(ConvoyHolder.Difficulty);
        }

        public int GetHitpoints()
        {
            // Full hitpoints are the class base for the current level plus each equipped item's
            // bonus.
            int hitpoints = GetBaseHitpoints(Level.Value);
            for (int i = 0; i < equipment.Length; i++)
            {
                if (equipment[i] != null)
                    hitpoints += equipment[i].GetHitpointBonus();
            }

            return hitpoints;
        }

        public int GetDamagedHitpoints()
        {
            // Damage is clamped to 0..999, so this never exceeds GetHitpoints and can fall to zero
            // or below.
            return GetHitpoints() - Damage.Value;
        }

        public int GetArmor()
        {
            int armor = 0;
            for (int i = 0; i < equipment.Length; i++)
            {
                if (equipment[i] != null)
                    armor += equipment[i].GetArmorBonus();
            }

            return armor;
        }

        public void TakeDamage(int damage, bool triggerGameOver)
        {
            // Damage saturates at its 999 cap. Game over is raised only when triggerGameOver is
            // set and remaining hitpoints are zero or less.
            Damage.Value += damage;

            if (triggerGameOver && GetDamagedHitpoints() <= 0)
                ConvoyHolder.Instance.TriggerGameOver(this);
        }

        // LEVELLING

        public bool CanLevelUp()
        {
            // Experience is compared with the threshold for the next level. LevelUp never
            // subtracts it, so the thresholds act as running totals.
            return Level.Value < Config.maxOperatorLevel && Experience.Value >= Config.GetXpForLevel(Level.Value + 1);
        }

        public int GetMaxPossibleLevelUps()
        {
            // Counts consecutive levels whose threshold the current experience meets, stopping at
            // the first miss or at the max level. Example: level 2 with thresholds 100 and 200 for
            // levels 3 and 4, and 150 XP, gives 1.
            int num = 0;
            for (int level = Level.Value + 1; level <= Config.maxOperatorLevel; level++)
            {
                if (Experience.Value < Config.GetXpForLevel(level))
                    break;

                num++;
            }

            return num;
        }

        public int GetNextLevelCost()
        {
            return Config.GetLevelUpBatteryCost(Level.Value + 1);
        }

        public bool CanPayForLevelUp()
        {
            return ConvoyHolder.Instance.Batteries.Value >= GetNextLevelCost();
        }

        public void LevelUp()
        {
            // Checks neither CanLevelUp nor the battery cost. The forget points granted use the
            // new level, because Level is raised first.
            Level.Value += 1;
            numForgetPoints += Config.GetNumFocusPerLevel(Level.Value, ConvoyHolder.Difficulty);
        }

        public TalentOption[] GetTalentsForNextLevel(int? seed)
        {
            return operatorClass.Asset.GetTalentsForLevel(Level.Value + 1, seed);
        }

        public void LearnTalent(TalentOption talent)
        {
            // The card is added cardCount times, so the same card can appear in learnedCards more
            // than once.
            for (int i = 0; i < talent.cardCount; i++)
                LearnCard(talent.card);
        }

        // CARDS

        public void LearnCard(Card card)
        {
            learnedCards.Add(new CardAssetLink(card));
        }

        public bool CanForgetCard()
        {
            // Only learned cards count here, not the cards that equipment grants.
            return GetNumLeaderCards() > Config.numMinCards;
        }

        public void ForgetCard(Card card)
        {
            // Removes just the first matching entry and counts it as forgotten; a card that is not
            // learned changes nothing.
            for (int i = 0; i < learnedCards.Count; i++)
            {
                if (learnedCards[i].Asset == card)
                {
                    learnedCards.RemoveAt(i);
                    numForgottenCards++;
                    return;
                }
            }
        }

        public int GetNumLeaderCards()
        {
            return learnedCards.Count;
        }

        public List<Card> GetLeaderCards(int side = 0, bool filterForDeckUse = false)
        {
            List<Card> cards = new List<Card>();
            // Learned entries whose asset no longer resolves are skipped. With filterForDeckUse
            // set, equipment cards are left out of the result.
            for (int i = 0; i < learnedCards.Count; i++)
            {
                if (learnedCards[i].Asset != null)
                    cards.Add(learnedCards[i].Asset);
            }

            if (filterForDeckUse)
                return cards;

            for (int i = 0; i < equipment.Length; i++)
            {
                if (equipment[i] != null)
                    cards.AddRange(equipment[i].GetActiveCards());
            }

            return cards;
        }

        public List<BoardCard> GetConvoyCards(int side)
        {
            return ConvoyHolder.Instance.GetConvoyCards(side);
        }

        // POWERS & BUFFS

        public List<Power> GetItemPowers()
        {
            List<Power> powers = new List<Power>();
            for (int i = 0; i < equipment.Length; i++)
            {
                if (equipment[i] == null)
                    continue;

                Power power = equipment[i].GetPower();
                if (power != null)
                    powers.Add(power);
            }

            return powers;
        }

        public List<BoardPower> GetBoardPowers(int side)
        {
            List<BoardPower> boardPowers = new List<BoardPower>();

            // The scrap power is loaded by name from Resources and comes first when found. After
            // it comes one board power per equipped item that has a power.
            Power scrapPower = Resources.Load<Power>(Config.GetScrapPowerName());
            if (scrapPower != null)
                boardPowers.Add(new BoardPower(scrapPower, side));

            List<Power> itemPowers = GetItemPowers();
            for (int i = 0; i < itemPowers.Count; i++)
                boardPowers.Add(new BoardPower(itemPowers[i], side));

            return boardPowers;
        }

        public List<BoardBuff> GetConflictBoardBuffs()
        {
            // Buffs are added in this order: the class buff scaled by level, learned buffs with
            // duration 0, each item's buffs, and then the temporary buff with its remaining
            // duration.
            List<BoardBuff> buffs = new List<BoardBuff>();

            GearBuffEffect classBuff = operatorClass.Asset.classBuff;
            if (classBuff != null && classBuff.HasBuff())
                buffs.Add(classBuff.GetBoardBuff(Level.Value));

            for (int i = 0; i < learnedBuffs.Count; i++)
            {
                if (learnedBuffs[i].Asset != null)
                    buffs.Add(new BoardBuff(learnedBuffs[i].Asset, 0));
            }

            for (int i = 0; i < equipment.Length; i++)
            {
                if (equipment[i] != null)
                    buffs.AddRange(equipment[i].GetConflictBoardBuffs());
            }

            if (GetTemporaryBuffCount() > 0)
                buffs.Add(GetTemporaryBoardBuff());

            return buffs;
        }

        public void SetTemporaryBuff(Buff buff, int duration)
        {
            temporaryBuff = new BuffAssetLink(buff);
            temporaryBuffDuration = duration;
        }

        public int GetTemporaryBuffCount()
        {
            // A link that is set but empty counts as no buff.
            return temporaryBuff == null || temporaryBuff.IsEmpty() ? 0 : 1;
        }

        public BoardBuff GetTemporaryBoardBuff()
        {
            if (GetTemporaryBuffCount() == 0)
                return null;

            return new BoardBuff(temporaryBuff.Asset, temporaryBuffDuration);
        }

        public void ClearTemporaryBuff()
        {
            temporaryBuff = null;
            temporaryBuffDuration = 0;
        }

        // EQUIPMENT

        public void EquipItem(Equipment item, int slot)
        {
            // First clears the item from any slot it already holds, so moving an item between
            // slots leaves it in one slot only. Whatever sits in the target slot then goes back to
            // cargo, and the item is taken out of cargo.
            for (int i = 0; i < equipment.Length; i++)
            {
                if (equipment[i] == item)
                    equipment[i] = null;
            }

            UnequipItem(slot);

            ConvoyHolder convoy = ConvoyHolder.Instance;
            if (convoy != null)
                convoy.cargo.Remove(item);

            item.isEquipped = true;
            item.isNew = false;
            equipment[slot] = item;
        }

        public void UnequipItem(int slot)
        {
            // An empty slot does nothing. Otherwise the item is flagged unequipped and goes to
            // cargo when a convoy exists.
            Equipment item = equipment[slot];
            if (item == null)
                return;

            equipment[slot] = null;
            item.isEquipped = false;

            ConvoyHolder convoy = ConvoyHolder.Instance;
            if (convoy != null)
                convoy.AddCargo(item);
        }

        public static Equipment.ItemType GetItemTypeForSlotNum(int slotNum)
        {
            // Out-of-range slot numbers yield Any.
            if (slotNum < 0 || slotNum >= slotItemTypes.Length)
                return Equipment.ItemType.Any;

            return slotItemTypes[slotNum];
        }

        public static bool IsSlotUnlocked(int slotNum, int level)
        {
            // Example: slot 3 is locked at level 6 and unlocked at level 7. Slot -1 or 4 is never
            // unlocked.
            return slotNum >= 0 && slotNum < slotUnlockLevels.Length && level >= slotUnlockLevels[slotNum];
        }

        public static Equipment.ItemType GetUnlockedSlotAtLevel(int level)
        {
            // Returns the type of the slot that opens at exactly this level, or Any. Level 0 is
            // excluded, so the starting slots are never reported. Example: level 4 gives Tool,
            // level 5 gives Any.
            for (int i = 0; i < slotUnlockLevels.Length; i++)
            {
                if (level > 0 && slotUnlockLevels[i] == level)
                    return slotItemTypes[i];
            }

            return Equipment.ItemType.Any;
        }

        public static bool HasOneUnlockedSlot(int level)
        {
            return GetUnlockedSlotAtLevel(level) != Equipment.ItemType.Any;
        }
    }
}
