/*
 * Empties the command list instead of changing state, so the handler's loop ends with no commands
 * left. It can always execute.
 */
namespace NowhereProphet.Conflict.Commands {
  public class CommandAbort : Command {
    public CommandAbort() : base() { }

    public override void Execute(ConflictData data, CommandList commandList, bool changeView = true) {
      commandList.ClearList();
    }

    public override bool CanBeExecuted(ConflictData data) {
      return true;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) { }
    protected override void ChangeView(ConflictData data) { }
  }
}
