/*
 * Command that shifts or sets a follower's maximum health, keeps current health between 0 and the
 * new maximum, and queues a kill at 0 health. The clamped change is shown in the view and reported
 * to OnChangeHealthMax triggers.
 */
namespace NowhereProphet.Conflict.Commands {

  // Changes (or sets) a follower's maximum health; with changeHealth its current health moves by the same amount,
  // otherwise it is only capped by the new maximum.
  public class ActionChangeMaxHealth : Command, ITriggerResponderCommand {

    public readonly BoardToken source;
    public readonly BoardFollower target;
    readonly bool setToValue;
    readonly bool changeHealth;
    int value;
    int delta;

    public ActionChangeMaxHealth(BoardToken source, BoardFollower target, int value, bool setToValue, bool changeHealth) {
      this.source = source;
      this.target = target;
      this.value = value;
      this.setToValue = setToValue;
      this.changeHealth = changeHealth;
      // This is an estimate before the run and is replaced by the clamped change in ChangeState.
      this.delta = setToValue ? 0 : value;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return target != null && target.IsAlive();
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      int oldHealth = target.Health;
      int newMax = UnityEngine.Mathf.Max(0, setToValue ? value : target.MaxHealth + value);
      delta = newMax - target.MaxHealth;
      target.MaxHealth = newMax;
      // With max 5, health 3 and value -2, changeHealth drops health to 1 and without it health
      // stays 3; a value of -5 makes both 0.
      target.Health = UnityEngine.Mathf.Clamp(changeHealth ? oldHealth + delta : oldHealth, 0, newMax);

      // Dropping the maximum health to 0 therefore kills the follower through an interrupt.
      if (target.Health <= 0) {
        commands.AddInterruptCommand(new ActionKillFollower(source, target));
      }
    }

    protected override void ChangeView(ConflictData data) {
      if (target.view != null) target.view.UpdateHealth(target.Health, delta);
    }

    public override string ToString() {
      return string.Format("ActionChangeMaxHealth({0}, {1}, {2})", source, target, value);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnChangeHealthMax;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = null,
        lastActor = source,
        lastTarget = target,
        lastChangedDelta = delta
      };
    }
    #endregion
  }
}
