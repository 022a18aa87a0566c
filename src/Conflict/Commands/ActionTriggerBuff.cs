/*
 * Turns a trigger event into the response of one buff on a board token. The constructor leaves the
 * fields null when the owner or buff is missing, the buff cannot react to the event or it has no
 * triggers left, so CanBeExecuted rejects the command. When run, it asks the buff's asset for
 * response commands. If there are any, it queues them as interrupts wrapped in start and end view
 * commands, a trigger-count decrement and an optional deplete, so the whole sequence runs before
 * anything already queued.
 */
using System.Collections.Generic;

namespace NowhereProphet.Conflict.Commands {
  public class ActionTriggerBuff : Command {
    private IBoardTokenBuffable owner;
    private BoardBuff buff;
    private TriggerEvent triggerEvent;
    private Leader leader;
    private ITriggerResponderCommand triggerCommand;

    public ActionTriggerBuff(ConflictData data, IBoardTokenBuffable owner, BoardBuff buff, TriggerEvent triggerEvent, ITriggerResponderCommand triggerCommand) {
      // Determine if the buff can trigger on this event
      if (owner == null || buff == null || !buff.CanTriggerOnEvent(data, triggerEvent)) return;
      if (buff.numTriggersLeft == 0) return;

      this.owner = owner;
      this.buff = buff;
      this.triggerEvent = triggerEvent;
      this.triggerCommand = triggerCommand;
      // The leader comes from the side of the owner's token; if that leader is dead by execution
      // time the command is skipped.
      this.leader = data.GetLeader(owner.GetBoardToken().ownerSide);
    }

    public override bool CanBeExecuted(ConflictData data) {
      // The trigger count is checked again here because it can change between construction and
      // execution.
      if (owner == null || buff == null || buff.numTriggersLeft == 0) return false;
      if (leader == null || !leader.IsAlive()) return false;
      return true;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      AssetPrototypes.IResponderAsset asset = buff.buffLink.Asset as AssetPrototypes.IResponderAsset;
      if (asset == null) return;

      // Pass along the lastTriggerCommand
      if (triggerCommand != null) data.LastTriggerCommand = triggerCommand;

      // Get responders, if any are found do trigger animation and add commands
      List<Command> responseCommands = asset.GetResponseCommands(data, triggerEvent, leader, buff, buff);
      if (responseCommands == null || responseCommands.Count == 0) return;

      // Do view stuff
      if (owner is BoardFollower) {
        // Follower owners reuse the follower start and end commands instead of the buff ones.
        commands.AddInterruptCommand(new ActionTriggerFollowerStart(owner as BoardFollower));
      } else {
        commands.AddInterruptCommand(new ActionTriggerBuffStart(owner, buff));
      }
      
      // Remove a number of triggers this buff has (if it is limited)
      if (buff.numTriggersLeft > 0) commands.AddInterruptCommand(new ActionChangeNumTriggersBuff(owner, buff, -1, false));
      commands.AddInterruptCommands(responseCommands);
      if (owner is BoardFollower) {
        commands.AddInterruptCommand(new ActionTriggerFollowerEnd(owner as BoardFollower));
      } else {
        commands.AddInterruptCommand(new ActionTriggerBuffEnd(owner, buff));
      }

      // Remove the buff if it is supposed to be depleted after triggering
      AssetPrototypes.BuffTriggerable buffAsset = buff.buffLink.Asset as AssetPrototypes.BuffTriggerable;
      if (buffAsset.depleteOn == AssetPrototypes.Buff.DepleteCondition.OnTrigger) {
        commands.AddInterruptCommand(new ActionDepleteBuff(owner, buff));
      }
    }

    protected override void ChangeView(ConflictData data) {
    }

    public override string ToString() {
      return string.Format("ActionTriggerBuff [Owner={0}, Buff={1}, TriggerEvent={2}]", owner, buff, triggerEvent);
    }
  }
}
