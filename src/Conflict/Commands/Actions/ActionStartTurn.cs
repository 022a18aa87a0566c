/*
 * Begins a leader's turn by making that side active, counting the turn, and queuing the
 * start-of-turn work as interrupt commands. From the second turn on, this readies the side's
 * followers, grows the momentum cap or refills momentum, and draws cards. Turn-start buffs are
 * depleted through ActionTurnChange. This class also resets per-turn trigger counts on buffs owned
 * by the active side.
 */
namespace NowhereProphet.Conflict.Commands {
    
  using NowhereProphet.Conflict.Views;
  using System.Collections.Generic;
  using UnityEngine;
  using NowhereProphet.AssetPrototypes;
  using static NowhereProphet.AssetPrototypes.Buff;

  public class ActionStartTurn : ActionTurnChange, ITriggerResponderCommand {
    Leader leader;

    public ActionStartTurn(Leader leader) {
      this.leader = leader;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return true;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      data.SetActiveSide(leader.ownerSide);
      data.TurnsTaken++;
      List<BoardFollower> followers;
      // On the first turn TurnsTaken becomes 1, so un-exhausting, momentum changes and draws are
      // all skipped.
      if (data.TurnsTaken > 1) {
        followers = data.GetAllFollowersByOwner(leader.ownerSide);
        for (int i = 0; i < followers.Count; i++) {
          commands.AddInterruptCommand(new ActionExhaustFollower(followers[i], false));
        }
      }

      if (!leader.isRefreshed) {
        commands.AddInterruptCommand(new ActionRefreshLeader(true));
      }

      AddDepleteActions(commands, leader, DepleteCondition.OnTurnStart);
      // Buff depletion uses the followers on this grid side (GetAllFollowersByGridSide), while
      // un-exhausting above uses GetAllFollowersByOwner.
      followers = data.GetAllFollowersByGridSide(leader.ownerSide);
      for (int i = 0; i < followers.Count; i++) {
        AddDepleteActions(commands, followers[i], DepleteCondition.OnTurnStart);
      }
      if (data.TurnsTaken > 1) {
        // Below 10 the cap rises by 1. At 10 or more, momentum is refilled by adding MomentumCap,
        // or set to exactly 5 under the Momentum_HoldoverMomentum mutator.
        if (leader.MomentumCap < 10) {
          commands.AddInterruptCommand(new ActionChangeMomentumCap(leader, 1, relative: true));
        } else {
          if (ConvoyHolder.HasMutator(Mutator.Momentum_HoldoverMomentum)) {
            commands.AddInterruptCommand(new ActionChangeMomentum(leader, 5, relative: false));
          } else {
            commands.AddInterruptCommand(new ActionChangeMomentum(leader, leader.MomentumCap, relative: true));
          }
        }
      }
      if(data.TurnsTaken > 1) {
        // One card is drawn from each deck whose starting hand size is positive.
        if(leader.startingConvoyHand > 0) {
          commands.AddInterruptCommand(new ActionDrawCard(leader, DeckType.Convoy));
        }
        if (leader.startingLeaderHand > 0) {
          commands.AddInterruptCommand(new ActionDrawCard(leader, DeckType.Leader));
        }
      }
    }

    /// <summary>
    /// Trigger counts are reset only for buffs whose ownerSide matches the leader starting the
    /// turn, and this happens before the base depletion check.
    /// </summary>
    protected override void EvaluateBuff(CommandList commands, IBoardTokenBuffable owner, DepleteCondition depleteCondition, BoardBuff buff) {
      if (leader.ownerSide == buff.ownerSide) {
        RefreshBuffTriggers(commands, owner, buff);
      }
      base.EvaluateBuff(commands, owner, depleteCondition, buff);
    }

    void RefreshBuffTriggers(CommandList commands, IBoardTokenBuffable owner, BoardBuff buff) {
      var buffTriggerBehaviour = buff.buffLink.Asset as BuffTriggerable;
      // Buffs that are not BuffTriggerable, or that have no per-turn trigger limit, have nothing
      // to reset.
      if (buffTriggerBehaviour == null || buffTriggerBehaviour.numTriggersPerTurn <= 0) {
        return;
      }
      commands.AddInterruptCommand(new ActionChangeNumTriggersBuff(owner, buff, resetTriggers: true));
    }

    protected override void ChangeView(ConflictData data) {
      leader.view.ShowAsActiveSide(true);
    }

    public override string ToString() {
      return "ActionStartTurn(" + leader.GetDisplayName() + ")";
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnTurnStart;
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
