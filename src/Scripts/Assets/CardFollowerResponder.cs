/*
 * Follower asset with one configurable trigger event. When that event fires, its single effect
 * list is evaluated against the given owner, source and target to produce the commands to run. Any
 * other event returns null.
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
    [UnityEngine.CreateAssetMenu(fileName = "New Card", menuName = "Cards/Follower Responder")]
    public class CardFollowerResponder : CardFollower, IResponderAsset
    {
        public TriggerEvent triggerEvent;
        [UnityEngine.HideInInspector] public List<Effect> effectsWithTrigger;

        public override CardFollower.TriggerType GetFollowerTriggerType()
        {
            return CardFollower.TriggerType.Misc;
        }

        /// <summary>
        /// Returns true only for the one configured event; GetResponseCommands applies the same
        /// equality check before evaluating.
        /// </summary>
        public bool CanTriggerOnEvent(TriggerEvent triggerEvent)
        {
            return this.triggerEvent == triggerEvent;
        }

        public TriggerEvent[] GetTriggerEvents()
        {
            // Wraps the one configured event in a new single-element array on every call.
            return new TriggerEvent[1] {triggerEvent};
        }

        public List<Command> GetResponseCommands(ConflictData data, TriggerEvent eventToTrigger, Leader owner, IEffectSource source, BoardToken target)
        {
            if (triggerEvent != eventToTrigger)
                return null;

            return EffectStack.EvaluateEffectStack(data, effectsWithTrigger, owner, source, target);
        }
    }
}
