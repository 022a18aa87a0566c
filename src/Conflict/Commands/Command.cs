/*
 * Base for every conflict command. The handler checks CanBeExecuted, then Execute applies
 * ChangeState and, unless views are off, ChangeView. waitForCommandEnd tells the handler to hold
 * the queue after Execute.
 */
namespace NowhereProphet.Conflict.Commands {
  public abstract class Command {
    public bool waitForCommandEnd = false;

    public abstract bool CanBeExecuted(ConflictData data);

    protected abstract void ChangeState(ConflictData data, CommandList commands);

    protected Command() { }

    public virtual void Execute(ConflictData data, CommandList commandList, bool changeView = true) {
      ChangeState(data, commandList);
      if (changeView) ChangeView(data);
    }

    protected virtual void ChangeView(ConflictData data) { }

    public override string ToString() {
      return string.Format("[Command: Type = {0}]", GetType().ToString());
    }
  }
}
