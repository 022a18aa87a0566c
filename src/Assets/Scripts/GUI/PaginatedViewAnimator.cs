/*
 * Slides a UI panel along one axis while fading its CanvasGroup, for switching pages. Init must
 * run first: it caches the RectTransform, the CanvasGroup and the resting anchored position that
 * every animation measures from. StartHideAnim moves the panel from rest out to an offset while
 * fading from 1 to 0 in 0.2 s. StartShowAnim moves it from an offset back to rest while fading
 * from 0 to 1 in 0.25 s. Both stop any running coroutine first, so a new page change cuts off the
 * previous one, and the new one snaps to its own start values.
 */
using System.Collections;
using NowhereProphet;
using UnityEngine;

namespace NowhereProphet.Convoy.Views
{
    public class PaginatedViewAnimator : MonoBehaviour
    {
        public enum Direction
        {
            Up, Right, Down, Left
        }

        private RectTransform rectTransform;
        private CanvasGroup canvasGroup;
        private Vector2 basePos;

        public void Init()
        {
            rectTransform = GetComponent<RectTransform>();
            canvasGroup = GetComponent<CanvasGroup>();
            // Captured once, so every later offset is measured from where the panel sat at Init,
            // not from where an earlier animation left it.
            basePos = rectTransform.anchoredPosition;
        }

        public void StartHideAnim(Direction outType)
        {
            SoundManager.PlaySfx("UIPageChange");
            StopAllCoroutines();
            // Example with Left: the panel eases from basePos to basePos + (-100, 0) while alpha
            // falls from 1 to 0.
            StartCoroutine(DoMove(basePos, basePos + GetPos(outType), 1, 0, Easing.Type.IN_SIN, 0.2f));
        }

        public void StartShowAnim(Direction inType)
        {
            StopAllCoroutines();
            StartCoroutine(DoMove(basePos + GetPos(inType), basePos, 0, 1, Easing.Type.OUT_SIN, 0.25f));
        }

        private Vector2 GetPos(Direction pos)
        {
            switch (pos)
            {
                case Direction.Up:
                    return new Vector2(0, 50);
                case Direction.Down:
                    return new Vector2(0, -50);
                case Direction.Left:
                    return new Vector2(-100, 0);
                case Direction.Right:
                // Right and any value not listed above both give a 100-unit shift to the right.
                default:
                    return new Vector2(100, 0);
            }
        }

        private IEnumerator DoMove(Vector2 startPos, Vector2 targetPos, float startAlpha, float targetAlpha, Easing.Type easing, float duration)
        {
            if (rectTransform == null)
            {
                // Init has not run, so there is nothing to move.
                yield break;
            }

            float time = 0;
            Easing ease = Easing.Get();

            canvasGroup.alpha = startAlpha;
            rectTransform.anchoredPosition = startPos;

            while (time < duration)
            {
                // Unscaled time keeps the animation running while Time.timeScale is 0, for example
                // when the game is paused.
                time += Time.unscaledDeltaTime;

                float lerp = ease.Ease(easing, time, duration);

                canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, lerp);
                rectTransform.anchoredPosition = Vector3.Lerp(startPos, targetPos, lerp);

                yield return null;
            }

            // The last frame usually overshoots duration, so the end values are set exactly here.
            canvasGroup.alpha = targetAlpha;
            rectTransform.anchoredPosition = targetPos;
        }
    }
}
