/*
 * Adds the momentum of the attacker, of the target side's leader, or of both, times
 * damagePerMomentum, to the base attack damage. A missing leader adds 0.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAttackDamageBasedOnMomentum : EffectAttack
    {
        public bool useAttackerSide = true;
        public bool useTargetSide = false;
        public int damagePerMomentum = 1;

        protected override int GetDamage(ConflictData data, Leader owner, BoardToken target, IEffectSource source)
        {
            var damage = base.GetDamage(data, owner, target, source);

            // The target's side is resolved to its leader, so a follower target reads its leader's
            // momentum.
            if (useTargetSide)
                damage += GetBonusFromLeader(data, target.ownerSide) * damagePerMomentum;

            // Example: base 2, owner momentum 4 and damagePerMomentum 1 give 6; turning on
            // useTargetSide with a target leader at momentum 3 gives 9.
            if (useAttackerSide)
                damage += GetBonusFromLeader(data, owner) * damagePerMomentum;

            return damage;
        }

        private int GetBonusFromLeader(ConflictData data, int side)
        {
            return GetBonusFromLeader(data, data.GetLeader(side));
        }

        private int GetBonusFromLeader(ConflictData data, Leader leader)
        {
            if (leader == null)
                return 0;

            return leader.Momentum;
        }
    }
}
