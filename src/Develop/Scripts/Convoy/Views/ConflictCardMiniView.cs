/*
 * Shows one card entry from a ConflictCardMiniWrapper (card, amount, wounds, compareAmount) as a
 * small clickable tile. SetLinkedObject is the entry point: a null wrapper hides the tile, an
 * amount of zero keeps an empty box with its children hidden, and any other amount fills in the
 * card visuals and then colours the amount against compareAmount. Submit and click events are only
 * forwarded to the two public events. Hover highlighting and its sound run only while something
 * listens to onButtonClicked.
 */
using System;
using Nortevik.Localization;
using NowhereProphet.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views {
	public class ConflictCardMiniView : LinkedObjectButton<ConflictCardMiniWrapper>, IPointerEnterHandler, IPointerExitHandler {
		[SerializeField] private TextMeshProUGUI cardName;
		[SerializeField] private Image cardImageBG;
		[SerializeField] private Image cardImage;
		[SerializeField] private TextMeshProUGUI cardCost;
		[SerializeField] private Image rarityIndicator;
		[SerializeField] private Image typeIndicator;
		[SerializeField] private RectTransform amountIndicator;
		[SerializeField] private TextMeshProUGUI amountText;
		/// <summary>
		/// Optional hover highlight; every access checks it for null, and ShowBox resets its alpha
		/// to 0 on each rebind.
		/// </summary>
		[SerializeField] private Graphic outline;

		/// <summary>
		/// Both events pass this view along, so one handler can serve many tiles and tell them
		/// apart.
		/// </summary>
		public event Action<ConflictCardMiniView, BaseEventData> onButtonSubmit;
		public event Action<ConflictCardMiniView, PointerEventData> onButtonClicked;


		public override void SetLinkedObject (ConflictCardMiniWrapper wrapper) {
			base.SetLinkedObject (wrapper);
			if (wrapper == null) {
				ShowBox (false);
				return;
			}

			// An amount of zero keeps the root active but empty, so the slot still takes up its
			// place while showing nothing.
			if (wrapper.amount == 0) {
				ShowBox (true);
				ShowChildren (false);
			} else {
				ShowBox (true);
				ShowChildren (true);
				UpdateContent ();
				CompareContent ();
			}
		}

		/// <summary>
		/// Resetting the outline alpha here keeps a hover highlight left from the previous binding
		/// from carrying over to the new content.
		/// </summary>
		private void ShowBox (bool state) {
			gameObject.SetActive (state);

			if (outline != null) {
				outline.canvasRenderer.SetAlpha (0f);
			}
		}

		/// <summary>
		/// Only direct children are toggled, which leaves the root and its button component active.
		/// </summary>
		private void ShowChildren (bool state) {
			foreach (Transform child in transform) {
				child.gameObject.SetActive (state);
			}
		}

		private void UpdateContent () {
			cardName.text = LinkedObject.card.GetDisplayName ();
			cardImage.sprite = LinkedObject.card.image;
			cardImageBG.enabled = LinkedObject.card.IsFollowerCard ();
			cardImageBG.color = Config.GetCardDescriptionColor (LinkedObject.card.deckType);

			int cardCostModifier = GetCardCostModifier();
			cardImage.gameObject.SetActive (true);
			// The shown cost is clamped at zero, e.g. a wounded card of cost 3 shows 2 and a
			// wounded card of cost 0 shows 0.
			cardCost.text = Mathf.Max (0, LinkedObject.card.momentumCost + cardCostModifier).ToString ();
			cardCost.color = Config.GetCardStatColor (1, 1 - cardCostModifier);

			// Common and Impossible cards get no rarity marker; every other rarity shows one in
			// its rarity colour.
			bool showRarity = LinkedObject.card.rarity != Rarity.Common && LinkedObject.card.rarity != Rarity.Impossible;
			rarityIndicator.gameObject.SetActive (showRarity);
			if (showRarity) {
				rarityIndicator.color = Config.GetCardRarityColor (LinkedObject.card.rarity, true);
			}

			// Positive wounds take the warning colour, negative wounds the xp colour, and zero
			// falls back to the deck type's bar colour.
			if (LinkedObject.wounds > 0) {
				typeIndicator.color = Config.warningColor;
			} else if (LinkedObject.wounds < 0) {
				typeIndicator.color = Config.xpColor;
			} else {
				typeIndicator.color = Config.GetCardMainBarColor (LinkedObject.card.deckType);
			}

			amountText.text = "x" + LinkedObject.amount;
			if (LinkedObject.amount == 0) {
				cardImage.canvasRenderer.SetAlpha (0.5f);
			} else {
				cardImage.canvasRenderer.SetAlpha (1f);
			}
		}

		/// <summary>
		/// Only positive wounds change the cost, lowering it by one; zero and negative wounds give
		/// 0.
		/// </summary>
		private int GetCardCostModifier () {
			if (LinkedObject.wounds > 0) {
				return -1;
			} else if (LinkedObject.wounds < 0) {
				return 0;
			} else {
				return 0;
			}
		}

		private void CompareContent () {
			// A compareAmount of -1 means there is nothing to compare against; otherwise fewer
			// than compareAmount turns red and more turns green, e.g. amount 2 against 3 is red.
			if (LinkedObject.amount == LinkedObject.compareAmount || LinkedObject.compareAmount == -1) {
				// Same
				amountText.color = Color.white;
			} else if (LinkedObject.amount < LinkedObject.compareAmount) {
				// Less
				amountText.color = Color.red;
			} else if (LinkedObject.amount > LinkedObject.compareAmount) {
				// More
				amountText.color = Color.green;
			}
		}

		/// <summary>
		/// Both overrides only raise the matching event and do not call the base implementation.
		/// </summary>
		public override void OnSubmit (BaseEventData eventData) {
			if (onButtonSubmit != null) {
				onButtonSubmit (this, eventData);
			}
		}

		public override void OnPointerClick (PointerEventData eventData) {
			if (onButtonClicked != null) {
				onButtonClicked (this, eventData);
			}
		}

		public void OnPointerEnter (PointerEventData eventData) {
			// Tiles with no click listener are not interactive, so they get no outline fade and no
			// hover sound.
			if (onButtonClicked == null || outline == null) return;
			outline.CrossFadeAlpha (1f, 0.1f, true);
			SoundManager.PlaySfx ("HoverCard");
		}

		public void OnPointerExit (PointerEventData eventData) {
			if (onButtonClicked == null || outline == null) return;
			outline.CrossFadeAlpha (0f, 0.1f, true);
		}
	}
}
