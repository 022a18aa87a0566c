/*
 * Adds the conflict's saved effect value to the base attack damage, so a negative saved value
 * lowers it.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAttackDamageFromSavedValue : EffectAttack
    {
        protected override int GetDamage(ConflictData data, Leader owner, BoardToken target, IEffectSource source)
        {
            var damage = base.GetDamage(data, owner, target, source);

            return damage + data.savedEffectValue;
        }
    }
}
