/*
 * Texts pass through Localizer.Get before display, and the two buttons are wired to Confirm and
 * Cancel. Both do nothing while the ScreenManager is locked, and otherwise ask it to remove the
 * top overlay.
 */
namespace NowhereProphet.Views
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using Nortevik.Localization;

    // Popup with a header, a description and a confirm and a cancel button; both buttons close it.
    public class SimplePopup : AbstractOverlayController
    {
        [SerializeField] private TextMeshProUGUI headerText;
        [SerializeField] private TextMeshProUGUI descriptionText;
        [SerializeField] protected Button confirmButton;
        [SerializeField] private TextMeshProUGUI confirmButtonText;
        [SerializeField] private Button cancelButton;
        [SerializeField] private TextMeshProUGUI cancelButtonText;

        /// <summary>
        /// Raised by Confirm before the overlay is removed; Cancel never raises it, so listeners
        /// hear only about confirmation.
        /// </summary>
        public event Action onPopupConfirmed;

        public override bool IsPopup
        {
            get { return true; }
        }

        /// <summary>
        /// An override must call base.Awake, as SimpleTextInputPopup does, or the buttons stay
        /// unwired.
        /// </summary>
        protected virtual void Awake()
        {
            confirmButton.onClick.AddListener(Confirm);
            cancelButton.onClick.AddListener(Cancel);
        }

        public void SetHeader(string text)
        {
            headerText.text = Localizer.Get(text);
        }

        public void SetDescription(string text)
        {
            descriptionText.text = Localizer.Get(text);
        }

        public void SetButtonText(string confirmText, string cancelText)
        {
            confirmButtonText.text = Localizer.Get(confirmText);
            cancelButtonText.text = Localizer.Get(cancelText);
        }

        public virtual void Confirm()
        {
            // The lock check comes first, so a click during a screen change neither raises
            // onPopupConfirmed nor removes an overlay.
            if (ScreenManager.IsLocked())
                return;

            if (onPopupConfirmed != null)
                onPopupConfirmed();

            ScreenManager.TriggerRemoveTopOverlay();
        }

        public void Cancel()
        {
            if (ScreenManager.IsLocked())
                return;

            ScreenManager.TriggerRemoveTopOverlay();
        }
    }
}
