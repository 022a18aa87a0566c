/*
 * Switches ConflictData.SuppressTriggers on or off as a command, so the flag changes when this
 * command runs in the command list.
 */
namespace NowhereProphet.Conflict.Commands {

  public class ActionSuppressTriggers : Command {
    public readonly bool suppress;

    public ActionSuppressTriggers(bool suppress) {
      this.suppress = suppress;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return true;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      data.SuppressTriggers = suppress;
    }
    public override string ToString() {
      return string.Format("ActionSuppressTriggers({0})", suppress);
    }
  }
}
