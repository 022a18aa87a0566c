/*
 * Error scene. DisplayError stores an error code in DataTransfer and loads build index 5. There
 * this controller shows the localized message and fades in from black. Once the fade is over, any
 * input or a CloseScreen call fades to black and returns to build index 1 through the loading
 * screen.
 */
using NowhereProphet.Views;
using Nortevik.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NowhereProphet.Menu
{
    public class ErrorScreenController : MonoBehaviour
    {
        public TextMeshProUGUI headerText;
        public TextMeshProUGUI descriptionText;

        public BlackoutFader fadeOverlay;
        
        private bool canSkip = false;
        
        public static void DisplayError(string errorCode)
        {
            DataTransfer.Set("errorCode", errorCode);
            SceneManager.LoadScene(5);
        }

        private void Start()
        {
            UpdateText();
            fadeOverlay.FadeFromBlack();
            Invoke("FadeOutDone", fadeOverlay.durationFadeFromBlack);
        }

        private void UpdateText()
        {
            string code = DataTransfer.GetString("errorCode");

            headerText.text = Localizer.Get("ERROR");

            if(string.IsNullOrEmpty(code))
            {
                descriptionText.text = Localizer.Get("ERROR_UNKNOWN");
            }
            else
            {
                // The key is ERROR_ plus the upper-cased code, so the code "timeout" reads
                // ERROR_TIMEOUT. A null or empty code uses ERROR_UNKNOWN.
                descriptionText.text = Localizer.Get("ERROR_"+code.ToUpper());
            }
        }

        private void FadeOutDone()
        {
            canSkip = true;
        }

        private void Update()
        {
            if(!canSkip) { return; }

            if(InputHelper.AnyInputDown)
            {
                CloseScreen();
            }
        }

        public void CloseScreen()
        {
            if(!canSkip) { return; }

            // Cleared first so that more input during the fade to black cannot start the close
            // again.
            canSkip = false;

            fadeOverlay.FadeToBlack();
            Invoke("LoadMenu", fadeOverlay.durationFadeToBlack);
        }

        private void LoadMenu()
        {
            LoadingScreenController.LoadScene(1);
        }
    }
}
