/*
 * Checks whether the followers picked by targetSelection are of the chosen unit type. GetFollowers
 * turns the selection into a list, and each follower maps to a true or false from IsUnitType.
 * CompareHelper then reduces that list to one result using compareMethod. A selection that finds
 * no follower gives an empty list, so the outcome for nothing depends on compareMethod.
 */
using System.Collections.Generic;
using System.Linq;
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionUnitType : EffectCondition
    {
        [EnumFlags]
        public UnitType unitType = UnitType.Followers;
        public EffectConditionFollower.TargetSelection targetSelection;
        public ListCompareMethod compareMethod;
    
        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            var followers = GetFollowers(data, targetSelection, source.GetBoardToken(), target);
            // Select is lazy, so IsUnitType runs only when the comparison enumerates the results.
            var result = followers.Select(x => x.IsUnitType(unitType));
            return CompareHelper.ListToSingleBoolCompare(result, compareMethod: compareMethod);
        }

        private List<BoardFollower> GetFollowers(ConflictData data, EffectConditionFollower.TargetSelection targetType, BoardToken source, BoardToken target)
        {
            switch (targetType)
            {
                case EffectConditionFollower.TargetSelection.Source:
                    // A source or target that is not a follower, such as a leader, yields an empty
                    // list.
                    return GetList(source as BoardFollower);
                case EffectConditionFollower.TargetSelection.Target:
                    return GetList(target as BoardFollower);
                case EffectConditionFollower.TargetSelection.FriendlyFollowers:
                    // Friendly and enemy are relative to the effect source's side, not the
                    // target's.
                    return data.GetAllFollowersByOwner(source.ownerSide);
                case EffectConditionFollower.TargetSelection.EnemyFollowers:
                    return data.GetAllFollowersByOwner(data.GetOpposingSide(source.ownerSide));
                case EffectConditionFollower.TargetSelection.LastActor:
                    // Without a last change set, the case breaks out to the empty list.
                    if (data.LastChangeSet != null)
                        return GetList(data.LastChangeSet.lastActor as BoardFollower);
                    break;
                case EffectConditionFollower.TargetSelection.LastTarget:
                    if (data.LastChangeSet != null)
                        return GetList(data.LastChangeSet.lastTarget as BoardFollower);
                    break;
            }

            return new List<BoardFollower>();
        }

        private List<BoardFollower> GetList(BoardFollower item)
        {
            // Wraps one follower so single and group selections share a list shape; null gives an
            // empty list.
            var retVal = new List<BoardFollower>();

            if (item != null)
                retVal.Add(item);

            return retVal;
        }
    }
}
