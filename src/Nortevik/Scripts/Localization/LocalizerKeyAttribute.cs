/*
 * Marks a string field as a localization key, with one line by default.
 */
using UnityEngine;

namespace Nortevik.Localization {
	public class LocalizerKeyAttribute : PropertyAttribute {
		public int numLines;
		public LocalizerKeyAttribute(int numLines = 1) {
			this.numLines = numLines;
		}
	}
}
