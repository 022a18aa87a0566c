/*
 * Scales a transform uniformly by a curve sampled at the elapsed fraction of the duration. Once
 * time reaches duration, it applies the curve's value at 1 and disables itself. Init re-enables it
 * and can first snap the scale to the curve's value at 0.
 */
using UnityEngine;

namespace NowhereProphet.FX
{
	/**
	 * Usage: 
	 * Put on transform that should be scaled.
	 */
	public class FXTransformScaleCurve : FXBase
	{
		[SerializeField]
		private bool setStartPosOnInit;
		[SerializeField]
		private Transform target;
		[SerializeField]
		private AnimationCurve scaleCurve;

		public FXTransformScaleCurve()
		{ }

		public override void Init()
		{
			this.enabled = true;
			if (setStartPosOnInit)
			{
				target.localScale = Vector3.one * scaleCurve.Evaluate(0);
			}
		}

		public override void DeInit()
		{
			this.enabled = false;
		}

		public override void DoAnim(float time, float duration)
		{
			if (time < duration)
            {
				target.localScale = Vector3.one * (scaleCurve.Evaluate(time / duration));
			}
            else
            {
				target.localScale = Vector3.one * (scaleCurve.Evaluate(1));
				this.enabled = false;
			}
		}
	}
}
