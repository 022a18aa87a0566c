namespace NowhereProphet.Conflict.Commands {

  // The active leader uses up its action for the turn (power or scrap), or gets it back at the start of its turn
  // together with its powers.
  public class ActionRefreshLeader : Command {

    public readonly bool refresh;
    Leader leader;

    public ActionRefreshLeader(bool refresh) {
      this.refresh = refresh;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return data.GetActiveLeader() != null;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      leader = data.GetActiveLeader();
      leader.isRefreshed = refresh;
      if (leader.boardPowers == null) return;
      for (int i = 0; i < leader.boardPowers.Count; i++) {
        leader.boardPowers[i].isLeaderRefreshed = refresh;
        if (refresh) leader.boardPowers[i].isExhausted = false;
      }
    }

    protected override void ChangeView(ConflictData data) {
      if (leader.boardPowers == null) return;
      for (int i = 0; i < leader.boardPowers.Count; i++) {
        if (leader.boardPowers[i].view != null) leader.boardPowers[i].view.UpdateUsability();
      }
    }

    public override string ToString() {
      return string.Format("ActionRefreshLeader({0})", refresh);
    }
  }
}
