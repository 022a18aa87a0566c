namespace NowhereProphet.Conflict.Commands {

  // Adds to or sets a leader's momentum, within 0 and the momentum cap.
  public class ActionChangeMomentum : Command, ITriggerResponderCommand {

    public readonly Leader leader;
    readonly int value;
    readonly bool setToValue;
    int delta;

    // Callers pass true as third argument to set the momentum to the value (a refill), false to add the value
    public ActionChangeMomentum(Leader leader, int value, bool relative = false) {
      this.leader = leader;
      this.value = value;
      this.setToValue = relative;
      this.delta = relative ? 0 : value;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return leader != null && leader.IsAlive();
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      int newMomentum = UnityEngine.Mathf.Clamp(setToValue ? value : leader.Momentum + value, 0, leader.MomentumCap);
      delta = newMomentum - leader.Momentum;
      leader.Momentum = newMomentum;
    }

    protected override void ChangeView(ConflictData data) {
      if (leader.view != null) leader.view.UpdateMomentum(leader.Momentum, delta);
    }

    public override string ToString() {
      return string.Format("ActionChangeMomentum({0}, {1})", leader.GetDisplayName(), value);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnChangeMomentum;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = leader,
        lastActor = null,
        lastTarget = leader,
        lastChangedDelta = delta
      };
    }
    #endregion
  }
}
