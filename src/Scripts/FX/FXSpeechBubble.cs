/*
 * Shows a localized line in a bubble that pops in, stays for a time based on text length and the
 * player's reveal speed setting, then fades and calls OnReturnToPool. OnEffectDone is sent a fixed
 * half second after start, whatever the bubble's length. A click ends the waiting phase early.
 */
using NowhereProphet.Conflict.Commands;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.FX
{
	/**
	 * Usage: Put on gameObjects
	 * A speech bubble that displays Text at dynamic speed.
	 */
	public class FXSpeechBubble : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private FXCommunicator communicator;
        [SerializeField]
        private RectTransform target;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private RectTransform background;
        [SerializeField]
        private TextMeshProUGUI speech;

        private bool abort;

        private const float fadeIn = 0.2f;
        private const float fadeOut = 0.5f;
        private const float onDoneDelay = 0.5f;
        private float duration = 2;
        private float speed = -1;

        private readonly Vector2 startPos = new Vector2(0, -10);
        private readonly Vector2 posDelta = new Vector2(40, 20);
        private readonly Vector2 posDeltaMirror = new Vector2(-40, 20);

        public void StartAnim(string key, bool mirrorX)
        {
            // A null key shows nothing and sends no OnEffectDone.
            if (key == null)
            {
                return;
            }
            // The setting is read only while speed is still negative, so after a read it is not
            // read again. Without the key the multiplier stays 1.
            if (speed < 0 && PlayerPrefs.HasKey("textRevealSpeed"))
            {
                speed = PlayerPrefs.GetFloat("textRevealSpeed");
            }
            abort = false;
            string txt = Nortevik.Localization.Localizer.Get(key, true);
            // Example: 30 characters give 0.8 + max(1, 3) = 3.8 s, halved to 1.9 s at speed 0.5;
            // the result never drops below 1 s.
            duration = Mathf.Max(1, GetDuration(txt.Length) * (speed < 0 ? 1 : speed));
            target.pivot = new Vector2(mirrorX ? 1 : 0, 0);
            background.localScale = new Vector3(mirrorX ? -1 : 1, 1, 1);
            speech.text = txt;

            Invoke("CallDone", onDoneDelay);

            gameObject.SetActive(true);

            StopAllCoroutines();
            StartCoroutine(DoAnim(mirrorX ? posDeltaMirror : posDelta));
        }

        private void OnDisable()
        {
            CancelInvoke();
        }

        private float GetDuration(int textLength)
        {
            return 0.8f + Mathf.Max(1, textLength * 0.1f);
        }

        private IEnumerator DoAnim(Vector2 posDelta)
        {
            Easing ease = Easing.Get();
            float time = 0;

            target.anchoredPosition = startPos;
            target.localScale = Vector3.zero;
            canvasGroup.alpha = 1;

            while (time < fadeIn)
            {
                time += Time.deltaTime;

                target.anchoredPosition = ease.VectorTween(Easing.Type.OUT_BACK, time, startPos, posDelta, fadeIn);
                target.localScale = ease.VectorTween(Easing.Type.OUT_BACK, time, Vector3.zero, Vector3.one, fadeIn);
                yield return null;
            }

            // The wait is what remains after pop-in and fade, e.g. 1.9 − 0.2 − 0.5 = 1.2 s; at the
            // 1 s minimum it is 0.3 s.
            time = duration - fadeIn - onDoneDelay;

            // abort is checked only here, so a click never shortens the pop-in or the fade.
            while (time > 0 && !abort)
            {
                time -= Time.deltaTime;
                yield return null;
            }

            time = 0;
            while (time < onDoneDelay)
            {
                time += Time.deltaTime;
                // The fade lasts onDoneDelay seconds, taking alpha from 1 down to 0.
                canvasGroup.alpha = 1 - time / onDoneDelay;
                yield return null;
            }

            communicator.OnReturnToPool();
        }

        private void CallDone()
        {
            communicator.OnEffectDone();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            abort = true;
        }
    }
}
