/*
 * Command that adjusts a buff's per-turn trigger counter, numTriggersLeft; on a reset it reads the
 * per-turn count from the buff's BuffTriggerable asset.
 */
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Conflict.Commands {

  // Uses up triggers of a buff that may only trigger a number of times per turn, or resets them to that number.
  public class ActionChangeNumTriggersBuff : Command {

    readonly IBoardTokenBuffable owner;
    readonly BoardBuff buff;
    readonly int change;
    readonly bool resetTriggers;

    public ActionChangeNumTriggersBuff(IBoardTokenBuffable owner, BoardBuff buff, int change = 0, bool resetTriggers = false) {
      this.owner = owner;
      this.buff = buff;
      this.change = change;
      this.resetTriggers = resetTriggers;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return owner != null && buff != null && owner.HasBuff(buff);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      var triggerable = buff.buffLink.Asset as BuffTriggerable;
      if (resetTriggers) {
        // A reset stores -1 when there is no triggerable asset or its per-turn count is not
        // positive, and the decrement branch below leaves -1 alone.
        buff.numTriggersLeft = (triggerable != null && triggerable.numTriggersPerTurn > 0) ? triggerable.numTriggersPerTurn : -1;
      } else if (buff.numTriggersLeft >= 0) {
        // The count only moves while it is 0 or more, and it floors at 0: 2 with change -1 gives
        // 1, and 0 with -1 stays 0.
        buff.numTriggersLeft = UnityEngine.Mathf.Max(0, buff.numTriggersLeft + change);
      }
    }

    public override string ToString() {
      return string.Format("ActionChangeNumTriggersBuff({0}, {1})", buff, resetTriggers ? "reset" : change.ToString());
    }
  }
}
