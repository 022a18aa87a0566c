/*
 * An input field is added to SimplePopup, and its text gates confirmation. The confirm button's
 * interactable state is updated on every text change. Both the button and submitting from the
 * field go through the overridden Confirm, which refuses blank text unless canConfirmEmptyText is
 * set. onPopupClosed fires from OnKill, before the base kill logic runs.
 */
namespace NowhereProphet.Views
{
    using System;
    using UnityEngine;
    using TMPro;
    using Nortevik.Localization;

    // SimplePopup with a text field; confirming needs some text unless canConfirmEmptyText.
    public class SimpleTextInputPopup : SimplePopup
    {
        [SerializeField] private TMP_InputField inputField;
        [SerializeField] private TextMeshProUGUI placeholderText;

        public bool canConfirmEmptyText;

        public event Action onPopupClosed;

        protected override void Awake()
        {
            base.Awake();
            inputField.onValueChanged.AddListener(HandleOnTextChanged);
            inputField.onSubmit.AddListener(HandleOnSubmit);
        }

        public override void OnShown(ScreenParams screenParams)
        {
            base.OnShown(screenParams);
            // Runs the check once on show so the button matches whatever text the field already
            // holds, even if it has not changed since Awake.
            HandleOnTextChanged(inputField.text);
            inputField.ActivateInputField();
        }

        public override void OnKill(ScreenParams screenParams)
        {
            if (onPopupClosed != null)
                onPopupClosed();

            base.OnKill(screenParams);
        }

        public string GetTextInput()
        {
            return inputField.text;
        }

        public void SetInitialText(string text)
        {
            inputField.text = text;
        }

        public void SetPlaceholderText(string text)
        {
            placeholderText.text = Localizer.Get(text);
        }

        public void SetMaxChars(int maxChars)
        {
            inputField.characterLimit = maxChars;
        }

        public void SetContentType(TMP_InputField.ContentType contentType)
        {
            inputField.contentType = contentType;
        }

        public override void Confirm()
        {
            if (!CanConfirm())
                return;

            base.Confirm();
        }

        private bool CanConfirm()
        {
            // Trim makes whitespace-only text count as empty: "  " gives length 0 and cannot
            // confirm.
            return canConfirmEmptyText || inputField.text.Trim().Length > 0;
        }

        private void HandleOnTextChanged(string text)
        {
            confirmButton.interactable = CanConfirm();
        }

        private void HandleOnSubmit(string text)
        {
            // Submitting uses the same gated Confirm as the button, so submitting blank text does
            // nothing.
            Confirm();
        }
    }
}
