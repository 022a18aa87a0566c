/*
 * A selectable button bound to one Building. It shows the building's name, its icon, a colour for
 * its kind and a description of whether it can be used. Both a pointer click and a submit raise
 * onBuildingSelected with this button.
 */
using Nortevik.Localization;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace NowhereProphet.Travel.Views
{
    public class BuildingButton : NowhereProphet.Views.LinkedObjectButton<Building>
    {
        public event Action<BuildingButton> onBuildingSelected;

        [SerializeField] Image icon;
        [SerializeField] Button button;
        [SerializeField] TextMeshProUGUI text;
        [SerializeField] TextMeshProUGUI description;

        /// <summary>
        /// The base call must come first, because LinkedObject is read right after it. Linking null
        /// hides the button and skips all setup.
        /// </summary>
        public override void SetLinkedObject(Building newObject)
        {
            base.SetLinkedObject(newObject);

            if (LinkedObject == null)
            {
                gameObject.SetActive(false);
                return;
            }
            SetBaseInfo();

            UpdateView();

            icon.gameObject.SetActive(true);
        }

        /// <summary>
        /// The colour priority is dangerous, then major, then the positive colour for any other
        /// building.
        /// </summary>
        private void SetBaseInfo()
        {
            text.text = LinkedObject.GetName();
            ColorBlock colors = button.colors;
            if (LinkedObject.isDangerous)
            {
                colors.normalColor = Config.warningColor;
            }
            else if (LinkedObject.isMajor)
            {
                colors.normalColor = Config.xpColor;
            }
            else
            {
                colors.normalColor = Config.positiveColor;
            }

            // ColorBlock is a struct, so the edited copy only takes effect once it is assigned
            // back.
            button.colors = colors;

            // Set icon
            if (LinkedObject.iconType != Building.IconType.None)
            {
                icon.sprite = SpriteDirectory.GetSpriteForBuildingIconType(LinkedObject.iconType);
            }
            else
            {
                icon.sprite = SpriteDirectory.GetSpriteForBuildingType(LinkedObject.buildingType);
            }
        }

        /// <summary>
        /// The description and the interactable state both follow CanBeUsed, so calling this again
        /// refreshes the button after the building's usability changes.
        /// </summary>
        public void UpdateView()
        {
            if (LinkedObject == null)
            {
                return;
            }

            description.text = LocaStrings.GetBuildingDescription(LinkedObject.buildingType, LinkedObject.CanBeUsed());
            button.interactable = LinkedObject.CanBeUsed();
        }

        /// <summary>
        /// Keyboard or controller submit behaves exactly like a pointer click.
        /// </summary>
        public override void OnSubmit(BaseEventData eventData)
        {
            if (onBuildingSelected != null)
            {
                onBuildingSelected(this);
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (onBuildingSelected != null)
            {
                onBuildingSelected(this);
            }
        }
    }
}
