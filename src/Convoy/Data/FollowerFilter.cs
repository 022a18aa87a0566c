/*
 * Decides whether a follower passes a set of optional criteria: a flag, a follower type, a faction
 * and a minimum rarity. Each is switched on by its own use field, or for the flag by a non-blank
 * string. Matches checks them in turn and returns false at the first one that fails.
 */
using System;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Convoy
{
    [Serializable]
    public class FollowerFilter
    {
        public string followerFlag = string.Empty;

        public bool useFollowerType;
        public FollowerType followerType = FollowerType.Human;

        public bool useFaction;
        public Faction faction;

        public bool useMinRarity;
        public Rarity minRarity = Rarity.Common;

        public bool HasActiveFilter()
        {
            return HasFlagFilter() || useFollowerType || useFaction || useMinRarity;
        }

        private bool HasFlagFilter()
        {
            return !string.IsNullOrEmpty(followerFlag) && followerFlag.Trim().Length > 0;
        }

        /// <summary>
        /// When matchHard is false only the flag test is skipped; the type, faction and rarity
        /// tests still apply. A follower whose asset is not a CardFollower fails any active faction
        /// or rarity test.
        /// </summary>
        public bool Matches(Follower follower, bool matchHard = true)
        {
            if (matchHard && HasFlagFilter() && !follower.HasFlag(followerFlag))
                return false;

            if (useFollowerType && follower.followerType != followerType)
                return false;

            CardFollower card = follower.cardLink.Asset as CardFollower;

            if (useFaction && (card == null || (card.primaryFaction != faction && card.secondaryFaction != faction)))
                return false;

            if (useMinRarity && (card == null || RarityHelper.IsRarityGreater(minRarity, card.rarity)))
                return false;

            return true;
        }
    }
}
