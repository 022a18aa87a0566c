/*
 * A selectable UI card. Init instantiates the visuals prefab as a child, ensures a
 * CardViewButtonAnimator exists, and hands both to a TooltipCardTrigger if one is present. Card
 * data can come from a BoardCard, a plain Card or a Follower. Unity event-system callbacks are
 * relayed through the C# events and suppressed while the button is not interactable. Select,
 * deselect, click and submit also require card data, while pointer enter and exit fire even on an
 * empty button.
 */
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NowhereProphet.Convoy;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Views;

namespace NowhereProphet.Cards
{
    public class CardViewButton : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, ISubmitHandler
    {
        public event Action<CardViewButton, BaseEventData> onCardSelected;
        public event Action<CardViewButton, BaseEventData> onCardDeselected;
        public event Action<CardViewButton, PointerEventData> onCardPointerEnter;
        public event Action<CardViewButton, PointerEventData> onCardPointerExit;
        public event Action<CardViewButton, PointerEventData> onCardClicked;
        public event Action<CardViewButton, BaseEventData> onCardSubmit;

        private bool isNegative;
        private bool isInteractable = true;

        public CardViewVisuals cardVisuals;

        public CardViewButtonAnimator cardAnimator;

        public Vector3 visualsScale = Vector3.one;

        /// <summary>
        /// Set only by SetCardFromFollower, and never reset by the other setters.
        /// </summary>
        private int followerUID;

        private Card data;

        public virtual void Init()
        {
            // Swaps the prefab reference for a child instance, so Init must run only once per
            // button.
            cardVisuals = Instantiate(cardVisuals, transform);
            cardVisuals.transform.localPosition = Vector3.zero;
            cardVisuals.transform.localScale = visualsScale;

            //Add a card animator, if there doesn't already exist one
            if (cardAnimator == null)
            {
                cardAnimator = gameObject.AddComponent<CardViewButtonAnimator>();
            }

            if (cardAnimator != null)
            {
                cardAnimator.Init(cardVisuals.transform as RectTransform);
            }

            TooltipCardTrigger trigger = GetComponent<TooltipCardTrigger>();

            if (trigger != null)
            {
                // The tooltip trigger shares this button's visuals and animator instead of
                // creating its own.
                trigger.SetCardSource(cardVisuals, cardAnimator);
            }
        }

        public void SetBoardCard(BoardCard boardCard)
        {
            // A null board card clears the stored data, so the data-gated events stop firing.
            data = boardCard != null ? boardCard.cardLink.Asset : null;
            cardVisuals.SetCard(boardCard);
        }

        public void SetCardFromFollower(Follower follower)
        {
            followerUID = follower.uid;
            SetCard(follower.cardLink.Asset, follower);
        }

        public void SetCard(Card card, Follower follower = null)
        {
            // Skips the redraw for the same card without a follower. When a follower is given, it
            // always redraws, since follower state can differ.
            if (data == card && follower == null)
            {
                return;
            }

            data = card;

            if (card != null && follower != null)
            {
                // Wraps the card and follower in a BoardCard so the visuals can show
                // follower-specific values.
                cardVisuals.SetCard(new BoardCard(card, follower, 0, card.deckType));
            }
            else if (card != null)
            {
                cardVisuals.SetCard(card);
            }
            else
            {
                cardVisuals.SetCard(null);
            }
        }

        public Card GetCard()
        {
            return data;
        }

        public int GetFollowerUID()
        {
            return followerUID;
        }

        public void SetInteractable(bool isInteractable)
        {
            this.isInteractable = isInteractable;
        }

        public void SetNegativeOutline(bool isNegative)
        {
            // Changes the outline only on a state change. Because isNegative starts false, a first
            // call with false leaves the outline color untouched.
            if (this.isNegative == isNegative)
            {
                return;
            }

            cardVisuals.SetDefaultOutlineColor(isNegative ? Config.warningColor : Config.positiveColor);
            this.isNegative = isNegative;
        }

        #region Event listeners
        public void OnSelect(BaseEventData eventData)
        {
            if (!isInteractable)
            {
                return;
            }

            // Skips the hover sound while the left mouse button is held down.
            if (!Input.GetMouseButton(0))
            {
                SoundManager.PlaySfx("HoverCard");
            }

            if (onCardSelected != null && data != null)
            {
                onCardSelected(this, eventData);
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (!isInteractable)
            {
                return;
            }

            if (onCardDeselected != null && data != null)
            {
                onCardDeselected(this, eventData);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!isInteractable)
            {
                return;
            }
            // Unlike selection, pointer enter plays the sound and raises its event even when no
            // card is set.
            SoundManager.PlaySfx("HoverCard");
            if (onCardPointerEnter != null)
            {
                onCardPointerEnter(this, eventData);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!isInteractable)
            {
                return;
            }

            if (onCardPointerExit != null)
            {
                onCardPointerExit(this, eventData);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isInteractable)
            {
                return;
            }

            if (onCardClicked != null && data != null)
            {
                onCardClicked(this, eventData);
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if (!isInteractable)
            {
                return;
            }

            if (onCardSubmit != null && data != null)
            {
                onCardSubmit(this, eventData);
            }
        }

        #endregion
    }
}
