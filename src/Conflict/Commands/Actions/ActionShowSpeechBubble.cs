/*
 * Shows a speech bubble over a board token, using either fixed text or a subtitled sound whose
 * subtitle becomes the text. The bubble is taken from the pool, parented to the token's view and
 * animated. It runs only outside simulation copies and while the token's view is active in the
 * hierarchy.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict.Views;
using UnityEngine;

namespace NowhereProphet.Conflict.Commands {

  public class ActionShowSpeechBubble : TimedCommand {
    public readonly BoardToken target;
    public readonly SoundConfigSubtitled sound;
    public string text;

    public ActionShowSpeechBubble(BoardToken target, string text) {
      this.target = target;
      this.text = text;
      this.sound = null;
    }

    public ActionShowSpeechBubble(BoardToken target, SoundConfigSubtitled sound) {
      this.target = target;
      this.text = null;
      this.sound = sound;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return !data.isSimCopy &&
        target != null &&
        target.baseView != null &&
        target.baseView.gameObject.activeInHierarchy;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {

    }

    protected override void ChangeView(ConflictData data) {
      if (target.baseView == null) return;
      var fx = PrefabPoolManager.Get("FX/SpeechBubble");
      fx.transform.SetParent(target.baseView.transform);
      fx.transform.localPosition = Vector3.zero;
      fx.transform.localScale = Vector3.one;
      AttachToFX(fx);

      // The subtitle is fetched after PlaySfx and replaces any text the command held.
      if (sound != null) {
        NowhereProphet.SoundManager.PlaySfx(sound);
        text = sound.GetSubtitleForLastPlayed();
      }

      var bubble = fx.GetComponent<NowhereProphet.FX.FXSpeechBubble>();
      // The second argument is true only for tokens on side 1.
      bubble.StartAnim(text, target.ownerSide == 1);
    }

  }
}
