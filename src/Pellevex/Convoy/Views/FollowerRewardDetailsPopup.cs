/*
 * Overlay that previews the follower cards a follower-type reward grants, with one card view per
 * card under a layout group. SetRewardCard fills it, and ClosePopup removes it through the screen
 * manager. OnStartHiding plays the window's hide animation as the overlay goes away.
 */
using NowhereProphet.Cards;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Travel;
using NowhereProphet.Views;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace NowhereProphet.Convoy.Views {
    public class FollowerRewardDetailsPopup : AbstractOverlayController {

        [SerializeField]
        TextMeshProUGUI rewardName;

        [SerializeField]
        PopupWindowAnimator windowAnimator;

        [Header("Cards")]
        [SerializeField]
        LayoutGroup cardParent;
        [SerializeField]
        CardViewButton cardViewPrefab;

        /// <summary>
        /// Waits 0.11 seconds so the hide animation can play before hiding continues.
        /// </summary>
        public override IEnumerator OnStartHiding(ScreenParams screenParams, AnimationParams animParams) {
            windowAnimator.TriggerHideAnim();
            yield return new WaitForSeconds( 0.11f );
        }

        public void SetRewardCard(RewardCard rewardCard) {
            // A null reward or one that is not of the Follower type leaves the popup unchanged.
            if (rewardCard == null) return;
            if (rewardCard.type != RewardCard.Type.Follower) return;
            rewardName.text = rewardCard.GetName();
            for (int i = 0; i < rewardCard.followerCards.Length; i++) {
                Follower f;
                //Bad hack to show correct wounds and name in UI.
                if (rewardCard.followersDefs != null) {
                    f = new Follower();
                    f.name = rewardCard.followersDefs[i].followerName;
                    f.wounds = rewardCard.followersDefs[i].followerWounds;
                    f.flag = rewardCard.followersDefs[i].followerFlag;
                } else {
                    f = null;
                }
                BuildCardView(rewardCard.followerCards[i].Asset, f);
            }
        }
        private void BuildCardView(AssetPrototypes.Card card, Follower follower) {
            if (card == null) {
                return;
            }
            var cardView = Instantiate(cardViewPrefab);
            // Placed under the layout group, then its scale and local position are reset so the
            // parent's transform does not distort the new instance.
            cardView.transform.SetParent(cardParent.transform);
            cardView.transform.localScale = Vector3.one;
            cardView.transform.localPosition = Vector3.zero;
            cardView.Init();
            cardView.SetCard(card, follower);
        }

        public void ClosePopup() {
            ScreenManager.TriggerRemoveTopOverlay();
        }
    }
}
