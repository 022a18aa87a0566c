/*
 * Overlay for editing a card filter and sort order. Init copies an incoming CardFilter and
 * CardSortType onto toggles and two cost sliders, and only then wires up the listeners. Two pairs
 * of toggles are kept from both being off. The min and max sliders are kept ordered, and a row of
 * hexes is coloured to show the selected cost range. On confirm a new CardFilter is built from the
 * controls and raised through onFilterConfirmed together with the chosen sort type, and the
 * overlay is closed.
 */
using NowhereProphet.Views;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views {
	public class FollowerFilterPopup : AbstractOverlayController {
		[Header("Source")]
		public Toggle toggleCollection;
		public Toggle toggleDeck;

		[Header("Source")]
		public Toggle toggleUnfavorite;
		public Toggle toggleFavorite;

		[Header("Status")]
		public Toggle toggleNormal;
		public Toggle toggleWounded;
		public Toggle toggleBlessed;

		[Header("Rarity")]
		public Toggle[] rarityToggles;

		[Header("Cost")]
		public Slider momentumMin;
		public Slider momentumMax;
		public RectTransform costBand;
		public Image[] hexes;
		public TextMeshProUGUI[] hexTexts;

		[Header("SortBy")]
		public Toggle toggleSortCost;
		public Toggle toggleSortRarity;
		public Toggle toggleSortNewest;
		public Toggle toggleSortFaction;

		[Header("Confirm")]
		public Button confirmButton;

		public event Action<CardFilter, CardSortType> onFilterConfirmed;

		// Private members
		private string textFilter;
		/// <summary>
		/// Alternates which slider a tie in CostValueClicked moves, so repeated clicks exactly
		/// halfway between the handles move min and max in turn.
		/// </summary>
		private bool usedMinLast = false;

		/// <summary>
		/// The controls are set before the listeners are added, so loading the filter does not
		/// trigger the range or toggle handlers. The cost display is refreshed explicitly inside
		/// UpdateFromFilter instead.
		/// </summary>
		public void Init (CardFilter filter, CardSortType sorting) {
			UpdateFromFilter (filter);

			UpdateFromSorting (sorting);

		    toggleCollection.onValueChanged.AddListener(HandleCollectionConvoyChange);
		    toggleDeck.onValueChanged.AddListener(HandleCollectionDeckChange);
		    toggleUnfavorite.onValueChanged.AddListener(HandleFavoriteNormalChange);
		    toggleFavorite.onValueChanged.AddListener(HandleFavoriteFavoriteChange);
		    
			momentumMin.onValueChanged.AddListener (HandleMinChange);
			momentumMax.onValueChanged.AddListener (HandleMaxChange);


			confirmButton.onClick.AddListener (ConfirmPopup);
		}

	    public override void OnCreate (ScreenParams screenParams) {
		    base.OnCreate(screenParams);
	    }

	    private void HandleCollectionConvoyChange(bool isOn) {
            PreventEmptyToggle(isOn, toggleCollection, toggleDeck);
		}
        
        private void HandleCollectionDeckChange(bool isOn) {
            PreventEmptyToggle(isOn, toggleDeck, toggleCollection);
        }
        
        private void HandleFavoriteNormalChange(bool isOn) {
            PreventEmptyToggle(isOn, toggleUnfavorite, toggleFavorite);
        }

        private void HandleFavoriteFavoriteChange(bool isOn) {
            PreventEmptyToggle(isOn, toggleFavorite, toggleUnfavorite);
        }

        /// <summary>
        /// Only a toggle being switched off is checked; if its partner is also off, the partner is
        /// turned back on. Turning the partner on calls its own handler with true, which returns at
        /// once.
        /// </summary>
        private void PreventEmptyToggle(bool isOn, Toggle selected, Toggle partner) {
            if (isOn) return;
            
            if (!selected.isOn && !partner.isOn) {
                selected.isOn = false;
                partner.isOn = true;
            }
        }

		/// <summary>
		/// Pushing min back down to max fires this handler again with an equal value, which ends
		/// the chain; HandleMaxChange mirrors this from the other side.
		/// </summary>
		private void HandleMinChange (float value) {
			if (value > momentumMax.value) {
				momentumMin.value = momentumMax.value;
			}
			UpdateCostDisplay ();
		}

		private void HandleMaxChange (float value) {
			if (value < momentumMin.value) {
				momentumMax.value = momentumMin.value;
			}
			UpdateCostDisplay ();
		}

		/// <summary>
		/// A click outside the range extends the nearer end, and a click inside moves the closer
		/// handle. For example, with min 2 and max 6, clicking 3 sets min to 3, while clicking 4 is
		/// a tie that moves min first and max on the next tie.
		/// </summary>
		public void CostValueClicked (int value) {
			if (value < momentumMin.value) {
				momentumMin.value = value;
			} else if (value > momentumMax.value) {
				momentumMax.value = value;
			} else {
				int distToMin = Mathf.Abs (value - Mathf.RoundToInt (momentumMin.value));
				int distToMax = Mathf.Abs (value - Mathf.RoundToInt (momentumMax.value));
				if (distToMin == distToMax) {
					if (!usedMinLast) {
						momentumMin.value = value;
					} else {
						momentumMax.value = value;
					}
					usedMinLast = !usedMinLast;
				} else if (distToMin < distToMax) {
					momentumMin.value = value;
				} else {
					momentumMax.value = value;
				}
			}
		}

		private void UpdateCostDisplay () {
			costBand.gameObject.SetActive (momentumMin.value != momentumMax.value);
			// The band stretches between the two handle anchors and is hidden when both sliders
			// hold the same value.
			costBand.anchorMin = new Vector2 (momentumMin.handleRect.anchorMin.x, 0.5f);
			costBand.anchorMax = new Vector2 (momentumMax.handleRect.anchorMin.x, 0.5f);

			bool active;
			for (int i = 0; i < hexes.Length; i++) {
				// Hex i is lit when i lies within the slider range. hexTexts is indexed alongside
				// hexes, so it needs at least as many entries.
				active = i >= momentumMin.value && i <= momentumMax.value;
				hexes [i].color = active ? Config.positiveColor : Config.positiveColorDark;
				hexTexts [i].color = active ? Color.white : Config.cardCostDisabled;
			}
		}

		private void ConfirmPopup () {
			if (onFilterConfirmed != null) {
				onFilterConfirmed (GenerateFilter (), GetSorting());
			}

			ClosePopup ();
		}

		public void ClosePopup () {
			ScreenManager.TriggerRemoveTopOverlay ();
		}

		private void UpdateFromFilter (CardFilter filter) {
			textFilter = filter.filterText;

			// Found Source
			toggleCollection.isOn = filter.showUnknownCards;
			toggleDeck.isOn = filter.showKnownCards;

			// Source
			toggleUnfavorite.isOn = filter.showValuableTrash;
			toggleFavorite.isOn = filter.showValaubleLuxury;

			// Status
			toggleWounded.isOn = filter.showEquipTool;
			toggleBlessed.isOn = filter.showLeaderCards;
			toggleNormal.isOn = filter.showConvoyCards;

			// Rarity
			for (int i = 0; i < filter.rarityFilter.Length; i++) {
				rarityToggles [i].isOn = filter.rarityFilter [i];
			}

			// Cost
			float min = momentumMin.minValue;
			float max = momentumMax.maxValue;
			bool last = false;
			for (int i = 0; i < filter.costFilter.Length; i++) {
				if (filter.costFilter[i] != last) {
					if (filter.costFilter [i]) { // Swtiched to on - min
						min = i;
					} else { // Switched to off - max
						max = i - 1;
						break;
					}
				}
				last = filter.costFilter [i];
			}

			momentumMin.value = min;
			momentumMax.value = max;
			UpdateCostDisplay ();
		}

		private CardFilter GenerateFilter () {
			// A fresh filter is built rather than the incoming one being changed; textFilter is
			// passed through unchanged from the filter given to Init.
			var filter = new CardFilter ();
			filter.filterText = textFilter;

			// Source
			filter.showUnknownCards = toggleCollection.isOn;
			filter.showKnownCards = toggleDeck.isOn;

			// Source
			filter.showValuableTrash = toggleUnfavorite.isOn;
			filter.showValaubleLuxury = toggleFavorite.isOn;

			// Status
			filter.showEquipTool = toggleWounded.isOn;
			filter.showLeaderCards = toggleBlessed.isOn;
			filter.showConvoyCards = toggleNormal.isOn;

			// Rarity
			filter.rarityFilter = new bool[4];
			for (int i = 0; i < filter.rarityFilter.Length; i++) {
				filter.rarityFilter[i] = rarityToggles [i].isOn;
			}

			// Cost
			filter.costFilter = new bool[9];
			for (int i = 0; i < filter.costFilter.Length; i++) {
				filter.costFilter[i] = i >= momentumMin.value && i <= momentumMax.value;
			}

			filter.isFilterDirty = true;
			return filter;
		}

		private void UpdateFromSorting (CardSortType sorting) {
			toggleSortCost.isOn = sorting == CardSortType.ByCost;
			toggleSortRarity.isOn = sorting == CardSortType.ByRarity;
			toggleSortNewest.isOn = sorting == CardSortType.ByNewest;
			toggleSortFaction.isOn = sorting == CardSortType.ByFaction;
		}

		/// <summary>
		/// The first checked sort toggle wins, in this order; if none is checked, ByCost is
		/// returned.
		/// </summary>
		private CardSortType GetSorting () {
			if (toggleSortCost.isOn) {
				return CardSortType.ByCost;
			}
			if (toggleSortRarity.isOn) {
				return CardSortType.ByRarity;
			}
			if (toggleSortNewest.isOn) {
				return CardSortType.ByNewest;
			}
			if (toggleSortFaction.isOn) {
				return CardSortType.ByFaction;
			}

			return CardSortType.ByCost;
		}
	}
}
