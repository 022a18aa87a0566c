/*
 * Passes when Unity's Random.value falls below chance, so 0 never passes and 0.5 passes about half
 * the time.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionRandom : EffectCondition
    {
        [Range(0f, 1f)]
        public float chance = 0.5f;
        
        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            return Random.value < chance;
        }
    }
}
