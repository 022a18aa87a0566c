/*
 * A button view linked to one Cargo. Setting the linked object redraws the name, image, tint and
 * new badge, or blanks them all when the cargo is null. Clicking or submitting raises
 * onCardSelected with this card in place of the base button behaviour. The outline's shown and
 * active states are set from outside.
 */
using System;
using Nortevik.Localization;
using NowhereProphet.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views
{
    public class CargoCard : LinkedObjectButton<Cargo>
    {
        [SerializeField] private SimpleOutline outline;
        [SerializeField] private TextMeshProUGUI cargoName;
        [SerializeField] private Image cargoImage;
        [SerializeField] private GameObject newIndicator;

        public event Action<CargoCard> onCardSelected;

        public override void SetLinkedObject(Cargo cargo)
        {
            base.SetLinkedObject(cargo);
            UpdateView();
        }

        private void UpdateView()
        {
            // A null cargo clears the sprite, resets the tint to white and removes the active
            // mark, so a pooled card left unused shows nothing stale.
            if (LinkedObject == null)
            {
                cargoName.text = string.Empty;
                cargoImage.sprite = null;
                cargoImage.color = Color.white;
                newIndicator.SetActive(false);
                outline.MarkAsActive(false);
                return;
            }

            cargoName.text = Localizer.Get(LinkedObject.GetName());
            cargoImage.sprite = LinkedObject.GetImage();
            cargoImage.color = LinkedObject.GetHueColor();
            UpdateNewStatus();
        }

        public void UpdateNewStatus()
        {
            // Can be called alone after the cargo's isNew flag changes; it handles a null link
            // itself.
            newIndicator.SetActive(LinkedObject != null && LinkedObject.isNew);
        }

        public void ShowOutline(bool state)
        {
            outline.EnableOutline(state);
        }

        public void MarkAsActive(bool active)
        {
            outline.MarkAsActive(active);
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            if (onCardSelected != null)
                onCardSelected(this);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (onCardSelected != null)
                onCardSelected(this);
        }
    }
}
