/*
 * Base for buffs that act on trigger events rather than when attached. It exposes one configured
 * TriggerEvent and a per-turn trigger limit, and leaves the response to subclasses. Both the add
 * and remove hooks return null, so attaching or removing such a buff produces no commands of its
 * own.
 */
using System.Collections.Generic;
using UnityEngine;

using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.AssetPrototypes.Effects;
using Nortevik.Localization;

namespace NowhereProphet.AssetPrototypes
{
	public abstract class BuffTriggerable : Buff, IResponderAsset
	{
		[Header("Buff Trigger")]
		public TriggerEvent triggerEvent;
		[Tooltip("<= 0 means infinite triggers per turn")]
		public int numTriggersPerTurn;	// <= 0 means infinite triggers

		/// <summary>
		/// Subclasses may override this to listen to several events; the default wraps the single
		/// field in a one-item array.
		/// </summary>
		public virtual TriggerEvent[] GetTriggerEvents(){
			return new TriggerEvent[]{ triggerEvent };
		}
		public abstract List<Command> GetResponseCommands(ConflictData data, TriggerEvent eventToTrigger, Leader owner, IEffectSource source, BoardToken target);

		public override List<Command> GetAddBuffCommands(ConflictData data, BoardToken owner, BoardBuff buff)
		{
			return null;
		}

		public override List<Command> GetRemoveBuffCommands(ConflictData data, BoardToken owner, BoardBuff buff)
		{
			return null;
		}
	}
}
