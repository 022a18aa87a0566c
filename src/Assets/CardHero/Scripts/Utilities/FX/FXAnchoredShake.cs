/*
 * Jitters a RectTransform's anchoredPosition around the position it had at Init and restores that
 * position when the animation ends or is de-initialised.
 */
using UnityEngine;

namespace NowhereProphet.FX
{
    public class FXAnchoredShake : FXBase
    {
        [SerializeField] private bool setStartPosOnInit;
        [SerializeField] private RectTransform target;

        private Vector2 startPos;

        public Vector2 shakeMagnitude = new Vector2(50, 50);
        public float shakeFrequency = 15;

        public override void Init()
        {

            enabled = true;

            startPos = target.anchoredPosition;
        }

        public override void DeInit()
        {

            target.anchoredPosition = startPos;

            enabled = false;
        }

        public override void DoAnim(float time, float duration)
        {
            if (time < duration)
            {
                // A single Perlin sample is mapped to roughly -1 to 1 and scales both axes, so the
                // shake runs along the magnitude's direction. For example, a sample of 0.75 gives
                // an offset of (25, 25).
                target.anchoredPosition = startPos + shakeMagnitude * (-1 + 2 * Mathf.PerlinNoise(time * shakeFrequency, 0));
            }
            else
            {
                target.anchoredPosition = startPos;
                enabled = false;
            }
        }
    }
}
