/*
 * Draws momentum as a row of boxes. A box is available while its index is below the cap and filled
 * while its index is below the current momentum. Updates work out the old value as the new value
 * minus the change, and animate only the boxes that flip, staggered by animDelay. MarkConsumption
 * previews the boxes a cost would use, and Alert shakes the row, which needs Init to have run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {
	public class MomentumView : MonoBehaviour {
		private RectTransform rectTrans;
		[SerializeField]
		private MomentumViewBox[] images;

		private int momentum;
		private int momentumCap;

		private const float animDelay = 0.025f;
		private Vector2? startShakePos;
		private const float shakeAmplitude = 80;
		private const float shakeSpeed = 7 * 4;
		public const float shakeDuration = 0.4f;
		private const Easing.Type easeType = Easing.Type.OUT_SIN;

		public void Init() {
			rectTrans = transform as RectTransform;
		}

		public void UpdateMomentumCap(int momentumCap, int change, bool instant = false) {
			this.momentumCap = momentumCap;
			bool isAvailable;
			bool wasAvailable;
			float delay = 0;
			for (int i = 0; i < images.Length; i++) {
				// Example: a cap of 5 after a change of +2 was 3 before, so boxes 3 and 4 animate
				// with delays of 0.025 and 0.05; unchanged boxes are set at once and do not add to
				// the delay.
				wasAvailable = i < momentumCap - change;
				isAvailable = i < momentumCap;

				if (instant || isAvailable == wasAvailable) {
					images[i].SetAvailable(isAvailable, wasAvailable);
				} else {
					images[i].StartAvailableAnim(isAvailable, wasAvailable, delay += animDelay);
				}
			}
		}

		public void UpdateMomentum(int momentum, int change, bool instant = false) {
			this.momentum = momentum;
			bool isFilled;
			bool wasFilled;
			float delay = 0;
			for (int i = 0; i < images.Length; i++) {
				wasFilled = i < momentum - change;
				isFilled = i < momentum;

				if (instant || isFilled == wasFilled) {
					images[i].SetFilled(isFilled, wasFilled);
				} else {
					images[i].StartFilledAnim(isFilled, wasFilled, delay += animDelay);
				}
			}
		}

		public void MarkConsumption(int cost) {
			if (cost == 0) {
				for (int i = 0; i < images.Length; i++) {
					images[i].MarkConsumption(false, i < momentum, i < momentumCap);
				}
			} else if (cost > momentum) {
				for (int i = 0; i < images.Length; i++) {
					images[i].MarkConsumption(i < cost, i < momentum, i < momentumCap);
				}
			} else {
				// Otherwise the topmost filled boxes are marked: momentum 5 and cost 2 mark boxes
				// 3 and 4.
				int firstConsumpted = momentum - cost;
				for (int i = 0; i < images.Length; i++) {
					images[i].MarkConsumption(i >= firstConsumpted && i < momentum, i < momentum, i < momentumCap);
				}
			}
		}

		public void Alert() {
			// Stopping a running shake and restoring its start position keeps repeated alerts from
			// drifting the view.
			StopAllCoroutines();
			if (startShakePos != null) {
				rectTrans.anchoredPosition = startShakePos.Value;
			}

			StartCoroutine(DoAlertAnim());
		}

		private IEnumerator DoAlertAnim() {
			float time = 0;
			Easing easing = Easing.Get();

			startShakePos = rectTrans.anchoredPosition;
			while (time < shakeDuration) {
				// A sine sway of amplitude 80, scaled by an eased factor of the elapsed fraction
				// of shakeDuration.
				float x = shakeAmplitude * Mathf.Sin(time * shakeSpeed);
				x *= easing.Ease(Easing.Type.OUT_SIN, 1, 0, time / shakeDuration);
				rectTrans.anchoredPosition = startShakePos.Value + new Vector2(x, 0);

				time += Time.deltaTime;
				yield return null;
			}

			rectTrans.anchoredPosition = startShakePos.Value;
			startShakePos = null;
		}
	}
}
