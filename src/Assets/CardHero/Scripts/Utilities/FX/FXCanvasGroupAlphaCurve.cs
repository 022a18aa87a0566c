/*
 * Drives a CanvasGroup's alpha from a curve sampled at normalised time, from 0 at the start to 1
 * at the end.
 */
using UnityEngine;

namespace NowhereProphet.FX
{
    public class FXCanvasGroupAlphaCurve : FXBase
    {
        [SerializeField] bool setStartPosOnInit;
        [SerializeField] CanvasGroup target;
        [SerializeField] AnimationCurve alphaCurve;


        public override void Init()
        {

            enabled = true;

            if (setStartPosOnInit)
            {
                target.alpha = alphaCurve.Evaluate(0);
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
                // time / duration runs from 0 to 1. A zero duration skips this branch and goes
                // straight to the end value, so there is no division by zero.
                target.alpha = alphaCurve.Evaluate(time / duration);
            }
            else
            {
                target.alpha = alphaCurve.Evaluate(1);
                enabled = false;
            }
        }
    }
}
