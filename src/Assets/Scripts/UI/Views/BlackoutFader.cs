/*
 * Fades a CanvasGroup overlay to or from black by animating its alpha, and deactivates the object
 * once it is fully transparent. FadeToBlack and FadeFromBlack each activate the object if needed,
 * cancel any running fade and start DoFade. DoFade shortens its duration in proportion to the
 * remaining alpha change and finishes through SetAlpha.
 */
using System.Collections;
using UnityEngine;

namespace NowhereProphet.Views
{
    [RequireComponent(typeof(CanvasGroup))]
    public class BlackoutFader : MonoBehaviour
    {
        private         CanvasGroup                 group;
        public          float                       durationFadeToBlack         = 0.2f;
        public          float                       durationFadeFromBlack       = 0.4f;

        /// <summary>
        /// Fetched on first use; RequireComponent ensures a CanvasGroup is present.
        /// </summary>
        private CanvasGroup Group
        {
            get
            {
                if(group == null)
                {
                    group = GetComponent<CanvasGroup>();
                }
                return group;
            }
        }

        public void FadeFromBlack()
        {
            // An inactive fader is switched on at full black, so fading from black starts from an
            // opaque screen.
            if(!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                Group.alpha = 1f;
            }

            // A parent may still be inactive, and a coroutine cannot start then, so the fade is
            // skipped and only the starting alpha is applied.
            if(!gameObject.activeInHierarchy)
            {
                return;
            }

            StopAllCoroutines();
            StartCoroutine(DoFade(0f, durationFadeFromBlack));
        }

        public void FadeToBlack()
        {
            if(!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                Group.alpha = 0f;
            }

            if(!gameObject.activeInHierarchy)
            {
                return;
            }

            StopAllCoroutines();
            StartCoroutine(DoFade(1f, durationFadeToBlack));
        }

        private IEnumerator DoFade(float alpha, float duration)
        {
            var currentAlpha            = Group.alpha;
            var currentTime             = 0f;
            // Example: a fade to black with duration 0.2 starting from alpha 0.5 takes 0.1
            // seconds.
            duration *= Mathf.Abs(alpha - currentAlpha); // Modify duration by amount of fading

            while(currentTime <= duration)
            {
                Group.alpha = Mathf.Lerp(currentAlpha, alpha, currentTime / duration);
                currentTime += Time.deltaTime;
                yield return null;
            }

            // SetAlpha applies the exact target, and a fade to 0 also deactivates the object.
            SetAlpha(alpha);
        }

        /// <summary>
        /// Any alpha above zero keeps the object active and zero deactivates it; either way a
        /// running fade is cancelled first.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            StopAllCoroutines();
            Group.alpha = alpha;
            gameObject.SetActive(alpha > 0);
        }
    }
}
