/*
 * Command that takes one off a buff's duration and queues the buff's removal as an interrupt once
 * the duration reaches 0.
 */
namespace NowhereProphet.Conflict.Commands {

  // Counts down a buff's duration (turns or uses); the buff is removed when none are left.
  public class ActionDepleteBuff : Command {

    readonly IBoardTokenBuffable owner;
    readonly BoardBuff buff;

    public ActionDepleteBuff(IBoardTokenBuffable owner, BoardBuff buff) {
      this.owner = owner;
      this.buff = buff;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // Buffs with a duration of 0 or less are never depleted, so this command never removes them.
      return owner != null && buff != null && buff.duration > 0 && owner.HasBuff(buff);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      buff.AddDuration(-1);
      if (buff.duration <= 0) {
        commands.AddInterruptCommand(new ActionRemoveBuff(owner, buff));
      }
    }

    public override string ToString() {
      return string.Format("ActionDepleteBuff({0}, {1})", owner, buff);
    }
  }
}
