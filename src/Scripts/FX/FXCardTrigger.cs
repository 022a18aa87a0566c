/*
 * Pops an overlay card in when it becomes active and fades it on request, reporting to an
 * FXCommunicator when each phase ends. Enabling the object calls Show, which restarts the show
 * coroutine, and Hide swaps any running coroutine for the hide one. A finished show sends
 * OnEffectDone, and a finished hide sends OnReturnToPool.
 */
using NowhereProphet.Conflict.Commands;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.FX
{
    /**
	 * Usage: 
	 * Put on gameObjects used in overlay (like calling up devastator card)
	 */
    public class FXCardTrigger : MonoBehaviour
    {
        [SerializeField]
        private FXCommunicator communicator;
        [SerializeField]
        private Graphic image;

        private void OnEnable()
        {
            Show();
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // Stopping first keeps a show and a hide from driving the same scale and alpha at
            // once. If SetActive above re-entered Show through OnEnable, this also drops that
            // duplicate run.
            StopAllCoroutines();
            StartCoroutine(DoShow());
        }

        public void Hide()
        {
            StopAllCoroutines();
            StartCoroutine(DoHide());
        }

        private IEnumerator DoShow()
        {
            Easing ease = Easing.Get();
            float time = 0;
            Vector3 startScale = new Vector3(0.5f, 0.5f, 0.5f);

            while (time < 0.2f)
            {
                time += Time.deltaTime;

                transform.localScale = ease.VectorTween(Easing.Type.OUT_BACK, time, startScale, startScale, 0.2f);
                image.canvasRenderer.SetAlpha(time / 0.1f);
                yield return null;
            }

            communicator.OnEffectDone();
        }

        private IEnumerator DoHide()
        {
            float time = 0;

            while (time < 0.1f)
            {
                time += Time.deltaTime;
                image.canvasRenderer.SetAlpha(time / 0.1f);
                yield return null;
            }

            communicator.OnReturnToPool();
        }
    }
}
