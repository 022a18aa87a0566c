/*
 * Shows one side's grid: a GridLayoutGroup of slot views sized to the grid, plus a pool of
 * follower views placed over the slots. Follower views are reused when their data is null and
 * placed on their slot's world position. They are ordered among their siblings by row-major grid
 * position, so followers further down and right draw later. Views can ask to be repositioned
 * through doUpdatePosition, and a resize snaps every active follower back onto its slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {
	public class GridViewManager : UIBehaviour {

		public int side;
		public Grid data;

		[Header("Slots")]
		public GridLayoutGroup slotLayoutGroup;
		public SlotView slotPrefab;
		public List<SlotView> slotViews;

		[Header("Followers")]
		public RectTransform followerParent;
		public BoardFollowerView followerPrefab;
		public List<BoardFollowerView> followerViews;

		public void SetGrid(Grid grid) {
			// Assigning the same grid again, null included, does nothing.
			if (data == grid) {
				return;
			}

			data = grid;
			if (data == null) {
				gameObject.SetActive(false);
				for (int i = 0; i < followerViews.Count; i++) {
					followerViews[i].SetFollower(null);
				}
				return;
			}

			InitGrid();

			gameObject.SetActive(data != null);
		}

		private void InitGrid() {
			if (data == null) {
				return;
			}

			// The slot pool only grows: with 6 slots and a 3-by-1 grid, slots 0-2 get data and
			// slots 3-5 are cleared with null.
			int n = data.Width * data.Height;
			slotLayoutGroup.constraintCount = data.Width;

			for (int i = 0; i < Mathf.Max(slotViews.Count, n); i++) {
				if (i >= slotViews.Count) {
					slotViews.Add(BuildSlot());
				}

				if (i < n) {
					slotViews[i].SetSlot(data.GetSlot(i));
				} else {
					slotViews[i].SetSlot(null);
				}
			}
		}

		public void ClearFollowers() {
			for (int i = 0; i < followerViews.Count; i++) {
				followerViews[i].SetFollower(null);
			}
		}

		public BoardFollowerView AddFollowerView(BoardFollower follower) {
			if (follower == null) {
				return null;
			}

			// The index is computed before taking a free view; views without data are ignored by
			// the search.
			int siblingIndex = GetSiblingIndex(follower);
			BoardFollowerView followerView = GetFreeFollowerView();
			followerView.SetFollower(follower);
			followerView.transform.position = GetSlotPosition(follower.Pos);
			followerView.transform.SetSiblingIndex(siblingIndex);
			return followerView;
		}

		/// <summary>
		/// Returns the sibling index after the other follower with the largest (y, x) position that
		/// is not past this follower's position, or that same index when movingUp, and 0 if there
		/// is none. Example: for x 1, y 2, others at (0, 2) with index 3 and at (2, 1) with index 5
		/// give 4, while one at (1, 3) is skipped.
		/// </summary>
		private int GetSiblingIndex(BoardFollower follower, bool movingUp = false) {
			GridPos lastFountFollowerPos = new GridPos(follower.Pos.side, -1, -1);
			BoardFollower otherFollower;
			int siblingIndex = 0;
			for (int i = 0; i < followerViews.Count; i++) {
				otherFollower = followerViews[i].GetData();
				if (otherFollower == null) {
					continue;
				}
				if (follower == otherFollower) {
					continue;
				}
				if (follower.Pos.y < otherFollower.Pos.y) {
					continue;
				}
				if (follower.Pos.y == otherFollower.Pos.y) {
					if (follower.Pos.x < otherFollower.Pos.x) {
						continue;
					}
				}
				if (lastFountFollowerPos.y > otherFollower.Pos.y) {
					continue;
				}
				if (lastFountFollowerPos.y == otherFollower.Pos.y) {
					if (lastFountFollowerPos.x > otherFollower.Pos.x) {
						continue;
					}
				}
				lastFountFollowerPos = otherFollower.Pos;
				if (movingUp) {
					siblingIndex = followerViews[i].transform.GetSiblingIndex();
				} else {
					siblingIndex = followerViews[i].transform.GetSiblingIndex() + 1;
				}
			}
			return siblingIndex;
		}

		public void UpdateFollowerPosition(BoardFollower follower, bool instant) {
			if (follower == null || follower.view == null) {
				return;
			}

			// The view is snapped rather than animated when asked to, or when the grid or the view
			// is inactive in the hierarchy.
			if (instant || !gameObject.activeInHierarchy || !follower.view.gameObject.activeInHierarchy) {
				follower.view.transform.position = GetSlotPosition(follower.Pos);
			} else {
				follower.view.TriggerMoveAnim(GetSlotPosition(follower.Pos));
			}
			follower.view.transform.SetSiblingIndex(GetSiblingIndex(follower));
		}

		private Vector3 GetSlotPosition(GridPos pos) {
			// Slots are stored row by row: with Width 3, the position x 2, y 1 maps to slot 5.
			return slotViews[pos.y * data.Width + pos.x].transform.position;
		}

		private SlotView BuildSlot() {
			SlotView slotView = Instantiate(slotPrefab, slotLayoutGroup.transform);
			slotView.Init();
			return slotView;
		}

		private BoardFollowerView GetFreeFollowerView() {
			for (int i = 0; i < followerViews.Count; i++) {
				if (followerViews[i].GetData() == null) {
					return followerViews[i];
				}
			}
			BoardFollowerView followerView = BuildFollowerView();
			followerViews.Add(followerView);
			return followerView;
		}

		private BoardFollowerView BuildFollowerView() {
			BoardFollowerView followerView = Instantiate(followerPrefab, followerParent.transform);
			followerView.Init();
			// Lets a follower view ask this manager to reposition it.
			followerView.doUpdatePosition += UpdateFollowerPosition;
			return followerView;
		}

		public void UpdateAllFollowerPositions(bool instant = false) {
			for (int i = 0; i < followerViews.Count; i++) {
				if (followerViews[i].gameObject.activeSelf) {
					UpdateFollowerPosition(followerViews[i].GetData(), instant);
				}
			}
		}

		/// <summary>
		/// Slot positions move with the layout, so after a resize the followers are snapped into
		/// place, not animated.
		/// </summary>
		protected override void OnRectTransformDimensionsChange() {
			if (data != null) {
				UpdateAllFollowerPositions(true);
			}
		}
	}
}
