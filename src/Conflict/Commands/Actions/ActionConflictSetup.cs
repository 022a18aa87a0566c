namespace NowhereProphet.Conflict.Commands {

  // Opens a conflict whose grids, leaders and decks ConflictData has built:
  // starting momentum and opening hands for both sides. If no mulligan follows, the first turn starts right away.
  public class ActionConflictSetup : Command {

    public ActionConflictSetup() {
    }

    public override bool CanBeExecuted(ConflictData data) {
      return data.GetLeader(0) != null && data.GetLeader(1) != null;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      // the conflict screen builds its views as it is shown; the hands are dealt after that
      commands.AddCommand(new CommandWait(0.3f));
      commands.AddCommand(new ActionSuppressTriggers(true));
      for (int side = 0; side < 2; side++) {
        Leader leader = data.GetLeader(side);
        leader.Momentum = Config.GetStartingMomentum(data.GetActiveSide() == side);
        for (int i = 0; i < leader.startingConvoyHand; i++) {
          commands.AddCommand(new ActionDrawCard(leader, DeckType.Convoy));
        }
        for (int i = 0; i < leader.startingLeaderHand; i++) {
          commands.AddCommand(new ActionDrawCard(leader, DeckType.Leader));
        }
      }
      commands.AddCommand(new ActionSuppressTriggers(false));

      if (data.CurrentState == ConflictState.ActionPhase) {
        commands.AddCommand(new ActionStartConflict());
        commands.AddCommand(new ActionStartTurn(data.GetActiveLeader()));
      }
    }

    protected override void ChangeView(ConflictData data) {
      for (int side = 0; side < 2; side++) {
        Leader leader = data.GetLeader(side);
        if (leader.view != null) leader.view.UpdateMomentum(leader.Momentum, 0);
      }
    }

    public override string ToString() {
      return "ActionConflictSetup()";
    }
  }
}
