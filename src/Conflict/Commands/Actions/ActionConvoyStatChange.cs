using NowhereProphet.Convoy;

namespace NowhereProphet.Conflict.Commands {

  // Books a change of a convoy stat; the conflict applies its stat changes to the convoy when it ends.
  public class ActionConvoyStatChange : Command {

    public readonly ConvoyStatChange change;

    public ActionConvoyStatChange(ConvoyStatChange change, BoardToken source) {
      this.change = change;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return change != null && !data.isSimCopy;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      data.AddStatChange(change);
    }

    public override string ToString() {
      return string.Format("ActionConvoyStatChange({0}, {1})", change.stat, change.change);
    }
  }
}
