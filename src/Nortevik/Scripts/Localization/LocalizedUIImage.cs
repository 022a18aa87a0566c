/*
 * Picks a UI Image sprite by language. On Start and on each UpdateElement, it sets overrideSprite
 * to the sprite whose isoCode exactly matches Localizer.currentIsoCode. When no entry matches it
 * sets null, so the Image shows its normal sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Nortevik.Localization {
	public class LocalizedUIImage : LocalizedElement<Image> {

		[System.Serializable]
		public class LocalizedSprite {
			public string isoCode;
			public Sprite sprite;
		}

		[SerializeField]
		private Image img;

		[SerializeField]
		private LocalizedSprite[] sprites;

		public override void UpdateElement() {
			img.overrideSprite = GetSpriteForIsoCode(Localizer.currentIsoCode);
		}

		private Sprite GetSpriteForIsoCode(string code) {
			for (int i = 0; i < sprites.Length; i++) {
				if (sprites[i].isoCode == code) {
					return sprites[i].sprite;
				}
			}
			return null;
		}
	}

}
