/*
 * Queues a kill command against a targeted follower, credited to the effect source's board token,
 * after the impact FX. A null target or a target that is not a follower adds no commands, FX
 * included.
 */
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/Effect/Effect Kill Follower" )]
	public class EffectKillFollower : EffectShowImpactFX {
		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			if ( target == null ) {
				return;
			}

			BoardFollower fol = target as BoardFollower;
			if ( fol == null ) {
				return;
			}

			base.DoEffect( data, owner, target, source, commands );
			commands.Add( new ActionKillFollower( source.GetBoardToken(), fol ) );
		}
	}
}
