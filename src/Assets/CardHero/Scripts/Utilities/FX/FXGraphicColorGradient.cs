/*
 * Tints a Graphic through its CanvasRenderer color along a gradient sampled at normalised time,
 * from 0 at the start to 1 at the end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.FX
{
    public class FXGraphicColorGradient : FXBase
    {
        [SerializeField] bool setStartPosOnInit;
        [SerializeField] Graphic target;
        public Gradient gradient;

        public override void Init()
        {

            enabled = true;

            if (setStartPosOnInit)
            {
                target.canvasRenderer.SetColor(gradient.Evaluate(0));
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
                // A zero duration skips this branch and goes straight to the gradient's end color.
                target.canvasRenderer.SetColor(gradient.Evaluate(time / duration));
            }
            else
            {
                target.canvasRenderer.SetColor(gradient.Evaluate(1));
                enabled = false;
            }
        }
    }
}
