/*
 * Attack variant that picks its target at random from a TargetDefinition instead of taking one.
 * Each call to CanBeExecuted redraws target and targetAttackable before deferring to the base
 * checks. The base ChangeState therefore attacks whichever target was drawn last.
 */
namespace NowhereProphet.Conflict.Commands {

  using System.Collections.Generic;
  public class ActionStartAttackRandom : ActionStartAttack {
    public readonly TargetDefinition targetDef;

    public ActionStartAttackRandom(BoardToken attacker, TargetDefinition targetDef, Attack attack) : base(attacker, null, attack) {
      this.targetDef = targetDef;
    }

    public override bool CanBeExecuted(ConflictData data) {
      if (targetDef == null) {
        return false;
      }
      target = GetChainTarget(data, attacker, targetDef);
      targetAttackable = target as IBoardTokenDamageable;
      return base.CanBeExecuted(data);
    }

    /// <summary>
    /// Keeps only damageable, living candidates from GetTargetInfo and picks one with data.rnd. It
    /// returns null when none remain, which makes the base check fail.
    /// </summary>
    BoardToken GetChainTarget(ConflictData data, BoardToken source, TargetDefinition targetDefinition) {
      var targetInfo = data.GetTargetInfo(data, source, targetDefinition, false);
      if (targetInfo.targetList.Count == 0) {
        return null;
      }
      List<BoardToken> validTargetList = new List<BoardToken>(targetInfo.targetList.Count);
      for (int i = 0; i < targetInfo.targetList.Count; i++) {
        var tokenAttackable = targetInfo.targetList[i] as IBoardTokenDamageable;
        if (tokenAttackable == null || !tokenAttackable.IsAlive()) {
          continue;
        }
        validTargetList.Add(targetInfo.targetList[i]);
      }
      if (validTargetList.Count > 0) {
        return validTargetList[data.rnd.Next(validTargetList.Count)];
      }
      return null;
    }

    public override string ToString() {
      return string.Format("ActionStartAttackRandom({0}, {1}, attack: {2})",
        attacker.GetDisplayName(),
        targetDef,
        attack
      );
    }
  }
}
