/*
 * Fills a details panel for one cargo item. It shows the name, type, flavor text and image, a hint
 * line, and, for equipment, its card deck and buffs. ShowCargoDetails is the entry point: null
 * hides the panel. Otherwise it clears the item's isNew flag, casts the item to Valuable or
 * Equipment, runs the four Show helpers and then activates the panel. Init must run once to
 * connect the action and detail buttons to onActionClick and onDetailClick. The action button's
 * text, value line and interactivity are set separately through the Set methods, and
 * ShowCargoDetails does not change them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using TMPro;

using Nortevik.Localization;

using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Convoy.Views
{
    public class CargoDetailsView : MonoBehaviour
    {
        [Header("Base Info")]
        [SerializeField] private TextMeshProUGUI cargoName;
        [SerializeField] private TextMeshProUGUI cargoType;
        [SerializeField] private TextMeshProUGUI flavorText;
        [SerializeField] private Image cargoImage;

        [Header("Effect")]
        [SerializeField] protected ConflictCardMiniListView cardMiniList;
        [SerializeField] protected BuffMiniListView buffMiniList;
        [SerializeField] private TextMeshProUGUI functionText;
        [SerializeField] private TextMeshProUGUI valueDescription;

        [Header("Actions")]
        [SerializeField] private Button detailButton;
        [SerializeField] private Button actionButton;
        [SerializeField] private TextMeshProUGUI detailButtonText;
        [SerializeField] private TextMeshProUGUI actionButtonText;
        /// <summary>
        /// When this is false, equipment shows no flavor text; cargo that is not equipment shows
        /// flavor text either way.
        /// </summary>
        [SerializeField] private bool showFlavorForEquipment = true;

        public event Action onActionClick;
        public event Action onDetailClick;
        public void Init()
        {
            actionButton.onClick.AddListener(HandleOnActionClick);
            detailButton.onClick.AddListener(HandleOnDetailClick);
        }

        public void DeInit()
        {

        }

        protected void Show()
        {
            gameObject.SetActive(true);
        }
        protected void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ShowCargoDetails(Cargo cargo)
        {
            // if no cargo; hide
            if (cargo == null)
            {
                Hide();
                return;
            }

            // unflag as new
            cargo.isNew = false;

            // check if valuable or equipment
            Valuable valuable = cargo as Valuable;
            Equipment equip = cargo as Equipment;

            // At most one of valuable and equip is non-null. Cargo of any other subtype gets base
            // info only, and its hint, deck and buffs are hidden.
            ShowBaseInfo(cargo, equip);
            // Only the valuable is passed here, so the gear branch of ShowFunctionDescription is
            // not reached from this call and equipment gets no hint text.
            ShowFunctionDescription(valuable);
            ShowEquipmentDeck(equip);
            ShowEquipmentBuffs(equip, valuable);

            Show();
        }

        protected void ShowBaseInfo(Cargo item, Equipment equip = null)
        {
            if (cargoName != null)
            {
                string result = item != null ? Localizer.Get(item.GetName()) : LocaStrings.empty;
                cargoName.text = result;

                // Equipped items have their name drawn in xpColor; every other item uses
                // focusedColor.
                if(equip != null && equip.isEquipped)
                {
                    cargoName.color = Config.xpColor;
                }
                else
                {
                    // default
                    cargoName.color = Config.focusedColor;
                }
            }

            if (flavorText != null)
            {
                // && binds tighter than ||, so this reads as (item != null &&
                // showFlavorForEquipment) || !(item is Equipment). For example, equipment with
                // showFlavorForEquipment false gives false || false and so an empty string, while
                // a Valuable gives true whatever the flag is.
                string result = (item != null && showFlavorForEquipment || !(item is Equipment)) ? Localizer.Get(item.GetDescription()).Trim() : string.Empty;
                // The trimmed text decides visibility, so a description made only of whitespace
                // hides the line.
                flavorText.gameObject.SetActive(result.Length > 0);
                flavorText.text = result;
            }

            if (cargoType != null)
            {
                string result = (item != null) ? Localizer.Get(item.GetCargoTypeName()).Trim() : string.Empty;
                cargoType.gameObject.SetActive(result.Length > 0);
                cargoType.text = result;
            }

            if (cargoImage != null)
            {
                // The image is shown only when an item is given.
                cargoImage.gameObject.SetActive(item != null);
                cargoImage.sprite = item != null ? item.GetImage() : null;
            }
        }

        protected void ShowFunctionDescription(Valuable item, Equipment gear = null)
        {
            // Visibility is set before the type checks and may be switched off again in the final
            // else.
            functionText.gameObject.SetActive(item != null || gear != null);

            // any function tabs to show
            if (item == null && gear == null) return;

            if (gear != null)
            {
                functionText.text = LocaStrings.equipmentHint;
            }
            else if (item.valuableType == Valuable.ValuableType.Food)
            {
                functionText.text = LocaStrings.valuablesHintFood;
            }
            else if (item.valuableType == Valuable.ValuableType.Luxury)
            {
                functionText.text = LocaStrings.valuablesHintLuxury;
            }
            else if (item.valuableType == Valuable.ValuableType.Trash)
            {
                functionText.text = LocaStrings.valuablesHintTrash;
            }
            else
            {
                // Valuable types other than Food, Luxury and Trash have no hint, so the text shown
                // above is hidden again.
                functionText.gameObject.SetActive(false);
            }
        }
        private void ShowEquipmentDeck(Equipment item)
        {
            // Valuables and null get no deck list; only equipment shows its active cards.
            if (item == null) cardMiniList.Hide();
            else cardMiniList.ShowDeck(item.GetActiveCards());
        }
        private void ShowEquipmentBuffs(Equipment item, Valuable valuable)
        {
            if (item != null)
            {
                buffMiniList.ShowPower(item.GetPower());
                buffMiniList.ShowBuffs(item.GetConflictBoardBuffs(), item.GetHitpointBonus(), item.GetArmorBonus());
                // UpdateVisibility runs after both Show calls, which set what the list contains.
                buffMiniList.UpdateVisibility();
            }
            else if (valuable != null && valuable.linkedTemplate.Asset is ValuableDataLuxury asset && asset.HasBuff())
            {
                // A non-equipment valuable shows a buff only when its template asset is a
                // ValuableDataLuxury that has a buff. That one board buff is built for the
                // valuable's level and shown with no power and with zero hitpoint and armor
                // bonuses.
                var boardBuffs = new System.Collections.Generic.List<BoardBuff>(1)
                {
                    asset.buff.GetBoardBuff(valuable.level),
                }; 

                buffMiniList.ShowPower(null);
                buffMiniList.ShowBuffs(boardBuffs, 0, 0);
                buffMiniList.UpdateVisibility();
            }
            else
            {
                // Reached for null, for valuables that are not luxury, and for luxury assets
                // without a buff.
                buffMiniList.Hide();
            }
        }

        // functionality
        public void SetActionButtonText(string text)
        {
            actionButtonText.text = text;
        }
        public void SetActionButtonValue(string text)
        {
            // valueDescription may be left unassigned in the inspector, and then this call does
            // nothing.
            if (valueDescription != null)
            {
                valueDescription.text = text;
                // Passing null hides the value line, but an empty string keeps it visible with no
                // text.
                valueDescription.gameObject.SetActive(text != null);
            }
        }
        public void SetActionButtonInteractive(bool interactive)
        {
            actionButton.interactable = interactive;
        }

        private void HandleOnActionClick()
        {
            onActionClick?.Invoke();
        }
        private void HandleOnDetailClick()
        {
            onDetailClick?.Invoke();
        }
    }
}
