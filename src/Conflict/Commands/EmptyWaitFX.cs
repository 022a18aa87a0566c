using UnityEngine;

namespace NowhereProphet.Conflict.Commands {
  // An FX without visuals: reports done to its communicator once the duration has passed.
  public class EmptyWaitFX : MonoBehaviour {
    public float duration;

    [SerializeField] private FXCommunicator communicator;

    private float timePassed;

    private void OnEnable() {
      timePassed = 0f;
      if (communicator == null) communicator = GetComponent<FXCommunicator>();
    }

    private void Update() {
      timePassed += Time.deltaTime;
      if (timePassed < duration) return;
      if (communicator != null) communicator.OnReturnToPool();
      else gameObject.SetActive(false);
    }
  }
}
