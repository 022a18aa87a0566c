/*
 * Triggerable buff that answers its event by running a list of effects through EffectStack.
 */
using System.Collections.Generic;

using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.AssetPrototypes.Effects;
using Nortevik.Localization;

namespace NowhereProphet.AssetPrototypes
{
	public class BuffTriggerableEffect : BuffTriggerable
	{
		public List<Effect> effects;

		public override List<Command> GetResponseCommands(ConflictData data, TriggerEvent eventToTrigger, Leader owner, IEffectSource source, BoardToken target)
		{
			BoardBuff buff = source as BoardBuff;
			// When the source is a BoardBuff, the target is replaced by the token that carries the
			// buff, found by its ownerUID; any other source keeps the given target.
			if(buff == null) return EffectStack.EvaluateEffectStack(data, effects, owner, source, target);

			BoardToken actualSource = data.GetTokenByUID( buff.ownerUID );
			return EffectStack.EvaluateEffectStack(data, effects, owner, source, actualSource);
		}
	}
}
