/*
 * Adds a random bonus to the base attack damage.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAttackDamageRandom : EffectAttack
    {
        public int maxDamageBonus = 2;
        public int maxShieldBreakBonus = 0;

        protected override int GetDamage(ConflictData data, Leader owner, BoardToken target, IEffectSource source)
        {
            var damage = base.GetDamage(data, owner, target, source);
            if (maxDamageBonus > 0)
                damage += Random.Range(0, maxDamageBonus + 1);
            return damage;
        }
    }
}
