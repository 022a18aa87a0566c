namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;

  // Moves a follower to another slot of its own grid. A move ordered by a player or the AI uses up the follower's action;
  // a forced move (by an effect) does not, and may go into a slot that a later move of the same effect clears.
  public class ActionMoveFollower : TimedCommand, ITriggerResponderCommand {

    public readonly BoardFollower follower;
    public readonly GridPos targetPos;
    public readonly bool isForcedMove;
    public readonly bool allowOccupiedTarget;

    public ActionMoveFollower(BoardFollower follower, GridPos targetPos, bool isForcedMove, bool allowOccupiedTarget = false) {
      this.follower = follower;
      this.targetPos = targetPos;
      this.isForcedMove = isForcedMove;
      this.allowOccupiedTarget = allowOccupiedTarget;
    }

    public override bool CanBeExecuted(ConflictData data) {
      if (follower == null || !follower.IsAlive() || !data.IsFollowerOnBoard(follower)) {
        return false;
      }
      if (targetPos.side != follower.ownerSide || data.GetSlot(targetPos) == null || follower.Pos == targetPos) {
        return false;
      }
      if (!isForcedMove && (follower.isExhausted || !follower.CanMove())) {
        return false;
      }
      return allowOccupiedTarget || !data.IsPosOccupied(targetPos);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      data.PutFollowerIntoPos(follower, targetPos, allowOccupiedTarget);
      if (!isForcedMove) {
        commands.AddInterruptCommand(new ActionExhaustFollower(follower, true));
      }
    }

    protected override void ChangeView(ConflictData data) {
      if (follower.view == null) return;
      follower.view.UpdatePosition(false);
    }

    public override string ToString() {
      return string.Format("ActionMoveFollower({0}, {1})", follower, targetPos);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnMoveFollower;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = null,
        lastActor = follower,
        lastTarget = null
      };
    }
    #endregion
  }
}
