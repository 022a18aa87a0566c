using UnityEngine;

namespace Nortevik.Localization {

	/// <summary>
	///
	/// base class for all localized text UI elements
	/// if you need a specific UI text element that is not already here you can override
	/// LocalizedText with T as the desired Text element class
	/// 
	/// </summary>

	public abstract class LocalizedText<T> : LocalizedElement<T> where T : Component {
		private T textObject;

		/// <summary>
		/// Cached after the first lookup. Returns null if the GameObject has no T component.
		/// </summary>
		protected T TextObject {
			get {
				if (textObject == null) {
					textObject = GetComponent<T>();
					if (textObject == null) {
						Debug.LogWarning("[LocalizedText] Looking for " + typeof(T) + " textObject but none found!");
					}
				}
				return textObject;
			}
		}
		
		/// <summary>
		/// Reading returns the key and assigning sets the key, not the displayed string.
		/// </summary>
		public string text {
			get {
				return key;
			}
			set {
				SetKey(value);
			}
		}

		/// <summary>
		///
		/// key used for the translation. If empty, the current string entered in the Text Component
		/// will be used as the key
		/// 
		/// </summary>

		[LocalizerKey]
		public string key;

		protected override void Start() {
			// With an empty key, the text already in the component becomes the key.
			if (string.IsNullOrEmpty(key)) {
				key = GetText();
			}
			this.UpdateElement();
		}		
		
		/// <summary>
		///
		/// if there is no translation for a key
		/// useKeyAsFallback = false -> no text is displayed
		/// UseKeyAsFallback = true -> the key as used as fallback and is displayed
		/// fallbackText = some text that is used if the key was not found
		/// 
		/// </summary>

		public bool useKeyAsFallback = true;
		public string fallbackText = string.Empty;

		/// <summary>
		/// Unchanged keys skip the refresh.
		/// </summary>
		public void SetKey(string value) {
			if (key == value) {
				return;
			}
			key = value;
			this.UpdateElement();
		}

		protected abstract string GetText();

		protected abstract void SetText(string text);

		public override void UpdateElement() {
			var translation = Localizer.Get(key, useKeyAsFallback);
			// Null means there was no translation and useKeyAsFallback is false, or the key itself
			// is null.
			if (translation == null) {
				translation = useKeyAsFallback ? key : fallbackText;
			}
			SetText(translation);
		}
	}
}
