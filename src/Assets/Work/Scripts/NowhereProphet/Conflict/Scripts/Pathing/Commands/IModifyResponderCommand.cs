/*
 * A command that names a responder and the TriggerCaller action to apply to it.
 */
namespace NowhereProphet.Conflict.Commands
{
    public interface IModifyResponderCommand
    {
        ICommandResponder GetResponder();

        TriggerCaller.Action GetModifyResponderAction();
    }
}
