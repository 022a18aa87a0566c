/*
 * Shows a power compactly as a name label and an icon, with the full tooltip text moved into a
 * hover tooltip; a null power hides the view.
 */
using NowhereProphet.AssetPrototypes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views
{

    public class PowerMiniView : PowerBaseView
    {
        [SerializeField] Image icon;
        [SerializeField] TextMeshProUGUI label;
        [SerializeField] NowhereProphet.Views.TooltipTrigger tooltip;

        public override void SetPower(Power power, int ammo = 1)
        {
            if (power == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // Reactivates the view, since an earlier null call may have hidden it.
            gameObject.SetActive(true);
            label.text = power.GetDisplayName();
            icon.sprite = power.image;
            tooltip.text = power.GetTooltip();
        }
    }
}
