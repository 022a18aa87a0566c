/*
 * Drives one slot button that shows either an equipped cargo item or an empty or locked
 * placeholder. It reports clicks through three events, each carrying the slot itself. Init must
 * run first: it hides the action indicator and placeholder icon and wires the three buttons.
 * SetCargo records whether the slot is filled, and that flag both changes the visuals and decides
 * whether clear and details clicks are passed on. Owners tell slots apart by the serialized index
 * that GetIndex returns.
 */
using Nortevik.UIExtensions;
using System;
using UnityEngine;
using UnityEngine.UI;
using NowhereProphet.Views;

namespace NowhereProphet.Convoy.Views
{
    public class CargoCardSlot : MonoBehaviour
    {
        [Header("Buttons")]
        [SerializeField] private Button buttonSlot;
        [SerializeField] private Button buttonClear;
        [SerializeField] private Button buttonDetails;
        [Header("Visuals")]
        [SerializeField] private ImageBeveled slotBG;
        [SerializeField] private HoverableOutline slotOutline;
        [SerializeField] private Image equipmentIcon;
        [SerializeField] private PulseFade actionIndicator;
        /// <summary>
        /// This is a fixed, inspector-assigned position, and GetIndex returns it unchanged.
        /// </summary>
        [SerializeField] private int index;
        [Header("Visual Defines")]
        [SerializeField] private Sprite lockedSymbol;
        [SerializeField] private Color slotEmptyColor;
        [SerializeField] private Material equipMaterial;

        private bool isFilled = false;

        public event Action<CargoCardSlot> onSlotSelected;
        public event Action<CargoCardSlot> onSlotDetailsClicked;
        public event Action<CargoCardSlot> onSlotClearClicked;
        public void Init()
        {
            actionIndicator.gameObject.SetActive(false);
            equipmentIcon.gameObject.SetActive(false);

            buttonSlot.onClick.AddListener(SelectSlot);
            buttonClear.onClick.AddListener(ClearSlot);
            buttonDetails.onClick.AddListener(ShowSlotDetails);
        }

        public void SetLocked(bool isLocked)
        {
            // When overrideSprite is null, the Image falls back to its own sprite, so unlocking
            // brings back the normal placeholder icon.
            equipmentIcon.overrideSprite = isLocked ? lockedSymbol : null;
            slotOutline.SetHoverable(!isLocked, true);
            // A locked slot cannot raise onSlotSelected, because its button stops responding.
            buttonSlot.interactable = !isLocked;
        }

        public void SetCargo(Cargo cargo)
        {
            // This flag gates ClearSlot and ShowSlotDetails, so it must be updated before any of
            // those clicks matter.
            isFilled = cargo != null;

            buttonClear.gameObject.SetActive(isFilled);
            buttonDetails.gameObject.SetActive(isFilled);

            // The placeholder icon, including the lock symbol, shows only while the slot is empty.
            // A filled slot draws the cargo art on slotBG instead.
            equipmentIcon.gameObject.SetActive(!isFilled);

            // With null cargo each ternary takes its empty branch and never touches cargo.
            // SetCargo(null) therefore gives the empty color, no sprite and the default material.
            slotBG.color = isFilled ? cargo.GetHueColor() : slotEmptyColor;
            slotBG.sprite = isFilled ? cargo.GetImage() : null;

            slotBG.material = isFilled ? equipMaterial : null;
        }

        public int GetIndex()
        {
            return index;
        }

        public void SetAction(bool hasAction)
        {
            actionIndicator.gameObject.SetActive(hasAction);
        }

        public void SetUnhoverVisuals()
        {
            slotOutline.SetHovered(false);

            // Writing the normal colors straight to the canvas renderers overrides any hover or
            // pressed tint still left from the buttons' color transitions.
            buttonDetails.targetGraphic.canvasRenderer.SetColor(buttonDetails.colors.normalColor);
            buttonClear.targetGraphic.canvasRenderer.SetColor(buttonClear.colors.normalColor);
        }

        private void ClearSlot()
        {
            // The clear and details buttons are hidden when the slot is empty, and this guard also
            // drops a click that arrives anyway.
            if (!isFilled)
            {
                return;
            }

            onSlotClearClicked?.Invoke(this);
        }

        private void ShowSlotDetails()
        {
            if (!isFilled)
            {
                return;
            }

            onSlotDetailsClicked?.Invoke(this);
        }
        private void SelectSlot()
        {
            // Selection is raised whether the slot is filled or not, so listeners must handle
            // empty slots.
            onSlotSelected?.Invoke(this);
        }
    }
}
