/*
 * Uses the inherited source and target token selection, but passes when the two tokens are on the
 * same side rather than being the same token; a missing token fails.
 */
using NowhereProphet.Conflict;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionOwnerSideAffected : EffectConditionOwnerAffected
    {
        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            var sourceToken = GetSourceToken(data, owner, source, target);
            var targetToken = GetTargetToken(data, owner, source, target);

            if (targetToken == null || sourceToken == null)
                return false;
            
            return targetToken.ownerSide == sourceToken.ownerSide;
        }
    }
}
