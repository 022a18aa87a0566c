/*
 * Changes the momentum of the leader on the target's side, or its momentum cap when changeCap is
 * set. The amount comes from the virtual GetMomentumChange, which returns numMomentum unless a
 * subclass overrides it.
 */
using UnityEngine;
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/Effect/Effect Momentum" )]
	public class EffectMomentum : EffectShowImpactFX {
		public int numMomentum = 0;
		public bool setToValue = false;
		public bool changeCap = false;
		public bool refillMomentum = false;

		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			if ( target == null ) {
				return;
			}

			int energyDifference = GetMomentumChange( owner, target, source );
			Leader leader = data.GetLeader( target.ownerSide );
			if (leader==null ) {
				return;
			}

			// Skips both the FX and the command when nothing would change: no set, a zero delta
			// and no refill.
			if ( !setToValue && energyDifference == 0 && !refillMomentum) {
				return;
			}

			// Without changeCap, a refill becomes an amount equal to the full cap (cap 4 gives 4).
			// This replaces the computed delta.
			if (!changeCap && refillMomentum ) {
				energyDifference = leader.MomentumCap;
			}

			base.DoEffect( data, owner, target, source, commands );

			if ( !changeCap ) {
				commands.Add( new ActionChangeMomentum( leader, energyDifference, setToValue ) );
			} else {
				commands.Add( new ActionChangeMomentumCap( leader, energyDifference, setToValue, refillMomentum ) );
			}
		}

		protected virtual int GetMomentumChange( Leader owner, BoardToken target, IEffectSource source ) {
			return numMomentum;
		}
	}
}
