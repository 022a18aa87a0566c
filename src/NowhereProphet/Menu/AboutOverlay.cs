/*
 * Overlay that shows the build version read from the "version" text resource, with "(Demo)" added
 * for conference builds. The close button removes the top overlay through ScreenManager. Hiding
 * plays the window's hide animation and holds the hide step for 0.11 s before ScreenManager goes
 * on.
 */
using System.Collections;
using NowhereProphet.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
    public class AboutOverlay : AbstractOverlayController
    {
        [SerializeField] private TextMeshProUGUI versionText;
        [SerializeField] private Button closeButton;
        [SerializeField] private PopupWindowAnimator windowAnimator;

        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);

            TextAsset version = Resources.Load("version") as TextAsset;
            // A missing resource leaves the text empty rather than showing "v".
            versionText.text = (version == null) ? string.Empty : "v" + version.text + (Config.conferenceVersion ? " (Demo)" : string.Empty);

            closeButton.onClick.AddListener(ClosePopup);
        }

        public override IEnumerator OnStartHiding(ScreenParams screenParams, AnimationParams animParams)
        {
            windowAnimator.TriggerHideAnim();
            yield return new WaitForSeconds(0.11f);
        }

        public void ClosePopup()
        {
            ScreenManager.TriggerRemoveTopOverlay();
        }
    }
}
