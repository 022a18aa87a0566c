/*
 * Queues a prefab projectile FX between two tokens, each picked by a Targeting value through
 * GetToken. Nothing is queued on simulation copies, when no prefab is set, or when either token
 * resolves to null.
 */
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/Effect/Effect Show Projectile FX" )]
	public class EffectShowProjectileFX : EffectCommandTargeted {
		public GameObject fxPrefab;

		public Targeting fxSource = Targeting.EffectSource;
		public Targeting fxTarget = Targeting.Target;

		public enum Targeting {
			EffectSource,
			Target,
			EffectOwner,
			LastOwner,
			LastActor,
			LastTarget,
			LastCard,
			SavedTarget,
			EffectTargetOwner
		}

		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			if ( data.isSimCopy ) {
				return;
			}

			var fxSourceToken = GetToken( data, owner, target, source, fxSource );
			var fxTargetToken = GetToken( data, owner, target, source, fxTarget );

			if ( fxPrefab != null && fxSourceToken != null && fxTargetToken != null ) {
				commands.Add( new ActionShowFX( fxSourceToken, fxTargetToken, fxPrefab ) );
			}
		}

		/// <summary>
		/// The Last* cases read data.LastChangeSet without a null check, and EffectTargetOwner
		/// reads target.ownerSide. These selections therefore need a change set or a non-null
		/// target. SavedTarget returns whatever token is stored in data.savedEffectTarget.
		/// </summary>
		private BoardToken GetToken( ConflictData data, Leader owner, BoardToken target, IEffectSource source, Targeting targetSelector ) {
			switch ( targetSelector ) {
				case Targeting.EffectSource:
					return source.GetBoardToken();
				case Targeting.Target:
					return target;
				case Targeting.EffectTargetOwner:
					// Maps the target to the leader of its side rather than the target itself.
					return data.GetLeader( target.ownerSide );
				case Targeting.EffectOwner:
					return owner;
				case Targeting.LastOwner:
					return data.LastChangeSet.lastOwner;
				case Targeting.LastActor:
					return data.LastChangeSet.lastActor;
				case Targeting.LastTarget:
					return data.LastChangeSet.lastTarget;
				case Targeting.LastCard:
					return data.LastChangeSet.lastCard;
				case Targeting.SavedTarget:
					return data.savedEffectTarget;
				default:
					return null;
			}
		}
	}
}
