/*
 * Fills one entry of a help page: an optional image with its width capped at 300, an optional
 * localized header, and the localized description. The description's top margin depends on whether
 * the header is shown, and a null point hides the entry and clears its content.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using NowhereProphet.AssetPrototypes;
using Nortevik.Localization;

namespace NowhereProphet.Help
{
	public class HelpArchiveTextView : MonoBehaviour
	{
		/// <summary>
		/// Text margins are left, top, right, bottom; the 300 right margin equals the image width
		/// cap, and the larger top margin is used when a header is shown.
		/// </summary>
		private static Vector4 marginWithTitle = new Vector4(0, 90, 300, 0);
		private static Vector4 marginNoTitle = new Vector4(0, 20, 300, 0);

		[SerializeField]
		private TextMeshProUGUI header = null;
		[SerializeField]
		private TextMeshProUGUI text = null;
		[SerializeField]
		private Image img = null;

		public void FixHeader()
		{
			// Ensure full width
			header.rectTransform.offsetMax = new Vector2(0, header.rectTransform.offsetMax.y);
			header.rectTransform.offsetMin = new Vector2(0, header.rectTransform.offsetMin.y);

			// Fix height (or the final margin will be off)
			header.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 30);
		}

		public void SetText(HelpArchivePage.Point point)
		{
			if (point == null)
			{
				// Nothing to show
				gameObject.SetActive(false);

				img.sprite = null;
				header.text = null;
				text.text = null;
			}
			else
			{
				gameObject.SetActive(true);
				img.sprite = point.image;
				img.color = point.imageColor;
				img.gameObject.SetActive(point.image != null);
				if (point.image != null)
				{
					// E.g. a 512-wide sprite is sized to 300, while a 120-wide one stays 120.
					img.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Clamp(point.image.rect.width, 0, 300));
				}

				if (point.title.Length > 0)
				{
					header.gameObject.SetActive(true);
					header.text = Localizer.Get(point.title);
					FixHeader();
				}
				else
				{
					header.gameObject.SetActive(false);
					header.text = null;
				}

				text.enableWordWrapping = true;
				text.text = Localizer.Get(point.description);
				// Reads the header state set just above, so this must come after the title branch.
				text.margin = GetMargin(header.gameObject.activeSelf);
			}
		}

		private Vector4 GetMargin(bool hasTitle)
		{
			return hasTitle ? marginWithTitle : marginNoTitle;
		}
	}
}
