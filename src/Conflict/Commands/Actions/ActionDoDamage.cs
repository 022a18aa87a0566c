/*
 * Command that applies damage to a leader or follower in a fixed order (barrier check, armor,
 * health, poison) and then queues a follower kill or a conflict end as interrupts. When a barrier
 * blocks, damage is reset to 0, which silences the pain animation and the delta reported to
 * OnDoDamage triggers.
 */
namespace NowhereProphet.Conflict.Commands {

  // Deals damage to a leader or follower: barrier blocks it, armor absorbs it before health, poison kills any follower it hurts.
  // A follower at 0 health is killed, a leader at 0 health loses the conflict.
  public class ActionDoDamage : Command, ITriggerResponderCommand {

    public readonly BoardToken source;
    public readonly BoardToken target;
    public readonly DamageType damageType;
    readonly IBoardTokenDamageable targetDamageable;
    int damage;
    /// <summary>
    /// Health actually removed; it is kept apart from damage because armor may absorb part of the
    /// hit.
    /// </summary>
    int healthLost;

    public ActionDoDamage(BoardToken source, BoardToken target, int damage, DamageType damageType) {
      this.source = source;
      this.target = target;
      this.targetDamageable = target as IBoardTokenDamageable;
      this.damage = damage;
      this.damageType = damageType;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return targetDamageable != null && targetDamageable.IsAlive() && damage > 0;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      var targetFollower = target as BoardFollower;
      if (targetFollower != null && targetFollower.HasKeyword(Keywords.Barrier)) {
        commands.AddInterruptCommand(new ActionSetKeyword(targetFollower, Keywords.Barrier, false));
        // The barrier is spent through an interrupt, and neither armor nor health is touched.
        damage = 0;
        return;
      }

      int absorbed = UnityEngine.Mathf.Min(targetDamageable.Armor, damage);
      if (absorbed > 0) {
        targetDamageable.Armor -= absorbed;
      }
      // With armor 3, health 5 and damage 7, armor absorbs 3, 4 health is lost and 1 is left;
      // damage 10 would take all 5.
      healthLost = UnityEngine.Mathf.Min(targetDamageable.Health, damage - absorbed);
      targetDamageable.Health -= healthLost;

      var sourceFollower = source as BoardFollower;
      // Poison needs health to be lost, so a hit that armor fully absorbs does not poison.
      bool poisoned = healthLost > 0 && sourceFollower != null && sourceFollower.HasKeyword(Keywords.Poison);
      if (targetFollower != null && (targetFollower.Health <= 0 || poisoned)) {
        commands.AddInterruptCommand(new ActionKillFollower(source, targetFollower));
      }

      var targetLeader = target as Leader;
      if (targetLeader != null && !targetLeader.IsAlive()) {
        commands.AddInterruptCommand(new ActionEndConflict(data.GetOpponent(targetLeader)));
      }
    }

    protected override void ChangeView(ConflictData data) {
      // The animation uses the full damage, including the part the armor absorbed.
      if (damage > 0) targetDamageable.TriggerPainAnim(damage);
    }

    public override string ToString() {
      return string.Format("ActionDoDamage({0}, {1}, {2}, {3})", source, target, damage, damageType);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnDoDamage;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = null,
        lastActor = source,
        lastTarget = target,
        lastChangedDelta = damage
      };
    }
    #endregion
  }
}
