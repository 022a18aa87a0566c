/*
 * Base for effects that show an impact FX on their target before queuing their own commands. DoFX
 * adds nothing on simulation copies. Otherwise a prefab FX running from the source token to the
 * target takes precedence over a named FX played on the target alone. With neither set, nothing is
 * queued.
 */
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects {
	public class EffectShowImpactFX : EffectCommandTargeted {
		[HideInInspector]
		public GameObject fxPrefab;
		[HideInInspector]
		public FXDictionary.FXname fxName;

		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			DoFX( data, target, source, commands );
		}

		protected void DoFX( ConflictData data, BoardToken target, IEffectSource source, List<Command> commands ) {
			if ( data.isSimCopy ) {
				return;
			}

			if ( fxPrefab != null ) {
				commands.Add( new ActionShowFX( source.GetBoardToken(), target, fxPrefab ) );
			} else if ( fxName != FXDictionary.FXname.none ) {
				commands.Add( new ActionShowFX( target, fxName ) );
			}

		}

	}
}
