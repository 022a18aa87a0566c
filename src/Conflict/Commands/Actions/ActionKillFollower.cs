/*
 * A command that marks a follower dead with zero health, queues its unspawn as an interrupt
 * command, and counts the kill in the conflict statistics outside simulation copies.
 */
namespace NowhereProphet.Conflict.Commands {

  // Kills a follower: it leaves the board, its card goes to the discard pile, and a convoy follower takes a wound.
  public class ActionKillFollower : Command, ITriggerResponderCommand {

    public readonly BoardToken source;
    public readonly BoardFollower target;

    public ActionKillFollower(BoardToken source, BoardFollower target) {
      this.source = source;
      this.target = target;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // A follower that is already dead or off the board is rejected, so a follower is killed at
      // most once.
      return target != null && !target.isDead && data.IsFollowerOnBoard(target);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      target.isDead = true;
      target.Health = 0;
      // A positive followerUID is what marks a convoy follower here; other followers take no
      // wound.
      if (target.followerUID > 0) {
        target.followerWounds++;
      }
      commands.AddInterruptCommand(new ActionUnspawnFollower(target, true));

      if (!data.isSimCopy) {
        // Obstacles are checked first, so an enemy obstacle counts only as a destroyed obstacle
        // and not as an enemy kill.
        if (target.IsObstacle()) {
          Nortevik.Stats.GameStats.Increment(Nortevik.Stats.GameStatsScope.Conflict, "ConflictObstaclesDestroyed", 1);
        } else if (target.ownerSide == Config.enemySide) {
          Nortevik.Stats.GameStats.Increment(Nortevik.Stats.GameStatsScope.Conflict, "ConflictEnemiesKilled", 1);
        }
      }
    }

    public override string ToString() {
      return string.Format("ActionKillFollower({0}, {1})", source, target);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnKillFollower;
    }

    public CommandChangeSet GetCommandChangeSet() {
      // No owner is reported; the killer is the actor and the dead follower is the target.
      return new CommandChangeSet() {
        lastOwner = null,
        lastActor = source,
        lastTarget = target
      };
    }
    #endregion
  }
}
