/*
 * Rebuilds the TextMesh Pro fallback font lists of a text font and a headline font for one
 * language code. For each base font it loads the asset, clears its fallbacks and adds assets from
 * the language's folder named prefix_iso_0, prefix_iso_1 and so on. Localizer calls this on every
 * map initialization.
 */
using UnityEngine;
using TMPro;

//
// Handles the setting of different font, e.g. to display Korean correctly.
//

public static class LocalizedFrontManager {

	//ISO codes: https://www.andiamo.co.uk/resources/iso-language-codes/

	public static void SetFallbackFonts(string isoCode) {
		SetFallBackFontsFor("Ubuntu-L SDF", "text", isoCode);
		SetFallBackFontsFor("AgencyFB-Bold SDF", "headline", isoCode);
	}

	private static void SetFallBackFontsFor(string baseFontName, string fallbackFontPrefix, string isoCode) {
		baseFontName = "Fonts & Materials/" + baseFontName;
		fallbackFontPrefix = "Fonts & Materials/" + isoCode + "/" + fallbackFontPrefix + "_" + isoCode + "_";

		TMP_FontAsset baseFont = Resources.Load<TMP_FontAsset>(baseFontName);
		if (baseFont != null) {
			baseFont.fallbackFontAssetTable.Clear();
			int index = 0;
			TMP_FontAsset fallbackFont;
			// The indexes must run on from 0 without a gap. With "ko", if text_ko_0 and text_ko_1
			// load but text_ko_2 does not, only two fallbacks are added and text_ko_3 is never
			// tried.
			while ((fallbackFont = Resources.Load<TMP_FontAsset>(fallbackFontPrefix + index)) != null) {
				baseFont.fallbackFontAssetTable.Add(fallbackFont);
				index++;
			}
		} else {
			Debug.LogWarning("[LocalizedFontmanager] Could not load baseFont " + baseFontName);
		}
	}
}
