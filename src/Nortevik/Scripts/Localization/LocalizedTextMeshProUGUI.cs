/*
 * Connects LocalizedText to a TextMeshProUGUI, reading its text and writing translations through
 * SetText.
 */
using TMPro;

namespace Nortevik.Localization {
	public class LocalizedTextMeshProUGUI : LocalizedText<TextMeshProUGUI> {
		protected override string GetText() {
			return this.TextObject.text;
		}

		protected override void SetText(string text) {
			this.TextObject.SetText(text);
		}
	}
}
