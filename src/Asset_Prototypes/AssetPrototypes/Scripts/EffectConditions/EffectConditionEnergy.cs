/*
 * Decides whether a leader's spent energy meets a configured threshold. OnCheck resolves a leader
 * through GetLeader according to targetSelection, derives spent energy as MomentumCap minus
 * Momentum, and passes it with energyUsed and checkTypeEnergy to CompareHelper.Compare. If no
 * leader can be resolved, the condition fails instead of comparing.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/EffectCondition/EffectCondition Energy" )]
	public class EffectConditionEnergy : EffectCondition {
		public EffectConditionLeader.TargetSelection targetSelection;
		public CompareMethod checkTypeEnergy;
		public int energyUsed;

		protected override bool OnCheck( ConflictData data, Leader owner, IEffectSource source, BoardToken target ) {
			var leader = GetLeader(data,targetSelection, owner, target);
			if ( leader == null ) {
				return false;
			}

			// Spent energy is the gap between cap and current momentum; e.g. cap 5 and momentum 2
			// gives 3, which passes for GreaterOrEqualTo with energyUsed 3.
			int energy = leader.MomentumCap-leader.Momentum;
			return CompareHelper.Compare( energy, energyUsed, checkTypeEnergy );
		}

		/// <summary>
		/// Returns null when the selected reference is absent (no last change set, no last actor or
		/// target, null target). The *Owner cases map a token to the leader of its side. LastActor
		/// and LastTarget use an as-cast, so a follower there yields null rather than its owner.
		/// </summary>
		private Leader GetLeader( ConflictData data, EffectConditionLeader.TargetSelection targetType, Leader owner, BoardToken target) {
			switch ( targetType ) {
				case EffectConditionLeader.TargetSelection.SelfOwner:
					return owner;
				case EffectConditionLeader.TargetSelection.SelfOwnerOpponent:
					// Reads owner.ownerSide directly, so this selection needs a non-null owner.
					return data.GetOpponent( owner.ownerSide );
				case EffectConditionLeader.TargetSelection.ActiveLeader:
					return data.GetActiveLeader();
				case EffectConditionLeader.TargetSelection.LastActorOwner:
					if ( data.LastChangeSet != null && data.LastChangeSet.lastActor != null ) {
						return data.GetLeader( data.LastChangeSet.lastActor.ownerSide );
					}
					break;
				case EffectConditionLeader.TargetSelection.LastTargetOwner:
					if ( data.LastChangeSet != null && data.LastChangeSet.lastTarget != null ) {
						return data.GetLeader( data.LastChangeSet.lastTarget.ownerSide );
					}
					break;
				case EffectConditionLeader.TargetSelection.TargetOwner:
					if ( target != null ) {
						return data.GetLeader( target.ownerSide );
					}
					break;
				case EffectConditionLeader.TargetSelection.LastActor:
					return data.LastChangeSet == null ? null : data.LastChangeSet.lastActor as Leader;
				case EffectConditionLeader.TargetSelection.LastTarget:
					return data.LastChangeSet == null ? null : data.LastChangeSet.lastTarget as Leader;
				case EffectConditionLeader.TargetSelection.LastOwner:
					return data.LastChangeSet == null ? null : data.LastChangeSet.lastOwner;
			}

			return null;
		}
	}
}
