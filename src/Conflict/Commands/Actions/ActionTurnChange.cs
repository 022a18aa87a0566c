/*
 * Base for turn-change commands. It queues ActionDepleteBuff for each buff on a token whose asset
 * depletes on the given condition.
 */
namespace NowhereProphet.Conflict.Commands {
  using static NowhereProphet.AssetPrototypes.Buff;
  using System.Collections.Generic;

  public abstract class ActionTurnChange : Command {
    protected ActionTurnChange() {
    }

    /// <summary>
    /// DepleteCondition.None and tokens without buffs queue nothing.
    /// </summary>
    protected void AddDepleteActions(CommandList commands, IBoardTokenBuffable owner, DepleteCondition depleteCondition) {
      if (depleteCondition == DepleteCondition.None) {
        return;
      }
      List<BoardBuff> buffs = owner.GetBuffs();
      if (buffs.Count == 0) {
        return;
      }
      for (int i = 0; i < buffs.Count; i++) {
        EvaluateBuff(commands, owner, depleteCondition, buffs[i]);
      }
    }

    protected virtual void EvaluateBuff(CommandList commands, IBoardTokenBuffable owner, DepleteCondition depleteCondition, BoardBuff buff) {
      // Buffs with a duration of 0 or less are skipped, and ActionStartTurn overrides EvaluateBuff
      // to do its own work before this check.
      if (buff.duration <= 0) {
        return;
      }
      if (buff.buffLink.Asset.depleteOn == depleteCondition) {
        commands.AddInterruptCommand(new ActionDepleteBuff(owner, buff));
      }
    }
  }
}
