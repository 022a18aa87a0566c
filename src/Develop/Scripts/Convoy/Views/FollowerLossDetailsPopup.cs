/*
 * Overlay that lists the followers affected by a wound change, in a paginated view under a header
 * built from the target wound count. Init must run once so that the paginated view is ready before
 * SetFollowerLoss fills it.
 */
using System.Collections;
using System.Collections.Generic;
using NowhereProphet.Views;
using Nortevik.Localization;
using TMPro;
using UnityEngine;

namespace NowhereProphet.Convoy.Views {
	public class FollowerLossDetailsPopup : AbstractOverlayController {
		[SerializeField] private TextMeshProUGUI header;
		[SerializeField] private PopupWindowAnimator windowAnimator;
		[SerializeField] private PaginatedFollowerView followerView;

		public void Init () {
			followerView.Init ();
		}

		public override IEnumerator OnStartHiding (ScreenParams screenParams, AnimationParams animParams) {
			windowAnimator.TriggerHideAnim ();
			yield return new WaitForSeconds (0.11f);
		}
		
		public void SetFollowerLoss (List<int> followerUIDs, int targetWounds) {
			// A null list leaves the popup showing whatever it held before.
			if (followerUIDs == null) return;
			header.text = LocaStrings.FollowerWoundCardHeader (targetWounds);
			Follower[] list = new Follower[followerUIDs.Count];
			for (int i = 0; i < followerUIDs.Count; i++) {
				// Each UID is looked up in the convoy holder, keeping the order of the input list.
				list[i] = ConvoyHolder.Instance.GetFollowerByUID (followerUIDs[i], false);
			}
			// The wound override is set before SetData and UpdateView, so the followers are drawn
			// with targetWounds and not with their current wounds.
			followerView.woundDisplayOverride = targetWounds;
			followerView.SetData (list);
			followerView.UpdateView ();
		}

		public void ClosePopup () {
			ScreenManager.TriggerRemoveTopOverlay ();
		}
	}
}
