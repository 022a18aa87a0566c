/*
 * Connects LocalizedText to a legacy UI Text by reading and writing its text property.
 */
using UnityEngine.UI;

namespace Nortevik.Localization {

	public class LocalizedUIText : LocalizedText<Text> {
		protected override string GetText() {
			return TextObject.text;
		}

		protected override void SetText(string text) {
			TextObject.text = text;
		}
	}
}
