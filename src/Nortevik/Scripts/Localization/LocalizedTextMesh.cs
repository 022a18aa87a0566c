/*
 * Connects LocalizedText to a legacy TextMesh by reading and writing its text property.
 */
using UnityEngine;

namespace Nortevik.Localization {
	public class LocalizedTextMesh : LocalizedText<TextMesh> {
		protected override string GetText() {
			return this.TextObject.text;
		}

		protected override void SetText(string text) {
			this.TextObject.text = text;
		}
	}
}
