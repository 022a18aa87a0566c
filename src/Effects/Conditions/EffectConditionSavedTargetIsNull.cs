/*
 * Passes when no effect target is saved in the conflict data.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionSavedTargetIsNull : EffectCondition
    {
        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            return data.savedEffectTarget == null;
        }
    }
}
