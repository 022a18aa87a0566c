/*
 * Spawns a new follower, built from the follower card for the leader on the target's side, after
 * the impact FX. GetFollower is virtual, so a subclass can build the follower differently while
 * keeping the placement rules in Spawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects {
	public class EffectSpawnFollower : EffectShowImpactFX {
		public CardFollower follower = null;
		[FormerlySerializedAs( "skipIfOccupied" )]
		public bool randomPosIfOccupied = false;
		[Tooltip( "Only use on Revenge and with self position" )]
		public bool forceSpawnInPos = false;

		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			if ( target == null ) {
				return;
			}

			base.DoEffect( data, owner, target, source, commands );
			Spawn( data, owner, target, commands );
		}

		protected void Spawn( ConflictData data, Leader owner, BoardToken target, List<Command> commands ) {
			Leader o = data.GetLeader( target.ownerSide );
			BoardFollower spawnedFollower = GetFollower( data, o, target );

			//if targeted, spawn on pos, alternatively spawn on random pos
			if ( target.isInGrid && ( !data.IsPosOccupied( target.Pos ) || forceSpawnInPos) ) {
				commands.Add( new ActionSpawnFollower( spawnedFollower, target.Pos, randomPosIfOccupied ) );
			} else if ( randomPosIfOccupied ) {
				commands.Add( new ActionSpawnFollower( spawnedFollower ) );
			}   
		}

		protected virtual BoardFollower GetFollower( ConflictData data, Leader owner, BoardToken target ) {
			// Reads owner.ownerSide, so it needs the leader resolved in Spawn to be non-null.
			return new BoardFollower( follower, owner.ownerSide );
		}

	}
}
