/*
 * A command that sets a follower's exhausted flag, except that refreshing a stunned follower
 * queues an unstun instead.
 */
namespace NowhereProphet.Conflict.Commands {

  // Exhausts a follower after it acted, or refreshes it; a stunned follower shakes off the stun instead of refreshing.
  public class ActionExhaustFollower : Command {

    public readonly BoardFollower follower;
    public readonly bool exhaust;

    public ActionExhaustFollower(BoardFollower follower, bool exhaust) {
      this.follower = follower;
      this.exhaust = exhaust;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // A stunned follower passes even when the flag already matches, so a refresh still reaches
      // it and lifts the stun.
      return follower != null && follower.IsAlive() && (follower.isExhausted != exhaust || follower.isStunned);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      // On this refresh isExhausted is left unchanged and only the stun is lifted.
      if (!exhaust && follower.isStunned) {
        commands.AddInterruptCommand(new ActionStunFollower(follower, false));
        return;
      }
      follower.isExhausted = exhaust;
    }

    protected override void ChangeView(ConflictData data) {
      if (follower.view != null) follower.view.UpdateExhausted();
    }

    public override string ToString() {
      return string.Format("ActionExhaustFollower({0}, {1})", follower, exhaust);
    }
  }
}
