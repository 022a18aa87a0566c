/*
 * Main leader screen: portrait, stats, focus points, name, level-up button, a mini list of the
 * deck and the equipment slots. Init wires the slot events and the details popup; UpdateView
 * refreshes every section from the prophet. Slot clicks open a cargo selection popup or a details
 * popup and store currentSlotNum, which OnUncover uses to reset that slot's hover look and refresh
 * the deck when the overlay closes. Equipping and unequipping both go through EquipItem, which
 * changes the prophet and then refreshes slots, deck and stats. Deck and talent buttons navigate
 * through the TravelController passed to Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.UI;

using NowhereProphet.Conflict.Views;
using NowhereProphet.Travel.Views;
using NowhereProphet.Views;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Travel;
using NowhereProphet.Progress;

namespace NowhereProphet.Convoy.Views {
    public class OperatorDetailsOverview : AbstractScreenController {
         /// <summary>
         /// Set in Init and used only to switch to other travel screens.
         /// </summary>
         TravelController controller;

        [Header("Basic Info")]
        [SerializeField] Image operatorPortrait;
        [SerializeField] OperatorStatsView statView;
        [SerializeField] TextMeshProUGUI focusPts;
        [SerializeField] TextMeshProUGUI operatorNameText;
        [SerializeField] SimpleTextInputPopup renamePopupPrefab;
        /// <summary>
        /// The rename popup that is open, if any; cleared after confirmation.
        /// </summary>
        SimpleTextInputPopup currentPopup;
        
        [Header("Level Up & Deck")]
        [SerializeField] PulseFade skillActionIndicator;
        [SerializeField] Button levelUpButton;
        [SerializeField] ConflictCardMiniListView cardMiniList;

        [Header("Equipment")]
        [SerializeField] CargoCardSlot[] equipmentSlots;
        [SerializeField] EquipmentDetailsPopup equipmentDetailsPopup;
        [SerializeField] CargoSelectPopup cargoSelectPopupPrefab;
        /// <summary>
        /// Slot whose popup was opened last; it stays 0 until a slot is clicked. OnUncover
        /// range-checks it before use.
        /// </summary>
        int currentSlotNum;

        Operator prophet {
            get { return ConvoyHolder.Instance.prophet; }
        }

        /// <summary>
        /// Call once before use; repeated calls subscribe every slot handler again.
        /// </summary>
        public void Init(TravelController controller) {
            GetViewGameObject().SetActive(false);
            
            this.controller = controller;
            InitSlots();
            InitListeners();
        }

        //init components
        void InitSlots() {
            // Every slot raises clear, details and select events, and each handler reads the index
            // from the slot that fired.
            for (int i = 0; i < equipmentSlots.Length; i++) {
                equipmentSlots[i].Init();
                equipmentSlots[i].onSlotClearClicked += HandleOnSlotCleared;
                equipmentSlots[i].onSlotDetailsClicked += HandleOnShowSlotDetails;
                equipmentSlots[i].onSlotSelected += HandleOnSlotSelected;
            }
        }

        void InitListeners() {
            // Closing the details popup refreshes the whole view so any change made there is
            // shown.
            equipmentDetailsPopup.onClose += UpdateView;
        }        


        #region screen setup
        public override void OnCreate (ScreenParams screenParams) {
            base.OnCreate (screenParams);
            
            UpdateView();

            CampBackgroundView.Show(true);
        }

        public override void OnShown(ScreenParams screenParams) {
            base.OnShown(screenParams);

            ShowHelp();
        }

        /// <summary>
        /// Runs when an overlay above this screen closes: it clears the hover look of the last used
        /// slot and refreshes the deck.
        /// </summary>
        public override void OnUncover(ScreenParams screenParams) {
            base.OnUncover(screenParams);

            if (currentSlotNum >= 0 && currentSlotNum < equipmentSlots.Length) {
                equipmentSlots[currentSlotNum].SetUnhoverVisuals();
                UpdateDeck(); //when a card is equipped, just refresh the deck for now
            }            
        }

        /// <summary>
        /// Collects tutorial ids and shows them together. Level-up, equipment and new-slot hints
        /// each suppress the no-action hint, which is added only while the basics are unseen.
        /// Example: a new leader with nothing to do gets leader_basics and leader_noaction.
        /// </summary>
        void ShowHelp() {
            bool showBasic = false;
            List<string> helps = new List<string>(3);

            if (!TutorialManager.HasSeenTutorial("leader_basics")) {
                helps.Add("leader_basics");
                showBasic = true;
            }

            bool canLevelUp = ConvoyHolder.Instance.prophet.CanLevelUp();
            bool hasEquipment = ConvoyHolder.Instance.HasEquipment();
            bool hasNewSlot = Operator.HasOneUnlockedSlot(ConvoyHolder.Instance.prophet.Level.Value);

            if (canLevelUp) {
                helps.Add("leader_levelup");
                showBasic = false;
            }

            if (hasEquipment) {
                helps.Add("leader_equipment");
                showBasic = false;
            }

            if (hasNewSlot) {
                helps.Add("leader_newslot");
                showBasic = false;
            }

            if (showBasic && !TutorialManager.HasSeenTutorial("leader_basics")) {
                helps.Add("leader_noaction");
            }

            TutorialManager.ShowHelp(helps.ToArray(), false);
        }
        #endregion


        #region ui updates
        /// <summary>
        /// Returns with no prophet; otherwise refreshes stats, portrait, slots and deck in that
        /// order.
        /// </summary>
        public void UpdateView() {
            if (prophet == null) {
                return;
            }

            UpdateOperatorStats();
            UpdateOperatorPortrait();
            UpdateEquipmentSlots();
            UpdateDeck();
        }

        void UpdateOperatorStats() {
            //add stat points
            statView.SetOperator(prophet);
            levelUpButton.gameObject.SetActive(prophet.CanLevelUp());
            // The pulse shows only while the level-up button is visible and the level-up can also
            // be paid for.
            skillActionIndicator.gameObject.SetActive(levelUpButton.gameObject.activeSelf && prophet.CanPayForLevelUp());
            
            // The focus label shows numForgetPoints with the Focus stat icon.
            focusPts.text = LocaStrings.GetNumIconForConvoyStatChange(ConvoyStat.Focus, prophet.numForgetPoints);
        }

        void UpdateOperatorPortrait() {
        	operatorPortrait.sprite = prophet.GetPortrait(PortraitData.Action.IDLE);
        }

        /// <summary>
        /// The first pass walks cargo from the end, skips items that are not new or not equipment,
        /// and stops once both a new Tool and a new Gear have been found. The second pass gives
        /// each slot the flag for its type, and slots of any other type never blink.
        /// </summary>
        void UpdateEquipmentSlots() {
            bool hasItemNormalNew = false;
            bool hasItemGearNew = false;

            for (int i = ConvoyHolder.Instance.cargo.Count - 1; i >= 0; i--) {
                if (!ConvoyHolder.Instance.cargo[i].isNew) {
                    continue;
                }

                Equipment equip = ConvoyHolder.Instance.cargo[i] as Equipment;
                if (equip == null) {
                    continue;
                }

                if (!hasItemNormalNew && equip.GetItemType() == Equipment.ItemType.Tool) {
                    hasItemNormalNew = true;
                }

                if (!hasItemGearNew && equip.GetItemType() == Equipment.ItemType.Gear) {
                    hasItemGearNew = true;
                }

                if (hasItemNormalNew && hasItemGearNew) {
                    break;
                }
            }

            for (int i = 0; i < equipmentSlots.Length; i++) {
                Equipment.ItemType type = Operator.GetItemTypeForSlotNum(i);
                bool hasNew;

                if (type == Equipment.ItemType.Tool) {
                    hasNew = hasItemNormalNew;
                }
                else if (type == Equipment.ItemType.Gear) {
                    hasNew = hasItemGearNew;
                }
                else {
                    hasNew = false;
                }

                UpdatedEquippedCargoCardInSlot(i, hasNew);
            }
        }

        /// <summary>
        /// A slot counts as locked only when it is empty and not unlocked at the current level, so
        /// an item in such a slot is still shown. Only unlocked slots can blink. Returns whether
        /// the slot holds an item.
        /// </summary>
        bool UpdatedEquippedCargoCardInSlot(int slotNum, bool showBlink=false) {
            equipmentSlots[slotNum].SetCargo(prophet.equipment[slotNum]);
            bool hasItem = prophet.equipment[slotNum] != null;

            //update if this slot is usable or not
            bool isLocked = !hasItem && !IsSlotUnlocked(slotNum);
            equipmentSlots[slotNum].SetLocked(isLocked);
            equipmentSlots[slotNum].SetAction(!isLocked && showBlink);

            return hasItem;
        }

        /// <summary>
        /// Whether a slot is unlocked depends only on its index and the prophet's level.
        /// </summary>
        bool IsSlotUnlocked(int slotNum) {
            return Operator.IsSlotUnlocked(slotNum, ConvoyHolder.Instance.prophet.Level.Value);
        }

        void UpdateDeck() {
            cardMiniList.ShowDeck(prophet.GetLeaderCards(0, false));
        }

        #endregion


        #region callbacks
        /// <summary>
        /// Creates a new popup instance on each call, limits input to 32 characters and subscribes
        /// the confirm handler.
        /// </summary>
        public void ShowRenamePopup() {
            currentPopup = Instantiate(renamePopupPrefab);
            ScreenManager.TriggerShowOverlay(currentPopup, null, null);
            currentPopup.SetHeader(LocaStrings.operatorRenameHeader);
            currentPopup.SetDescription(LocaStrings.operatorRenameDescription);
            currentPopup.SetInitialText(prophet.name);
            currentPopup.SetMaxChars(32);
            currentPopup.SetContentType(TMP_InputField.ContentType.Standard);
            currentPopup.SetPlaceholderText(LocaStrings.operatorRenamePlaceholder);
            currentPopup.SetButtonText(LocaStrings.operatorRenameConfirm, LocaStrings.cancel);
            currentPopup.onPopupConfirmed += HandleOnNameConfirmed;
        }

        /// <summary>
        /// Input is trimmed, and blank input keeps the old name. The handler unsubscribes and drops
        /// the popup after every confirmation.
        /// </summary>
        void HandleOnNameConfirmed() {
            string text = currentPopup.GetTextInput();
            text = text.Trim();

            if (text.Length > 0) {
                prophet.SetName(text);
                operatorNameText.text = text;
            }

            currentPopup.onPopupConfirmed -= HandleOnNameConfirmed;
            currentPopup = null;
        }

        public void ShowTalentSelection() {
            controller.ShowTravelScreen(TravelData.TravelScreen.OperatorTalents);
        }

        #region equipment callbacks
        void HandleOnSlotCleared(CargoCardSlot slot) {
            // Passing null unequips whatever is in the slot.
            EquipItem(null, slot.GetIndex());
        }

        /// <summary>
        /// Selecting a locked slot does nothing.
        /// </summary>
        void HandleOnSlotSelected(CargoCardSlot slot) {
            int slotNum = slot.GetIndex();

            //show cargo selection
            if (IsSlotUnlocked(slotNum)) {
                ShowEquipSelection(slotNum);
            }
        }

        /// <summary>
        /// Out-of-range and empty slots are ignored; the index is stored so OnUncover can reset
        /// this slot once the popup closes.
        /// </summary>
        void HandleOnShowSlotDetails(CargoCardSlot slot) {
            int slotNum = slot.GetIndex();
            if (slotNum < 0 || slotNum >= prophet.equipment.Length) {
                return;
            }
            
            if (prophet.equipment[slotNum] == null) {
                return;
            }

            currentSlotNum = slotNum;

            equipmentDetailsPopup.gameObject.SetActive(true);
            equipmentDetailsPopup.SetEquipment(prophet.equipment[slotNum], true);

            ScreenManager.TriggerShowOverlay(equipmentDetailsPopup, null, null);
        }

        /// <summary>
        /// Each opening creates a new popup bound to the equip action for this slot.
        /// </summary>
        void ShowEquipSelection(int slotNum) {
            currentSlotNum = slotNum;

            CargoSelectPopup popup = Instantiate(cargoSelectPopupPrefab);
            popup.onSelectedCargo += HandleOnPopupSelectCargo;
            popup.onClosePopup += HandleOnCloseCargoSelect;
            popup.Init();
            popup.InitActionAndSlot(CargoGridManager.CargoActionType.Equip, slotNum);
            
            ScreenManager.TriggerShowOverlay(popup, null, null);
        }

        /// <summary>
        /// Non-equipment is ignored. Picking an item that is already equipped unequips
        /// currentSlotNum instead of equipping the item.
        /// </summary>
        void HandleOnPopupSelectCargo(Cargo cargo) {
            Equipment equip = cargo as Equipment;
            if (equip != null) {
                EquipItem(equip.isEquipped ? null : equip, currentSlotNum); //currentslot num may be cleared when popup opens
            }
        }

        /// <summary>
        /// Null unequips the slot. Slots, deck and stats are then refreshed because equipment can
        /// change all three, and the sound is chosen by whether an item was given.
        /// </summary>
        void EquipItem(Equipment item, int slot) {
            if (item != null) {
                prophet.EquipItem(item, slot);
            } else {
                prophet.UnequipItem(slot);
            }
            
            UpdateEquipmentSlots();
            UpdateDeck();
            UpdateOperatorStats();

            if (item == null) {
                SoundManager.PlaySfx("EquipmentUnequip");
            } else {
                SoundManager.PlaySfx("EquipmentEquip");
            }
        }

        /// <summary>
        /// Refreshes the slot visuals once the selection popup closes.
        /// </summary>
        void HandleOnCloseCargoSelect() {
            UpdateEquipmentSlots();
        }
        #endregion

        public void ShowDeck() {
            controller.ShowTravelScreen(TravelData.TravelScreen.OperatorDeck);
        }

        #endregion 

        /// <summary>
        /// True when the prophet has at least one learned buff; expects a prophet to exist.
        /// </summary>
        public bool IsShowingBuffList() {
            return prophet.learnedBuffs.Count > 0;
        }
    }
}
