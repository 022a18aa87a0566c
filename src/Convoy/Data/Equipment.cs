/*
 * Represents an equipment cargo item whose name, type, rarity, image and description come from a
 * linked template asset. Its level, hue and links to cards, buffs and a power are stored on the
 * item itself. Value, sort priority and armor bonuses are derived from the template's rarity and
 * item type and from the item's level. Buff links and their durations are kept in two parallel
 * lists that LinkBuff fills together and GetAllBoardBuffs reads by the same index. RelinkAsset
 * restores the template link and every card, buff and power link.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;

namespace NowhereProphet.Convoy
{
    [Serializable]
    public class Equipment : Cargo
    {
        public enum ItemType
        {
            Any,
            Tool,
            Gear,
            Armor
        }

        public EquipmentAssetLink linkedTemplate = new EquipmentAssetLink();
        public int level;
        public float hueShift;
        public bool isEquipped;

        public List<CardAssetLink> linkedCards = new List<CardAssetLink>();
        public List<BuffAssetLink> linkedBuffs = new List<BuffAssetLink>();
        public List<int> linkedBuffDurations = new List<int>();
        public PowerAssetLink linkedPower;

        public ItemType GetItemType()
        {
            return linkedTemplate.Asset.type;
        }

        public Rarity GetRarity()
        {
            return linkedTemplate.Asset.rarity;
        }

        public override string GetName()
        {
            return linkedTemplate.Asset.itemName;
        }

        public override string GetDescription()
        {
            return linkedTemplate.Asset.description;
        }

        public string GetLevelText()
        {
            return LocaStrings.level + " " + level;
        }

        public override int GetValue()
        {
            // Example: rarity value 2 and level 3 give (2 * 2 + 3) * 2 = 14.
            return (RarityHelper.GetRarityValue(GetRarity()) * 2 + level) * 2;
        }

        public override Sprite GetImage()
        {
            return linkedTemplate.Asset.image;
        }

        public override Color GetHueColor()
        {
            // The stored hueShift is used as the hue, with saturation fixed at 0.3 and full
            // brightness.
            return Color.HSVToRGB(hueShift, 0.3f, 1f);
        }

        public override int GetSortPrio()
        {
            // Item type weighs 100 per enum step and rarity value is subtracted, e.g. Gear (2)
            // with rarity value 3 gives -203 and Armor (3) with rarity value 1 gives -301.
            return -100 * (int)GetItemType() - RarityHelper.GetRarityValue(GetRarity());
        }

        public void LinkToCards(List<Card> cards)
        {
            // Replaces any earlier card links rather than adding to them.
            linkedCards = new List<CardAssetLink>(cards.Count);
            for (int i = 0; i < cards.Count; i++)
                linkedCards.Add(new CardAssetLink(cards[i]));
        }

        public void SortCards()
        {
            // Cards are ordered by momentum cost ascending, with ties broken by ordinal comparison
            // of asset names.
            linkedCards.Sort((a, b) => a.Asset.momentumCost != b.Asset.momentumCost
                ? a.Asset.momentumCost.CompareTo(b.Asset.momentumCost)
                : string.CompareOrdinal(a.Asset.name, b.Asset.name));
        }

        public List<Card> GetActiveCards()
        {
            List<Card> cards = new List<Card>(linkedCards.Count);
            for (int i = 0; i < linkedCards.Count; i++)
            {
                // Links whose asset can't be resolved are skipped, so the result may be shorter
                // than linkedCards.
                if (linkedCards[i].Asset != null)
                    cards.Add(linkedCards[i].Asset);
            }

            return cards;
        }

        public bool HasDismantleEffect()
        {
            return linkedCards != null && linkedCards.Count > 0;
        }

        public void LinkBuff(Buff buff, int duration)
        {
            // Once the cap is reached, further buffs are dropped without notice. Each added link
            // gets its duration added alongside, so both lists keep matching indices.
            if (linkedBuffs.Count >= Config.maxBuffsPerItem)
                return;

            linkedBuffs.Add(new BuffAssetLink(buff));
            linkedBuffDurations.Add(duration);
        }

        public void LinkPower(GearPowerEffect powerEffect, int levelsOverMin)
        {
            linkedPower = new PowerAssetLink(powerEffect.power);
        }

        public Power GetPower()
        {
            if (linkedPower == null || linkedPower.IsEmpty())
                return null;

            return linkedPower.Asset;
        }

        public List<BoardBuff> GetAllBoardBuffs()
        {
            List<BoardBuff> buffs = new List<BoardBuff>(linkedBuffs.Count);
            for (int i = 0; i < linkedBuffs.Count; i++)
            {
                // Unresolved buff links are skipped, but the duration is still read at the same
                // index i.
                if (linkedBuffs[i].Asset != null)
                    buffs.Add(new BoardBuff(linkedBuffs[i].Asset, linkedBuffDurations[i]));
            }

            return buffs;
        }

        public List<BoardBuff> GetConflictBoardBuffs()
        {
            return GetAllBoardBuffs();
        }

        public int GetArmorBonus()
        {
            if (GetItemType() != ItemType.Armor)
                return 0;

            // Armor grants one more armor point than hitpoints, e.g. tier 2 gives armor 3 and
            // hitpoints 2; other item types give 0 of both.
            return 1 + Config.GetTierForLevel(level);
        }

        public int GetHitpointBonus()
        {
            if (GetItemType() != ItemType.Armor)
                return 0;

            return Config.GetTierForLevel(level);
        }

        public override bool RelinkAsset()
        {
            bool success = linkedTemplate.RelinkAsset();

            // Combined with &&, so once one relink fails, later links are not attempted and the
            // result stays false.
            for (int i = 0; i < linkedCards.Count; i++)
                success = success && linkedCards[i].RelinkAsset(true);

            for (int i = 0; i < linkedBuffs.Count; i++)
                success = success && linkedBuffs[i].RelinkAsset(true);

            // An empty power link is left alone and does not count as a failure.
            if (linkedPower != null && !linkedPower.IsEmpty())
                success = success && linkedPower.RelinkAsset(true);

            return success;
        }
    }
}
