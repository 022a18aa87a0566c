/*
 * Opens a buff's trigger animation in live play and is skipped in simulation copies. It plays only
 * on an active view that is still held by its owner and not already triggered. It attaches the
 * view's FX so the handler waits until the animation reports done.
 */
using UnityEngine;

namespace NowhereProphet.Conflict.Commands {
  public class ActionTriggerBuffStart : TimedCommand {
    private IBoardTokenBuffable owner;
    private BoardBuff buff;

    public ActionTriggerBuffStart(IBoardTokenBuffable owner, BoardBuff buff) {
      this.owner = owner;
      this.buff = buff;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return !data.isSimCopy;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
    }

    protected override void ChangeView(ConflictData data) {
      if (buff.view == null || buff.view.IsTriggered()) return;
      if (buff.view.gameObject.activeSelf && owner.HasBuff(buff)) {
        AttachToFX(buff.view.gameObject);
        buff.view.StartTriggerAnim();
      }
    }

    public override string ToString() {
      return string.Format("ActionTriggerBuffStart [Owner={0}, Buff={1}]", owner, buff);
    }
  }
}
