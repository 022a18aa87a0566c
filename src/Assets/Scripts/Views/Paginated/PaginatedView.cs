using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views
{
	/// <summary>
	/// Shows one page of filtered and sorted elements in a grid of pooled U views. Views are built
	/// on demand, reused, and never destroyed here.
	/// </summary>
	public abstract class PaginatedView<T, U> : UIBehaviour, IInputResponder where U : MonoBehaviour
	{
		#region Content
		protected T[] allElements;
		protected List<T> filteredElements = new List<T>();
		[SerializeField]
		protected List<U> elementViews = new List<U>(12);
		#endregion

		#region Static view components
		[Header("View Holder")]
		[SerializeField]
		private Transform viewHolder;
		[SerializeField]
		private PaginatedViewAnimator viewHolderAnim;
		[SerializeField]
		protected U elementPrefab;
		#endregion

		#region Optional view elements
		[Header("Optional Elements")]
		[SerializeField]
		private Button btnNextPage;
		[SerializeField]
		private Button btnPrevPage;
		[SerializeField]
		private TextMeshProUGUI pageCount;
		[SerializeField]
		private PaginatedPageCount pageCounter;
		[SerializeField]
		private GameObject noElementIndicator;
		#endregion

		#region Paging
		private int currentPage;
		private int numViewsPerPage;
		private int numPages;
		protected bool isBusy;
		[SerializeField]
		private bool fixedCardCount;
		#endregion

		#region Card Placement
		private const float minSpacingX = 30.0f;
		private const float minSpacingY = 20.0f;
		private const float cardHolderMargin = 15.0f;
		private float spaceBetweenCardsX;
		private float spaceBetweenCardsY;
		[SerializeField]
		private int numCardsX;
		[SerializeField]
		private int numCardsY;
		#endregion

		#region Filtering and Sorting
		protected CardFilter currentFilter;
		protected CardSortType currentSortType;
		#endregion

		#region Animation
		private Coroutine positionAnim;
		#endregion

		#region Abstract interface

		/// <summary>
		/// Called once for each mono behavior
		/// </summary>
		protected abstract void InitView(U view);

		/// <summary>
		/// Called before closing the view, useful for clearing events
		/// </summary>
		protected abstract void DeInitView(U view);

		/// <summary>
		/// Return true if the element that we're setting should be included in the selection and paging.
		/// Filter members are automatically available in currentFilter.
		/// </summary>
		protected abstract bool IsElementInFilter(T element);

		/// <summary>
		/// Define sorting details of your element type here.
		/// Sorting property is set automatically on currentSortType,
		/// you don't have to specify that again.
		/// </summary>
		protected abstract int CompareElements(T a, T b);

		/// <summary>
		/// Used when paging, checking if a View is under the control of a specific object.
		/// Always return false, if the view is reset to not control anything.
		/// 
		/// Used for figuring out which View already contains a Follower/Card/etc when
		/// doing a position swap animation.
		/// </summary>
		protected abstract bool IsViewSetToElement(U view, T element);

		/// <summary>
		/// Sets content in a View.
		/// </summary>
		protected abstract void SetElementView(U view, T element);

		/// <summary>
		/// Clear what we set into SetElementView
		/// </summary>
		protected abstract void ClearElementView(U view);
		#endregion

		#region Init and Deinit
		/// <summary>
		/// InitFilter runs before the grid is measured, and the grid is measured before UpdateView,
		/// because the page math needs numViewsPerPage. Every call adds the button listeners again.
		/// </summary>
		public void Init()
		{
			if (viewHolderAnim == null)
			{
				Debug.LogWarning("Paginated View on " + gameObject.name + " has no Animator!");
			}
			else
			{
				viewHolderAnim.Init();
			}

			if (pageCounter == null)
			{
				Debug.LogError(gameObject.name + " has no pageCounter");
			}

			InitFilter();
			UpdateGridDimensions();
			UpdateView();

			if (btnNextPage != null)
			{
				btnNextPage.onClick.AddListener(HandleOnNextPage);
			}

			if (btnPrevPage != null)
			{
				btnPrevPage.onClick.AddListener(HandleOnPrevPage);
			}
		}

		public bool IsBusy()
		{
			return this.isBusy;
		}

		/// <summary>
		/// Deregistering stops a hidden view from paging on button events.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();

			InputHelper.DeRegisterResponder(this);

			// We need to always be interactive, otherwise sub view
			// transitions can leave us in a weird state
			isBusy = false;
		}

		/// <summary>
		/// Filtering also recomputes numPages and clamps currentPage. This method does not refresh
		/// the view; callers must call UpdateView.
		/// </summary>
		protected void SetAllElements(T[] elements)
		{
			allElements = elements;
			FilterElements();
			SortElements();
		}

		protected void ResetCurrentPage()
		{
			currentPage = 0;
		}
		protected void RecalculateCurrentPage()
		{
			currentPage = Mathf.Clamp(currentPage, 0, numPages - 1);
		}

		public virtual void DeInit()
		{
			for (int i = 0; i < elementViews.Count; i++)
			{
				DeInitView(elementViews[i]);
			}
		}

		protected virtual void InitFilter()
		{
			currentFilter.showKnownCards = true;
			currentFilter.showUnknownCards = false;
			currentFilter.showLeaderCards = true;
			currentFilter.showConvoyCards = true;
			currentFilter.costFilter = new bool[] { true, true, true, true, true, true, true, true, true };
		}
		#endregion

		#region Grid Layout
		protected override void OnEnable()
		{
			base.OnEnable();

			UpdateGridDimensions();
			UpdateView();

			// Registered on every enable, and paired with the deregistration in OnDisable.
			InputHelper.RegisterResponder(this, default(InputHelper.Button));
		}

		// This is called whenever something changes the size of the component,
		// should also be called whenever starting (after awake?)
		protected override void OnRectTransformDimensionsChange()
		{
			base.OnRectTransformDimensionsChange();

			// Only our update while acrive to skip all the times
			// we get called before we're enabled
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			UpdateGridDimensions();
			UpdateView();
		}

		/// <summary>
		/// Worked example: with card width 200 and holder width 1000, sizeX is 970 and numCardsX is
		/// floor(970/230) = 4. The spacing would be 970/3 ≈ 323, which is capped to 230.
		/// </summary>
		private void UpdateGridDimensions()
		{
			float cardWidth = ((RectTransform)elementPrefab.transform).rect.width;
			float cardHeight = ((RectTransform)elementPrefab.transform).rect.height;
			float sizeX = ((RectTransform)viewHolder.transform).rect.width - minSpacingX;
			float sizeY = ((RectTransform)viewHolder.transform).rect.height - minSpacingX;

			// This considers the cardHolder anchored to left/top
			// This accounts for the margin we use on the right and bottom
			if (!fixedCardCount)
			{
				numCardsX = Mathf.Max(1, Mathf.FloorToInt(sizeX / (cardWidth + minSpacingX)));
				numCardsY = Mathf.Max(1, Mathf.FloorToInt(sizeY / (cardHeight + minSpacingY)));
			}
			// A single column gets spacing 0 so the card sits at the center. Otherwise cards
			// spread across the width, but never further apart than one card plus the minimum gap.
			spaceBetweenCardsX = (numCardsX == 1) ? 0 : sizeX / (numCardsX - 1);
			spaceBetweenCardsX = Mathf.Min(spaceBetweenCardsX, cardWidth + minSpacingX);

			spaceBetweenCardsY = (numCardsY == 1) ? 0 : sizeY / (numCardsY - 1);
			spaceBetweenCardsY = Mathf.Min(spaceBetweenCardsY, cardHeight + minSpacingY);
			SetNumViewsPerPage(numCardsX * numCardsY);
		}

		/// <summary>
		/// A new page size re-clamps currentPage through UpdatePageCounts.
		/// </summary>
		private void SetNumViewsPerPage(int num)
		{
			if (numViewsPerPage == num)
			{
				return;
			}

			numViewsPerPage = num;
			UpdatePageCounts();
		}
		#endregion

		#region Filtering / Paging / Grid
		public void ApplyFilter()
		{
			FilterElements();
			SortElements();
			UpdateView();
		}

		private void FilterElements()
		{
			filteredElements.Clear();

			if (allElements == null)
			{
				// Not set yet, this is okay
				return;
			}

			for (int i = 0; i < allElements.Length; i++)
			{
				if (IsElementInFilter(allElements[i]))
				{
					filteredElements.Add(allElements[i]);
				}
			}
			UpdatePageCounts();
		}

		private void UpdatePageCounts()
		{
			// For example, 25 elements at 12 per page gives 3 pages. 0 elements gives 0 pages with
			// currentPage reset to 0.
			numPages = Mathf.CeilToInt((float)filteredElements.Count / (float)numViewsPerPage);
			if (numPages == 0)
			{
				currentPage = 0;
			}
			else if (currentPage >= numPages)
			{
				currentPage = (numPages - 1);
			}
			else if (currentPage < 0)
			{
				currentPage = 0;
			}
		}

		public CardSortType GetSortType()
		{
			return currentSortType;
		}

		public void SetSortType(CardSortType newType)
		{
			if (currentSortType == newType)
			{
				return;
			}

			currentSortType = newType;
			if (filteredElements.Count > 0)
			{
				SortElements();
				// With no filtered elements, only the sort type is stored. Otherwise the view
				// refreshes midway through the transition.
				StartPageTransition(PaginatedViewAnimator.Direction.Down, PaginatedViewAnimator.Direction.Down);
			}
		}

		private void SortElements()
		{
			filteredElements.Sort((T a, T b) =>
			{
				return CompareElements(a, b);
			});
		}

		/// <summary>
		/// Does nothing while inactive. OnEnable calls this again, so changes made while hidden
		/// appear on enable.
		/// </summary>
		public virtual void UpdateView()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			UpdatePageCountView();
			UpdateElementViews(currentPage * numViewsPerPage);
			UpdateElementPositions();
		}

		private void UpdatePageCountView()
		{
			if (pageCount != null)
			{
				pageCount.gameObject.SetActive(numPages > 1);
				pageCount.text = LocaStrings.GetPageCount(currentPage + 1, numPages);
			}

			if (pageCounter != null)
			{
				pageCounter.ShowPage(currentPage, numPages);
			}

			if (btnNextPage != null)
			{
				btnNextPage.gameObject.SetActive(numPages > 1);
			}

			if (btnPrevPage != null)
			{
				btnPrevPage.gameObject.SetActive(numPages > 1);
			}
		}


		private void UpdateElementViews(int startIndex)
		{
			if (noElementIndicator != null)
			{
				noElementIndicator.gameObject.SetActive(filteredElements.Count == 0);
			}

			// Loops over the larger of the pool size and the page size. This grows the pool to
			// fill a page and hides pooled views left over from a larger grid. Null elements leave
			// their slot hidden.
			for (int i = Mathf.Max(elementViews.Count, numViewsPerPage), viewIndex = 0; viewIndex < i; viewIndex++)
			{
				if (viewIndex >= elementViews.Count)
				{
					elementViews.Add(BuildView());
				}

				if (viewIndex < numViewsPerPage
					&& filteredElements.Count > 0
					&& startIndex + viewIndex < filteredElements.Count
					&& filteredElements[startIndex + viewIndex] != null)
				{
					elementViews[viewIndex].gameObject.SetActive(true);
					SetElementView(elementViews[viewIndex], filteredElements[startIndex + viewIndex]);
				}
				else
				{
					elementViews[viewIndex].gameObject.SetActive(false);
					ClearElementView(elementViews[viewIndex]);
				}
			}
		}

		/// <summary>
		/// Anchors are centered because GetPositionForViewCoords returns offsets from the holder's
		/// center.
		/// </summary>
		private U BuildView()
		{
			U newView = Instantiate(elementPrefab, viewHolder);
			newView.transform.localScale = Vector3.one;
			RectTransform newViewRT = newView.transform as RectTransform;
			newViewRT.anchorMin = new Vector2(0.5f, 0.5f);
			newViewRT.anchorMax = newViewRT.anchorMin;
			InitView(newView);
			return newView;
		}

		private void UpdateElementPositions()
		{
			if (positionAnim != null)
			{
				StopCoroutine(positionAnim);
				positionAnim = null;
			}

			int viewX = 0;
			int viewY = 0;
			for (int i = 0; i < elementViews.Count; i++)
			{
				viewX = i % numCardsX;
				viewY = Mathf.FloorToInt(i / numCardsX);

				elementViews[i].transform.GetComponent<RectTransform>().anchoredPosition3D = GetPositionForViewCoords(viewX, viewY);
			}
		}

		private Vector2 GetPositionForViewIndex(int i)
		{
			int x, y;
			x = i % numCardsX;
			y = Mathf.FloorToInt(i / numCardsX);

			return GetPositionForViewCoords(x, y);
		}

		/// <summary>
		/// With 4 columns at spacing 230, column 0 is at -345 and column 3 at 345. Rows move down
		/// as y grows, because UI y points up.
		/// </summary>
		private Vector2 GetPositionForViewCoords(int x, int y)
		{
			return new Vector2(
				((numCardsX - 1) * -0.5f + x) * spaceBetweenCardsX,
				((numCardsY - 1) * 0.5f - y) * spaceBetweenCardsY);
		}

		/// <summary>
		/// Unlike a page transition, this keeps views that already show an element and slides them
		/// into their new slots.
		/// </summary>
		public void UpdateCurrentPageWithAnim()
		{
			FilterElements();
			SortElements();
			UpdateElementViewsWithMove(currentPage * numViewsPerPage);
			UpdatePageCountView();
		}

		private void UpdateElementViewsWithMove(int startIndex)
		{
			if (noElementIndicator != null)
			{
				noElementIndicator.gameObject.SetActive(filteredElements.Count == 0);
			}

			// We move all element views in a certain order:

			// 1) Set elements to views that are already visible and showing an element in our page
			// 	  this is where we need the IsViewSetToElement() function.
			// 2) Use hidden elements to schow elements hidden in the pool, up to the maximum amount of cards we can show on the page.
			// 3) Use hidden elements on the empty spaces.

			// For creating a move animation, that should mean shuffling the rest of the available views should be minimal.

			bool[] viewDoAnim = new bool[numViewsPerPage];
			// viewDoAnim is indexed by page slot, while v_used, viewTargetPos and viewMoveDoAnim
			// are indexed by view.
			bool[] v_used = new bool[numViewsPerPage];
			bool[] viewMoveDoAnim = new bool[numViewsPerPage];
			Vector2[] viewTargetPos = new Vector2[numViewsPerPage];
			int freeViewIndex;

			// Find and reposition views that already show an element we want to keep showing
			for (int i = 0; i < numViewsPerPage; i++)
			{
				freeViewIndex = FindViewIndexForElement(startIndex + i);
				// Only visible views get animated. A hidden view that still matches is placed by
				// the next loop without animation.
				if (freeViewIndex < 0 || !elementViews[freeViewIndex].gameObject.activeSelf)
				{
					// This view is already hidden, save it for future use
					continue;
				}

				viewDoAnim[i] = true;
				v_used[freeViewIndex] = true;
				viewTargetPos[freeViewIndex] = GetPositionForViewIndex(i);
				viewMoveDoAnim[freeViewIndex] = true;
			}

			// Find unused views that have an element outside the page, and reposition those
			for (int i = 0; i < numViewsPerPage; i++)
			{
				if (viewDoAnim[i])
				{
					continue;
				}

				freeViewIndex = FindViewIndexForElement(startIndex + i);
				if (freeViewIndex < 0)
				{
					// We'll handle this case later, for now we can stop trying to find views
					continue;
				}

				viewDoAnim[i] = true;
				v_used[freeViewIndex] = true;
				// Placed immediately; only views from the first loop slide.
				elementViews[freeViewIndex].transform.GetComponent<RectTransform>().anchoredPosition3D = GetPositionForViewIndex(i);
				elementViews[freeViewIndex].gameObject.SetActive(true);
			}

			// Redo what we tried in the loop above, but for each unused element, instead of each unused view,
			// because now we need to wrap around the element index.
			// We also get rid of the search for view index, which only works for unused views.
			for (int j = 0; j < numViewsPerPage; j++)
			{
				if (viewDoAnim[j])
				{
					continue;
				}

				freeViewIndex = -1;
				for (int k = 0; k < numViewsPerPage; k++)
				{
					if (!v_used[k])
					{
						freeViewIndex = k;
						break;
					}
				}

				if (freeViewIndex < 0)
				{
					Debug.Log("Can't find a free view for " + filteredElements[startIndex + j]);
					continue;
				}

				v_used[freeViewIndex] = true;

				// Slots past the last element hide and clear the view they took.
				if (startIndex + j < filteredElements.Count)
				{
					viewDoAnim[j] = true;
					elementViews[freeViewIndex].transform.GetComponent<RectTransform>().anchoredPosition3D = GetPositionForViewIndex(j);
					SetElementView(elementViews[freeViewIndex], filteredElements[startIndex + j]);
					elementViews[freeViewIndex].gameObject.SetActive(true);
				}
				else
				{
					elementViews[freeViewIndex].gameObject.SetActive(false);
					ClearElementView(elementViews[freeViewIndex]);
				}
			}

			// Repositioning of views is here, so all views have be found that we need to animate
			// for this order to work.
			if (positionAnim != null)
			{
				StopCoroutine(positionAnim);
			}
			// Started after all placement, so DoPositionAnim reads the current positions as start
			// points.
			positionAnim = StartCoroutine(DoPositionAnim(viewMoveDoAnim, viewTargetPos));
		}

		private int FindViewIndexForElement(int index)
		{
			if (index >= filteredElements.Count)
			{
				return -1;
			}

			for (int i = Mathf.Max(elementViews.Count, numViewsPerPage), j = 0; j < i; j++)
			{
				if (IsViewSetToElement(elementViews[j], filteredElements[index]))
				{
					return j;
				}
			}

			return -1;
		}

		/// <summary>
		/// Runs for 0.25 seconds. x eases out and y eases in and out.
		/// </summary>
		private IEnumerator DoPositionAnim(bool[] viewDoAnim, Vector2[] viewTargetPos)
		{
			// Rules:
			// - If there is no target position for a view indexed via elementViews[], skip it
			// - If there is no  elementView entry at an index for a target position, skip the position

			// Whatever the lower number is should be the limiting factor
			int numIterations = Mathf.Min(new int[] {
				elementViews.Count,
				numViewsPerPage,
				viewDoAnim.Length,
				viewTargetPos.Length
			});

			float time = 0.0f;
			Vector2[] startPositions = new Vector2[numIterations];
			Easing easing = Easing.Get();
			const float duration = 0.25f;

			// First loop to calculate start positions and filter out unused views,
			// we're not doing it in the second loop because then positions can shift and mess things up
			// (for the simplest example, if first and second views are swapping positions, we'd
			// be targeting our own end position from the before state)
			for (int i = 0; i < numIterations; i++)
			{
				if (!viewDoAnim[i])
				{
					continue;
				}
				if (i >= elementViews.Count || !elementViews[i].gameObject.activeSelf)
				{
					continue;
				}
				startPositions[i] = elementViews[i].transform.GetComponent<RectTransform>().anchoredPosition;

				if (startPositions[i] == viewTargetPos[i])
				{
					// Disable views that target their original position early
					viewDoAnim[i] = false;
				}
			}

			// Second loop does the animation based on the preset values
			while (time < duration)
			{
				float lerp = time / duration;
				for (int i = 0; i < numIterations; i++)
				{
					if (!viewDoAnim[i])
					{
						continue;
					}
					if (i >= elementViews.Count || !elementViews[i].gameObject.activeSelf)
					{
						continue;
					}
					elementViews[i].transform.GetComponent<RectTransform>().anchoredPosition3D =
						new Vector3(
							easing.Ease(
								Easing.Type.OUT_QUAD,
								startPositions[i].x,
								viewTargetPos[i].x,
								lerp
							),
							easing.Ease(
								Easing.Type.INOUT_QUAD,
								startPositions[i].y,
								viewTargetPos[i].y,
								lerp
							),
							0.0f
						);
				}

				time += Time.deltaTime;
				yield return null;
			}

			// If we overexposed the loop, clean up
			for (int i = 0; i < numIterations; i++)
			{
				if (!viewDoAnim[i])
				{
					continue;
				}
				if (i >= elementViews.Count || !elementViews[i].gameObject.activeSelf)
				{
					continue;
				}
				elementViews[i].transform.GetComponent<RectTransform>().anchoredPosition3D = viewTargetPos[i];
			}

			positionAnim = null;
			yield break;
		}
		#endregion

		#region Paging
		private void HandleOnNextPage()
		{
			ChangePage(1);
		}

		private void HandleOnPrevPage()
		{
			ChangePage(-1);
		}

		/// <summary>
		/// Changes the page by the specified amount, looping around when the last page is reached.
		/// Call this on a swipe or arrow left/right button down.
		/// </summary>
		/// <returns><c>true</c>, if page was changed, <c>false</c> if input was ignored (busy during animation transition or an invalid number was specified).</returns>
		/// <param name="offset">Offset.</param>
		public virtual bool ChangePage(int offset)
		{
			// Input is ignored during a transition or when there is only one page. Paging wraps:
			// with 3 pages, page 2 plus 1 gives page 0, and page 0 minus 1 gives page 2. Any
			// overshoot past the end lands on page 0, not on a modulo result.
			if (isBusy || numPages <= 1)
			{
				return false;
			}

			currentPage += offset;
			if (currentPage >= numPages || numPages == 0)
			{
				currentPage = 0;
			}
			else if (currentPage < 0)
			{
				currentPage = numPages - 1;
			}

			// While inactive, only the index changes. OnEnable's UpdateView shows the new page.
			if (gameObject.activeInHierarchy)
			{
				if (offset > 0)
				{
					StartPageTransition(PaginatedViewAnimator.Direction.Left,
										PaginatedViewAnimator.Direction.Right);
				}
				else
				{
					StartPageTransition(PaginatedViewAnimator.Direction.Right,
										PaginatedViewAnimator.Direction.Left);
				}
			}

			return true;
		}

		private void StartPageTransition(PaginatedViewAnimator.Direction hideTransition, PaginatedViewAnimator.Direction showTransition)
		{
			if (viewHolderAnim == null)
			{
				// Not assigned animator, skip transition
				Debug.LogWarning("Paginated View on " + gameObject.name + " has no Animator!");
				return;
			}

			// This also stops a running position animation. Views left mid-slide are placed again
			// by UpdateView inside the transition.
			StopAllCoroutines();
			StartCoroutine(DoPageTransition(hideTransition, showTransition));
		}

		/// <summary>
		/// isBusy blocks paging for 0.6 seconds, and content is swapped while hidden. If the object
		/// is disabled midway, the coroutine stops and OnDisable clears isBusy.
		/// </summary>
		private IEnumerator DoPageTransition(PaginatedViewAnimator.Direction hideTransition, PaginatedViewAnimator.Direction showTransition)
		{
			isBusy = true;
			viewHolderAnim.StartHideAnim(hideTransition);
			yield return new WaitForSeconds(0.3f);
			UpdateView();
			viewHolderAnim.StartShowAnim(showTransition);
			yield return new WaitForSeconds(0.3f);
			isBusy = false;
		}
		#endregion

		public CardFilter GetFilter()
		{
			return currentFilter;
		}

		public void SetFilter(CardFilter filter, CardSortType? sortType = null)
		{
			// An unchanged filter returns early unless it is marked dirty, and in that case a new
			// sortType is not applied either.
			if (filter.Equals(currentFilter) && !filter.isFilterDirty)
			{
				return;
			}

			if (sortType != null)
			{
				currentSortType = (CardSortType)sortType;
			}

			currentFilter = filter;
			FilterElements();
			SortElements();

			// While inactive, elements are filtered but not shown until OnEnable.
			if (gameObject.activeInHierarchy)
			{
				StartPageTransition(PaginatedViewAnimator.Direction.Down,
									PaginatedViewAnimator.Direction.Down);
			}
		}

		/// <summary>
		/// Returns the live pool list, not a copy.
		/// </summary>
		public List<U> GetElementViews()
		{
			return elementViews;
		}

		/// <summary>
		/// If both flags are set, NextPage wins.
		/// </summary>
		public void ButtonEvent(InputHelper.Button buttons)
		{
			if (buttons.HasFlag(InputHelper.Button.NextPage))
			{
				HandleOnNextPage();
			}
			else if (buttons.HasFlag(InputHelper.Button.PrevPage))
			{
				HandleOnPrevPage();
			}
		}
	}
}
