using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Conflict.Commands {
  // Triggers a card in Hand (or on board)
  // The card must have an OnTrigger behaviour
  // The target can be set to the card itself in case responders only depend on the card, or
  // to an explicit target in case the card should interact with this target/ a target on the board
  public class ActionTriggerCard : Command {
    private Leader owner;
    private BoardCard card;
    private TriggerEvent triggerEvent;
    private BoardToken target;
    private ITriggerResponderCommand triggerCommand;

    /// <summary>
    /// Any early return leaves card null, so the command is dropped. The trigger check is not
    /// repeated at execution.
    /// </summary>
    public ActionTriggerCard(ConflictData data, Leader owner, BoardCard card, TriggerEvent triggerEvent, ITriggerResponderCommand triggerCommand, BoardToken target = null) {
      // Determine if the card can trigger on this event
      if (owner == null || card == null || !card.CanTriggerOnEvent(data, triggerEvent)) return;
      this.owner = owner;
      this.card = card;
      this.triggerEvent = triggerEvent;
      this.triggerCommand = triggerCommand;
      // With no explicit target, responders receive the card itself as target.
      this.target = target ?? card; // In case no target is set we use card itself
    }

    /// <summary>
    /// The trigger check is not repeated here; only the card and a living owner are required when
    /// the command is popped.
    /// </summary>
    public override bool CanBeExecuted(ConflictData data) {
      if (card == null || owner == null || !owner.IsAlive()) return false;
      return true;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      // Cards whose asset is not an IResponderAsset do nothing.
      IResponderAsset asset = card.GetCard() as IResponderAsset;
      if (asset == null) return;

      // Pass along the lastTriggerCommand
      if (triggerCommand != null) data.LastTriggerCommand = triggerCommand;

      // Get responders, if any are found do trigger animation and add commands
      List<Command> responseCommands = asset.GetResponseCommands(data, triggerEvent, owner, card, target);
      // Nothing is queued and no FX plays when no responder answers.
      if (responseCommands == null || responseCommands.Count == 0) return;

      // Do view stuff and FX
      commands.AddInterruptCommand(new ActionTriggerCardStart(owner, card));
      // The 0.25s waits bracket the responses so the glow is visible before and after them. The
      // waits are skipped in simulation copies.
      commands.AddInterruptCommand(new CommandWait(0.25f));

      commands.AddInterruptCommands(responseCommands);

      commands.AddInterruptCommand(new CommandWait(0.25f));
      commands.AddInterruptCommand(new ActionTriggerCardEnd(owner, card));
    }

    protected override void ChangeView(ConflictData data) {
    }

    public override string ToString() {
      return string.Format("[CommandTriggerCard: Owner={0} Card={1} TriggerEvent={2}]", owner, card, triggerEvent);
    }
  }
}
