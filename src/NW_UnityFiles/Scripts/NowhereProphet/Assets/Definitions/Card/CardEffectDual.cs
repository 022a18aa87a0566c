/*
 * Effect card that plays in two steps. It first builds its main effects, then appends an
 * ActionTriggerCard for the After OnPlayCard event. As a responder to that event, the card answers
 * in GetResponseCommands by evaluating postEffects.
 */
using System.Collections.Generic;

using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	[CreateAssetMenu(fileName = "New Card", menuName = "Cards/Effect")]
	public class CardEffectDual : CardEffect, IResponderAsset
	{
		[HideInInspector]
		public List<Effect> postEffects = new List<Effect>();

		public override List<Command> GetCommands (ConflictData data, Leader owner, BoardCard source, BoardToken target)
		{
			// Appends to the list the base returns, so that list must not be null.
			List<Command> commands = base.GetCommands( data, owner, source, target);

			TriggerEvent afterCardPlayedTrigger = new TriggerEvent( TriggerEventModifier.After, TriggerEventType.OnPlayCard );
			commands.Add( new ActionTriggerCard( data, owner, source, afterCardPlayedTrigger, null, target ) );

			return commands;
		}

		public TriggerEvent[] GetTriggerEvents(){
			return new TriggerEvent[]{ new TriggerEvent( TriggerEventModifier.After, TriggerEventType.OnPlayCard ) };
		}
		public List<Command> GetResponseCommands(ConflictData data, TriggerEvent eventToTrigger, Leader owner, IEffectSource source, BoardToken target)
		{
			// The event is not checked here, so any event this card is asked about yields the post
			// effects.
			return EffectStack.EvaluateEffectStack(data, postEffects, owner, source, target);
		}
	}
}
