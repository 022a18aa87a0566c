/*
 * A command that sets a board power's exhausted flag and updates the power's usability display.
 */
namespace NowhereProphet.Conflict.Commands {

  public class ActionExhaustPower : Command {

    public readonly BoardPower power;
    public readonly bool exhaust;

    public ActionExhaustPower(BoardPower power, bool exhaust) {
      this.power = power;
      this.exhaust = exhaust;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // Rejects a request that would leave the flag unchanged, so no redundant view update
      // happens.
      return power != null && power.isExhausted != exhaust;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      power.isExhausted = exhaust;
    }

    protected override void ChangeView(ConflictData data) {
      if (power.view != null) power.view.UpdateUsability();
    }

    public override string ToString() {
      return string.Format("ActionExhaustPower({0}, {1})", power, exhaust);
    }
  }
}
