/*
 * Adds damagePerFollower to the base attack damage for each follower in a chosen group that passes
 * the exhaustion filter. GetFollowers picks the group by the side of the owner, the target or the
 * effect source's token, or takes every follower. DoesFollowerCount then applies the filter to
 * each one.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAttackDamageFromFollowerCount : EffectAttack
    {
        public enum FollowersToCheck
        {
            Owner,
            Target,
            Source,
            All
        }

        /// <summary>
        /// All, and any value outside the enum, counts followers on every side.
        /// </summary>
        public FollowersToCheck followersToCheck;
        /// <summary>
        /// The required exhaustion state when checkExhausted is on; the default false counts only
        /// refreshed followers.
        /// </summary>
        public bool isExhausted = false;
        /// <summary>
        /// When false, exhaustion is ignored and every follower in the group counts.
        /// </summary>
        public bool checkExhausted = true;
        /// <summary>
        /// Keeps values serialized under the old name multiplier.
        /// </summary>
        [FormerlySerializedAs("multiplier")]
        public int damagePerFollower = 1;

        protected override int GetDamage(ConflictData data, Leader owner, BoardToken target, IEffectSource source)
        {
            var followers = GetFollowers(data, owner, target, source);

            int bonusDamage = 0;
            for (int i = 0; i < followers.Count; i++)
            {
                // Example: 4 followers with 1 exhausted, the default filter and damagePerFollower
                // 1 add 3.
                if (DoesFollowerCount(followers[i]))
                    bonusDamage += damagePerFollower;
            }

            var damage = base.GetDamage(data, owner, target, source);
            return damage + bonusDamage;
        }

        private List<BoardFollower> GetFollowers(ConflictData data, Leader owner, BoardToken target, IEffectSource source)
        {
            switch (followersToCheck)
            {
                case FollowersToCheck.Owner:
                    // Uses the owner leader's side, which need not be the target's side.
                    return data.GetAllFollowersByOwner(owner.ownerSide);
                case FollowersToCheck.Target:
                    return data.GetAllFollowersByOwner(target.ownerSide);
                case FollowersToCheck.Source:
                    return data.GetAllFollowersByOwner(source.GetBoardToken().ownerSide);
                case FollowersToCheck.All:
                default:
                    return data.GetAllFollowers();
            }
        }

        private bool DoesFollowerCount(BoardFollower follower)
        {
            if (checkExhausted)
            {
                if (follower.isExhausted != isExhausted)
                    return false;
            }

            return true;
        }
    }
}
