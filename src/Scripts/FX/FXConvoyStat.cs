/*
 * Shows a convoy stat change as a signed number plus an icon picked from sprites by the stat's
 * enum value.
 */
using NowhereProphet.Convoy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.FX
{
	/**
	* Usage: Put on gameObjects for convoy Stat change icons
	*/
	public class FXConvoyStat : MonoBehaviour
	{
		[SerializeField]
		private Image icon;
		[SerializeField]
		private TextMeshProUGUI number;
		[SerializeField]
		private Sprite[] sprites;

		public void SetVisuals(ConvoyStatChange statChange)
		{
			SetVisuals(statChange.stat, statChange.change);
		}

		public void SetVisuals(ConvoyStat stat, int value)
		{
			if (value > 0)
			{
				number.text = "+" + value;
			}
			else
			{
				number.text = value + "";
			}
			icon.sprite = GetSpriteForStat(stat);
			icon.gameObject.SetActive(icon.sprite != null);
		}

		private Sprite GetSpriteForStat(ConvoyStat stat)
		{
			// The enum's integer value is the array index, so sprites must follow the enum order;
			// an index outside the array gives null and the icon is hidden.
			int index = (int)stat;

			if (index >= 0 && index < sprites.Length)
			{
				return sprites[index];
			}
			return null;
		}
	}
}
