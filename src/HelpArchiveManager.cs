/*
 * Lists help pages as a pool of buttons and passes button presses on to the page view, remembering
 * which page is open. Each button reports its index through onButtonHit. HandleOnButtonHit then
 * asks the view to show that page, and the stored index changes only when the view accepts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Help
{
	public class HelpArchiveManager : MonoBehaviour
	{
		[SerializeField]
		private HelpArchivePageView pageView = null;

		[SerializeField]
		private LayoutGroup layoutGroup = null;
		public HelpArchivePageButton btnPrefab = null;
		private List<HelpArchivePageButton> pool = new List<HelpArchivePageButton>();
		private int currentPage = 0;

		[Header("Content")]
		public HelpArchivePage[] pages = null;

		public void Init(int initialPage = -1)
		{
			// Reset first, so an initial page equal to the old index is not skipped as a repeat.
			currentPage = -1;
			ShowArchiveButtons(pages);
			pageView.Init();

			if (initialPage >= 0)
			{
				HandleOnButtonHit(initialPage);
			}
		}

		public void DoReset()
		{
			currentPage = -1;
			pageView.SetArchivePage(null, true);
		}

		public int GetCurrentPage()
		{
			return currentPage;
		}

		private void ShowArchiveButtons(HelpArchivePage[] pages)
		{
			// Loops to the larger of pool size and page count, creating buttons as needed and
			// hiding surplus ones; e.g. 5 pooled buttons and 3 pages hides buttons 3 and 4.
			for (int i = 0; i < Mathf.Max(pool.Count, pages.Length); i++)
			{
				if (i >= pool.Count)
				{
					pool.Add(GetNewTextView());
				}
				pool[i].btnIndex = i;

				if (i >= pages.Length)
				{
					pool[i].SetText(null);
				}
				else
				{
					pool[i].SetText(pages[i]);
				}
			}
		}

		private HelpArchivePageButton GetNewTextView()
		{
			HelpArchivePageButton button = Object.Instantiate(btnPrefab, layoutGroup.transform);
			button.transform.localScale = Vector3.one;

			// Subscribed once, when the button is created; reused buttons keep that single
			// subscription.
			button.onButtonHit += HandleOnButtonHit;

			return button;
		}

		private void HandleOnButtonHit(int btnIndex)
		{
			if (currentPage == btnIndex)
			{
				// Don't switch to the same page again
				return;
			}

			bool success;

			// An index outside pages asks the view for no page, which hides it.
			if (btnIndex >= 0 && btnIndex < pages.Length)
			{
				success = pageView.SetArchivePage(pages[btnIndex]);
			}
			else
			{
				success = pageView.SetArchivePage(null);
			}

			if (success)
			{
				currentPage = btnIndex;
			}
		}
	}
}
