/*
 * Plays a visual effect on a board token, from either a prefab or a named FX, in the live conflict
 * only. CanBeExecuted settles which object the effect attaches to. ChangeView takes the effect
 * from the pool and parents it under that token's view. For two-target effects it first runs the
 * effect from a source token to the target, then attaches and activates it.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;
  using UnityEngine;

  public class ActionShowFX : TimedCommand {
    BoardToken token;
    readonly GameObject fxPrefab;
    readonly FXDictionary.FXname fxName;
    readonly BoardToken sourceToken;

    public ActionShowFX(BoardToken token, GameObject fxPrefab) {
      this.token = token;
      this.fxPrefab = fxPrefab;
    }

    /// <summary>
    /// Constructors that take an FX name leave fxPrefab null, which makes ChangeView look the
    /// effect up by name.
    /// </summary>
    public ActionShowFX(BoardToken token, FXDictionary.FXname fxName) {
      this.token = token;
      fxPrefab = null;
      this.fxName = fxName;
    }

    public ActionShowFX(BoardToken sourceToken, BoardToken token, GameObject fxPrefab) {
      this.token = token;
      this.sourceToken = sourceToken;
      this.fxPrefab = fxPrefab;
    }

    public ActionShowFX(BoardToken sourceToken, BoardToken token, FXDictionary.FXname fxName) {
      this.token = token;
      this.sourceToken = sourceToken;
      this.fxName = fxName;
    }

    /// <summary>
    /// Never runs on a simulation copy, so no FX objects are made there.
    /// </summary>
    public override bool CanBeExecuted(ConflictData data) {
      if (data.isSimCopy)
        return false;
      if (token != null) {
        if (token.baseView != null && token.baseView.gameObject.activeInHierarchy) {
          return true;
        } else {
          // A token without an active view that is placed in the grid is replaced by the grid slot
          // at its position, so the effect attaches to the slot's view instead.
          if (token.isInGrid) {
            token = data.GetSlot(token.Pos);
            return true;
          }
          return false;
        }
      }
      return false;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
    }

    protected override void ChangeView(ConflictData data) {
      GameObject fx;
      if (fxPrefab != null) {
        fx = PrefabPoolManager.Get(fxPrefab);
      } else {
        fx = PrefabPoolManager.Get(fxName);
      }
      fx.transform.SetParent(token.baseView.transform);
      fx.transform.localPosition = Vector3.zero;
      fx.transform.localScale = Vector3.one;
      var twoTargetEffect = fx.GetComponent<TwoTargetEffect>();
      if (twoTargetEffect != null) {
        // Two-target effects need sourceToken; without it the method logs a warning and returns
        // before AttachToFX and SetActive.
        if (sourceToken == null) {
          Debug.LogWarning($"Projectile Effect {twoTargetEffect.name} but no Source Token Set, not displaying FX.");
          return;
        }
        // Either token falls back to its grid slot's view when it has no view of its own.
        var sourceTokenView = (sourceToken.baseView != null) ? sourceToken.baseView : data.GetSlot(sourceToken.Pos).baseView;
        var targetTokenView = (token.baseView != null) ? token.baseView : data.GetSlot(token.Pos).baseView;
        twoTargetEffect.Execute(sourceTokenView, targetTokenView);
      }
      AttachToFX(fx);
      fx.SetActive(true);
    }
  }
}
