using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict.Views;
using Nortevik.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views
{

    /// <summary>
    /// Shows a power's sprite and full tooltip text, and hides its whole GameObject when given
    /// null.
    /// </summary>
    public class PowerDetailView : PowerBaseView
    {
        [SerializeField] Image icon;
        [SerializeField] TextMeshProUGUI description;

        public override void SetPower(Power power, int ammo = 1)
        {
            if (power == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // Reactivates the view, since an earlier null call may have hidden it.
            gameObject.SetActive(true);

            icon.sprite = power.image;
            description.text = power.GetTooltip();
        }
    }
}
