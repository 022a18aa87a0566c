/*
 * Links an FX object to the command waiting on it: the command registers resolved and done
 * callbacks, and animations or scripts report back. Each callback fires at most once per
 * registration, and done always fires resolved first.
 */
using System;
using UnityEngine;

namespace NowhereProphet.Conflict.Commands {
  public class FXCommunicator : MonoBehaviour {
    private System.Action onResolved;
    private System.Action onDone;

    private bool onResolvedTriggered = false;
    private bool onDoneTriggered = false;

    [SerializeField] private bool returnOnDisable = true;

    public void InitCallbacks(System.Action onResolved, System.Action onDone) {
      this.onResolved = onResolved;
      this.onDone = onDone;

      this.onResolvedTriggered = false;
      this.onDoneTriggered = false;
    }

    // Use this from animations or scripts to register when a fx callback is triggered
    public void OnEffectResolved() {
      if (onResolvedTriggered || onResolved == null) return;
      onResolved();
      onResolvedTriggered = true;
    }

    public void OnEffectDone() {
      OnEffectResolved();
      if (onDoneTriggered || onDone == null) return;
      onDone();
      onDoneTriggered = true;
    }

    public void OnReturnToPool() {
      OnEffectDone();
      gameObject.SetActive(false);
    }

    /// <summary>
    /// With returnOnDisable set, disabling the object early still fires the callbacks, so a waiting
    /// command is released.
    /// </summary>
    private void OnDisable() {
      if (returnOnDisable) OnReturnToPool();
    }
  }
}
