/*
 * Moves a targeted follower within its grid by one of three rules chosen by moveType: to a random
 * free slot on its side, pushed to the back column of its row, or pulled to the front column.
 * GetMoveCommands builds the whole list of moves first. The FX and the moves are queued only if
 * that list is non-empty. For push and pull, the followers that were in the way each shift one
 * column toward the target's old spot.
 */
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/Effect/Effect Move Follower" )]
	public class EffectMoveFollower : EffectShowImpactFX {
		public MoveType moveType;

		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			BoardFollower fol = target as BoardFollower;
			if ( fol == null ) {
				return;
			}

			List<Command> moveCommands = GetMoveCommands( data, owner, fol, source );
			if ( moveCommands == null || moveCommands.Count == 0 ) {
				return;
			}

			base.DoEffect( data, owner, target, source, commands );
			commands.AddRange( moveCommands );
		}

		private List<Command> GetMoveCommands( ConflictData data, Leader owner, BoardFollower target, IEffectSource source ) {
			switch ( moveType ) {
				case MoveType.RandomFree:
					return DoRandom( data, owner, target, source );
				case MoveType.Push:
					return DoPush( data, owner, target, source );
				case MoveType.Pull:
					return DoPull( data, owner, target, source );
				// Unknown values fall back to the random move.
				default:
					return DoRandom( data, owner, target, source );
			}
		}

		private List<Command> DoRandom( ConflictData data, Leader owner, BoardFollower target, IEffectSource source ) {
			// Returns null when the side has no free slot, which DoEffect treats as no effect.
			GridSlot slot = data.GetRandomFreeSlot( target.ownerSide );
			if ( slot == null ) {
				return null;
			}

			var retCommands = new List<Command>( 1 );
			retCommands.Add( GetMoveAction( target, slot.Pos ) );
			return retCommands;
		}

		private List<Command> DoPush( ConflictData data, Leader owner, BoardFollower target, IEffectSource source ) {
			Grid grid = data.GetGrid( target.Pos.side );
			// x is the column and Width - 1 is the back, so a follower already there cannot be
			// pushed.
			if ( target.Pos.x == (grid.Width - 1) ) { // target is already at back, do nothing
				return null;
			}

			var retCommands = new List<Command>( grid.Width );
			GridPos tmpPos = new GridPos( target.Pos.side, grid.Width - 1, target.Pos.y );
			retCommands.Add( GetMoveAction( target, tmpPos ) );

			// Walks from the back toward the front and moves each occupant one column forward,
			// stopping at an empty slot or the target's own slot. Lookups see the board before any
			// queued move runs. E.g. width 4, target at x 1, followers at x 3 and 2: the target
			// goes to 3, the follower at 3 goes to 2, the follower at 2 goes to 1, and x 1 holds
			// the target, so the walk stops.
			while ( tmpPos.x > 0 ) {
				BoardFollower fol = data.GetFollowerAtPos( tmpPos );
				if ( fol == null || fol == target ) {
					break;
				}
				tmpPos.x--;
				retCommands.Add( GetMoveAction( fol, tmpPos ) );
			}

			return retCommands;
		}

		private List<Command> DoPull( ConflictData data, Leader owner, BoardFollower target, IEffectSource source ) {
			Grid grid = data.GetGrid( target.Pos.side );
			if ( target.Pos.x == 0 ) { // is at front
				return null;
			}

			var retCommands = new List<Command>( grid.Width );
			GridPos tmpPos = new GridPos( target.Pos.side, 0, target.Pos.y );
			retCommands.Add( GetMoveAction( target, tmpPos ) );

			// Mirrors the push walk from the front column. Lookups read the board before the
			// queued moves run, so each occupant is still found at its original column until the
			// target's slot ends the chain.
			while ( tmpPos.x < grid.Width ) {
				BoardFollower fol = data.GetFollowerAtPos( tmpPos );
				if ( fol == null || fol == target ) {
					break;
				}
				tmpPos.x++;
				retCommands.Add( GetMoveAction( fol, tmpPos ) );
			}

			return retCommands;
		}

		private Command GetMoveAction( BoardFollower fol, GridPos pos ) {
			return new ActionMoveFollower( fol, pos, true, true );
		}

		public enum MoveType {
			Pull,
			Push,
			RandomFree
		}
	}
}
