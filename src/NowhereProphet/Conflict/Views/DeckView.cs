/*
 * Lays out one side's hand. SetDeck binds a CardDeck and pre-builds hidden card views up to the
 * configured hand limit. DrawCard and DiscardCard then take a free view (one whose baseData is
 * null), reflow every hand card horizontally and trigger draw, reorder or discard animations. The
 * order of data.handCards drives each view's sibling index and x position, and the pile counts are
 * refreshed after every change.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {
	public class DeckView : UIBehaviour {
		public int side;
		public CardDeck data;

		[Header("Cards")]
		public RectTransform cardParent;
		public BoardCardView cardPrefab;
		public List<BoardCardView> cardViews;

		[Header("Piles")]
		public DeckDrawPileView drawPile;
		public Transform discardPile;
		public Transform previewPos;

		/// <summary>
		/// Static, so every DeckView shares it, and it is measured once from the first view built;
		/// the spacing math depends on it being non-zero.
		/// </summary>
		private static float cardWidth;
		private const float maxGutterBetweenCards = 30;
		private const float cardHolderMargin = 15;
		private float spaceBetweenCards;


		public void SetDeck(Leader leader, CardDeck deck) {
			data = deck;
			// A null deck only detaches cards from the existing views; with data null,
			// UpdateAllHandPositions treats the hand as empty.
			if (deck == null) {
				for (int i = 0; i < cardViews.Count; i++) {
					cardViews[i].SetCard(null);
				}
				return;
			}

			// Counting up from the current view count means repeated calls only build the missing
			// views and never shrink the pool.
			for (int i = cardViews.Count, n = Config.GetMaxHandCount(deck.deckType, leader.ownerSide); i < n; i++) {
				cardViews.Add(BuildCardView());
				cardViews[i].gameObject.SetActive(false);
			}

			if (cardWidth == 0 && cardViews.Count > 0) {
				cardWidth = cardViews[0].rectTrans.rect.width;
			}

			UpdateDrawPile();
		}

		private void UpdateDrawPile() {
			drawPile.SetDeckCounts(data.handCards.Count, data.drawPile.Count, data.discardPile.Count, data.maxHandSize);
		}

		public void CardAddedToGraveyard() {
			UpdateDrawPile();
		}

		public void CardAddedToDeck() {
			UpdateDrawPile();
		}

		public void DiscardCard(BoardCard card) {
			if (card == null) {
				return;
			}

			if (data.handCards.Contains(card)) {
				data.handCards.Remove(card);
			}

			// The card leaves the hand before the reflow, so the remaining cards close the gap
			// while this one animates to the discard pile.
			UpdateAllHandPositions();
			for (int i = 0; i < data.handCards.Count; i++) {
				if (data.handCards[i] != null && data.handCards[i].view != null) {
					data.handCards[i].view.TriggerReorderAnim();
				}
			}

			if (card.view != null) {
				card.view.ShowAsActive(false);
				card.view.ShowAsInteractable(false);
				card.view.TriggerDiscardAnim();
			}

			UpdateDrawPile();
		}

		public void DiscardDeadFollowerCard(BoardCard card) {
			UpdateDrawPile();
		}

		private BoardCardView GetCardViewForCard(BoardCard card) {
			for (int i = 0; i < cardViews.Count; i++) {
				if (cardViews[i].IsCard(card)) {
					return cardViews[i];
				}
			}
			return null;
		}

		public void DrawCard(Leader owner, BoardCard card, bool instant = false) {
			if (card == null) {
				return;
			}

			BoardCardView view = GetFreeCardView();
			view.SetCard(owner, card);
			// Only side 0's cards are turned face up; the opponent's stay face down, and when
			// animated the own card starts face down and flips over 0.4.
			if (instant) {
				view.cardAnimator.TurnToFrontInstant(owner.ownerSide == 0);
			} else {
				view.cardAnimator.TurnToFrontInstant(false);
				if (owner.ownerSide == 0) { // Own Card view will be made visible when the animation has played it's first half and reached coverage by lookaway frame
					view.cardAnimator.TurnToFront(true, 0.4f);
				}
			}

			SetCardTargetPositions(view);

			UpdateAllHandPositions();
			// The drawn card's draw animation is triggered from this loop, so it plays only if the
			// card is already in data.handCards with its view set to the new view; other hand
			// cards just reorder.
			for (int i = 0; i < data.handCards.Count; i++) {
				if (data.handCards[i].view == view) {
					data.handCards[i].view.TriggerDrawAnim(instant);
				} else if (data.handCards[i].view != null) {
					data.handCards[i].view.TriggerReorderAnim(instant);
				}
			}
			UpdateDrawPile();
		}

		private BoardCardView GetFreeCardView() {
			for (int i = 0; i < cardViews.Count; i++) {
				if (cardViews[i].baseData == null) {
					return cardViews[i];
				}
			}
			BoardCardView cardView = BuildCardView();
			cardViews.Add(cardView);
			return cardView;
		}

		private BoardCardView BuildCardView() {
			BoardCardView cardView = Instantiate(cardPrefab, cardParent);
			cardView.Init();
			cardView.name = "BoardCardView_" + cardViews.Count;

			SetCardTargetPositions(cardView);

			return cardView;
		}

		private void UpdateAllHandPositions() {
			if (data == null || data.handCards.Count <= 0) {
				return;
			}

			CalculateCardSpace();

			for (int i = 0; i < data.handCards.Count; i++) {
				// siblingIndex is cached on the view so SetSiblingIndex runs only when a card's
				// hand position actually changes.
				if (data.handCards[i].view != null && data.handCards[i].view.siblingIndex != i) {
					data.handCards[i].view.siblingIndex = i;
					data.handCards[i].view.transform.SetSiblingIndex(2 + i); // disabled CardDrawIcon (0), DropWidgetNoTarget (1)
				}
			}

			// Cards are centred on x = 0: with 5 cards and a spacing of 117.5, the offsets are (-2
			// + index) * 117.5, giving -235, -117.5, 0, 117.5 and 235.
			float x;
			for (int i = 0; i < cardViews.Count; i++) {
				if (cardViews[i].IsCard(null)) {
					continue;
				}
				x = ((data.handCards.Count - 1) * -0.5f + cardViews[i].siblingIndex) * spaceBetweenCards;
				cardViews[i].SetHandPosition(new Vector3(x, 0, 0));
			}
		}

		/// <summary>
		/// Spreads the hand over the parent width minus one gutter and one card width, capped at a
		/// card width plus a gutter. Example: width 600 and card 100 leave 470; 5 cards give 470 /
		/// 4 = 117.5, and 10 cards give about 52.2, so the cards overlap.
		/// </summary>
		private void CalculateCardSpace() {
			float width = cardParent.rect.width;
			width -= maxGutterBetweenCards;
			width -= cardWidth;

			// With one card the divisor is zero; for a positive width the quotient is infinite and
			// the cap below applies.
			spaceBetweenCards = width / (data.handCards.Count - 1);
			spaceBetweenCards = Mathf.Min(spaceBetweenCards, cardWidth + maxGutterBetweenCards);
		}

		/// <summary>
		/// Draw and discard targets use the piles' local positions, while the optional preview
		/// target uses a world position.
		/// </summary>
		private void SetCardTargetPositions(BoardCardView view) {
			view.SetDrawPosition(drawPile.transform.localPosition);
			view.SetDiscardPosition(discardPile.transform.localPosition);
			if (previewPos != null) {
				view.SetPreviewPosition(previewPos.transform.position);
			}
		}

		/// <summary>
		/// Spacing and pile positions depend on the layout, so a resize reflows the hand and
		/// refreshes every view's targets; only active views animate.
		/// </summary>
		protected override void OnRectTransformDimensionsChange() {
			UpdateAllHandPositions();

			for (int i = 0; i < cardViews.Count; i++) {
				SetCardTargetPositions(cardViews[i]);
				if (cardViews[i].gameObject.activeInHierarchy) {
					cardViews[i].TriggerReorderAnim();
				}
			}
		}

		/// <summary>
		/// Builds a report on a card and its view and logs it as a warning when either is null,
		/// otherwise as a plain log line.
		/// </summary>
		private void DebugCardView(string text, BoardCard card, BoardCardView view) {
			BoardCard cardView;
			bool error = false;
			if (view != null) {
				cardView = view.baseData as BoardCard;
			} else {
				cardView = null;
			}

			StringBuilder msg = new StringBuilder(text);
			if (card == null) {
				msg.Append("\nBoard Card: NULL");
				error = true;
			} else {
				msg.Append("\nBoard Card: " + card.GetDisplayName());
				msg.Append(" - inHand: " + data.handCards.Contains(card));
			}
			if (cardView == null) {
				msg.Append("\nView Card: NULL");
			} else if (cardView == card) {
				msg.Append("\nView Card: Is Board Card");
			} else {
				msg.Append("\nView Card: " + cardView.GetDisplayName());
				msg.Append(" - inHand: " + data.handCards.Contains(cardView));
				msg.Append(" - isBoardCard: " + (card == cardView));
			}
			if (view == null) {
				msg.Append("\nView: NULL");
				error = true;
			} else {
				msg.Append("\nView: " + view.name);
				msg.Append(" - isInViewList: " + cardViews.Contains(view));
				msg.Append(" - isActive: " + view.gameObject.activeSelf);
				msg.Append(" - isInteractive: " + view.IsInteractive());
				msg.Append(" - isTargetable: " + view.IsTargetable());
				CanvasGroup canvasGroup = view.GetComponent<CanvasGroup>();
				if (canvasGroup != null) {
					msg.Append(" - CanvasGroup: " + (canvasGroup.interactable && canvasGroup.blocksRaycasts));
				} else {
					msg.Append(" - CanvasGroup: NULL");
				}
			}

			if (error) {
				Debug.LogWarning(msg);
			} else {
				Debug.Log(msg);
			}
		}
	}
}
