/*
 * A compact buff display: an icon tinted by the buff's source and criticality, the name, the short
 * duration and the tooltip text. A null buff hides the object. SetAsArmorHealthBuff presents armor
 * and health totals as a pseudo-buff and chooses the icon by which total is zero. RequireComponent
 * guarantees a TooltipTrigger exists, but the methods write to the serialized tooltip field.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Views;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace NowhereProphet.Conflict.Views
{
    [RequireComponent(typeof(TooltipTrigger))]
    public class BuffMiniView : BuffTravelView
    {
        [SerializeField]
        private Image iconImage;
        [SerializeField]
        private TextMeshProUGUI nameText;
        [SerializeField]
        private TextMeshProUGUI durationText;

        [SerializeField]
        private TooltipTrigger tooltip;



        [Header("Item Stat display as Buff")]
        [SerializeField]
        private Sprite armorIcon;
        [SerializeField]
        private Sprite healthIcon;
        [SerializeField]
        private Sprite mixedIcon;


        public BuffMiniView()
        { }


        public override void SetBuff(BoardBuff buff, Buff.Source source = Buff.Source.Innate)
        {
            // A null buff is how callers hide an unused slot.
            if (buff == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            ShowImage(buff, source);

            UpdateName(buff);
            UpdateDuration(buff);
            UpdateTooltip(buff, source);
        }

        public override void SetAsArmorHealthBuff(int numArmor, int numHealth)
        {
            // (3,0) gives the armor icon, (0,2) health, and (3,2) mixed. (0,0) also gives armor
            // because numHealth is checked first.
            iconImage.sprite = (numHealth == 0) ? armorIcon : (numArmor == 0) ? healthIcon : mixedIcon;
            nameText.text = LocaStrings.StaticBuffArmorHealthName(numArmor, numHealth);
            durationText.text = string.Empty;
            // The tooltip shows the name in bold, then a newline and the description.
            tooltip.text = "<b>" + nameText.text + "</b>\n" + LocaStrings.StaticBuffArmorHealthDescription(numArmor, numHealth);
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
        }

        protected void ShowImage(BoardBuff buff, Buff.Source source)
        {
            iconImage.sprite = buff.GetImage();
            // The tint depends on both the source passed in and whether the buff asset is marked
            // critical.
            iconImage.color = Config.GetBuffSourceColor(source, buff.buffLink.Asset.isCritical);
        }

        protected void UpdateName(BoardBuff buff)
        {
            nameText.text = buff.GetDisplayName();
        }

        protected void UpdateDuration(BoardBuff buff)
        {
            durationText.text = buff.GetDurationDescriptionShort();
        }

        protected void UpdateTooltip(BoardBuff buff, Buff.Source source)
        {
            tooltip.text = buff.GetTooltipDescription(true, false, source);
        }
    }
}
