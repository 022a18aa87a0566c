/*
 * Effect card that has the responder methods but lists no trigger events and returns null
 * responses, so it plays like a plain CardEffect.
 */
using System.Collections.Generic;

using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.AssetPrototypes.Effects;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	public class CardEffectResponder : CardEffect, IResponderAsset
	{
		public TriggerEvent[] GetTriggerEvents(){
			return new TriggerEvent[]{ };
		}
		public List<Command> GetResponseCommands(ConflictData data, TriggerEvent eventToTrigger, Leader owner, IEffectSource source, BoardToken target)
		{
			return null;
		}
	}
}
