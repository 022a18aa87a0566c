/*
 * A command that closes the active leader's turn. It queues turn-end depletion for the leader and
 * for every follower on its grid side, and then queues ActionStartTurn for the opponent. The view
 * step only removes the leader's active-side display.
 */
namespace NowhereProphet.Conflict.Commands {

  using static NowhereProphet.AssetPrototypes.Buff;
  using System.Collections.Generic;

  // Ends the turn of the active leader: depletes turn-end buffs on its side and hands the turn to the opponent.
  public class ActionEndTurn : ActionTurnChange, ITriggerResponderCommand {
    readonly Leader leader;

    public ActionEndTurn(Leader leader) {
      this.leader = leader;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // Only the side whose turn it is can end it, and not once the game is over.
      return leader != null && data.GetActiveSide() == leader.ownerSide && !data.IsGameOver();
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      AddDepleteActions(commands, leader, DepleteCondition.OnTurnEnd);
      List<BoardFollower> followers = data.GetAllFollowersByGridSide(leader.ownerSide);
      for (int i = 0; i < followers.Count; i++) {
        AddDepleteActions(commands, followers[i], DepleteCondition.OnTurnEnd);
      }
      // Added with AddCommand rather than AddInterruptCommand, after the depletion actions for
      // this side have been queued.
      commands.AddCommand(new ActionStartTurn(data.GetOpponent(leader)));
    }

    protected override void ChangeView(ConflictData data) {
      if (leader.view != null) leader.view.ShowAsActiveSide(false);
    }

    public override string ToString() {
      return "ActionEndTurn(" + leader.GetDisplayName() + ")";
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnTurnEnd;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = leader,
        lastActor = leader,
        lastTarget = null
      };
    }
    #endregion
  }
}
