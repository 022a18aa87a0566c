/*
 * Checks a leader condition. GetLeader picks one leader by targetSelection, then each enabled
 * comparison runs in order: side, armor, health, momentum cap, momentum, living followers. The
 * first failing comparison returns false. The check passes only when a leader was found, at least
 * one comparison is enabled and all enabled ones pass.
 */
using NowhereProphet.Conflict;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionLeader : EffectCondition
    {
        /// <summary>
        /// The owner options map a token's side to that side's leader, while LastActor and
        /// LastTarget give a leader only when the recorded token is itself a Leader.
        /// </summary>
        public enum TargetSelection
        {
            SelfOwner       = 0,
            SelfOwnerOpponent,
            ActiveLeader,
            TargetOwner,
            LastActorOwner,
            LastTargetOwner,
            LastActor,
            LastTarget,
            LastOwner,
        }

        public TargetSelection targetSelection;

        /// <summary>
        /// With isSelf true the selected leader must be on the owner's side, and with it false on a
        /// different side; for example, SelfOwnerOpponent with isSelf false passes.
        /// </summary>
        public bool compareSourceTeamWithSelectedTeam;
        public bool isSelf;

        public bool compareArmor;
        public int  armor;
        public CompareMethod checkTypeArmor;

        public bool compareHealth;
        public int  health;
        public CompareMethod checkTypeHealth;

        /// <summary>
        /// Enables comparing leader.Momentum with momentum; comparteMomentumCap does the same for
        /// MomentumCap, which is checked first.
        /// </summary>
        public bool comparteMomentum;
        public int momentum;
        public CompareMethod checkTypeMomentum;

        public bool comparteMomentumCap;
        public int momentumCap;
        public CompareMethod checkTypeMomentumCap;

        public bool compareLivingFollowers;
        public int  livingFollowers;
        public CompareMethod checkTypeLivingFollowers;


        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            var leader = GetLeader(data, targetSelection, owner, target);
            // A missing leader fails the check before any comparison runs.
            if (leader == null)
                return false;

            var result = false;
            
            if (compareSourceTeamWithSelectedTeam)
            {
                var temp = owner.ownerSide == leader.ownerSide;
                if (temp == isSelf)
                    result = true;
                else
                    return false;
            }

            bool temp2;
            if (compareArmor)
            {
                temp2 = CompareHelper.Compare(leader.Armor, armor, checkTypeArmor);
                if (temp2)
                    result = true;
                else
                    return false;
            }

            if (compareHealth)
            {
                temp2 = CompareHelper.Compare(leader.Health, health, checkTypeHealth);
                if (temp2)
                    result = true;
                else
                    return false;
            }

            if (comparteMomentumCap)
            {
                temp2 = CompareHelper.Compare(leader.MomentumCap, momentumCap, checkTypeMomentumCap);
                if (temp2)
                    result = true;
                else
                    return false;
            }

            if (comparteMomentum)
            {
                temp2 = CompareHelper.Compare(leader.Momentum, momentum, checkTypeMomentum);
                if (temp2)
                    result = true;
                else
                    return false;
            }

            if (compareLivingFollowers)
            {
                // Counts the followers that data.GetAllFollowersByOwner returns for the leader's
                // side; for example, two followers against livingFollowers 3 call Compare(2, 3,
                // checkTypeLivingFollowers).
                var temp = data.GetAllFollowersByOwner(leader.ownerSide).Count;
                temp2 = CompareHelper.Compare(temp, livingFollowers, checkTypeLivingFollowers);
                if (temp2)
                    result = true;
                else
                    return false;
            }

            return result;
        }

        /// <summary>
        /// Returns null, which fails the check, when there is no LastChangeSet, the recorded token
        /// or target is null, a LastActor or LastTarget token is not a Leader, or targetType
        /// matches no case.
        /// </summary>
        Leader GetLeader(ConflictData data, TargetSelection targetType, Leader owner, BoardToken target)
        {
            switch (targetType)
            {
                case TargetSelection.SelfOwner:
                    return owner;
                case TargetSelection.SelfOwnerOpponent:
                    // The opponent is found from owner's side, not from the effect source.
                    return data.GetOpponent(owner.ownerSide);
                case TargetSelection.ActiveLeader:
                    return data.GetActiveLeader();
                case TargetSelection.LastActorOwner:
                    if (data.LastChangeSet != null && data.LastChangeSet.lastActor != null)
                        return data.GetLeader(data.LastChangeSet.lastActor.ownerSide);
                    break;
                case TargetSelection.LastTargetOwner:
                    if (data.LastChangeSet != null && data.LastChangeSet.lastTarget != null)
                        return data.GetLeader(data.LastChangeSet.lastTarget.ownerSide);
                    break;
                case TargetSelection.TargetOwner:
                    if (target != null)
                        return data.GetLeader(target.ownerSide);
                    break;
                case TargetSelection.LastActor:
                    return data.LastChangeSet == null ? null : data.LastChangeSet.lastActor as Leader;
                case TargetSelection.LastTarget:
                    return data.LastChangeSet == null ? null : data.LastChangeSet.lastTarget as Leader;
                case TargetSelection.LastOwner:
                    return data.LastChangeSet == null ? null : data.LastChangeSet.lastOwner;
            }

            return null;
        }
    }
}
