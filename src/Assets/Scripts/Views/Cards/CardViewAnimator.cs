/*
 * Flips a card's visuals around the Y axis between front (0°) and back (180°), either animated by
 * a coroutine or instantly. isFront records the side being turned to. OnEnable re-applies that
 * side, because deactivation stops a running turn partway. Init must supply the RectTransform
 * before any turn is requested.
 */
using System.Collections;
using UnityEngine;

namespace NowhereProphet.Cards
{
    public class CardViewAnimator : MonoBehaviour
    {
        protected RectTransform cardVisuals;

        private Coroutine turnCoroutine;

        private bool isFront = true;

        private void OnEnable()
        {
            if (cardVisuals != null)
            {
                cardVisuals.localRotation = GetFrontRotation(isFront);
            }
        }
        public virtual void Init(RectTransform cardVisuals)
        {
            if (cardVisuals == null)
            {
                return;
            }

            this.cardVisuals = cardVisuals;
        }

        public void TurnToFront(bool state, float duration = 0.3f)
        {
            // While the visuals are inactive in the hierarchy, the request is ignored and isFront
            // is left unchanged, so the flip is not recorded.
            if (isFront == state || !cardVisuals.gameObject.activeInHierarchy)
            {
                return;
            }
            isFront = state;
            // A new turn replaces a running one and starts from whatever angle the card has
            // reached.
            if (turnCoroutine != null)
            {
                StopCoroutine(turnCoroutine);
            }

            turnCoroutine = StartCoroutine(DoTurn(duration));
            SoundManager.PlaySfx("TurnCard");
        }

        public void TurnToFrontInstant(bool state)
        {
            if (isFront == state)
            {
                return;
            }
            isFront = state;
            cardVisuals.localRotation = GetFrontRotation(isFront);
        }

        private Quaternion GetFrontRotation(bool isFront)
        {
            return Quaternion.Euler(0.0f, isFront ? 0.0f : 180.0f, 0.0f);
        }

        public bool IsFront()
        {
            return isFront;
        }

        private IEnumerator DoTurn(float duration)
        {
            float time = 0.0f;
            float targetAngle = isFront ? 0.0f : 180.0f;
            float currentAngle = cardVisuals.localEulerAngles.y;

            // Scales the time by the remaining angle. For example, 0.3 s from 90° to 180° becomes
            // 0.15 s.
            duration *= Mathf.Abs(targetAngle - currentAngle) / 180.0f;

            while (time < duration)
            {
                time += Time.deltaTime;

                cardVisuals.localRotation = Quaternion.Euler(0.0f, Mathf.Lerp(currentAngle, targetAngle, time / duration), 0.0f);
                yield return null;
            }

            // Sets the exact target even when the loop never ran, which happens when the card
            // already sits at the target angle and the duration scales to zero.
            cardVisuals.localRotation = Quaternion.Euler(0.0f, targetAngle, 0.0f);
            turnCoroutine = null;
        }
    }
}
