/*
 * Buff that changes a follower's attack, maximum health and one keyword. On removal it emits the
 * opposite changes, so adding and then removing the buff cancel out. Tokens that are not followers
 * get null from both hooks rather than an empty list.
 */
using System.Collections.Generic;

using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using Nortevik.Localization;

namespace NowhereProphet.AssetPrototypes
{
	public class BuffFollowerStats : Buff
	{
		public int attackChange;
		public int maxHealthChange;
		public Keywords keyword;

		public override List<Command> GetAddBuffCommands(ConflictData data, BoardToken owner, BoardBuff buff){
			BoardFollower follower = owner as BoardFollower;
			if(follower == null) return null;

			List<Command> commands = new List<Command>();
			// Zero deltas and Keywords.None are skipped, so a buff with nothing set yields an
			// empty list. Example: attackChange 2 gives ActionChangeAttack(+2) here and
			// ActionChangeAttack(-2) on removal.
			if(attackChange != 0) 	commands.Add( new ActionChangeAttack( follower, attackChange ) );
			if(maxHealthChange != 0) commands.Add(new ActionChangeMaxHealth( buff, follower, maxHealthChange, false, true ) );
			if(keyword != Keywords.None) commands.Add( new ActionSetKeyword( follower, keyword, true ));

			return commands;
		}

		public override List<Command> GetRemoveBuffCommands(ConflictData data, BoardToken owner, BoardBuff buff){
			BoardFollower follower = owner as BoardFollower;
			if(follower == null) return null;

			List<Command> commands = new List<Command>();
			if(attackChange != 0) 	commands.Add( new ActionChangeAttack( follower, -attackChange ) );
			if(maxHealthChange != 0) commands.Add(new ActionChangeMaxHealth( buff, follower, -maxHealthChange, false, true ) );
			if(keyword != Keywords.None) commands.Add( new ActionSetKeyword( follower, keyword, false ));

			return commands;
		}
	}
}
