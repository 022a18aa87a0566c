/*
 * Animates a projectile FX from a source token view to a target view. Execute readies the trail
 * and sound, then starts a coroutine that eases x and y separately along the offset between the
 * two views and turns the object toward its movement each frame. When time is up, it hides its
 * visuals, stops its particles, reports done through its FXCommunicator, spawns an optional impact
 * FX at the target and returns itself to the pool after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Conflict.Commands {
  public class TwoTargetEffect : MonoBehaviour {
    private BoardTokenView source;
    private BoardTokenView target;
    public FXCommunicator fxCommunicator;
    public Easing.Type easingTypeX;
    public Easing.Type easingTypeY;

    [Header ("Projectile Movement")]
    public float duration = 0.2f;
    public float poolDelay = 0.4f;

    [Header("Projectile Visuals")]
    public TrailRenderer trail;
    public List<ParticleSystem> particles;
    public List<GameObject> hideOnDone;
    public string sfxName;

    [Header("Impact FX On Target")]
    public GameObject endFx;
    public bool impactRotateInDirX;
    public bool impactRotateInDirY;
    

    public void Execute(BoardTokenView source, BoardTokenView target) {
      this.source = source;
      this.target = target;

      // Clearing the trail keeps it from drawing a streak from wherever the pooled object last
      // was.
      if (trail != null) trail.Clear();
      if (!string.IsNullOrEmpty(sfxName)) SoundManager.PlaySfx(sfxName);
      // The object is activated first, since Unity cannot start a coroutine on an inactive object.
      gameObject.SetActive(true);
      StartCoroutine(DoAnim(duration));
    }

    IEnumerator DoAnim(float duration) {
      ShowObjects(true);
      Easing easing = Easing.Get();
      float time = 0f;
      Vector3 startPos = source.GetComponent<RectTransform>().position;
      Vector3 dir = (target.GetComponent<RectTransform>().position - source.GetComponent<RectTransform>().position);
      Vector3 curPos = startPos;
      Vector3 lastPos = startPos;
      Vector3 effectDir = Vector3.zero;

      // Update the effect position
      while (time < duration) {        
        // Each axis is eased from its start by its share of the offset over the duration, with its
        // own easing type; z keeps the start value.
        curPos.x = easing.Ease(easingTypeX, time, startPos.x, dir.x, duration);
        curPos.y = easing.Ease(easingTypeY, time, startPos.y, dir.y, duration);

        effectDir = curPos - lastPos;

        transform.position = curPos;
        // Pointing the up axis along this frame's movement makes the projectile face where it is
        // heading.
        transform.rotation = Quaternion.LookRotation(Vector3.forward, effectDir);
        lastPos = curPos;
        yield return null;
        // Time advances after the frame, so the last drawn position comes before the full
        // duration. For example, a duration of 0.2 with steps of 0.05 draws at 0, 0.05, 0.1 and
        // 0.15.
        time += Time.deltaTime;
      }

      ShowObjects(false);
      StopParticles();
      // Done is reported before the pool delay, so the waiting command can continue while the
      // delay runs.
      fxCommunicator.OnEffectDone();
      SpawnImpactFX(target, endFx, effectDir);
      if (poolDelay > 0f) yield return new WaitForSeconds(poolDelay);
      fxCommunicator.OnReturnToPool();
    }

    private void ShowObjects(bool show) {
      for (int i = 0; i < hideOnDone.Count; i++) {
        hideOnDone[i].SetActive(show);
      }
    }

    private void StopParticles() {
      for (int i = 0; i < particles.Count; i++) {
        particles[i].Stop();
      }
    }

    private void SpawnImpactFX(BoardTokenView view, GameObject fx, Vector3 targetDir) {
      if (fx == null) return;

      GameObject impactObject = PrefabPoolManager.Get(fx);
      impactObject.transform.SetParent(view.transform.parent);
      impactObject.transform.position = view.transform.position;
      impactObject.transform.localScale = Vector3.one;
      impactObject.transform.SetAsLastSibling();
      // Axes switched off by the flags are zeroed, so with only impactRotateInDirY set, the impact
      // turns by the vertical movement alone.
      Vector3 dir = new Vector3((impactRotateInDirX ? targetDir.x : 0), (impactRotateInDirY ? targetDir.y : 0), 0);
      impactObject.transform.rotation = Quaternion.LookRotation(Vector3.forward, dir);
      impactObject.SetActive(true);
    }
  }
}
