/*
 * Fills in the name, level, description and image of an Equipment item on a panel, and also shows
 * and hides that panel. Each part is skipped when its serialized reference is unassigned, so
 * prefabs can leave out any of them. A null item shows the "Empty" name, clears the level, and
 * hides the description and image.
 */
using Nortevik.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views {
	public class EquipmentDetailsBase : MonoBehaviour {
		[SerializeField] private TextMeshProUGUI cargoName;
		[SerializeField] private TextMeshProUGUI flavorText;
		[SerializeField] private TextMeshProUGUI levelText;
		[SerializeField] private Image cargoImage;

		public void Show () {
			gameObject.SetActive (true);
		}

		public void Hide () {
			gameObject.SetActive (false);
		}

		/// <summary>
		/// This is virtual so that derived panels can add their own fields on top of the four
		/// shared ones.
		/// </summary>
		public virtual void SetEquipment (Equipment item) {
			ShowName (item);
			ShowLevel (item);
			ShowFlavorText (item);
			ShowImage (item);
		}

		private void ShowName (Equipment item) {
			if (cargoName == null) return;
			if (item == null) {
				cargoName.text = "Empty";
			} else {
				cargoName.text = Localizer.Get (item.GetName(), true);
			}
		}

		private void ShowLevel (Equipment item) {
			if (levelText == null) return;
			if (item == null) {
				levelText.text = null;
			} else {
				levelText.text = item.GetLevelText();
			}
		}

		private void ShowFlavorText (Equipment item) {
			if (flavorText == null) return;
			if (item == null) {
				flavorText.gameObject.SetActive (false);
			} else {
				flavorText.gameObject.SetActive (true);
				flavorText.text = Localizer.Get (item.GetDescription(), true);
			}
		}

		private void ShowImage (Equipment item) {
			if (cargoImage == null) return;
			if (item == null) {
				cargoImage.gameObject.SetActive (false);
				// The sprite and tint are cleared as well as hidden, so a stale image or hue does
				// not reappear when the next item is set.
				cargoImage.sprite = null;
				cargoImage.color = Color.white;
			} else {
				cargoImage.gameObject.SetActive (true);
				cargoImage.sprite = item.GetImage();
				cargoImage.color = item.GetHueColor();
			}
		}
	}
}
