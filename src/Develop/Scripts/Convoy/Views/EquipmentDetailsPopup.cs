/*
 * Overlay popup that shows the details of one Equipment item: the base info panel, a type icon,
 * its power and buffs, and at most one card. It also offers dismantling. Init must run first; it
 * builds the single card view, registers the static instance and hides the popup. SetEquipment
 * fills all sections and then sizes the window from the powers area. Closing goes through the
 * screen manager, and onClose is raised once the overlay has finished hiding.
 */
using System;
using System.Collections;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Progress;
using NowhereProphet.Views;
using Nortevik.Localization;
using Nortevik.Stats;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace NowhereProphet.Convoy.Views {
	public class EquipmentDetailsPopup : AbstractOverlayController {
		// Singleton! Yes!
		public static EquipmentDetailsPopup instance;

		private Equipment selectedItem;

		[SerializeField] private PopupWindowAnimator windowAnimator;
		[SerializeField] private RectTransform windowSize;

		[Header("Base Info")]
		[SerializeField] private EquipmentDetailsBase equipmentDetailsBase;
		[SerializeField] private Image typeIcon;
		[SerializeField] private Sprite iconEquipWeapon;
		[SerializeField] private Sprite iconEquipArmor;
		[SerializeField] private Sprite iconEquipMisc;

		[Header("Powers")]
		[SerializeField] private RectTransform powersParent;
		[SerializeField] private BuffMiniListView buffMiniList;

		[Header("Cards")]
		[SerializeField] private Transform cardParent;
		[SerializeField] private CardViewVisuals cardViewPrefab;
		private CardViewVisuals cardView;

		[SerializeField] private Button btnDismantle;

		[SerializeField] private float minWindowWize = 600f;
		[SerializeField] private float maxWindowWize = 900f;

		public event Action onClose;

		public void Init () {
			// Prepare cardviews
			if (cardView == null) {
				BuildCardView ();
			}

			// Singleton
			instance = this;

			// The popup starts hidden; it is shown later as an overlay.
			gameObject.SetActive (false);
		}

		private void OnDestroy () {
			instance = null;
		}

		private void BuildCardView () {
			cardView = Instantiate (cardViewPrefab);
			cardView.transform.SetParent (cardParent);
			cardView.transform.localScale = Vector3.one;
			cardView.transform.localPosition = Vector3.zero;
		}

		public void SetEquipment (Equipment item, bool canDismantle = false) {
			selectedItem = item;
			// The item is dereferenced straight away, so it must not be null. Viewing it clears
			// its isNew flag.
			selectedItem.isNew = false;
			btnDismantle.interactable = canDismantle;

			equipmentDetailsBase.SetEquipment (item);

			ShowEquipmentInfos ();

			// The height is computed after the buffs have been filled in, so it uses the powers
			// area's current size.
			windowSize.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, GetWindowHeight ());
		}

		public override IEnumerator OnStartShow (ScreenParams screenParams, AnimationParams animParams) {
			// This wait gives the window's show animation 0.16 s to play.
			yield return new WaitForSeconds (0.16f);
		}

		public override void OnShown (ScreenParams screenParams) {
			base.OnShown (screenParams);
			TutorialManager.ShowHelp ("equipment_details", false);
		}

		public override IEnumerator OnStartHiding (ScreenParams screenParams, AnimationParams animParams) {
			// The hide animation starts first, then 0.11 s passes before the overlay counts as
			// hidden.
			windowAnimator.TriggerHideAnim ();
			yield return new WaitForSeconds (0.11f);
		}

		public override void OnHidden (ScreenParams screenParams) {
			base.OnHidden (screenParams);

			// onClose is raised only after the hide has completed, not when ClosePopup is called.
			if (onClose != null) {
				onClose ();
			}
		}

		public override void OnKill (ScreenParams screenParams) {
		}

		private void ShowEquipmentInfos () {
			ShowVisuals();
			ShowBuffs();
			ShowCards();
		}

		private void ShowVisuals () {
			// Item types not listed in this switch keep whatever icon was shown before.
			switch (selectedItem.GetItemType()) {
				case Equipment.ItemType.Tool:
					typeIcon.sprite = iconEquipWeapon;
					break;
				case Equipment.ItemType.Armor:
					typeIcon.sprite = iconEquipArmor;
					break;
				case Equipment.ItemType.Gear:
					typeIcon.sprite = iconEquipMisc;
					break;
			}
		}

		private void ShowCards () {
			var cards = selectedItem.GetActiveCards();
			cardView.gameObject.SetActive(cards.Count > 0);
			// Only one card view exists, so with several cards a warning is logged and only the
			// first card is shown; with none the view stays hidden.
			if (cards.Count > 1) {
				Debug.LogWarning("[EquipmentDetailsPopup] Displaying more cards than cardViews are available!");
			} else if (cards.Count == 0) {
				return;
			}
			cardView.SetCard (cards[0], 0);
			
			// Writes true under the shown card's stat key in Conflict scope each time the card is
			// displayed.
			GameStats.SetStat (GameStatsScope.Conflict, StatKeys.GetCardKey(cards [0]), true);
		}

		private void ShowBuffs () {
			buffMiniList.ShowPower (selectedItem.GetPower());
			buffMiniList.ShowBuffs (selectedItem.GetAllBoardBuffs(), selectedItem.GetHitpointBonus(), selectedItem.GetArmorBonus(), 0);
			buffMiniList.UpdateVisibility();
		}

		public void ClosePopup () {
			ScreenManager.TriggerRemoveTopOverlay ();
		}

		public void DismantleItem () {
			// The item is trashed before the overlay is removed, so selectedItem is still the item
			// that was on screen.
			ConvoyHolder.Instance.TrashCargo (selectedItem);
			SoundManager.PlaySfx ("CargoDismantle");
			SoundManager.PlaySfx ("LeaderLevelup");
			ScreenManager.TriggerRemoveTopOverlay ();
		}

		private float GetWindowHeight () {
			float baseHeight = 130f;
			baseHeight += powersParent.sizeDelta.y;

			// The height is rounded up to the next 100 and then clamped. For example, a 240 powers
			// area gives 370, then 400, then the 600 minimum; a 650 area gives 780, then 800.
			baseHeight = Mathf.Ceil (baseHeight / 100f) * 100f;
			return Mathf.Clamp (baseHeight, minWindowWize, maxWindowWize);
		}
	}
}
