/*
 * Passes when the last change targeted a follower and its recorded delta is positive: +2 passes,
 * while 0 or -3 fails.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionHeal : EffectCondition
    {
        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {

			BoardFollower fol = data.LastChangeSet.lastTarget as BoardFollower;
            if (fol == null)
                return false;


            if (data.LastChangeSet.lastChangedDelta.Value > 0)
                return true;

            return false;
        }




    }
}
