/*
 * Closes a buff's trigger animation in live play and is skipped in simulation copies. It acts only
 * on an active view that reports triggered and is still on its owner: it plays the end animation,
 * marks the view inactive and holds the handler for its FX.
 */
using UnityEngine;

namespace NowhereProphet.Conflict.Commands {
  public class ActionTriggerBuffEnd : TimedCommand {
    private IBoardTokenBuffable owner;
    private BoardBuff buff;

    public ActionTriggerBuffEnd(IBoardTokenBuffable owner, BoardBuff buff) {
      this.owner = owner;
      this.buff = buff;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return !data.isSimCopy;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
    }

    protected override void ChangeView(ConflictData data) {
      if (buff.view == null || !buff.view.IsTriggered()) return;
      if (buff.view.gameObject.activeSelf && owner.HasBuff(buff)) {
        AttachToFX(buff.view.gameObject);
        buff.view.StartTriggerEndAnim();
        buff.view.UpdateActiveState(false);
      }
    }
  }
}
