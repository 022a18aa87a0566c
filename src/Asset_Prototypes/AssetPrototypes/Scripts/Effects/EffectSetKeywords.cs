/*
 * Turns a keyword on or off for a targeted follower. The HasKeyword check skips followers already
 * in the requested state, so no FX and no command are queued when nothing would change.
 */
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/Effect/Effect Set Keywords" )]
	public class EffectSetKeywords : EffectShowImpactFX {
		public Keywords keywords = Keywords.Taunt;
		public bool setKeywordsActive = true;

		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			if (target==null ) {
				return;
			}

			BoardFollower fol = target as BoardFollower;
			if ( fol == null || setKeywordsActive == fol.HasKeyword( keywords ) ) {
				return;
			}

			base.DoEffect( data, owner, target, source, commands );

			commands.Add( new ActionSetKeyword( fol, keywords, setKeywordsActive ) );

		}
	}
}
