/*
 * Card that puts a buff with a duration on a target, optionally preceded by a visual effect.
 */
using System.Collections.Generic;

using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	public class CardAddBuff : Card
	{
		public GameObject fxPrefab;
		public FXDictionary.FXname fxName;

		public Buff buff;
		public int duration;

		public override List<Command> GetCommands (ConflictData data, Leader source, BoardCard boardCard, BoardToken target)
		{
			List<Command> commands = new List<Command>();
			IBoardTokenBuffable tokenBuffable = target as IBoardTokenBuffable;
			// A missing buff, a missing source, or a target that cannot hold buffs yields an empty
			// list, not null.
			if(this.buff == null || source == null || tokenBuffable == null ) return commands;

			//Show animation
			if (fxPrefab != null) {
				// A prefab wins over a named effect; with neither set, no FX command is added.
				commands.Add(new ActionShowFX (target, fxPrefab));
			} else if (fxName != FXDictionary.FXname.None) {
				commands.Add(new ActionShowFX( target, fxName ));
			}

			//Add buff
			commands.Add ( new ActionAddBuff( tokenBuffable, this.buff, duration ) );

			return commands;
		}
	}
}
