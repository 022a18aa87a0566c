/*
 * Queues a full-screen FX for view 0, view 1 or both. The side comes from the target's, owner's or
 * source's grid, or from both grids. ShowForSide compares a token's side with each view index, and
 * useOppositeGrid inverts that test. A prefab takes precedence over a named FX. Nothing is queued
 * on simulation copies or when neither is set.
 */
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/Effect/Effect Show Screen FX" )]
	public class EffectShowScreenFX : EffectCommandTargeted {
		[HideInInspector]
		public Targeting targeting;
		[HideInInspector]
		public bool useOppositeGrid;
		[HideInInspector]
		public GameObject fxPrefab;
		[HideInInspector]
		public FXDictionary.FXname fxName;

		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			if ( data.isSimCopy ) {
				return;
			}

			bool showP0;
			bool showP1;
			switch ( targeting ) {
				case Targeting.TargetGrid:
					showP0 = ShowForSide( target.ownerSide, 0 );
					showP1 = ShowForSide( target.ownerSide, 1 );
					break;
				case Targeting.OwnerGrid:
					showP0 = ShowForSide( owner.ownerSide, 0 );
					showP1 = ShowForSide( owner.ownerSide, 1 );
					break;
				case Targeting.SourceGrid:
					showP0 = ShowForSide( source.GetBoardToken().ownerSide, 0 );
					showP1 = ShowForSide( source.GetBoardToken().ownerSide, 1 );
					break;
				case Targeting.BothGrids:
				// BothGrids and any unknown value show on both views, and useOppositeGrid has no
				// effect for them.
				default:
					showP0 = true;
					showP1 = true;
					break;
			}

			if ( fxPrefab != null ) {
				if ( showP0 ) {
					commands.Add( new ActionShowScreenFX( 0, fxPrefab ) );
				}
				if ( showP1 ) {
					commands.Add( new ActionShowScreenFX( 1, fxPrefab ) );
				}
			} else if(fxName != FXDictionary.FXname.none ) {
				if ( showP0 ) {
					commands.Add( new ActionShowScreenFX( 0, fxName ) );
				}
				if ( showP1 ) {
					commands.Add( new ActionShowScreenFX( 1, fxName ) );
				}
			}
		}

		/// <summary>
		/// For a token on side 0 this gives showP0 true and showP1 false. With useOppositeGrid the
		/// result flips to showP0 false and showP1 true.
		/// </summary>
		private bool ShowForSide( int side, int targetSide ) {
			if ( useOppositeGrid ) {
				return side != targetSide;
			}
			return side == targetSide;
		}

		public enum Targeting {
			TargetGrid,
			OwnerGrid,
			SourceGrid,
			BothGrids
		}
	}
}
