/*
 * Asset for a loadout perk: display text and an image, plus a named value that ApplyPerk hands to
 * the convoy through ChangePerkValue.
 */
using UnityEngine;
using Nortevik.Localization;

namespace NowhereProphet.AssetPrototypes
{
	public class LoadoutPerk : ScriptableObject
	{
		[LocalizerKey(1)]
		public string displayName;
		[LocalizerKey(3)]
		public string description;
		public Sprite perkImage;

		[Header("Effect")]
		public string perkName;
		public int perkValue;

		public void ApplyPerk(ConvoyHolder convoy)
		{
			convoy.ChangePerkValue(perkName, perkValue);
		}
	}
}
