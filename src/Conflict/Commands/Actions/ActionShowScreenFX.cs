/*
 * Shows a screen effect over one side's grid, from a prefab or a named FX, in the live conflict
 * only. The effect is taken from the pool, parented at the origin of that leader's grid view, and
 * scaled by GetScale.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;
  using UnityEngine;

  public class ActionShowScreenFX : TimedCommand {

    readonly int side = 0;

    readonly GameObject fxPrefab;
    readonly FXDictionary.FXname fxName;

    public ActionShowScreenFX(int side, GameObject fxPrefab) {
      this.side = side;
      this.fxPrefab = fxPrefab;
    }

    public ActionShowScreenFX(int side, FXDictionary.FXname fxName) {
      this.side = side;
      this.fxName = fxName;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return !data.isSimCopy;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {

    }

    protected override void ChangeView(ConflictData data) {
      // A side with no leader shows nothing.
      var leader = data.GetLeader(side);
      if (leader == null)
        return;
      GameObject fx;
      if (fxPrefab != null) {
        fx = PrefabPoolManager.Get(fxPrefab);
      } else {
        fx = PrefabPoolManager.Get(fxName);
      }
      fx.transform.SetParent(leader.sideView.gridView.transform);
      fx.transform.localScale = GetScale();
      fx.transform.localPosition = Vector3.zero;
      AttachToFX(fx);
      fx.SetActive(true);
    }
    
    /// <summary>
    /// Side 1 gets an x scale of -1, which mirrors the effect horizontally; every other side value
    /// keeps unit scale.
    /// </summary>
    private Vector3 GetScale() {
      if (side == 1) {
        return new Vector3(-1, 1, 1);
      } else {
        return Vector3.one;
      }
    }

  }
}
