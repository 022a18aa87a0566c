/*
 * Plays a follower's trigger feedback: a keyword icon pulse and a pooled glow parented to its
 * view. It needs the follower alive with a view. Because the glow's FX is attached, the handler
 * waits until the glow reports done.
 */
using NowhereProphet.Conflict.Views;
using UnityEngine;

namespace NowhereProphet.Conflict.Commands {
  public class ActionTriggerFollowerStart : TimedCommand {
    public BoardFollower follower;

    public ActionTriggerFollowerStart(BoardFollower follower) {
      this.follower = follower;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return follower.IsAlive() && follower.view != null;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) { }

    protected override void ChangeView(ConflictData data) {
      // Little animation/trigger to show in the keywords
      follower.view.TriggerKeywordIcon(0.5f);

      // Glow on the frame/surroundings of the follower
      GameObject responderTriggerFX = PrefabPoolManager.Get("FX/FollowerResponderTriggerFX");
      responderTriggerFX.transform.SetParent(follower.view.transform);
      responderTriggerFX.transform.localPosition = Vector3.zero;
      responderTriggerFX.transform.localScale = Vector3.one;
      // As the first sibling, the glow sits behind the follower's own UI elements.
      responderTriggerFX.transform.SetAsFirstSibling();
      AttachToFX(responderTriggerFX);
      responderTriggerFX.SetActive(true);
    }
  }
}
