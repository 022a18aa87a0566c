/*
 * A command that removes one buff from its owner in the conflict data and then queues whatever
 * remove commands the buff's asset supplies. As an IModifyResponderCommand it asks for the buff to
 * be deregistered as a command responder, so the removed buff stops responding to later commands.
 * As a trigger responder it reports the owner's board token as the target.
 */
using System.Collections.Generic;

namespace NowhereProphet.Conflict.Commands {

  // Takes a buff off its owner and runs the buff's remove commands.
  public class ActionRemoveBuff : Command, IModifyResponderCommand, ITriggerResponderCommand {

    readonly IBoardTokenBuffable owner;
    readonly BoardBuff buff;

    public ActionRemoveBuff(IBoardTokenBuffable owner, BoardBuff buff) {
      this.owner = owner;
      this.buff = buff;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // A buff the owner no longer has is rejected, so the same buff is not removed twice.
      return owner != null && buff != null && owner.HasBuff(buff);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      data.RemoveBuff(buff, owner);
      // With no linked asset, the buff is removed without any follow-up commands.
      if (buff.buffLink.Asset == null) {
        return;
      }
      List<Command> removeCommands = buff.buffLink.Asset.GetRemoveBuffCommands(data, owner.GetBoardToken(), buff);
      // The asset may return null when it has nothing to do on removal.
      if (removeCommands != null) {
        commands.AddInterruptCommands(removeCommands);
      }
    }

    protected override void ChangeView(ConflictData data) {
      owner.RemoveBuffView(buff);
    }

    public override string ToString() {
      return string.Format("ActionRemoveBuff({0}, {1})", owner, buff);
    }

    #region IModifyResponderCommand implementation

    public ICommandResponder GetResponder() {
      return buff;
    }

    public TriggerCaller.Action GetModifyResponderAction() {
      return TriggerCaller.Action.Deregister;
    }
    #endregion

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnRemoveBuff;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = null,
        lastActor = null,
        lastTarget = owner.GetBoardToken()
      };
    }
    #endregion
  }
}
