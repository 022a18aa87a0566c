/*
 * Sets or clears a living follower's stun, only when the stun state would change, and adds or
 * removes the stun status FX to match.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;

  public class ActionStunFollower : Command {
    readonly BoardFollower target;
    readonly bool stun;

    public ActionStunFollower(BoardFollower target, bool stun) {
      this.target = target;
      this.stun = stun;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return target != null &&
        target.IsAlive() &&
        target.isStunned != stun;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      target.isStunned = stun;
      // Stunning also exhausts a follower that is not already exhausted; clearing the stun leaves
      // exhaustion unchanged.
      if (stun && !target.isExhausted) {
        commands.AddCommand(new ActionExhaustFollower(target, true));
      }
    }

    protected override void ChangeView(ConflictData data) {
      if (target.view == null) return;
      if (stun) {
        target.view.AddStatusFX("FX/StatusFX/Stun");
      } else {
        target.view.RemoveStatusFX("FX/StatusFX/Stun");
      }
    }
  }
}
