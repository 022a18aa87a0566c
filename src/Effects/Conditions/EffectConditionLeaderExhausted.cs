/*
 * Resolves a leader through targetSelection and passes when its isRefreshed flag differs from
 * isExhausted, so the default setting passes for a leader that is not refreshed. GetLeader either
 * returns a leader directly or looks up the leader of a token's owner side. A null result fails
 * the check.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionLeaderExhausted : EffectCondition
    {

		public EffectConditionLeader.TargetSelection targetSelection;

		public bool isExhausted = true;

		protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
		{
			Leader lead = GetLeader(data, targetSelection, owner, target);
			if (lead == null)
				return false;

			// Example: with isExhausted true, a leader whose isRefreshed is false gives true, and
			// a refreshed leader gives false.
			return (lead.isRefreshed != isExhausted);
		}

		private Leader GetLeader(ConflictData data, EffectConditionLeader.TargetSelection targetType, Leader owner, BoardToken target)
		{
			switch (targetType)
			{
				case EffectConditionLeader.TargetSelection.SelfOwner:
					return owner;
				case EffectConditionLeader.TargetSelection.SelfOwnerOpponent:
					return data.GetOpponent(owner.ownerSide);
				case EffectConditionLeader.TargetSelection.ActiveLeader:
					return data.GetActiveLeader();
				// Owner-based options look up the leader of the token's side; a null token breaks
				// out of the switch and ends with null.
				case EffectConditionLeader.TargetSelection.LastActorOwner:
					if (data.LastChangeSet.lastActor != null)
						return data.GetLeader(data.LastChangeSet.lastActor.ownerSide);
					break;
				case EffectConditionLeader.TargetSelection.LastTargetOwner:
					if (data.LastChangeSet.lastTarget != null)
						return data.GetLeader(data.LastChangeSet.lastTarget.ownerSide);
					break;
				case EffectConditionLeader.TargetSelection.TargetOwner:
					if (target != null)
						return data.GetLeader(target.ownerSide);
					break;
				// These options return the token only when it is itself a Leader, otherwise null.
				case EffectConditionLeader.TargetSelection.LastActor:
					return data.LastChangeSet.lastActor as Leader;
				case EffectConditionLeader.TargetSelection.LastTarget:
					return data.LastChangeSet.lastTarget as Leader;
				case EffectConditionLeader.TargetSelection.LastOwner:
					return data.LastChangeSet.lastOwner;
			}

			return null;
		}
    }
}
