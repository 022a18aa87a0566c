/*
 * Drives an Image's fillAmount from the curve held in alphaCurve, sampled at normalised time, from
 * 0 at the start to 1 at the end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.FX
{
    public class FXImageFillCurve : FXBase
    {
        [SerializeField] bool setStartPosOnInit;
        [SerializeField] Image target;
        [SerializeField] AnimationCurve alphaCurve;

        public override void Init()
        {

            enabled = true;

            if (setStartPosOnInit)
            {
                target.fillAmount = alphaCurve.Evaluate(0);
            }
        }

        public override void DeInit()
        {
            enabled = false;
        }

        public override void DoAnim(float time, float duration)
        {
            if (time < duration)
            {
                // A zero duration skips this branch and goes straight to the curve's end value.
                target.fillAmount = alphaCurve.Evaluate(time / duration);
            }
            else
            {
                target.fillAmount = alphaCurve.Evaluate(1);
                enabled = false;
            }
        }
    }
}
