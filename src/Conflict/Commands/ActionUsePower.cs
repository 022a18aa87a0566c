/*
 * Uses a leader's power on a target when the leader can use it. The power's commands are queued as
 * interrupts. They are followed by exhausting the power, unless it has infinite uses, and then by
 * refreshing the leader, so all of this runs in that order before anything already queued.
 */
namespace NowhereProphet.Conflict.Commands {
  public class ActionUsePower : TimedCommand {
    public readonly Leader leader;
    public readonly BoardPower power;
    public readonly BoardToken target;

    public ActionUsePower(Leader leader, BoardPower power, BoardToken target) {
      this.leader = leader;
      this.power = power;
      this.target = target;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return leader.CanUse(power);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      commands.AddInterruptCommands(power.GetCommands(data, leader, target));
      if (!power.hasInfiniteUses) {
        commands.AddInterruptCommand(new ActionExhaustPower(power, true));
      }
      commands.AddInterruptCommand(new ActionRefreshLeader(false));
    }

    public override string ToString() {
      return string.Format("ActionusePower({0}, {1}, {2})", leader.GetDisplayName(), power.GetDisplayName(), target.ToString());
    }
  }
}
