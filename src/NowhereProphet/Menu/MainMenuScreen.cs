/*
 * Drives the main menu: it shows or hides buttons by platform, by the conference build flag, by
 * savegame and progress files, and by whether the current changelog was seen. Actions are
 * forwarded to MenuController. Init runs once to cache the animator trigger and set the quit and
 * changelog buttons. OnCreate refreshes the resume and progress buttons each time the screen is
 * created. Quitting shows a confirmation popup, then stops music and fades to black before the
 * application exits.
 */
using System.Collections;
using NowhereProphet.Save;
using Nortevik.Localization;
using Nortevik.Stats;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace NowhereProphet.Menu
{
    public class MainMenuScreen : AbstractScreenController
    {
        private MenuController controller;

        [SerializeField] private Button resumeGameButton;
        [SerializeField] private Button progressButton;
        [SerializeField] private Button quitButton;
        [SerializeField] private Button quitButtonTiny;
        [SerializeField] private Animator anim;

        [SerializeField] private GameObject aboutHint;
        [SerializeField] private AboutOverlay about;

        /// <summary>
        /// Hash of the "Toggle" trigger, set in Init and used by OnStartHiding, so Init must run
        /// before the screen hides.
        /// </summary>
        private int toggleHash;

        public void Init(MenuController controller)
        {
            this.controller = controller;
            gameObject.SetActive(false);

            toggleHash = Animator.StringToHash("Toggle");

            UpdateQuitButton();
            UpdateChangelogButton();
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);

            MenuBackgroundView.Show(false);

            UpdateResumeGameButton();
            UpdateProgressButton();
        }

        /// <summary>
        /// Show or hide quit button, depending on platform.
        /// </summary>
        public void UpdateQuitButton()
        {
            // The regular quit button is hidden on conference builds, consoles and mobile. The
            // tiny quit button appears only on conference builds.
            bool showQuitButton = true;
            if (Config.conferenceVersion) {
                showQuitButton = false;
            } else if (Application.isConsolePlatform) {
                showQuitButton = false;
            } else if (Application.isMobilePlatform) {
                showQuitButton = false;
            }
            quitButton.gameObject.SetActive(showQuitButton);
            quitButtonTiny.gameObject.SetActive(Config.conferenceVersion);
        }

        /// <summary>
        /// Show or hide "New" hint on About button, depending if changelog cues were already seen.
        /// </summary>
        public void UpdateChangelogButton()
        {
            // The "version" text asset is compared with the last text stored when About was
            // opened. No asset means no hint.
            TextAsset textAsset = Resources.Load("version") as TextAsset;

            if (textAsset == null) {
                aboutHint.gameObject.SetActive(false);
                return;
            }

            bool hasChecked = PlayerPrefs.HasKey("lastSeenChangelog");
            bool sameVersion = hasChecked && PlayerPrefs.GetString("lastSeenChangelog") == textAsset.ToString();

            // The hint shows when About was never opened or the stored text differs from the
            // current asset.
            aboutHint.gameObject.SetActive(!hasChecked || !sameVersion);
        }

        /// <summary>
        /// Show or hide resume game button, depending whether there is an existing savegame.
        /// </summary>
        public void UpdateResumeGameButton()
        {
            // Resume needs both travel and convoy save files, as checked by MenuController, and is
            // never shown on conference builds.
            resumeGameButton.gameObject.SetActive(controller.HasExistingSavegame() && !Config.conferenceVersion);
        }

        /// <summary>
        /// Show or hide progress button, depending on whether game has achievement data at all.
        /// </summary>
        public void UpdateProgressButton()
        {
            progressButton.gameObject.SetActive(controller.HasExistingProgress() && !Config.conferenceVersion);
        }

        public override IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams)
        {
            ScreenManager.TriggerFadeFromBlack();
            yield return new WaitForSeconds(0.3f);
        }

        public override IEnumerator OnStartHiding(ScreenParams screenParams, AnimationParams animParams)
        {
            // Fires the hide animation and holds the hide step for 0.25 seconds while it plays.
            anim.SetTrigger(toggleHash);
            yield return new WaitForSeconds(0.25f);
        }

        public void ShowAbout()
        {
            AboutOverlay currentAbout = Instantiate(about);
            ScreenManager.TriggerShowOverlay(currentAbout);

            // Storing the current version text clears the hint now and on later
            // UpdateChangelogButton calls, until the asset changes.
            TextAsset textAsset = Resources.Load("version") as TextAsset;
            if (textAsset != null) {
                PlayerPrefs.SetString("lastSeenChangelog", textAsset.ToString());
            }
            aboutHint.gameObject.SetActive(false);
        }

        public void ResumeGame()
        {
            controller.LoadGame();
        }

        /// <summary>
        /// Wrapper for public function that decides whether to ask for confirmation or not.
        /// </summary>
        public void StartNewGame()
        {
            // Conference builds clear the Total stats scope and start at once with hidePopup true,
            // skipping the savegame confirmation. Other builds go to mode selection.
            if (Config.conferenceVersion) {
                GameStats.ClearScope(GameStatsScope.Total);
                controller.StartNewGame(true);
            } else {
                controller.ShowGameModeSelect();
            }
        }

        public void QuitGame()
        {
            // Each call gets a fresh popup instance, and FinalQuit runs only if it is confirmed.
            Views.SimplePopup popup = controller.GetPopup();
            popup.SetHeader(LocaStrings.menuQuitGameHeader);
            popup.SetDescription(LocaStrings.menuQuitGameDescription);
            popup.SetButtonText(LocaStrings.quit, LocaStrings.back);
            popup.onPopupConfirmed += FinalQuit;
            ScreenManager.TriggerShowOverlay(popup);
        }

        private void FinalQuit()
        {
            StartCoroutine(DelayedQuit());
        }

        private IEnumerator DelayedQuit()
        {
            MusicManager.StopMusic();
            // Waits for the fade, which also locks the interface, before quitting.
            yield return StartCoroutine(controller.FadeToBlack());

            Application.Quit();
        }

    }
}
