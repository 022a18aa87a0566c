/*
 * Shows an icon and a number for one stat and plays a short coloured pulse whenever the value
 * changes. The pulse recolours both graphics, scales the icon along scaleCurve, and fades them
 * back to defaultColor. When turnOffIfZero is set, a drop to zero instead fades the stat out and
 * deactivates it.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views {
	public class ConvoyStatView : MonoBehaviour {
		[SerializeField] private Graphic icon;
		[SerializeField] private TextMeshProUGUI text;
		[SerializeField] private AnimationCurve scaleCurve;
		[SerializeField] private bool turnOffIfZero = false;

		private Color defaultColor = Color.white;

		/// <summary>
		/// The canvas renderer colour, alpha included, is reset to defaultColor each time the
		/// object is enabled. This undoes the alpha fade from a turn-off animation when the stat is
		/// shown again.
		/// </summary>
		private void OnEnable () {
			icon.canvasRenderer.SetColor (defaultColor);
			text.canvasRenderer.SetColor (defaultColor);
		}

		public void SetDefaultColor (Color color) {
			defaultColor = color;
			OnEnable ();
		}

		public void SetValue (int value, int change) {
			text.text = value.ToString ();

			if (value > 0) {
				gameObject.SetActive (true);
			}

			// Coroutines cannot start on an inactive object, so a stat that is still hidden (value
			// 0 or a hidden parent) only updates its text.
			if (!gameObject.activeInHierarchy) {
				return;
			}

			if (change > 0) {
				StartCoroutine (DoAnim (Config.rewardColor, false));
			} else if (change < 0) {
				// A negative change that ends at exactly zero on a turnOffIfZero stat fades out
				// instead of returning to the default colour.
				StartCoroutine (DoAnim (Config.warningColor, turnOffIfZero && value == 0));
			}
		}

		private IEnumerator DoAnim (Color color, bool turnOff) {
			icon.canvasRenderer.SetColor (color);
			text.canvasRenderer.SetColor (color);

			if (turnOff) {
				icon.CrossFadeAlpha (0f, 0.35f, false);
				text.CrossFadeAlpha (0f, 0.35f, false);
			} else {
				icon.CrossFadeColor (defaultColor, 0.35f, false, true);
				text.CrossFadeColor (defaultColor, 0.35f, false, true);
			}

			float time = 0f;
			// The curve is sampled at elapsed seconds over 0.35 s to match the cross-fade
			// duration; the scale is reset to one afterwards, since the last sampled frame may not
			// be at the curve's end.
			while (time < 0.35f) {
				float mod = scaleCurve.Evaluate (time);
				icon.transform.localScale = new Vector3 (mod, mod, mod);
				time += Time.deltaTime;
				yield return null;
			}

			icon.transform.localScale = Vector3.one;

			if (turnOff) {
				gameObject.SetActive (false);
			}
		}
	}
}
