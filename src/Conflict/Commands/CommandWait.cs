/*
 * Holds the queue for a pause in live play by running a pooled empty-wait FX that is given the
 * duration. It is skipped in simulation copies and when the duration is zero or negative.
 */
using NowhereProphet.Conflict.Views;
using UnityEngine;

namespace NowhereProphet.Conflict.Commands {
  public class CommandWait : TimedCommand {
    private float duration;

    public CommandWait(float duration) {
      this.duration = duration;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return (data.isSimCopy ? false : (duration > 0f));
    }

    protected override void ChangeState(ConflictData data, CommandList commands) { }

    protected override void ChangeView(ConflictData data) {
      GameObject fxObject = PrefabPoolManager.Get(FXDictionary.FXname.EMPTY_WAIT);
      AttachToFX(fxObject);
      fxObject.GetComponent<EmptyWaitFX>().duration = duration;
      fxObject.SetActive(true);
    }
  }
}
