/*
 * Presents one talent option as a card spawned from a prefab and turns the card's input into a
 * single onTalentOptionClicked event carrying the current option. Init must run before any other
 * call, because SetInteractable and the animation methods use the card that BuildCardButton
 * creates. ShowTalent sets the option and the face-up or face-down state. The appear, uncover,
 * select and discard animations then play on that card; select and discard clear the option
 * afterwards. Pointer and navigation hover share one path that only reacts while the button is
 * interactable. A pooled highlight effect is tinted by the card's rarity and is handed back to the
 * pool when the component is disabled.
 */
using NowhereProphet.Cards;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;
using NowhereProphet.FX;
using NowhereProphet.Views;
using Nortevik.Stats;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace NowhereProphet.Convoy.Views
{
    public class TalentOptionButton : MonoBehaviour
    {
        public event Action<TalentOption> onTalentOptionClicked;

        /// <summary>
        /// Set to null by Clear, ClearButton and the select and discard animations, so a click
        /// after those raises the event with null.
        /// </summary>
        private TalentOption option;

        [SerializeField] GameObject cardCount;
        [SerializeField] TextMeshProUGUI cardCountText;

        [SerializeField] CardViewButton cardButtonPrefab;
        CardViewButton cardButton;

        /// <summary>
        /// Taken from the prefab pool on first use and reused by later highlights until OnDisable
        /// returns it.
        /// </summary>
        GameObject cardEffect;

        /// <summary>
        /// Gates the hover feedback and the card legend tooltip.
        /// </summary>
        bool isInteractable;

        public void Init()
        {
            BuildCardButton();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Clear()
        {
            option = null;
        }

        public void ClearButton()
        {
            option = null;
            Hide();
        }

        public void ShowTalent(TalentOption option, bool isUnlocked)
        {
            this.option = option;

            if (option == null)
            {
                Hide();
                return;
            }

            cardButton.gameObject.SetActive(true);
            cardButton.SetCard(option.card);
            // Unlocked options show the card face at once; locked ones stay face down until
            // uncovered.
            cardButton.cardAnimator.TurnToFrontInstant(isUnlocked);

            gameObject.SetActive(true);
            SetInteractable(true);
            ShowAsSelected(false);
            ShowCardCount(isUnlocked);

            if (isUnlocked && option.card != null)
            {
                // Records the card in the conflict-scoped stats once its face has been shown.
                GameStats.SetStat(GameStatsScope.Conflict, StatKeys.GetCardKey(option.card), true);
            }
        }

        public void ShowAsSelected(bool selected)
        {
            // Does nothing before Init or while the card is hidden, so it is safe to call on every
            // button in a layout.
            if (cardButton == null || !cardButton.gameObject.activeInHierarchy)
            {
                return;
            }

            if (selected)
            {
                cardButton.cardVisuals.ShowAsActiveCard(true);
            }
            else
            {
                cardButton.cardVisuals.ShowAsActiveCard(false);
            }
        }

        void ShowCardCount(bool show)
        {
            // The badge appears only for stacks above one: a cardCount of 3 shows "x3", while a
            // cardCount of 1 keeps the badge hidden. This reads option, so callers must already
            // have a non-null option.
            cardCount.SetActive(show && option.cardCount > 1);
            if (show)
            {
                cardCountText.text = "x" + option.cardCount;
            }
        }

        void BuildCardButton()
        {
            // Guards against spawning a second card when Init runs again.
            if (cardButton != null)
            {
                return;
            }

            cardButton = Instantiate(cardButtonPrefab, transform);
            // Keeps the card behind the button's other children, such as the count badge.
            cardButton.transform.SetAsFirstSibling();
            cardButton.transform.localScale = Vector3.one;
            cardButton.transform.localPosition = Vector3.zero;

            cardButton.Init();
            cardButton.onCardSubmit += HandleOnCardSubmit;
            cardButton.onCardClicked += HandleOnCardClicked;
            cardButton.onCardSelected += HandleOnCardSelected;
            cardButton.onCardDeselected += HandleOnCardDeselected;
            cardButton.onCardPointerEnter += HandleOnCardPointerEnter;
            cardButton.onCardPointerExit += HandleOnCardPointerExit;
        }

        public bool IsOption(TalentOption option)
        {
            return this.option == option;
        }

        public void SetInteractable(bool state)
        {
            cardButton.cardVisuals.SetAsInteractable(state);
            isInteractable = state;
        }

        public void ShowAppearAnim()
        {
            // Skips the animation when there is no option to show.
            if (option == null) return;

            ShowCardCount(false);

            cardButton.cardAnimator.AddCard();
        }

        public void ShowUncoverAnim(bool showFX)
        {
            if (option == null) return;

            ShowCardCount(true);
            cardButton.cardAnimator.TurnToFront(true, 0.3f);

            if (showFX)
            {
                // Sound is requested on uncover but not on select, so the rarity sound plays only
                // when a rarer card is revealed.
                TriggerHighlightFX(true);
            }
        }

        public void ShowSelectAnim(bool showFX)
        {
            // Skips the animation when there is no option to show.
            if (option == null) return;

            SetInteractable(false);
            ShowCardCount(false);
            cardButton.cardAnimator.SelectCard();

            if (showFX)
            {
                TriggerHighlightFX(false);
            }

            // Clearing the option makes IsOption stop matching, so this button no longer counts as
            // the selected one.
            option = null;
        }

        /// <summary>
        /// Needs a non-null option with a card, because the effect is tinted by option.card.rarity.
        /// Both callers check option before calling.
        /// </summary>
        public void TriggerHighlightFX(bool triggerSFX)
        {
            // make highlight
            if (cardEffect == null)
            {
                cardEffect = PrefabPoolManager.Get(FXDictionary.FXname.CARD_SELECT_BIG, transform.position);
            }
            cardEffect.transform.SetParent(transform);
            // Made first sibling after the card button was, so the effect sits behind the card.
            cardEffect.transform.SetAsFirstSibling();
            // Matches the effect's scale to the card's visuals.
            cardEffect.transform.localScale = cardButton.visualsScale;

            Rarity rarity = option.card.rarity;

            FXColorSetter colorHandler = cardEffect.GetComponent<FXColorSetter>();
            if (colorHandler != null)
            {
                colorHandler.SetColor(Config.GetCardRarityColor(rarity, false));
            }

            cardEffect.SetActive(true);

            if (!triggerSFX)
            {
                return;
            }

            switch (rarity)
            {
                case Rarity.Rare:
                    SoundManager.PlaySfx("CardFoundRare");
                    break;
                case Rarity.Legendary:
                    SoundManager.PlaySfx("CardFoundLegendary");
                    break;
                case Rarity.Mythic:
                    SoundManager.PlaySfx("CardFoundMythic");
                    break;
                // Rarities with no sound of their own fall back to the rare sound.
                default:
                    SoundManager.PlaySfx("CardFoundRare");
                    break;
            }
        }

        public void ShowDiscardAnim()
        {
            // Skips the animation when there is no option to show.
            if (option == null) return;

            SetInteractable(false);
            ShowCardCount(false);
            cardButton.cardAnimator.DiscardCard();

            // Clearing the option makes IsOption stop matching for this button.
            option = null;
        }

        void HandleOnCardSubmit(CardViewButton arg1, BaseEventData arg2)
        {
            SelectOption();
        }

        void HandleOnCardClicked(CardViewButton arg1, PointerEventData arg2)
        {
            SelectOption();
        }

        void HandleOnBuffSubmit(BoardBuff arg1, BaseEventData arg2)
        {
            SelectOption();
        }

        void HandleOnBuffClicked(BoardBuff arg1, PointerEventData arg2)
        {
            SelectOption();
        }

        void SelectOption()
        {
            onTalentOptionClicked?.Invoke(option);
        }

        void HandleOnCardPointerEnter(CardViewButton card, PointerEventData eventData)
        {
            HoverCard();
        }

        void HandleOnCardPointerExit(CardViewButton card, PointerEventData eventData)
        {
            UnhoverCard();
        }

        private void HandleOnCardSelected(CardViewButton card, BaseEventData eventData)
        {
            HoverCard();
        }

        private void HandleOnCardDeselected(CardViewButton card, BaseEventData eventData)
        {
            UnhoverCard();
        }

        void HoverCard()
        {
            if (isInteractable)
            {
                // Hover only gives focus, sound and the legend while the button is interactable.
                cardButton.cardVisuals.ShowAsFocusedCard(true);
                SoundManager.PlaySfx("HoverCard");

                // The legend would reveal a face-down card, so it is shown only when the card
                // faces front.
                if (cardButton.cardAnimator.IsFront())
                {
                    TooltipManager.Instance.ShowCardLegend(cardButton.cardVisuals);
                }
            }
        }

        void UnhoverCard()
        {
            if (isInteractable)
            {
                cardButton.cardVisuals.ShowAsFocusedCard(false);
            }
            // Hidden even when not interactable, so a legend opened before interaction was turned
            // off still closes.
            TooltipManager.Instance.HideCardLegend();
        }

        void OnDisable()
        {
            // Skips the unregister when no pool instance exists.
            if (PrefabPoolManager.Instance == null)
            {
                return;
            }

            if (cardEffect != null)
            {
                PrefabPoolManager.Unregister(FXDictionary.FXname.CARD_SELECT_BIG, cardEffect);
            }
        }
    }
}
