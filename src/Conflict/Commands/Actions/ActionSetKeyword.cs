/*
 * Adds or removes a keyword flag on a living follower and reruns row ordering for Stealth and
 * Cover. It then updates the follower's status FX, taunt display and keyword icons.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;

  public class ActionSetKeyword : Command {
    BoardFollower target;
    Keywords keyword;
    bool addKeyword;

    public ActionSetKeyword(BoardFollower target, Keywords keywords, bool addKeywords) {
      this.target = target;
      this.keyword = keywords;
      this.addKeyword = addKeywords;
    }

    /// <summary>
    /// Runs only when it would change something: adding needs the keyword absent, and removing
    /// needs it present.
    /// </summary>
    public override bool CanBeExecuted(ConflictData data) {
      return target.IsAlive() &&
      (!addKeyword) == target.HasKeyword(keyword);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      target.SetKeyword(keyword, addKeyword);
      // For Stealth or Cover, UpdateFirstFollowersInRow is rerun for the target's row.
      if (HasFlag(keyword, Keywords.Stealth) || HasFlag(keyword, Keywords.Cover)) {
        data.UpdateFirstFollowersInRow(target.Pos);
      }
      commands.AddInterruptCommand(new CommandWait(0.2f));
    }

    bool HasFlag(Keywords keyword, Keywords flag) {
      return (keyword & flag) != 0;
    }

    protected override void ChangeView(ConflictData data) {
      if (target.view == null) return;
      // The taunt display is refreshed whenever Taunt or Stealth is part of the change.
      if (HasFlag(keyword, Keywords.Taunt) || HasFlag(keyword, Keywords.Stealth)) {
        target.view.UpdateTaunt(false);
      }
      var fx = GetFX(keyword);
      if (fx != null) {
        if (addKeyword) {
          target.view.AddStatusFX(fx);
        } else {
          target.view.RemoveStatusFX(fx);
        }
      }

      target.view.UpdateKeywordIcons();
    }

    /// <summary>
    /// Only one FX path is returned even when several flags are set, checked in the order Stealth,
    /// Barrier, Shielded. For example, Barrier|Shielded gives the Barrier FX.
    /// </summary>
    string GetFX(Keywords keyword) {
      if (HasFlag(keyword, Keywords.Stealth)) {
        return "FX/StatusFX/Stealth";
      } else if (HasFlag(keyword, Keywords.Barrier)) {
        return "FX/StatusFX/Barrier";
      } else if (HasFlag(keyword, Keywords.Shielded)) {
        return "FX/StatusFX/Shielded";
      }
      return null;
    }
  }
}
