/*
 * Runs a follower's own responses to a trigger event. The constructor leaves the fields null when
 * the follower cannot react, so CanBeExecuted rejects the command; execution also needs the
 * follower on the board and its leader alive. The follower's card is asked for response commands.
 * When there are some, they are queued as interrupts in this order: start view, short wait,
 * responses, a Strain penalty, short wait, end view.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Conflict.Commands {
  public class ActionTriggerFollower : Command {
    private Leader owner;
    private BoardFollower follower;
    private TriggerEvent triggerEvent;
    private ITriggerResponderCommand triggerCommand;

    public ActionTriggerFollower(ConflictData data, BoardFollower follower, TriggerEvent triggerEvent, ITriggerResponderCommand triggerCommand) {
      // Determine if the follower can trigger on this event
      if (follower == null || !follower.CanTriggerOnEvent(data, triggerEvent)) return;
      this.follower = follower;
      this.triggerEvent = triggerEvent;
      this.triggerCommand = triggerCommand;
      // The leader is looked up by the follower's side and handed to the card as the owner of the
      // responses.
      this.owner = data.GetLeader(follower.ownerSide);
    }

    public override bool CanBeExecuted(ConflictData data) {
      if (follower == null || follower.isOffTheBoard) return false;
      if (owner == null || !owner.IsAlive()) return false;
      return true;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      AssetPrototypes.IResponderAsset asset = follower.card as AssetPrototypes.IResponderAsset;
      if (asset == null) return;

      // Pass along the lastTriggerCommand
      if (triggerCommand != null) data.LastTriggerCommand = triggerCommand;

      // Get responders, if any are found do trigger animation and add commands
      List<Command> responseCommands = asset.GetResponseCommands(data, triggerEvent, owner, follower, follower);
      if (responseCommands == null || responseCommands.Count == 0) return;

      commands.AddInterruptCommand(new ActionTriggerFollowerStart(follower));
      commands.AddInterruptCommand(new CommandWait(0.1f));

      commands.AddInterruptCommands(responseCommands);

      // Strain check damage + FX
      if (follower.HasKeyword(Keywords.Strain)) {
        // A Strain follower pays each time a trigger here yields responses: an FX plus a max
        // health change of -1, so for example 3 becomes 2.
        commands.AddInterruptCommand(new ActionShowFX(follower, FXDictionary.FXname.FOLLOWERTRIGGER_STRAIN));
        commands.AddInterruptCommand(new ActionChangeMaxHealth(follower, follower, -1, false, true));
      }

      commands.AddInterruptCommand(new CommandWait(0.1f));
      commands.AddInterruptCommand(new ActionTriggerFollowerEnd(follower));
    }

    protected override void ChangeView(ConflictData data) {
    }

    public override string ToString() {
      return string.Format("ActionTriggerFollower: [follower={0}, TriggerEvent={1}]", follower, triggerEvent);
    }
  }
}
