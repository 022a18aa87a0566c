/*
 * Passes only when the follower picked by compareFollower exists and is no longer alive; a missing
 * token or a token that is not a follower fails the check. A change set must exist, even for
 * selectors that do not read it.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionFollowerDead : EffectCondition
    {
        /// <summary>
        /// Defaults to the effect's target token.
        /// </summary>
        public EffectConditionFollower.TargetSelection compareFollower = EffectConditionFollower.TargetSelection.Target;


        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            // Returning early also keeps the LastActor and LastTarget cases in GetFollower from
            // reading a null change set.
            if (data.LastChangeSet == null)
                return false;

            BoardFollower follower = GetFollower(data, owner, source, target, compareFollower);
            
            if (follower != null)
                return !follower.IsAlive();

            return false;

        }

        private BoardFollower GetFollower(ConflictData data, Leader owner, IEffectSource source, BoardToken target, EffectConditionFollower.TargetSelection selector)
        {
            switch (selector)
            {
                case EffectConditionFollower.TargetSelection.LastActor:
                    return data.LastChangeSet.lastActor as BoardFollower;
                case EffectConditionFollower.TargetSelection.Source:
                    return source.GetBoardToken() as BoardFollower;
                case EffectConditionFollower.TargetSelection.Target:
                    return target as BoardFollower;
                case EffectConditionFollower.TargetSelection.LastTarget:
                    return data.LastChangeSet.lastTarget as BoardFollower;
                default:
                    // Any selection value without a case here throws instead of picking a
                    // follower.
                    throw new System.NotImplementedException();
            }
        }

    }
}
