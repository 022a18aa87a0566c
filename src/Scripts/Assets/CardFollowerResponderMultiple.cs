/*
 * Follower asset that reacts to several configured trigger events, each paired by index with its
 * own effect list. GetResponseCommands scans for a matching event and evaluates the list at that
 * index. Event 0 uses effectsWithTriggers0, event 1 uses effectsWithTriggers1 and event 2 uses
 * effectsWithTriggers2. An event that is not in the array, or that sits only past index 2,
 * produces null.
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
    [UnityEngine.CreateAssetMenu(fileName = "New Card", menuName = "Cards/Follower Responder Multi")]
    public class CardFollowerResponderMultiple : CardFollower, IResponderAsset
    {
        /// <summary>
        /// Position i selects the effect list with suffix i, and only positions 0 to 2 have a list.
        /// </summary>
        [UnityEngine.HideInInspector] public TriggerEvent[] triggerEvents;
        [UnityEngine.HideInInspector] public List<Effect> effectsWithTriggers0;
        [UnityEngine.HideInInspector] public List<Effect> effectsWithTriggers1;
        [UnityEngine.HideInInspector] public List<Effect> effectsWithTriggers2;

        public override CardFollower.TriggerType GetFollowerTriggerType()
        {
            return CardFollower.TriggerType.Misc;
        }

        public bool CanTriggerOnEvent(TriggerEvent triggerEvent)
        {
            // Linear scan, so an empty array matches no event.
            for (var i = 0; i < triggerEvents.Length; i++)
                if (triggerEvents[i] == triggerEvent)
                    return true;
            return false;
        }

        public TriggerEvent[] GetTriggerEvents()
        {
            // Returns the field array itself, not a copy.
            return triggerEvents;
        }

        public List<Command> GetResponseCommands(ConflictData data, TriggerEvent eventToTrigger, Leader owner, IEffectSource source, BoardToken target)
        {
            // The lowest matching index from 0 to 2 wins. A match at index 3 or higher falls
            // through the switch, and the scan continues.
            for (var i = 0; i < triggerEvents.Length; i++)
                if (triggerEvents[i] == eventToTrigger)
                    switch (i)
                    {
                        case (0):
                            return EffectStack.EvaluateEffectStack(data, effectsWithTriggers0, owner, source, target);
                        case (1):
                            return EffectStack.EvaluateEffectStack(data, effectsWithTriggers1, owner, source, target);
                        case (2):
                            return EffectStack.EvaluateEffectStack(data, effectsWithTriggers2, owner, source, target);
                    }

            return null;
        }
    }
}
