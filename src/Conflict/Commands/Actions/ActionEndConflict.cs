/*
 * A one-shot command that records a conflict outcome, taken either directly or from the winning
 * leader's side.
 */
namespace NowhereProphet.Conflict.Commands {

  // Decides the conflict: sets its outcome and drops all commands still waiting.
  public class ActionEndConflict : Command {

    public readonly ConflictOutcome outcome;

    public ActionEndConflict(ConflictOutcome outcome) {
      this.outcome = outcome;
    }

    public ActionEndConflict(Leader winner) {
      // Any winner not on the player side counts as a Loss.
      this.outcome = winner.ownerSide == Config.playerSide ? ConflictOutcome.WinKill : ConflictOutcome.Loss;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // Rejects a second end once the outcome state is reached, as well as an outcome of None.
      return data.CurrentState != ConflictState.ConflictOutcome && outcome != ConflictOutcome.None;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      data.CurrentOutcome = outcome;
      data.CurrentState = ConflictState.ConflictOutcome;
      // Clearing the list drops every queued command, so nothing queued earlier runs after the
      // conflict is decided.
      commands.ClearList();
    }

    public override string ToString() {
      return string.Format("ActionEndConflict({0})", outcome);
    }
  }
}
