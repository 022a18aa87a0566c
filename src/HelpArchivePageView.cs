/*
 * Shows one help page's title and points in a scroll list built from pooled text views. When the
 * view is visible, a page change runs a hide and show animation in a coroutine. During that
 * animation isBusy makes SetArchivePage refuse new pages and return false.
 */
using UnityEngine;
using NowhereProphet.AssetPrototypes;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using NowhereProphet.Convoy.Views;
using System.Collections;
using Nortevik.Localization;

namespace NowhereProphet.Help
{
	public class HelpArchivePageView : MonoBehaviour
	{
		[SerializeField]
		private ScrollRect scrollRect = null;

		[SerializeField]
		private PaginatedViewAnimator pageAnim = null;

		[SerializeField]
		private TextMeshProUGUI title = null;

		[SerializeField]
		private LayoutGroup layoutGroup = null;
		[SerializeField]
		private HelpArchiveTextView textPrefab = null;

		private List<HelpArchiveTextView> pool = new List<HelpArchiveTextView>();
		private bool isBusy = false;
		private bool hasPage = false;

		public void Init()
		{
			gameObject.SetActive(false);
			pageAnim.Init();
		}
		/// <summary>
		/// Disabling stops coroutines, including when ShowPage hides this object for a null page
		/// mid-transition, so isBusy must be cleared here or it would stay true.
		/// </summary>
		private void OnDisable()
		{
			isBusy = false;
		}

		public bool SetArchivePage(HelpArchivePage page, bool instant = false)
		{
			if (isBusy)
			{
				// Ignore new input
				return false;
			}

			// Unity cannot start a coroutine on an inactive object, so a hidden view switches
			// pages without animation.
			if (instant || !gameObject.activeInHierarchy)
			{
				ShowPage(page);
			}
			else
			{
				StopAllCoroutines();
				gameObject.SetActive(true);
				StartCoroutine(DoPageTransition(page));
			}

			return true;
		}

		private IEnumerator DoPageTransition(HelpArchivePage page)
		{
			isBusy = true;

			// The hide animation plays only when a page is already on screen.
			if (hasPage)
			{
				SoundManager.PlaySfx("UIPageChange");
				pageAnim.StartHideAnim(PaginatedViewAnimator.Direction.Down);
				yield return new WaitForSecondsRealtime(0.3f);
			}

			ShowPage(page);

			if (page != null)
			{
				pageAnim.StartShowAnim(PaginatedViewAnimator.Direction.Down);
				yield return new WaitForSecondsRealtime(0.3f);
			}

			isBusy = false;
		}

		private void ShowPage(HelpArchivePage page)
		{
			int count = pool.Count;
			if (page != null)
			{
				// The pool grows to the point count and extra views are hidden; e.g. 4 pooled
				// views and 2 points hide views 2 and 3, and a null page hides them all.
				count = Mathf.Max(count, page.points.Length);
			}

			title.text = Localizer.Get(page != null ? page.title : null);

			for (int i = 0; i < count; i++)
			{
				if (i >= pool.Count)
				{
					pool.Add(GetNewTextView());
				}

				if (page == null || i >= page.points.Length)
				{
					pool[i].SetText(null);
				}
				else
				{
					pool[i].SetText(page.points[i]);
				}
			}

			// Scroll back to the top for the new page.
			scrollRect.normalizedPosition = new Vector2(0.5f, 1);

			gameObject.SetActive(page != null);
			hasPage = page != null;
		}

		private HelpArchiveTextView GetNewTextView()
		{
			HelpArchiveTextView textView = Instantiate(textPrefab);
			textView.transform.SetParent(layoutGroup.transform);

			textView.transform.localScale = Vector3.one;
			textView.transform.localPosition = Vector3.zero;

			return textView;
		}
	}
}
