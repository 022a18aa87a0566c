/*
 * Contract for objects that answer trigger events: GetTriggerEvents lists the events,
 * CanTriggerOnEvent checks one of them, and GetTriggerCommand builds the responding Command.
 */
namespace NowhereProphet.Conflict.Commands
{
    public interface ICommandResponder
    {
        Command GetTriggerCommand(ConflictData data, TriggerEvent triggerEvent, ITriggerResponderCommand triggerCommand);

        bool CanTriggerOnEvent(ConflictData data, TriggerEvent triggerEvent);

        TriggerEvent[] GetTriggerEvents();
    }
}
