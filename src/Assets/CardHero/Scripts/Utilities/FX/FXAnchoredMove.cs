/*
 * Tweens a RectTransform's anchoredPosition from startPos by posDelta with the chosen easing
 * curve, snapping to the exact end position once time reaches duration.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.FX
{

    public class FXAnchoredMove : FXBase
    {
        [SerializeField] private bool setStartPosOnInit;
        [SerializeField] private RectTransform target;

        public Easing.Type easeType;
        Easing ease;

        public Vector2 startPos = Vector2.zero;

        /// <summary>
        /// posDelta is an offset rather than a destination; the attribute keeps values saved under
        /// the old field name.
        /// </summary>
        [FormerlySerializedAs("targetPos")]
        public Vector2 posDelta = new Vector2(50, 50);

        public override void Init()
        {
            ease = Easing.Get();

            enabled = true;

            // Without this flag the target stays where it is until the first DoAnim call moves it.
            if (setStartPosOnInit)
            {
                target.anchoredPosition = startPos;
            }

        }

        public override void DeInit()
        {
            ease = null;

            enabled = false;
        }

        public override void DoAnim(float time, float duration)
        {
            if (time < duration)
            {
                target.anchoredPosition = ease.VectorTween(easeType, time, startPos, posDelta, duration);
            }
            else
            {
                target.anchoredPosition = startPos + posDelta;
                // Disabling the component tells the controller to stop calling DoAnim.
                enabled = false;
            }
        }
    }
}
