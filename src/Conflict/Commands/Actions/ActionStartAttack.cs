/*
 * Resolves one attack from a token against a target by queuing the follow-up commands. These cover
 * attack FX, damage, Blast splash, Overwhelming carry-over, retaliation, and either exhaustion or
 * a Rage FX. The Attack is given explicitly or built from the attacking follower's stats. Its
 * damage may be rewritten in ChangeState, and GetCommandChangeSet reports attack.damage as it
 * stands when called.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict;
  using UnityEngine;

  public class ActionStartAttack : Command, ITriggerResponderCommand {

    public readonly BoardToken attacker;
    public readonly BoardFollower attackerFollower;

    /// <summary>
    /// ActionStartAttackRandom sets target and targetAttackable again when it picks a target.
    /// targetAttackable is null for targets that cannot take damage.
    /// </summary>
    public BoardToken target;
    public IBoardTokenDamageable targetAttackable;
    public Attack attack;
    bool useFollowerAttack;

    public ActionStartAttack(BoardToken attacker, BoardToken target, Attack attack) {
      this.attacker = attacker;
      this.attackerFollower = attacker as BoardFollower;
      this.target = target;
      this.targetAttackable = target as IBoardTokenDamageable;
      this.attack = attack;
      useFollowerAttack = false;
    }

    /// <summary>
    /// Follower attacks exhaust the attacker and allow retaliation, and their damage is recomputed
    /// from the follower's Attack in ChangeState.
    /// </summary>
    public ActionStartAttack(BoardFollower attacker, BoardToken target) {
      this.attacker = attacker;
      this.attackerFollower = attacker;
      this.target = target;
      this.targetAttackable = target as IBoardTokenDamageable;
      this.attack = GetAttackFromFollower(attackerFollower);
      useFollowerAttack = true;
    }

    protected virtual Attack GetAttackFromFollower(BoardFollower attacker) {
      return new Attack {
        damage = attacker.Attack,
        damageType = attacker.GetDamageType(),
        exhaustFollower = true,
        sufferRetaliation = true
      };
    }

    public override bool CanBeExecuted(ConflictData data) {
      // An exhausted follower cannot make an attack that would exhaust it.
      if(attackerFollower != null && attack.exhaustFollower && attackerFollower.isExhausted) {
        return false;
      }
      return target != null;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      int overwhelmingDamage = 0;
      if (attackerFollower != null && targetAttackable != null && attack != null) {
        if (useFollowerAttack) {
          // With Overwhelming, an attack on an enemy keeps only lethal damage and carries the rest
          // on. For example, Attack 5 against Health 3 sets attack.damage to 3 and
          // overwhelmingDamage to 2.
          if (attack.damage > targetAttackable.Health &&
            target.ownerSide != attacker.ownerSide &&
            attackerFollower.HasKeyword(Keywords.Overwhelming)) {
            overwhelmingDamage = attack.damage - targetAttackable.Health;
            attack.damage = targetAttackable.Health;
          } else {
            // Otherwise damage is reread from the follower's Attack at resolution time, not the
            // value stored at construction.
            attack.damage = attackerFollower.Attack;
          }
        }
      }

      if(!data.isSimCopy && attack.fx != null) {
        commands.AddInterruptCommand(new ActionShowFX(attacker, target, attack.fx));
      }

      // Damageable targets take the damage. Other targets get only a damage-type FX, and only when
      // no attack FX was queued above.
      if (targetAttackable != null) {
        commands.AddInterruptCommand(new ActionDoDamage(attacker, target, attack.damage, attack.damageType));
      } else if (!data.isSimCopy && attack.fx == null) {
        commands.AddInterruptCommand(new ActionShowFX(attacker, target, GetDamageTypeFX()));
      }
      if (attackerFollower != null) {
        if (attackerFollower.HasKeyword(Keywords.Blast)) {
          Blast(attackerFollower, data, commands);
        }
        // Carry-over applies only while the target is damageable and still in the grid.
        if (overwhelmingDamage > 0 && targetAttackable != null && target.isInGrid) {
          Overwhelming(data, commands, overwhelmingDamage);
        }
      }
      var targetFollower = target as BoardFollower;
      // Retaliation deals the target's RetaliationDamage with no damage type, and only to an
      // attacker that can take damage.
      if (SufferRetaliation(targetFollower)) {
        var attackerAttackable = attacker as IBoardTokenDamageable;
        if (attackerAttackable != null) {
          commands.AddInterruptCommand(new ActionDoDamage(target, attacker, targetAttackable.RetaliationDamage, DamageType.None));
        }
      }
      if (attackerFollower != null && attack.exhaustFollower) {
        // When Rage applies, the attacker is not exhausted by this command and the Rage FX is
        // queued instead.
        if (CanTriggerRage(attackerFollower, targetFollower)) {
          commands.AddInterruptCommand(new ActionShowFX(attackerFollower, FXDictionary.FXname.FOLLOWERTRIGGER_RAGE));
        } else {
          commands.AddInterruptCommand(new ActionExhaustFollower(attackerFollower, true));
        }
      }
    }

    /// <summary>
    /// Rage needs the attacker to have Rage and the target to be a Followers-type follower without
    /// Barrier that this attack brings to 0 health or below. For example, Health 2 hit for 2
    /// qualifies.
    /// </summary>
    bool CanTriggerRage(BoardFollower attackerFollower, BoardFollower targetFollower) {
      if (targetFollower == null || !attackerFollower.HasKeyword(Keywords.Rage)) {
        return false;
      }
      if (!targetFollower.IsUnitType(UnitType.Followers)) {
        return false;
      }
      if (targetFollower.HasKeyword(Keywords.Barrier)) {
        return false;
      }
      return targetFollower.Health - attack.damage <= 0;
    }
    /// <summary>
    /// Retaliation is skipped for non-follower or non-damageable targets, for attacks with
    /// sufferRetaliation off, for negative RetaliationDamage, and for exhausted targets under the
    /// Follower_ExhaustedNoRetaliate mutator.
    /// </summary>
    bool SufferRetaliation(BoardFollower targetFollower) {
      if(targetFollower == null || targetAttackable == null) {
        return false;
      }
      if (!attack.sufferRetaliation) {
        return false;
      }
      if (targetAttackable.RetaliationDamage < 0) {
        return false;
      }
      if (ConvoyHolder.HasMutator(Mutator.Follower_ExhaustedNoRetaliate) && targetFollower.isExhausted) {
        return false;
      }
      // First Strike prevents retaliation when the hit is lethal or the attacker has Poison,
      // unless the target has Barrier.
      if (attackerFollower != null && attackerFollower.HasKeyword(Keywords.FirstStrike)) {
        if (attack.damage >= targetAttackable.Health || attackerFollower.HasKeyword(Keywords.Poison)) {
          if (!targetFollower.HasKeyword(Keywords.Barrier)) {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Blast deals 1 damage to each follower next to the target in any direction, added with
    /// AddCommand rather than as interrupts; neighbours that are not followers are skipped.
    /// </summary>
    void Blast(BoardFollower attackFollower, ConflictData data, CommandList commands) {
      if (!target.isInGrid) {
        return;
      }
      var neighbours = data.GetPatternTargets(target.Pos, TargetPattern.NeighbourAnyDirection, target);
      for (int i = 0; i < neighbours.Count; i++) {
        var neighbourFollower = neighbours[i] as BoardFollower;
        if (neighbourFollower != null) {
          commands.AddCommand(new ActionDoDamage(attacker, neighbourFollower, 1, DamageType.None));
        }
      }
    }

    /// <summary>
    /// Walks the target's row toward higher x, damaging each follower found with the full remaining
    /// excess and reducing the excess by that follower's Health. Whatever is left hits the target
    /// side's leader, and each projectile FX starts from the previous token. For example, excess 4
    /// through followers of Health 1 and 2 deals 4 and then 3, leaving 1 for the leader.
    /// </summary>
    void Overwhelming(ConflictData state, CommandList commands, int excessDamage) {
      if (excessDamage <= 0) {
        return;
      }
      BoardToken targetToken = target;
      if (targetToken == null) {
        return;
      }

      int row = targetToken.Pos.y;
      int side = targetToken.Pos.side;
      for (int col = targetToken.Pos.x + 1; col < state.GetGrid(targetToken.Pos.side).Width; col++) {
        var nextColumnFollower = state.GetFollowerInSlot(new GridPos(side, col, row));
        if (nextColumnFollower == null) {
          continue;
        }
        commands.AddCommand(new ActionShowFX(targetToken, nextColumnFollower, FXDictionary.FXname.PROJECTILE_OVERWHELMING));
        commands.AddCommand(new ActionDoDamage(attacker, nextColumnFollower, excessDamage, DamageType.None));
        // Health is read now, before the queued damage runs.
        excessDamage = OverwhelmingDamage(excessDamage, nextColumnFollower as IBoardTokenDamageable);
        if (excessDamage <= 0) {
          return;
        }
        targetToken = nextColumnFollower;
      }
      var targetLeader = state.GetLeader(target.Pos.side);
      commands.AddCommand(new ActionShowFX(targetToken, targetLeader, FXDictionary.FXname.PROJECTILE_OVERWHELMING));
      commands.AddCommand(new ActionDoDamage(attacker, targetLeader, excessDamage, DamageType.None));
    }

    int OverwhelmingDamage(int damage, IBoardTokenDamageable target) {
      damage -= target.Health;
      return damage;
    }

    /// <summary>
    /// The FX name is chosen from the attack's damage type and amount.
    /// </summary>
    GameObject GetDamageTypeFX() {
      return PrefabPoolManager.Get(FXDictionary.GetNameForAttack(attack.damageType, attack.damage));
    }

    public override string ToString() {
      return string.Format("ActionStartAttack({0}, {1}, attack: {2})",
        attacker.GetDisplayName(),
        target.GetDisplayName(),
        attack
        );
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnAttack;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = null,
        lastActor = attacker,
        lastTarget = target,
        lastChangedDelta = attack.damage
      };
    }
    #endregion
  }
}
