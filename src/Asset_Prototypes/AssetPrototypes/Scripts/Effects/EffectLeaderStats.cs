/*
 * Applies leader stat changes to the target, or to the leader of the target's side when the target
 * is not itself a leader. One command is queued for each nonzero field, so an asset with every
 * field at zero queues only the impact FX.
 */
using UnityEngine;
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/Effect/Effect Leader Stats" )]
	public class EffectLeaderStats : EffectShowImpactFX {
		public int health = 0;
		public bool setArmorToValue = false;
		public int armor = 0;
		public int momentum = 0;
		public int momentumCap = 0;
		public bool refillMomentum = false;

		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			// The FX is queued before the leader is resolved, so it still appears when no leader
			// is found.
			base.DoEffect( data, owner, target, source, commands );

			Leader leader = target as Leader;
			if ( leader == null && target != null ) {
				leader = data.GetLeader( target.ownerSide );
			}
			if ( leader == null ) {
				return;
			}


			if ( health != 0 ) {
				commands.Add( new ActionChangeHealth( source.GetBoardToken(), leader, health, ActionChangeHealth.ChangeHealthSource.Misc ) );
			}
			// setArmorToValue issues the armor command even when armor is 0, so a set-to-zero
			// request is not skipped.
			if ( armor != 0 || setArmorToValue ) {
				commands.Add( new ActionChangeArmor( leader, armor, setArmorToValue ) );
			}
			if ( momentum != 0 ) {
				commands.Add( new ActionChangeMomentum( leader, momentum, false ) );
			}
			if ( momentumCap != 0 ) {
				commands.Add( new ActionChangeMomentumCap( leader, momentumCap, refillMomentum ) );
			}

		}

	}
}
