/*
 * Follower asset that responds just before a follower is killed. It evaluates its effect list only
 * when the follower about to die is this source. The victim is read from the last change set's
 * target, and the recorded actor is also checked.
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
    public class CardFollowerLootable : CardFollower, IResponderAsset
    {
        public bool evaluateForEnemy;
        [UnityEngine.HideInInspector] public List<Effect> effectsList;


        public override CardFollower.TriggerType GetFollowerTriggerType()
        {
            return CardFollower.TriggerType.Revenge;
        }

        public TriggerEvent[] GetTriggerEvents()
        {
            return new TriggerEvent[1] {new TriggerEvent(TriggerEventModifier.Before, TriggerEventType.OnKillFollower)};
        }

        public List<Command> GetResponseCommands(ConflictData data, TriggerEvent eventToTrigger, Leader owner, IEffectSource source, BoardToken target)
        {
            if (GetTriggerEvents()[0] != eventToTrigger)
                return null;
            var trigger = data.LastChangeSet.lastTarget as BoardFollower;
            // Casting both sides to object forces a reference comparison, so only this exact
            // follower instance triggers its own effects.
            if (trigger == null || (object)trigger != (object)source)
                return null;
            // The && binds first, so this rejects when no actor is recorded, or when
            // evaluateForEnemy is off and the actor's ownerSide is 1.
            if (data.LastChangeSet.lastActor == null || !evaluateForEnemy && data.LastChangeSet.lastActor.ownerSide == 1)
                return null;

            return EffectStack.EvaluateEffectStack(data, effectsList, owner, source, target);
        }
    }
}
