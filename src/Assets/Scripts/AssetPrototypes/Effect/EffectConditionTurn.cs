/*
 * Passes only while the owner's side is the active side, so it holds during the owner's turn.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionTurn : EffectCondition
    {
        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            return owner.ownerSide == data.GetActiveSide();
        }
    }
}
