/*
 * Follower asset that responds just before a follower is killed. It inspects the command that
 * raised the event. When that command is a kill whose target is this very source, it evaluates its
 * on-death effect list. Kills of other followers, or any other event, return null.
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes
{
    [UnityEngine.CreateAssetMenu(fileName = "New Card", menuName = "Cards/Follower Revenge")]

    public class CardFollowerRevenge : CardFollower, IResponderAsset
    {
        [UnityEngine.HideInInspector] public List<Effect> effectsOnDeath;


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
            // Any triggering command that is not an ActionKillFollower gives null here and ends
            // the response.
            var trigger = data.LastTriggerCommand as ActionKillFollower;
            // The object casts force reference equality, so only this exact follower instance
            // responds to its own death.
            if (trigger == null || (object)trigger.target != (object)source)
                return null;

            return EffectStack.EvaluateEffectStack(data, effectsOnDeath, owner, source, target);
        }
    }
}
