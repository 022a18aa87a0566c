using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views
{
	/// <summary>
	/// Draws a centered row of one marker per page and highlights the current page.
	/// </summary>
	public class PaginatedPageCount : MonoBehaviour
	{
		private readonly Color colorActive = new Color(1.0f, 1.0f, 1.0f, 0.75f);
		private readonly Color colorInactive = new Color(1.0f, 1.0f, 1.0f, 0.15f);
		private readonly Vector2 blockSize = new Vector2(60.0f, 6.0f);
		private readonly float blockOffset = 64.0f;

		private List<Graphic> blocks = new List<Graphic>();

		public void ShowPage(int currentPage, int numPages)
		{
			// Hide the markers when there are less than 2 pages
			// (no need to show page markers when there are not enough)
			if (numPages <= 1)
			{
				gameObject.SetActive(false);
				return;
			}

			// Resize the marker canvas on-demand if we have to show more markers that we can fit,
			// otherwise restore the original size
			float markerWidth = numPages * blockOffset;
			RectTransform selfRT = transform as RectTransform;
			// Squeezes the row when it is too wide. For example, 10 pages need 640 units, so in a
			// 320-wide rect the x scale becomes 0.5.
			if (markerWidth >= selfRT.rect.width)
			{
				transform.localScale = new Vector3(selfRT.rect.width / markerWidth, 1.0f, 1.0f);
			}
			else
			{
				transform.localScale = Vector3.one;
			}

			// The marker pool only grows, and markers beyond numPages are hidden.
			if (numPages > blocks.Count)
			{
				AddMarkers(numPages - blocks.Count);
			}

			// Centers the row. With 3 pages, the markers sit at -64, 0 and 64.
			float offset = -(numPages - 1) * 0.5f * blockOffset;
			for (int i = 0; i < blocks.Count; i++)
			{
				if (i >= numPages)
				{
					blocks[i].gameObject.SetActive(false);
				}
				else
				{
					blocks[i].gameObject.SetActive(true);
					blocks[i].rectTransform.anchoredPosition = new Vector2(offset, 0);
					blocks[i].color = i == currentPage ? colorActive : colorInactive;

					offset += blockOffset;
				}
			}

			gameObject.SetActive(true);
		}

		/// <summary>
		/// Creates the block objects that we need to present the number of pages
		/// </summary>
		private void AddMarkers(int numMarkers)
		{
			for (int i = 0; i < numMarkers; i++)
			{
				var go = new GameObject("pageMarker_" + blocks.Count);
				var image = go.AddComponent<Image>();
				image.rectTransform.SetParent(transform);
				image.rectTransform.localScale = Vector3.one;
				image.rectTransform.sizeDelta = blockSize;
				image.raycastTarget = false;
				blocks.Add(image);
			}
		}
	}
}
