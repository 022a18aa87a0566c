/*
 * Fades a Graphic through its CanvasRenderer alpha along a curve sampled at normalised time,
 * leaving the Graphic's own color value untouched.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.FX
{
    public class FXGraphicAlphaCurve : FXBase
    {
        [SerializeField] bool setStartPosOnInit;
        [SerializeField] Graphic target;
        [SerializeField] AnimationCurve alphaCurve;

        public override void Init()
        {

            enabled = true;

            if (setStartPosOnInit)
            {
                target.canvasRenderer.SetAlpha(alphaCurve.Evaluate(0));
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
                target.canvasRenderer.SetAlpha(alphaCurve.Evaluate(time / duration));
            }
            else
            {
                target.canvasRenderer.SetAlpha(alphaCurve.Evaluate(1));
                enabled = false;
            }
        }
    }
}
