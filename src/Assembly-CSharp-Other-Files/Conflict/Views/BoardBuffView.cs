/*
 * Shows one board buff: its sprite, short duration text, tooltip and active glow, and scales
 * itself for add, trigger and trigger-end moments. SetBuff links buff and view both ways through
 * data.view, and UpdateActiveState refreshes the glow and the duration. Every animation goes
 * through StartAnim, which stops a running one, and ends by calling OnEffectDone on the
 * FXCommunicator that Init fetches. Init must therefore run before any animation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Views;

namespace NowhereProphet.Conflict.Views
{
    [RequireComponent(typeof(FXCommunicator))]
    public class BoardBuffView : BoardTokenView
    {
        [System.NonSerialized]
        BoardBuff data;
        public Image buffImage;
        [SerializeField] private TextMeshProUGUI duration;
        [SerializeField] private Graphic activeGlow;

        private bool isTriggered;
        private FXCommunicator communicator;
        private Coroutine animCoroutine;

        private const float animDuration = 0.3f;
        private const float triggerScale = 1.3f;

        public override BoardToken baseData
        {
            get
            {
                return data;
            }
        }

        public override void Init()
        {
            base.Init();
            communicator = GetComponent<FXCommunicator>();
            isTriggered = false;
            activeGlow.gameObject.SetActive(false);
        }

        public bool IsTriggered()
        {
            return isTriggered;
        }

        public void SetBuff(BoardBuff buff)
        {
            // The old buff is unlinked only if it still points here, so a view that has since
            // taken it over keeps its link.
            if (data != null && data.view == this)
                data.view = null;

            data = buff;
            // With null, the view is left unlinked, but its old sprite and duration text stay
            // until UpdateActiveState runs, which then empties the text.
            if (data == null)
                return;

            data.view = this;
            buffImage.sprite = data.GetImage();
            UpdateDuration();

            TooltipTrigger tooltip = GetComponent<TooltipTrigger>();
            if (tooltip != null)
                tooltip.text = data.GetTooltipDescription(true);
        }

        public void UpdateActiveState(bool active)
        {
            activeGlow.gameObject.SetActive(active);
            UpdateDuration();
        }

        private void UpdateDuration()
        {
            duration.text = data != null ? data.GetDurationDescriptionShort() : string.Empty;
        }

        public void StartAddAnim()
        {
            StartAnim(DoScale(Vector3.zero, Vector3.one));
        }

        public void StartTriggerAnim()
        {
            isTriggered = true;
            UpdateActiveState(true);
            StartAnim(DoScale(Vector3.one, Vector3.one * triggerScale));
        }

        public void StartTriggerEndAnim()
        {
            isTriggered = false;
            // The shrink starts from the current scale, so a trigger animation cut off halfway
            // shrinks back from where it stopped.
            StartAnim(DoScale(rectTrans.localScale, Vector3.one));
        }

        private void StartAnim(IEnumerator routine)
        {
            // A stopped routine never reaches its own OnEffectDone call, so only the new routine
            // reports.
            if (animCoroutine != null)
                StopCoroutine(animCoroutine);

            // A coroutine cannot start on an inactive GameObject. The scale therefore jumps to its
            // end at once, 1.3 while triggered and 1 otherwise, and the effect is reported done
            // right away.
            if (!gameObject.activeInHierarchy)
            {
                animCoroutine = null;
                rectTrans.localScale = isTriggered ? Vector3.one * triggerScale : Vector3.one;
                communicator.OnEffectDone();
                return;
            }

            animCoroutine = StartCoroutine(routine);
        }

        IEnumerator DoScale(Vector3 startScale, Vector3 targetScale)
        {
            float time = 0;
            rectTrans.localScale = startScale;
            while (time < animDuration)
            {
                yield return null;
                time += Time.deltaTime;
                // Lerp clamps its fraction at 1, so the last frame's overshoot past 0.3 s does no
                // harm. At 60 fps, the scale takes about 18 frames.
                rectTrans.localScale = Vector3.Lerp(startScale, targetScale, time / animDuration);
            }
            rectTrans.localScale = targetScale;
            animCoroutine = null;
            communicator.OnEffectDone();
        }
    }
}
