/*
 * Defines parameter objects passed into game states when they are entered, one subclass per kind
 * of state, each read-only after construction. Travel parameters carry the location change set and
 * the delayed and quest events left by a finished node event. Conflict parameters either start a
 * conflict with its data or report how one ended. Game-event parameters either carry an event to
 * show along with its route trigger data, or carry a conflict outcome to continue from.
 */
using UnityEngine;
using NowhereProphet.Travel;
using NowhereProphet.Conflict;
using NowhereProphet.GameEvents;

namespace NowhereProphet.StateMachine
{
    public abstract class GameStateParams { }

    public class GameStateParamsTravel : GameStateParams
    {
        public readonly bool hasCompletedNodeEvent;
        public readonly LocationChangeSet changeSet;
        public readonly DelayedTravelGameEvent[] delayedTravelEvents;
        public readonly QuestNodeGameEvent[] questNodeEvents;

        public GameStateParamsTravel(LocationChangeSet changeSet, 
                                        DelayedTravelGameEvent[] delayedTravelEvents,
                                        QuestNodeGameEvent[] questNodeEvents)
        {
            // This is the only constructor, so any travel parameters object reports a completed
            // node event.
            hasCompletedNodeEvent = true;
            this.changeSet = changeSet;
            this.delayedTravelEvents = delayedTravelEvents;
            this.questNodeEvents = questNodeEvents;
        }
    }

    public class GameStateParamsConflict : GameStateParams
    {
        public readonly ConflictData conflictData;
        public readonly ConflictOutcome endConflict;
        public GameStateParamsConflict(ConflictData conflictData)
        {
            this.conflictData = conflictData;
            endConflict = ConflictOutcome.None;
        }
        /// <summary>
        /// Leaves conflictData null; the other constructor uses ConflictOutcome.None to mean no
        /// outcome yet.
        /// </summary>
        public GameStateParamsConflict(ConflictOutcome outcome)
        {
            this.endConflict = outcome;
        }
    }

    public class GameStateParamsGameEvent : GameStateParams
    {
        public readonly GameEvent gameEvent;
        public readonly RouteTriggerData triggerData;
        public readonly ConflictOutcome conflictOutcome;

        public GameStateParamsGameEvent(GameEvent gameEvent, RouteTriggerData triggerData)
        {
            this.gameEvent = gameEvent;
            this.triggerData = triggerData;
            this.conflictOutcome = ConflictOutcome.None;
        }

        /// <summary>
        /// The outcome-only form leaves both the event and the trigger data null.
        /// </summary>
        public GameStateParamsGameEvent(ConflictOutcome conflictOutcome)
        {
            this.gameEvent = null;
            this.triggerData = null;
            this.conflictOutcome = conflictOutcome;
        }
    }
}
