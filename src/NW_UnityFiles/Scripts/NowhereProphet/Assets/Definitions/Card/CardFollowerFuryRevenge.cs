/*
 * Fury follower that also listens for the Before OnKillFollower event. When the follower being
 * killed is the source passed in, it evaluates its death effects. It reports TriggerType None, not
 * Fury.
 */
using System.Collections.Generic;

using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	[CreateAssetMenu(fileName = "New Card", menuName = "Cards/Follower FuryRevenge")]
	public class CardFollowerFuryRevenge : CardFollowerFury, IResponderAsset
	{
		[HideInInspector]
		public List<Effect> effectsOnDeath;

		public override CardFollower.TriggerType GetFollowerTriggerType (){
			return TriggerType.None;
		}

		public TriggerEvent[] GetTriggerEvents(){
			return new TriggerEvent[]{ new TriggerEvent( TriggerEventModifier.Before,  TriggerEventType.OnKillFollower ) };
		}

		public List<Command> GetResponseCommands(ConflictData data, TriggerEvent eventToTrigger, Leader owner, IEffectSource source, BoardToken target)
		{
			// Other events are rejected. Next it reads the command that raised the trigger; only
			// an ActionKillFollower passes.
			if( this.GetTriggerEvents()[0] != eventToTrigger) return null;

			ActionKillFollower killCommand = data.LastTriggerCommand as ActionKillFollower;
			if( killCommand == null ) return null;

			// Compares by reference, so the source must be the very follower object being killed.
			if (killCommand.target != source) return null;

			return EffectStack.EvaluateEffectStack( data, effectsOnDeath, owner, source, target );
		}
	}
}
