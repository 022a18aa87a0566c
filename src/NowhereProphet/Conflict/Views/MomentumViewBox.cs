/*
 * Drives one momentum box made of two stacked images, available and filled. The Set methods apply
 * a state at once and restore the positive colour. The Start methods run delayed coroutines that
 * fade, scale and rotate the images, each stopping its own earlier animation first.
 * MarkConsumption cancels running animations and recolours the box to preview a cost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {
	public class MomentumViewBox : MonoBehaviour {
		[SerializeField]
		private Image available;
		[SerializeField]
		private Image filled;
		[SerializeField]
		private Sprite unfilledMark;

		private const float animDuration = 0.35f;

		private Coroutine animAvailable;
		private Coroutine animFilled;

		public void SetAvailable(bool isAvailable, bool wasAvailable) {
			available.gameObject.SetActive(isAvailable);
			available.color = Config.positiveColor;
		}

		public void StartAvailableAnim(bool isAvailable, bool wasAvailable, float delay) {
			if (animAvailable != null) {
				StopCoroutine(animAvailable);
			}

			animAvailable = StartCoroutine(DoAvailableAnim(isAvailable, delay));
		}

		private IEnumerator DoAvailableAnim(bool show, float delay = 0) {
			float time = 0;
			// Showing scales from 3 to 1 and rotates from -60 to 0 while fading in; hiding runs
			// from 1 to 3 and from 0 to 60 while fading out.
			Vector3 startScale = show ? new Vector3(3, 3, 3) : Vector3.one;
			Vector3 endScale = show ? Vector3.one : new Vector3(3, 3, 3);
			float startRotation = show ? -60 : 0;
			float endRotation = show ? 0 : 60;
			// The image stays active throughout and gets its final active state only at the end.
			available.gameObject.SetActive(true);
			available.canvasRenderer.SetAlpha(show ? 0 : 1);

			if (delay > 0) {
				yield return new WaitForSeconds(delay);
			}

			available.CrossFadeAlpha(show ? 1 : 0, animDuration, false);
			while (time < animDuration) {
				time += Time.deltaTime;
				// time can overshoot animDuration on the last frame; Lerp clamps the fraction to
				// 1.
				available.transform.localScale = Vector3.Lerp(startScale, endScale, time / animDuration);
				available.transform.eulerAngles = new Vector3(0, 0, Mathf.Lerp(startRotation, endRotation, time / animDuration));
				yield return null;
			}

			available.gameObject.SetActive(show);
			ResetImage(available);
			animAvailable = null;
		}

		/// <summary>
		/// Restores identity rotation, unit scale and full alpha; a zero-duration CrossFadeAlpha
		/// applies at once.
		/// </summary>
		private void ResetImage(Image img) {
			img.transform.localRotation = Quaternion.identity;
			img.transform.localScale = Vector3.one;
			img.CrossFadeAlpha(1, 0, true);
		}

		public void SetFilled(bool isFilled, bool wasFilled) {
			filled.gameObject.SetActive(isFilled);
			filled.color = Config.positiveColor;
		}

		public void StartFilledAnim(bool isFilled, bool wasFilled, float delay) {
			if (animFilled != null) {
				StopCoroutine(animFilled);
			}

			animFilled = StartCoroutine(DoFilledAnim(isFilled, delay));
		}

		private IEnumerator DoFilledAnim(bool show, float delay = 0) {
			if (delay > 0) {
				yield return new WaitForSeconds(delay);
			}

			if (show) {
				filled.gameObject.SetActive(true);
				filled.canvasRenderer.SetAlpha(0);
				filled.CrossFadeAlpha(1, animDuration, false);
			} else {
				filled.gameObject.SetActive(true);
				filled.CrossFadeAlpha(0, animDuration, false);
				// Deactivation waits for the fade so that it stays visible.
				yield return new WaitForSeconds(animDuration);
				filled.gameObject.SetActive(false);
			}
		}

		public void MarkConsumption(bool isMarked, bool isFilled, bool isAvailable) {
			// A stopped animation can leave scale, rotation or alpha half-way, so the image is
			// reset before the preview is drawn.
			if (animFilled != null) {
				StopCoroutine(animFilled);
				ResetImage(filled);
			}
			if (animAvailable != null) {
				StopCoroutine(animAvailable);
				ResetImage(available);
			}

			if (!isMarked) {
				filled.color = Config.positiveColor;
				filled.overrideSprite = null;
				filled.gameObject.SetActive(isFilled);
				available.color = Config.positiveColor;
				available.gameObject.SetActive(isAvailable);
				return;
			}

			// Marked filled boxes turn white. Marked boxes that are only available show the
			// warning mark sprite, and boxes beyond the cap also show the available image in the
			// warning colour.
			if (isFilled) {
				filled.color = Color.white;
				filled.overrideSprite = null;
			} else if (isAvailable) {
				filled.color = Config.warningColor;
				filled.overrideSprite = unfilledMark;
				filled.gameObject.SetActive(isMarked);
			} else {
				filled.color = Config.warningColor;
				filled.overrideSprite = unfilledMark;
				filled.gameObject.SetActive(isMarked);
				available.color = Config.warningColor;
				available.gameObject.SetActive(isMarked);
			}
		}

		public void Alert() {
		}
	}
}
