/*
 * Tweens a Transform's local scale from startScale by scaleDelta with the chosen easing, snapping
 * to the exact end scale once time reaches duration.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.FX
{
    public class FXTransformScale : FXBase
    {
        [SerializeField] private bool setStartPosOnInit;
        [SerializeField] private Transform target;

        public Easing.Type easeType;
        Easing ease;

        public Vector3 startScale = Vector3.one;

        /// <summary>
        /// This is an offset added to startScale, so the defaults end at 1 + 1.5 = 2.5 on each
        /// axis.
        /// </summary>
        [FormerlySerializedAs("targetScale")]
        public Vector3 scaleDelta = new Vector3(1.5f, 1.5f, 1.5f);

        public override void Init()
        {
            ease = Easing.Get();

            enabled = true;

            // Without this flag the target keeps its current scale until the first DoAnim call.
            if (setStartPosOnInit)
            {
                target.localScale = startScale;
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
                target.localScale = ease.VectorTween(easeType, time, startScale, scaleDelta, duration);
            }
            else
            {
                target.localScale = startScale + scaleDelta;
                enabled = false;
            }
        }
    }
}
