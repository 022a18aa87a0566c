/*
 * Connects LocalizedText to a world-space TextMeshPro by reading and writing its text property.
 */
using TMPro;

namespace Nortevik.Localization {
	public class LocalizedTextMeshPro : LocalizedText<TextMeshPro> {
		protected override string GetText() {
			return this.TextObject.text;
		}

		protected override void SetText(string text) {
			this.TextObject.text = text;
		}
	}
}
