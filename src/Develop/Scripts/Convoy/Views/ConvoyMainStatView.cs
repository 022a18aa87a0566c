using UnityEngine;

namespace NowhereProphet.Convoy.Views {
	/// <summary>
	/// This class is used to display main stats (supplies + collections) with a special effect when below a special threshold.
	/// </summary>
	public class ConvoyMainStatView : MonoBehaviour {
		[SerializeField] private ConvoyStatView statAnimator;

		public int warningMinValue = 0;

		/// <summary>
		/// The color must be set first, because the stat animation fades back to whatever default
		/// color it finds when it starts.
		/// </summary>
		public void SetValue (int value, int change) {
			// Color first!
			statAnimator.SetDefaultColor (GetDefaultColor (value, change));

			// Value second!
			statAnimator.SetValue (value, change);
		}

		private Color GetDefaultColor (int value, int change) {
			// Inclusive: with warningMinValue 0, a value of exactly 0 already shows the warning
			// color.
			if (value <= warningMinValue) {
				return Config.warningColor;
			}
			return Color.white;
		}
	}
}
