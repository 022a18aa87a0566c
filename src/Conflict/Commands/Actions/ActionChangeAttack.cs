/*
 * Command that adds to or sets a follower's attack and exposes the clamped change to
 * OnChangeAttack triggers.
 */
namespace NowhereProphet.Conflict.Commands {

  // Changes (or sets) a follower's attack, never below 0.
  public class ActionChangeAttack : Command, ITriggerResponderCommand {

    public readonly BoardFollower target;
    readonly bool setToValue;
    int value;
    int delta;

    public ActionChangeAttack(BoardFollower target, int value, bool setToValue = false) {
      this.target = target;
      this.value = value;
      this.setToValue = setToValue;
      // This is an estimate before the run (the added value, or 0 for a set) and is replaced once
      // ChangeState runs.
      this.delta = setToValue ? 0 : value;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return target != null && target.IsAlive();
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      // Attack 2 with value -5 floors at 0, so the delta becomes -2 rather than -5.
      int newAttack = UnityEngine.Mathf.Max(0, setToValue ? value : target.Attack + value);
      delta = newAttack - target.Attack;
      target.Attack = newAttack;
    }

    protected override void ChangeView(ConflictData data) {
      // The view is touched only when the follower has one.
      if (target.view != null) target.view.UpdateExhausted();
    }

    public override string ToString() {
      return string.Format("ActionChangeAttack({0}, {1})", target, value);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnChangeAttack;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = null,
        lastActor = null,
        lastTarget = target,
        lastChangedDelta = delta
      };
    }
    #endregion
  }
}
