/*
 * Closing marker of a follower trigger sequence. It can always execute and changes neither state
 * nor view, so the handler passes straight through it.
 */
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Conflict.Commands {
  public class ActionTriggerFollowerEnd : TimedCommand {
    public BoardFollower follower;

    public ActionTriggerFollowerEnd(BoardFollower follower) {
      this.follower = follower;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return true;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) { }

    protected override void ChangeView(ConflictData data) { }
  }
}
