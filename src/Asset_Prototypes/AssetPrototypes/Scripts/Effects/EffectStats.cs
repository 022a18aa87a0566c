/*
 * Changes a targeted follower's attack, maximum health and health, queuing one command for each
 * setting that is used, after the impact FX. Targets that are not followers get nothing. healFull
 * takes precedence over heal, so when healFull is set the heal amount is ignored.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/Effect/Effect Stats" )]
	public class EffectStats : EffectShowImpactFX {
		public int attack = 0;
		public int maxHealth = 0;
		[FormerlySerializedAs( "health" )]
		public int heal = 0;
		public bool healFull = false;

		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			BoardFollower fol = target as BoardFollower;
			if ( fol == null ) {
				return;
			}

			base.DoEffect( data, owner, target, source, commands );

			if ( attack != 0 ) {
				commands.Add( new ActionChangeAttack( target as BoardFollower, attack ) );
			}
			if ( maxHealth != 0 ) {
				commands.Add( new ActionChangeMaxHealth( source.GetBoardToken(), target as BoardFollower, maxHealth, false, true ) );
			}
			if ( healFull ) {
				commands.Add( new ActionChangeHealth( source.GetBoardToken(), target, healFull ) );
			} else if ( heal != 0 ) {
				commands.Add( new ActionChangeHealth( source.GetBoardToken(), target, heal, ActionChangeHealth.ChangeHealthSource.Misc ) );
			}
		}
	}
}
