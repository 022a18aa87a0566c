/*
 * Places a follower on its owner's grid, either in a given slot or in a random free one. It
 * registers the follower as a command responder and raises the OnSpawnFollower trigger. Stats and
 * an entry speech bubble are added only in the live conflict. ChangeView builds the follower view,
 * attaches its spawn FX and shakes the camera for costly cards.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;

  public class ActionSpawnFollower : TimedCommand, IModifyResponderCommand, ITriggerResponderCommand {

    public BoardFollower follower;
    public GridPos targetPos;
    public bool randomPos;

    /// <summary>
    /// Random placement stores only the side, so x and y stay -1 until ChangeState picks a slot. A
    /// null follower gives side -1.
    /// </summary>
    public ActionSpawnFollower(BoardFollower follower) {
      this.follower = follower;
      this.targetPos = new GridPos(follower != null ? follower.ownerSide : -1, -1, -1);
      randomPos = true;
    }

    public ActionSpawnFollower(BoardFollower follower, GridPos targetPos) {
      this.follower = follower;
      this.targetPos = targetPos;
      randomPos = false;
    }

    public ActionSpawnFollower(BoardFollower follower, GridPos targetPos, bool randomPos) {
      this.follower = follower;
      this.targetPos = targetPos;
      this.randomPos = randomPos;
    }

    /// <summary>
    /// Followers with zero health are never spawned, and a target side other than the owner's is
    /// logged as an error and refused. Random placement needs at least one free slot on that side,
    /// while fixed placement needs the target slot unoccupied.
    /// </summary>
    public override bool CanBeExecuted(ConflictData data) {
      if (follower.Health == 0) {
        return false;
      }
      if (targetPos.side != follower.ownerSide) {
        UnityEngine.Debug.LogError($"Trying to spawn follower ({follower}) into slot on wrong side ({targetPos})");
        return false;
      }
      if (randomPos) {
        return data.GetFreeSlots(targetPos.side).Count > 0;
      } else {
        return !data.IsPosOccupied(targetPos);
      }
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      if (randomPos) {
        // If no free slot comes back, targetPos keeps its -1 coordinates and the spawn below is
        // skipped.
        GridSlot randomSlot = data.GetRandomFreeSlot(targetPos.side);
        if (randomSlot != null) {
          targetPos = randomSlot.Pos;
        }
      }
      if (targetPos.x >= 0 && targetPos.y >= 0) {
        data.SpawnFollower(follower, targetPos);
      }
      if (!data.isSimCopy) {
        if (follower.ownerSide == 0) {
          UpdateStats(follower);
        }
        // One entry line is chosen at random from the card's enterText, when it has any.
        if (follower.card != null && follower.card.enterText != null && follower.card.enterText.Length > 0) {
          commands.AddCommand(new ActionShowSpeechBubble(follower, follower.card.enterText.GetRandom()));
        }
      }
    }

    /// <summary>
    /// Counts one play for the card's primary faction, only for units of type Followers whose
    /// faction is not None.
    /// </summary>
    protected void UpdateStats(BoardFollower spawnedUnit) {
      if (spawnedUnit.IsUnitType(UnitType.Followers)) {
        if (spawnedUnit.card.primaryFaction != FactionType.None) {
          Nortevik.Stats.GameStats.Increment(Nortevik.Stats.GameStatsScope.Conflict, StatKeys.GetCardFactionPlayed(spawnedUnit.card.primaryFaction), 1);
        }
      }
    }

    protected override void ChangeView(ConflictData data) {
      SoundManager.PlaySfx("UnitSpawn");
      var leader = data.GetLeader(follower.ownerSide);
      var followerView = leader.sideView.AddFollowerView(follower);
      var fx = followerView.TriggerSpawn();
      AttachToFX(fx);
      // Shake strength follows momentum cost: a cost of 8 or more gives 0.4, 5 to 7 gives 0.2, and
      // 4 or less gives no shake.
      if (follower.card.momentumCost > 7) {
        CameraShakeEffect.Shake(0.4f);
      } else if (follower.card.momentumCost > 4) {
        CameraShakeEffect.Shake(0.2f);
      }
    }

    public override string ToString() {
      return string.Format("ActionSpawnFollower({0}, {1})", follower, targetPos);
    }

    #region IModifyResponderCommand implementation

    /// <summary>
    /// The spawned follower is passed to the trigger system with the Register action.
    /// </summary>
    public ICommandResponder GetResponder() {
      return follower;
    }

    public TriggerCaller.Action GetModifyResponderAction() {
      return TriggerCaller.Action.Register;
    }

    #endregion


    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnSpawnFollower;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = null,
        lastActor = follower,
        lastTarget = null,
        lastCard = follower?.boardCard,
      };
    }
    #endregion
  }
}
