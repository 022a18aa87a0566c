using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace Nortevik.Localization {

	/// <summary>
	///
	/// main class for localization
	///
	/// files are loaded from Resources/Translations and are named isoCode + fileName e.g. de_cards.txt
	/// the first two letters of the iso code must be lowercased, see LanguageToIsoMapping.GetIsoCodeFor(language)
	/// files can be nested into folders inside the Translations Folder,
	/// 
	/// the file matching the currrent isoCode is always loaded first.
	/// if a key is required that is not in the file, this key is loaded from the default language file (english),
	/// so if possible all files should be translated with all keys
	/// 
	/// </summary>

	public class Localizer {

		private static string _currentIsoCode;
		public static string currentIsoCode {
			get { return _currentIsoCode; }
			private set { _currentIsoCode = value; }
		}

		private static Dictionary<string, string> replacements = new Dictionary<string, string>();

		/// <summary>
		/// this dictionary containes all key+value pairs from the file for the currently set isoCode
		/// </summary>
		
		public static Dictionary<string, string> languageMap;

		/// <summary>
		/// this dictionary contains all key+value pairs from the English translations file
		/// </summary>
		
		public static Dictionary<string, string> defaultLanguageMap;

		/// <summary>
		/// this array must contain all file names that should be loaded.
		/// all idividual files must follow the pattern "<isoCode>" + "<fileName>" + ".txt"
		/// e.g. "de_cards.txt"
		/// </summary>
		
		private static readonly string[] fileNames = new[] {
			string.Empty,
			"_cards"
		};

		/// <summary>
		/// 
		/// returns the translation for the specified key
		/// if keyAsFallback == false and no translation was found, null is returned
		/// 
		/// </summary>
		
		public static string Get(string key, bool keyAsFallback = true) {
			// A null key returns null even when keyAsFallback is true.
			if (key == null) {
				return null;
			}

			//initializes according to last access
			if (languageMap == null) {
				// The first call loads the code saved by ChangeLanguage. With nothing saved,
				// GetString returns an empty string and InitializeMap uses English.
				var isoCode = PlayerPrefs.GetString("languageISOCode");
				InitializeMap(isoCode);
			}

			//check if current language file contains translation
			string translation;
			// An empty value in the current language counts as untranslated and falls through to
			// English. In the English map an empty value is returned as is.
			if (languageMap != null && languageMap.TryGetValue(key, out translation) && translation != string.Empty) {
				return Replace(translation);
			}

			//translate using default translation file (English)
			string defaultTranslation;
			if (defaultLanguageMap != null && defaultLanguageMap.TryGetValue(key, out defaultTranslation)) {
				return Replace(defaultTranslation);
			}

			//no translation found
			return keyAsFallback ? Replace(key) : null;
		}

		/// <summary>
		/// You can use this method to translate one single word of your liking
		/// and insert them into a different translation. As an example,
		/// if you want translate a phrase like "Insert #coinName# here", 
		/// we would specify the translation for the word "coin" (lets say "futuro") and replace
		/// "coin" with "futuro" everywhere his word is used! To do this, you need to do the following:
		/// Localizer.SetReplacement("coinName", "futuro"); and when you access something like
		/// Localizer.Get("InsertCurrencyNameHere") the phrase will now read "Insert futuro here"
		/// 
		/// </summary>

		public static void SetReplacement(string identifier, string replacement) {
			replacements[identifier] = replacement;
		}

		/// <summary>
		/// Replacements apply to one string only: every call clears them. Example: after
		/// SetReplacement("coinName", "futuro"), the next Get turns "Insert #coinName# here" into
		/// "Insert futuro here", but a second Get leaves #coinName# in place.
		/// </summary>
		private static string Replace(string text) {
			if (replacements.Count == 1) {
				var kvp = replacements.Peek();
				replacements.Clear();
				return text.Replace("#" + kvp.Key + "#", kvp.Value);
			}
			else if (replacements.Count == 0 || !text.Contains("#")) {
				replacements.Clear();
				return text;
			}
			var result = new StringBuilder(text);
			foreach (var it in replacements) {
				result.Replace("#" + it.Key + "#", it.Value);
			}
			replacements.Clear();
			return result.ToString();
		}

		/// <summary>
		/// call this method to change the isoCode, e.g. called from some release dialog
		/// 
		/// stores the new isoCode in Player Prefs so it does not have to be changed the next time the game
		/// is startet 
		/// </summary>
		
		public static void ChangeLanguage(string newIsoCode) {
			// Only a different code reloads files and saves the choice. Repeating the current code
			// does nothing.
			if (currentIsoCode != newIsoCode) {
				InitializeMap(newIsoCode);
				PlayerPrefs.SetString("languageISOCode", newIsoCode);
			}
		}

		//========================================================

		/// <summary>
		/// initializes the language map according to the specified isoCode.
		/// if the iso code is null or empty the English iso code is used
		/// </summary>
		
		private static void InitializeMap(string isoCode = null) {
			// Both maps are rebuilt from scratch, so keys from the previous language do not
			// survive a switch.
			languageMap = new Dictionary<string, string>();
			defaultLanguageMap = new Dictionary<string, string>();

			if (string.IsNullOrEmpty(isoCode)) {
				isoCode = LanguageToIsoMapping.GetIsoCodeFor(SystemLanguage.English);
			}

			for (var i = 0; i < fileNames.Length; ++i) {
				LoadFile(fileNames[i], isoCode);
			}
			// Set only after all files are loaded, then fonts are swapped for the same code.
			currentIsoCode = isoCode;
			//set correct font for given language
			LocalizedFrontManager.SetFallbackFonts(isoCode);
		}

		/// <summary>
		/// If the file for isoCode is missing, the English file is loaded instead and, being
		/// English, fills both maps. Keys are added with Add, so one key in two files of the same
		/// language throws ArgumentException.
		/// </summary>
		private static void LoadFile(string fileName, string isoCode) {
			var fileText = Resources.Load(GetFileString(fileName, isoCode)) as TextAsset;
			if (fileText == null) {
				Debug.Log("file " + GetFileString(fileName, isoCode) + " does not exist");
				// load default language file (english)
				LoadFile(fileName, LanguageToIsoMapping.GetDefaultIsoCode());
				return;
			}

			var pairs = LocalizedFileParser.Parse(fileText.text);
			foreach (var it in pairs) {
				languageMap.Add(it.Key, it.Value);
			}

			// load default language file (english) for fallback
			var defaultIsoCode = LanguageToIsoMapping.GetDefaultIsoCode();
			// English pairs fill both maps from one parse, with no second load.
			if (isoCode == defaultIsoCode) {
				foreach (var it in pairs) {
					defaultLanguageMap.Add(it.Key, it.Value);
				}
				return;
			}

			fileText = Resources.Load(GetFileString(fileName, defaultIsoCode)) as TextAsset;
			if (fileText == null) {
				return;
			}

			pairs = LocalizedFileParser.Parse(fileText.text);
			foreach (var it in pairs) {
				defaultLanguageMap.Add(it.Key, it.Value);
			}
		}

		/// <summary>
		/// fileName carries its own separator: "de" + "_cards" gives Translations/de_cards, and the
		/// empty entry gives Translations/de.
		/// </summary>
		private static string GetFileString(string fileName, string isoCode) {
			return "Translations/" + isoCode + fileName;
		}
	}
}
