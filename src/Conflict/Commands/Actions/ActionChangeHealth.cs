/*
 * Command that heals or hurts a leader or follower by an amount, or heals it to full. It clamps
 * the result, rewrites amount to the real change, and queues a kill or a conflict end when the
 * target reaches 0. The rewritten amount drives the pain animation and the delta seen by
 * OnChangeHealth triggers.
 */
namespace NowhereProphet.Conflict.Commands {

  // Heals or hurts a leader or follower directly (no armor), within 0 and its maximum health.
  public class ActionChangeHealth : Command, ITriggerResponderCommand {

    public enum ChangeHealthSource {
      Misc,
      DrawPain
    }

    public readonly BoardToken source;
    public readonly BoardToken target;
    readonly IBoardTokenDamageable targetDamageable;
    readonly bool healFull;
    /// <summary>
    /// Holds the requested change before the run and the actual change afterwards; it stays 0 for
    /// the heal-full constructor.
    /// </summary>
    int amount;

    public ActionChangeHealth(BoardToken source, BoardToken target, int amount, ChangeHealthSource changeSource) {
      this.source = source;
      this.target = target;
      this.targetDamageable = target as IBoardTokenDamageable;
      this.amount = amount;
    }

    /// <summary>
    /// In the heal-full form, amount stays 0 and ChangeState takes the target to its maximum.
    /// </summary>
    public ActionChangeHealth(BoardToken source, BoardToken target, bool healFull) {
      this.source = source;
      this.target = target;
      this.targetDamageable = target as IBoardTokenDamageable;
      this.healFull = healFull;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return targetDamageable != null && targetDamageable.IsAlive() && (amount != 0 || healFull);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      int maxHealth = GetMaxHealth();
      int oldHealth = targetDamageable.Health;
      int newHealth = healFull ? maxHealth : oldHealth + amount;
      // The upper bound is the larger of maximum and current health, so health above its maximum
      // is kept but not raised: with max 5 and health 7, +2 stays 7 and -3 gives 4.
      targetDamageable.Health = UnityEngine.Mathf.Clamp(newHealth, 0, UnityEngine.Mathf.Max(maxHealth, oldHealth));
      // A heal to full with max 6 and health 2 sets amount to 4.
      amount = targetDamageable.Health - oldHealth;

      var targetFollower = target as BoardFollower;
      if (targetFollower != null && targetFollower.Health <= 0) {
        commands.AddInterruptCommand(new ActionKillFollower(source, targetFollower));
      }
      var targetLeader = target as Leader;
      if (targetLeader != null && !targetLeader.IsAlive()) {
        // A dead leader ends the conflict, and the opponent is passed to ActionEndConflict.
        commands.AddInterruptCommand(new ActionEndConflict(data.GetOpponent(targetLeader)));
      }
    }

    /// <summary>
    /// Followers use MaxHealth; any other target is read as a Leader through _health.maxValue.
    /// </summary>
    int GetMaxHealth() {
      var targetFollower = target as BoardFollower;
      if (targetFollower != null) return targetFollower.MaxHealth;
      var targetLeader = target as Leader;
      return targetLeader._health.maxValue;
    }

    protected override void ChangeView(ConflictData data) {
      // Only losses are animated, with the amount lost given as a positive number.
      if (amount < 0) targetDamageable.TriggerPainAnim(-amount);
    }

    public override string ToString() {
      return string.Format("ActionChangeHealth({0}, {1}, {2})", source, target, healFull ? "full" : amount.ToString());
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnChangeHealth;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = null,
        lastActor = source,
        lastTarget = target,
        lastChangedDelta = amount
      };
    }
    #endregion
  }
}
