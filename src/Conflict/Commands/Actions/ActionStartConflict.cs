/*
 * Marks the start of a conflict without changing any state. Its only effect is raising the
 * OnStartConflict trigger with an empty change set.
 */
namespace NowhereProphet.Conflict.Commands {
    
  using NowhereProphet.Conflict.Views;
  
  public class ActionStartConflict : Command, ITriggerResponderCommand {
    public ActionStartConflict() {
    }

    public override bool CanBeExecuted(ConflictData data) {
      return true;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnStartConflict;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = null,
        lastActor = null,
        lastTarget = null
      };
    }
    #endregion
  }
}
