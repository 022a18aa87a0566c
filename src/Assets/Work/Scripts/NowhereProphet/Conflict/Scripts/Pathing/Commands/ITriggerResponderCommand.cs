/*
 * A command that reports the trigger event type it raises and its CommandChangeSet.
 */
namespace NowhereProphet.Conflict.Commands
{
    public interface ITriggerResponderCommand
    {
        TriggerEventType GetTriggerEventType();

        CommandChangeSet GetCommandChangeSet();
    }
}
