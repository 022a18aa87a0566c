/*
 * Represents a single reward or shop offer. Its kind selects which payload field matters: a
 * valuable, equipment, a stat change, follower cards or follower wounds. Alongside the payload it
 * carries a rarity and a price factor. Pricing flows from GetRawValue into GetCost. The raw value
 * is computed from the payload with kind-specific multipliers, then scaled by costFactor and
 * floored at 1. Finally it is raised or lowered by a percentage perk from ConvoyHolder, chosen by
 * whether the card is food, luxury or equipment. CanConvoyPayCost compares the cost against the
 * convoy's batteries.
 */
using UnityEngine;

using NowhereProphet.Convoy;
using NowhereProphet.AssetPrototypes;
using Nortevik;
using Nortevik.Localization;

namespace NowhereProphet.Travel
{
    [System.Serializable]
    public class RewardCard
    {
        public enum Type
        {
            Valuable, Equipment, StatChange, Follower, FollowerLoss, Valuables
        }

        public Type type;
        public Rarity rarity = Rarity.Common;
        public float costFactor;
        public bool isOpened;
        public bool isSaved = false;

        public Valuable valuable;
        public Equipment equipment;
        public ConvoyStatChange statChange;
        public CardAssetLink[] followerCards;
        public FollowerSpawnDefinition[] followersDefs;
        public System.Collections.Generic.List<int> woundUID;
        public System.Collections.Generic.List<int> woundCount;

        public RewardCard() { }

        /// <summary>
        /// Only StatChange gets an empty payload here; every other payload stays null, so IsLegal
        /// fails until it is filled in.
        /// </summary>
        public RewardCard(Type type)
        {
            this.type = type;
            if (type == Type.StatChange)
            {
                this.statChange = new ConvoyStatChange();
            }
        }

        /// <summary>
        /// Follower cards need both followerCards and a valuable; the Valuables kind is not listed
        /// and so reports false.
        /// </summary>
        public bool IsLegal()
        {
            switch (type)
            {
                case Type.Valuable:
                    return (valuable != null);
                case Type.Equipment:
                    return (equipment != null);
                case Type.StatChange:
                    return (statChange != null);
                case Type.Follower:
                    return (followerCards != null && valuable != null);
                case Type.FollowerLoss:
                    return (woundUID != null && woundUID.Count > 0);
            }
            return false;
        }

        /// <summary>
        /// Equipment wins for equipment cards. Otherwise any card carrying a valuable, whatever its
        /// kind, shows the valuable's name. A stat change with no valuable shows the stat name, and
        /// anything else gives an empty string.
        /// </summary>
        public string GetName()
        {
            if (type == Type.Equipment && equipment != null)
            {
                return Localizer.Get(equipment.GetName());
            }
            else if (valuable != null)
            {
                return Localizer.Get(valuable.GetName());
            }
            else if (type == Type.StatChange && statChange != null)
            {
                return LocaStrings.GetNameForConvoyStat(statChange.stat);
            }

            return string.Empty;
        }

        /// <summary>
        /// Dereferences the payload for the kind without checks, so the card should pass IsLegal
        /// first. Examples: a Luxury valuable worth 10 gives 20; a Followers stat change of 3 gives
        /// 6; two follower cards give 12; unlisted kinds give 1.
        /// </summary>
        public int GetRawValue()
        {
            switch (type)
            {
                case Type.Valuable:
                    return Mathf.RoundToInt(valuable.GetValue() * GetValuableCostModifier(valuable.valuableType));
                case Type.Equipment:
                    return equipment.GetValue();
                case Type.StatChange:
                    return Mathf.RoundToInt(this.statChange.change * GetStatCostModifier(statChange.stat));
                case Type.Follower:
                    return this.followerCards.Length * 6;
            }
            return 1;
        }

        /// <summary>
        /// Follower cards get values around -500 and stat changes around 50. Subtracting the rarity
        /// value gives rarer cards lower numbers within the same kind.
        /// </summary>
        public int GetSortPrio()
        {
            switch (this.type)
            {
                case Type.Follower:
                    return -500 - RarityHelper.GetRarityValue(this.rarity);
                case Type.Equipment:
                    return this.equipment.GetSortPrio();
                case Type.Valuable:
                    return this.valuable.GetSortPrio();
                case Type.StatChange:
                    return 50 - RarityHelper.GetRarityValue(this.rarity);
                default:
                    return 0;
            }
        }

        float GetValuableCostModifier(Valuable.ValuableType type)
        {
            switch (type) 
            {
                case Valuable.ValuableType.Luxury:
                    return 2f;
            }

            return 1f;
        }

        float GetStatCostModifier(ConvoyStat stat)
        {
            switch (stat) 
            {
                case ConvoyStat.Food:
                    return 1f;
                case ConvoyStat.Followers:
                    return 2f;
                default:
                    return 1f;
            }
        }

        /// <summary>
        /// A zero or negative costFactor makes the card free. Otherwise the result is at least 1:
        /// raw 1 with factor 0.3 rounds to 0 and is lifted to 1. Example: raw 20 with factor 0.5
        /// gives 10; a food perk value of -20 then adds round(-2), for a cost of 8.
        /// </summary>
        public int GetCost()
        {
            if (Mathf.Approximately(costFactor, 0f) || costFactor < 0)
            {
                return 0;
            }
            int value = Mathf.Max(1, Mathf.RoundToInt(GetRawValue() * costFactor));

            if (this.valuable != null && this.valuable.valuableType == Valuable.ValuableType.Food) 
            {
                // Perk values are read as percentages of the already scaled cost.
                value += Mathf.RoundToInt(value * ConvoyHolder.Instance.GetPerkValue("PERK_REWARDS_FOOD_BUY") / 100f); 
            }
            else if (this.valuable != null && this.valuable.valuableType == Valuable.ValuableType.Luxury) 
            {
                value += Mathf.RoundToInt(value * ConvoyHolder.Instance.GetPerkValue("PERK_REWARDS_LUXURY_BUY") / 100f); 
            }
            else if (this.equipment != null) 
            {
                // Only reached when there is no valuable, so a card holding both uses the
                // valuable's perk.
                value += Mathf.RoundToInt(value * ConvoyHolder.Instance.GetPerkValue("PERK_REWARDS_ITEMS_BUY") / 100f); 
            }

            return value;
        }

        /// <summary>
        /// Batteries act as the currency for rewards.
        /// </summary>
        public bool CanConvoyPayCost()
        {
            return GetCost() <= ConvoyHolder.Instance.Batteries.Value;
        }

        public Sprite GetSprite()
        {
            if (type == Type.Equipment && equipment != null)
            {
                return equipment.GetImage();
            }
            if (valuable != null)
            {
                return valuable.GetImage();
            }
            return null;
        }

        /// <summary>
        /// Stat-change cards can have a popup only for Food backed by a valuable, or for Batteries;
        /// every other stat gets none.
        /// </summary>
        public bool CanHavePopup() 
        {
            switch (type)
            {
                case Type.Valuable:
                case Type.Equipment:
                case Type.Follower:
                    return true;

                case Type.StatChange:
                    if (statChange.stat == ConvoyStat.Food) 
                    {
                        return valuable != null;
                    }
                    if (statChange.stat == ConvoyStat.Batteries) 
                    {
                        return true;
                    }
                    return false;
            }
            return false;
        }
    }
}
