/*
 * Maps Unity's SystemLanguage values to two-letter language codes and gives the code for the
 * running device. GetCurrentIsoCode passes Application.systemLanguage to GetIsoCodeFor.
 * GetIsoCodeFor looks the language up in the table, and any language that is not listed gets the
 * value stored under SystemLanguage.Unknown, which is also what GetDefaultIsoCode returns.
 * Localizer uses these codes to build translation file paths and to name its English default.
 */
using UnityEngine;
using System.Collections.Generic;

//
// Helps to translate the returned Language from Application.systemLanguage to iso codes.
//

namespace Nortevik.Localization {
	public static class LanguageToIsoMapping {

		/// <summary>
		/// The table is a public, mutable static, so entries added or removed elsewhere change
		/// every lookup. The Unknown entry must stay: GetDefaultIsoCode indexes it directly and
		/// would throw KeyNotFoundException without it.
		/// </summary>
		public static Dictionary<SystemLanguage, string> map = new Dictionary<SystemLanguage, string> {
			{ SystemLanguage.Afrikaans, 				"af" },
			{ SystemLanguage.Arabic, 					"ar" },
			{ SystemLanguage.Basque, 					"eu" },
			{ SystemLanguage.Belarusian, 				"be" },
			{ SystemLanguage.Bulgarian, 				"bg" },
			{ SystemLanguage.Catalan, 					"ca" },
			{ SystemLanguage.Chinese, 					"cn" },
			{ SystemLanguage.Czech, 					"cs" },
			{ SystemLanguage.Danish, 					"da" },
			{ SystemLanguage.Dutch, 					"nl" },
			{ SystemLanguage.English, 					"en" },
			{ SystemLanguage.Estonian, 					"et" },
			{ SystemLanguage.Faroese, 					"fo" },
			{ SystemLanguage.Finnish, 					"fi" },
			{ SystemLanguage.French, 					"fr" },
			{ SystemLanguage.German, 					"de" },
			{ SystemLanguage.Greek, 					"el" },
			{ SystemLanguage.Hebrew, 					"he" },
			{ SystemLanguage.Hungarian, 				"hu" },
			{ SystemLanguage.Icelandic, 				"is" },
			{ SystemLanguage.Indonesian, 				"id" },
			{ SystemLanguage.Italian, 					"it" },
			{ SystemLanguage.Japanese, 					"ja" },
			{ SystemLanguage.Korean, 					"ko" },
			{ SystemLanguage.Latvian, 					"lv" },
			{ SystemLanguage.Lithuanian, 				"lt" },
			{ SystemLanguage.Norwegian, 				"no" },
			{ SystemLanguage.Polish, 					"pl" },
			{ SystemLanguage.Portuguese, 				"pt" },
			{ SystemLanguage.Romanian, 					"ro" },
			{ SystemLanguage.Russian, 					"ru" },
			{ SystemLanguage.SerboCroatian, 			"sr" },
			{ SystemLanguage.Slovak, 					"sk" },
			{ SystemLanguage.Slovenian, 				"sl" },
			{ SystemLanguage.Spanish, 					"es" },
			{ SystemLanguage.Swedish, 					"sv" },
			{ SystemLanguage.Thai, 						"th" },
			{ SystemLanguage.Turkish, 					"tr" },
			{ SystemLanguage.Ukrainian, 				"uk" },
			{ SystemLanguage.Unknown, 					"en" } // map Unknown to English as default language
		};

		public static string GetCurrentIsoCode() {
			return GetIsoCodeFor(Application.systemLanguage);
		}

		public static string GetDefaultIsoCode() {
			return map[SystemLanguage.Unknown];
		}

		/// <summary>
		/// TryGetValue avoids an exception for unlisted languages such as
		/// SystemLanguage.Vietnamese. Those fall back through the Unknown entry, so editing that
		/// one value changes both the default and every unmapped language.
		/// </summary>
		public static string GetIsoCodeFor(SystemLanguage language) {
			string isoCode;
			if (map.TryGetValue(language, out isoCode)) {
				return isoCode;
			}
			return GetDefaultIsoCode();
		}
	}
}
