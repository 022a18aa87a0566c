/*
 * Shows the prophet's level-0 leader cards and lets the player pay a convoy stat cost to forget a
 * selected one. Init wires the unlearn button and card selection. OnCreate shows the camp
 * background and calls UpdateView, which fills the grid and the count, then uses UpdateButton to
 * set the button state, the hint text and whether cards can be picked. Picking a card only re-runs
 * UpdateButton. Unlearning takes the cost, forgets the card and starts DoDestroyFX, which rebuilds
 * the view once the effect has played. All game state is read through the ConvoyHolder singleton.
 */
using NowhereProphet.Cards;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using System.Text;

using NowhereProphet.Conflict.Views;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Travel;

namespace NowhereProphet.Convoy.Views {
    public class OperatorDetailsDeck : AbstractScreenController {

        [Header("Cards")]
        [SerializeField] PaginatedCardViewInteractive deckLayout;
        [SerializeField] TextMeshProUGUI deckCount;
        [SerializeField] Button btnUnlearn;
        [SerializeField] TextMeshProUGUI btnUnlearnText;
        [SerializeField] TextMeshProUGUI btnUnlearnCost;

        /// <summary>
        /// Read from ConvoyHolder on every access, so it always reflects the current prophet;
        /// UpdateView returns early when it is null.
        /// </summary>
        Operator prophet {
            get { return ConvoyHolder.Instance.prophet; }
        }

        /// <summary>
        /// Call once before the screen is shown, because each call adds another button listener and
        /// another selection handler.
        /// </summary>
        public void Init(TravelController controller) {
            GetViewGameObject().SetActive(false);

            btnUnlearn.onClick.AddListener(HandleOnUnlearnCard);
            
            deckLayout.onCardSelected += HandleOnCardClicked;
            deckLayout.Init();
        }

        public override void OnCreate (ScreenParams screenParams) {
            base.OnCreate (screenParams);

            Travel.Views.CampBackgroundView.Show(true);

            UpdateView();
        }

        public override void OnShown(ScreenParams screenParams) {
            base.OnShown(screenParams);

            Progress.TutorialManager.ShowHelp("leader_forget", false);
        }

        /// <summary>
        /// The grid is enabled only when forgetting is both allowed and affordable, so cards cannot
        /// even be selected otherwise.
        /// </summary>
        public void UpdateView() {
            if (prophet == null) {
                return;
            }

            List<Card> deck = ConvoyHolder.Instance.prophet.GetLeaderCards(0, true); //cards with 0 level only
            deckLayout.SetData(deck.ToArray());
            deckLayout.UpdateView();

            // The label is the localized cards word followed by the number of listed cards, which
            // counts only the level-0 cards.
            deckCount.text = string.Format("{0}: {1}", LocaStrings.cards, deck.Count);

            bool canUnlearn = UpdateButton();
            deckLayout.EnableInteraction(canUnlearn);
        }

        /// <summary>
        /// Hints are checked in priority order: card limit, then cost, then selection, then accept.
        /// The return value ignores selection, so UpdateView can enable picking before any card is
        /// chosen.
        /// </summary>
        bool UpdateButton() {
            int numCards = ConvoyHolder.Instance.prophet.GetNumLeaderCards();
            ConvoyStatChange forgetCost = GetForgetCost();
            bool hasViewSelected = deckLayout.GetSelectedCardView() != null;
            // The limit uses GetNumLeaderCards, not the filtered list; with exactly 5 cards the
            // button stays disabled and the limit hint shows.
            bool canForget = numCards > 5;
            bool canPay = ConvoyHolder.Instance.CanPayStatCost(forgetCost);

            btnUnlearn.interactable = hasViewSelected && canForget && canPay;
            btnUnlearnCost.text = GetCostText(forgetCost);
            btnUnlearnCost.color = canPay ? Color.white : Config.warningColor;

            if (!canForget) {
                btnUnlearnText.text = LocaStrings.operatorForgetHintAtCardLimit;
            }
            else if (!canPay) {
                btnUnlearnText.text = LocaStrings.operatorForgetHintCantPay;
            }
            else if (!hasViewSelected) {
                btnUnlearnText.text = LocaStrings.operatorForgetHintSelect;
            }
            else {
                btnUnlearnText.text = LocaStrings.operatorForgetHintAccept;
            }
            
            return canForget && canPay;
        }

        /// <summary>
        /// Builds the current value of the cost stat, then " / ", then the cost's change value,
        /// then that stat's icon; with 40 held and a change of 10 it reads "40 / 10" plus the icon.
        /// </summary>
        string GetCostText(ConvoyStatChange forgetCost) {
            var sb = new StringBuilder();
            sb.Append(ConvoyHolder.Instance.GetStat(forgetCost.stat));
            sb.Append(" / ");
            sb.Append(forgetCost.change);
            sb.Append(" ");
            sb.Append(LocaStrings.GetIconForConvoyStat(forgetCost.stat));
            return sb.ToString();
        }

        /// <summary>
        /// Recomputed on every call from the current leader card count and level, so it tracks the
        /// count as cards are forgotten.
        /// </summary>
        ConvoyStatChange GetForgetCost() {
            return Config.GetCardForgetCosts(ConvoyHolder.Instance.prophet.GetNumLeaderCards(), ConvoyHolder.Instance.prophet.Level.Value);
        }

        //callbacks
        void HandleOnCardClicked(CardViewButton cardView) {
            // A click only changes whether a card is selected, so only the button and hint need
            // refreshing.
            UpdateButton();
        }

        void HandleOnUnlearnCard() {
            // While the layout is busy, clicks are ignored without feedback.
            if (deckLayout.IsBusy()) {
                return;
            }

            if (!ConvoyHolder.Instance.prophet.CanForgetCard()) {
                return;
            }

            //play forget fx
            CardViewButton targetView = deckLayout.GetSelectedCardView();
            if (targetView == null) {
                return;
            }

            Card card = targetView.GetCard();

            // The cost is read before ForgetCard, so it is based on the card count before this
            // card is removed.
            ConvoyHolder.Instance.ApplyStatCost(GetForgetCost());

            SoundManager.PlaySfx("DamageTake");

            //set card as forgotten
            ConvoyHolder.Instance.prophet.ForgetCard(card);

            // The grid is not rebuilt here; the coroutine calls UpdateView after its delays, about
            // 0.75 seconds later.
            StartCoroutine(DoDestroyFX(targetView));
            Progress.GameAnalytics.CardForgotten(card);


            // Equality means the unlock fires on the forget that brings the counter to exactly 12.
            if (ConvoyHolder.Instance.prophet.numForgottenCards == 12) {
                Progress.GameProgress.UnlockConvoy("CONVOY_FORGOTTEN");
            }
        }

        /// <summary>
        /// Flips the card, waits 0.25 s, spawns a pooled destroy effect at the card and hides the
        /// card, then waits 0.5 s and rebuilds the grid.
        /// </summary>
        IEnumerator DoDestroyFX(CardViewButton targetView) {
            targetView.cardAnimator.TurnToFront(false, 0.3f);

            yield return new WaitForSeconds(0.25f);

            //lots of junk fx goodness
            GameObject destroyFX = PrefabPoolManager.Get(FXDictionary.FXname.CARD_DESTROY, targetView.transform.position);
            // The same parent and scale keep the effect aligned and sized with the card inside the
            // layout.
            destroyFX.transform.SetParent(targetView.transform.parent);
            destroyFX.transform.localScale = targetView.transform.localScale;

            destroyFX.SetActive(true);

            targetView.gameObject.SetActive(false);

            // Restores the normal look on the hidden view so it does not carry the forget styling
            // if the layout shows it again.
            targetView.cardVisuals.ShowAsNormalCard();

            yield return new WaitForSeconds(0.5f);
            UpdateView();
        }
    }
}
