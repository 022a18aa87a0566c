/*
 * Holds authored valuable definitions and picks random ones from the database by type, rarity,
 * reward source or follower faction. Each picker first passes the requested rarity through
 * AdjustRarity, then filters the loaded entries, logs a warning when nothing matches and hands the
 * filtered list to GetRandom. The reward-source picker falls back to the type-and-rarity picker
 * when its stricter filter is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Nortevik.ScriptableObjectDatabase;
using Nortevik.Localization;
using NowhereProphet.Convoy;

namespace NowhereProphet.AssetPrototypes
{
    public class ValuableData : BaseModel
    {
        [LocalizerKey(1)]
        public string valuableName;
        public RewardSource rewardSource;
        public Valuable.ValuableType valuableType;
        public Sprite image;
        [LocalizerKey(2)]
        public string flavorText;
        public Rarity rarity = Rarity.Common;
    }

    public class ValuableDatabase : Database<ValuableData>
    {
        public ValuableData GetRandom()
        {
            return data.GetRandom();
        }

        public ValuableData GetRandomValuable(Valuable.ValuableType type, Rarity rarity)
        {
            rarity = AdjustRarity(rarity);
            var relevantValuables = data.Where(item => item.valuableType == type && item.rarity == rarity).ToList();
            if(relevantValuables.Count == 0)
            {
                // The empty list still goes to GetRandom below, and this warning names only the
                // type, not the rarity.
                Debug.LogWarning("No ValuableData found for " + type);
            }
            return relevantValuables.GetRandom();
        }

        public ValuableData GetRandomValuable(Faction faction, Rarity rarity)
        {
            rarity = AdjustRarity(rarity);
            var relevantValuables = new List<ValuableDataFollower>();
            for(int i = 0 ; i < data.Count ; i ++)
            {
                if(data[i].rarity != rarity || data[i].valuableType != Valuable.ValuableType.Followers)
                {
                    continue;
                }
                // An entry marked as Followers that was not created as a ValuableDataFollower
                // casts to null here and is skipped instead of throwing.
                var followerData = data[i] as ValuableDataFollower;
                if(followerData != null && followerData.followerFaction == faction)
                {
                    relevantValuables.Add(followerData);
                }
            }

            if(relevantValuables.Count == 0)
            {
                Debug.LogWarning("No ValuableData found for faction " + faction);
            }
            return relevantValuables.GetRandom();
        }

        /// <summary>
        /// Maps two rarities onto ones the filters search for: Mythic becomes Legendary and
        /// Impossible becomes Common. Every other value passes through unchanged, so Rare stays
        /// Rare.
        /// </summary>
        private Rarity AdjustRarity(Rarity rarity)
        {
            if(rarity == Rarity.Mythic) rarity = Rarity.Legendary;
            if(rarity == Rarity.Impossible) rarity = Rarity.Common;
            return rarity;
        }

        public ValuableData GetRandomValuable(RewardSource rewardSource, Valuable.ValuableType type, Rarity rarity)
        {
            rarity = AdjustRarity(rarity);
            var relevantValuables = data.Where(item => item.valuableType == type && item.rewardSource == rewardSource && item.rarity == rarity).ToList();
            if(relevantValuables.Count == 0)
            {
                Debug.LogWarning("No ValuableData found for " + type + " & "+ rewardSource+ " & " + rarity);
                // The fallback ignores the reward source. The rarity passed on is already
                // adjusted, and adjusting it a second time leaves it the same.
                return GetRandomValuable(type,rarity);
            }
            return relevantValuables.GetRandom();
        }

        public ValuableData GetByName(string name)
        {
            for (int i = 0; i < data.Count; i++)
            {
                // A linear search that returns the first entry whose name matches exactly, or null
                // when no entry does.
                if (data[i].name == name) return data[i];
            }
            return null;
        }
    }

    public class ValuableDataFollower : ValuableData
    {
        public Faction followerFaction;
    }

    public class ValuableDataLuxury : ValuableData
    {
        public GearBuffEffect buff;
        public bool HasBuff()
        {
            // Returns false when no buff effect is assigned, and otherwise defers to the effect's
            // own check.
            return buff != null && buff.HasBuff();   
        }
    }
}
