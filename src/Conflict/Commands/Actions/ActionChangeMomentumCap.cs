/*
 * Command that changes a leader's momentum cap and then either refills momentum or trims it to the
 * new cap, before redrawing both counters in the view.
 */
namespace NowhereProphet.Conflict.Commands {

  // Raises, lowers or sets a leader's momentum cap (1 to the game's maximum) and refills the momentum if asked.
  public class ActionChangeMomentumCap : Command, ITriggerResponderCommand {

    public readonly Leader leader;
    readonly int value;
    readonly bool refillMomentum;
    readonly bool relative;
    int delta;

    /// <summary>
    /// By default the value is added to the cap and momentum is refilled.
    /// </summary>
    public ActionChangeMomentumCap(Leader leader, int value, bool refillMomentum = true, bool relative = true) {
      this.leader = leader;
      this.value = value;
      this.refillMomentum = refillMomentum;
      this.relative = relative;
      this.delta = relative ? value : 0;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return leader != null && leader.IsAlive();
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      // Cap 3 with value -5 gives -2, which is clamped to 1, so the delta becomes -2; the cap
      // never drops below 1.
      int newCap = UnityEngine.Mathf.Clamp(relative ? leader.MomentumCap + value : value, 1, Config.maxMomentum);
      delta = newCap - leader.MomentumCap;
      leader.MomentumCap = newCap;
      if (refillMomentum) {
        leader.SetMomentumToMax();
      } else if (leader.Momentum > newCap) {
        leader.Momentum = newCap;
      }
    }

    protected override void ChangeView(ConflictData data) {
      if (leader.view == null) return;
      leader.view.UpdateMomentumCap(leader.MomentumCap, delta);
      // Momentum is redrawn with a delta of 0 because only the cap change is tracked.
      leader.view.UpdateMomentum(leader.Momentum, 0);
    }

    public override string ToString() {
      return string.Format("ActionChangeMomentumCap({0}, {1})", leader.GetDisplayName(), value);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnChangeMomentumCap;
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
