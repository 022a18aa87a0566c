/*
 * Adds entrance, selection and discard animations to the flip animator. These drive the visuals'
 * anchored position and the alpha of a CanvasGroup on the same GameObject, which Init fetches.
 * Only one move coroutine runs at a time: starting another stops the previous one. The selection
 * and discard animations end by deactivating the GameObject.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Cards
{
    public class CardViewButtonAnimator : CardViewAnimator
    {
        private CanvasGroup canvasGroup;
        private Coroutine moveCoroutine;

        public override void Init(RectTransform cardVisuals)
        {
            base.Init(cardVisuals);
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public void AddCard()
        {
            StartMoveAnim(DoAddCard());
        }

        public void SelectCard()
        {
            StartMoveAnim(DoSelectCard());
        }

        public void DiscardCard()
        {
            StartMoveAnim(DoDiscard());
        }

        private void StartMoveAnim(IEnumerator routine)
        {
            // Stops any running move so two animations never fight over position and alpha.
            if (moveCoroutine != null)
            {
                StopCoroutine(moveCoroutine);
            }

            moveCoroutine = StartCoroutine(routine);
        }

        private IEnumerator DoAddCard()
        {
            float time = 0.0f;
            float duration = 0.5f;
            Vector2 moveDelta = new Vector2(0.0f, 100.0f);
            // Starts 100 units below rest and rises by 100 to zero while fading in over 0.5 s;
            // VectorTween takes a start and a delta.
            Vector2 startPos = -moveDelta;

            Easing ease = Easing.Get();

            cardVisuals.anchoredPosition = startPos;
            canvasGroup.alpha = 0.0f;
            while (time < duration)
            {
                time += Time.deltaTime;
                cardVisuals.anchoredPosition = ease.VectorTween(Easing.Type.OUT_SIN, time, startPos, moveDelta, duration);
                canvasGroup.alpha = time / duration;
                yield return null;
            }

            // Snaps to the exact resting position and full alpha after the final frame.
            cardVisuals.anchoredPosition = startPos + moveDelta;
            canvasGroup.alpha = 1.0f;

            moveCoroutine = null;
        }

        private IEnumerator DoSelectCard()
        {
            float time = 0.0f;
            float duration = 0.5f;
            float delay = 1.25f;

            // Stays fully visible for 1.25 s, then fades out over 0.5 s, so the object hides 1.75
            // s after the call.
            yield return new WaitForSeconds(delay);
            canvasGroup.alpha = 1.0f;
            while (time < duration)
            {
                time += Time.deltaTime;
                canvasGroup.alpha = 1.0f - (time / duration);
                yield return null;
            }

            canvasGroup.alpha = 0.0f;

            gameObject.SetActive(false);
            moveCoroutine = null;
        }

        private IEnumerator DoDiscard()
        {
            float time = 0.0f;
            float duration = 0.5f;
            Vector3 startPos = Vector2.zero;
            Vector3 moveDelta = new Vector2(0.0f, -200.0f);
            Easing ease = Easing.Get();

            // Flips to the back first; this is ignored if the card already shows its back or is
            // inactive. After 0.25 s the card slides 200 units down while fading out.
            TurnToFront(false);

            yield return new WaitForSeconds(0.25f);

            while (time < duration)
            {
                time += Time.deltaTime;
                cardVisuals.anchoredPosition = ease.VectorTween(Easing.Type.IN_SIN, time, startPos, moveDelta, duration);
                canvasGroup.alpha = 1.0f - (time / duration);
                yield return null;
            }

            cardVisuals.anchoredPosition = moveDelta;
            canvasGroup.alpha = 0.0f;

            gameObject.SetActive(false);
            moveCoroutine = null;
        }
    }
}
