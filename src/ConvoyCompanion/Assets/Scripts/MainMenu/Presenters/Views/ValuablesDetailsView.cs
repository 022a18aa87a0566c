/*
 * Fills an overlay popup with the details of one valuable item or a battery count, and plays a
 * window animation when the overlay hides. SetCargo marks the item as seen and fills in its
 * localized name, description and image. It then picks a hint line from the valuable's type and
 * shows a buff panel only when the item's template is a luxury with a buff. SetAsBattery reuses
 * the same fields for a battery total and always hides the buff panel. ClosePopup asks the screen
 * manager to remove the top overlay, which leads to OnStartHiding.
 */
using System.Collections;
using NowhereProphet.Conflict.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using NowhereProphet.Views;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using Nortevik.Localization;

namespace NowhereProphet.Convoy.Views
{
    public class ValuablesDetailsView : AbstractOverlayController
    {
        [SerializeField] TextMeshProUGUI cargoName;
        [SerializeField] Image cargoImage;
        [SerializeField] TextMeshProUGUI flavorText;
        [SerializeField] TextMeshProUGUI functionText;
        [SerializeField] PopupWindowAnimator windowAnimator;

        [SerializeField] BuffTravelView buffView;

        [SerializeField] Sprite batteryImage;

        public override IEnumerator OnStartHiding(ScreenParams screenParams, AnimationParams animParams)
        {
            windowAnimator.TriggerHideAnim();
            // Waits scaled time for the hide animation before the overlay goes on hiding.
            yield return new WaitForSeconds(0.11f);
        }

        public void SetCargo(Valuable cargo)
        {
            // Opening the details marks the item as seen.
            cargo.isNew = false;
            cargoName.text = Localizer.Get(cargo.GetName());
            flavorText.text = Localizer.Get(cargo.GetDescription());
            cargoImage.sprite = cargo.GetImage();

            if (cargo.valuableType == Valuable.ValuableType.Food)
            {
                functionText.text = LocaStrings.valuablesHintFood;
            }
            else if (cargo.valuableType == Valuable.ValuableType.Luxury)
            {
                functionText.text = LocaStrings.valuablesHintLuxury;
            }
            else if (cargo.valuableType == Valuable.ValuableType.Waste)
            {
                functionText.text = LocaStrings.valuablesHintTrash;
            }
            else if (cargo.valuableType == Valuable.ValuableType.Followers)
            {
                functionText.text = LocaStrings.valuablesHintFollower;
            }
            else
            {
                // Types without a hint clear the line, so text from an item shown earlier does not
                // remain.
                functionText.text = string.Empty;
            }

            var luxury = cargo.linkedTemplate.Asset as ValuableDataLuxury;
            if (luxury != null && luxury.HasBuff())
            {
                // The buff is read at the cargo's level, so the same luxury can show different
                // values at different levels.
                buffView.SetBuff(luxury.buff.GetBoardBuff(cargo.level), Buff.Source.Innate);
            }
            else
            {
                buffView.Hide();
            }
        }

        public void SetAsBattery(int numBats)
        {
            cargoImage.sprite = batteryImage;
            cargoName.text = LocaStrings.NumBatteries(numBats);
            flavorText.text = LocaStrings.batteryDetailsFlavor;
            functionText.text = LocaStrings.batteryDetailsHint;

            // Batteries have no buff, so any buff panel left from an earlier item is hidden.
            buffView.Hide();
        }

        public void ClosePopup()
        {
            ScreenManager.TriggerRemoveTopOverlay();
        }
    }
}
