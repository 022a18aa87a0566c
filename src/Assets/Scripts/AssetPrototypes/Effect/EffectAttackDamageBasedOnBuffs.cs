/*
 * Raises the base attack damage by GetBonusFromChampion for the target, for the attacking owner,
 * or for both.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public partial class EffectAttackDamageBasedOnBuffs : EffectAttack
    {
        public bool useAttacker = false;
        public bool useTarget = true;
        public BuffFilter buffFilter;
        public int maxBonus = 0;
        public int damagePerBuff = 1;

        protected override int GetDamage(ConflictData data, Leader owner, BoardToken target, IEffectSource source)
        {
            var damage = base.GetDamage(data, owner, target, source);

            // With both flags on the two bonuses stack; with both off the base damage is returned
            // unchanged.
            if (useTarget)
                damage += GetBonusFromChampion(target);

            if (useAttacker)
                damage += GetBonusFromChampion(owner);

            return damage;
        }
    }
}
