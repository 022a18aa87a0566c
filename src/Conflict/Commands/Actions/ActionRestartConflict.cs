/*
 * Restarting changes no conflict state here; it only queues a half-second wait as an interrupt
 * command.
 */
namespace NowhereProphet.Conflict.Commands {
  using NowhereProphet.Conflict.Views;
  public class ActionRestartConflict : Command {
    public ActionRestartConflict() {
    }

    public override bool CanBeExecuted(ConflictData data) {
      return true;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      commands.AddInterruptCommand(new CommandWait(0.5f));
    }
  }
}
