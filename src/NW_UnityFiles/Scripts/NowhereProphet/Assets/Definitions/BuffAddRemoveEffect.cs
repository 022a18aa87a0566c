/*
 * Buff whose add and remove hooks each run a designer-set effect list through EffectStack, with
 * the owning token as target and the buff as source.
 */
using System.Collections.Generic;

using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.AssetPrototypes.Effects;
using UnityEngine;
using Nortevik.Localization;

namespace NowhereProphet.AssetPrototypes
{
	public class BuffAddRemoveEffect : Buff
	{
		public List<Effect> effectsOnAdd;
		public List<Effect> effectsOnRemove;

		public override List<Command> GetAddBuffCommands(ConflictData data, BoardToken owner, BoardBuff buff){
			// The origin is the leader of the owner token's side, not whoever applied the buff.
			Leader origin = data.GetLeader( owner.ownerSide );
			return EffectStack.EvaluateEffectStack(data, effectsOnAdd, origin, buff, owner);
		}

		public override List<Command> GetRemoveBuffCommands(ConflictData data, BoardToken owner, BoardBuff buff){
			Leader origin = data.GetLeader( owner.ownerSide );
			return EffectStack.EvaluateEffectStack(data, effectsOnRemove, origin, buff, owner);
		}
	}
}
