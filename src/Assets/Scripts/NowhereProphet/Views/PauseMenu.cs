/*
 * Pause overlay whose GameObject's active state doubles as the game's time freeze: OnEnable sets
 * Time.timeScale to 0 and OnDisable restores 1. ShowPause opens the pause window and refreshes the
 * save hint from DebugConsoleLog's static error flag. ShowHelp swaps to a rulebook that is created
 * on demand. Resume destroys the rulebook and remembers its page for the next ShowHelp. Init must
 * run first; it hides the menu and starts the debug console that feeds the save hint.
 */
namespace NowhereProphet.Views
{
    using Help;
    using Menu;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    public class PauseMenu : MonoBehaviour
    {
        [SerializeField] private GameController gameController;
        [SerializeField] private GameObject pauseWindow;
        [SerializeField] private GameObject helpWindow;
        [SerializeField] private Button quitButton;
        [SerializeField] private TextMeshProUGUI saveHint;

        [SerializeField] private AudioControls audioControls;
        [SerializeField] private RectSizeLinker sizeLinker;
        [SerializeField] private SimplePopup popupPrefab;

        [SerializeField] private DebugConsoleLog debugConsoleLog;

        [SerializeField] private HelpArchiveManager rulebookPrefab;
        private HelpArchiveManager rulebook;
        /// <summary>
        /// Page handed to the next rulebook created by ShowHelp. It starts at 0 and is updated only
        /// when Resume destroys a rulebook.
        /// </summary>
        private int lastRulebookPage;

        private AbstractScreenController currentScreen;

        #region Init
        /// <summary>
        /// Deactivating here also runs OnDisable, and so restores timeScale, if the menu had been
        /// active.
        /// </summary>
        public void Init()
        {
            gameObject.SetActive(false);

            debugConsoleLog.Init();
        }
        #endregion

        public void TogglePause()
        {
            if (!gameObject.activeInHierarchy)
                ShowPause();
            else
                Resume();
        }

        /// <summary>
        /// Activating the GameObject triggers OnEnable and freezes time. The pause window is forced
        /// visible and help hidden, whatever state the menu was left in.
        /// </summary>
        public void ShowPause()
        {
            SoundManager.PlaySfx("UIWindowOpen");
            TooltipManager.Instance.HideTooltip();
            gameObject.SetActive(true);
            pauseWindow.SetActive(true);
            helpWindow.SetActive(false);

            sizeLinker.DoFit();
            audioControls.Init();
            UpdateSaveHint();

            // In conference builds the quit button is hidden; nothing in this class turns it back
            // on.
            if (quitButton.gameObject.activeSelf && Config.conferenceVersion)
                quitButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// In the error state the hint uses warning color and normal weight; otherwise it is bold
        /// white at half alpha.
        /// </summary>
        private void UpdateSaveHint()
        {
            if (DebugConsoleLog.IsInErrorState())
            {
                saveHint.text = LocaStrings.pauseHintSaveDisabled;
                saveHint.fontStyle = FontStyles.Normal;
                saveHint.color = Config.warningColor;
            }
            else
            {
                saveHint.text = LocaStrings.pauseHintSaveEnabled;
                saveHint.fontStyle = FontStyles.Bold;
                saveHint.color = new Color(1f, 1f, 1f, 0.5f);
            }
        }

        /// <summary>
        /// Tying timeScale to activation means every path that hides the menu resumes the game, not
        /// only Resume.
        /// </summary>
        private void OnEnable()
        {
            Time.timeScale = 0;
        }

        private void OnDisable()
        {
            Time.timeScale = 1;
        }

        /// <summary>
        /// Deactivation comes first, restoring time via OnDisable. The rulebook's page is saved
        /// before the instance is destroyed. The windows are reset so the next open shows the pause
        /// window.
        /// </summary>
        public void Resume()
        {
            SoundManager.PlaySfx("UIWindowClose");
            gameObject.SetActive(false);

            if (rulebook != null)
            {
                lastRulebookPage = rulebook.GetCurrentPage();
                Destroy(rulebook.gameObject);
                rulebook = null;
            }

            pauseWindow.SetActive(true);
            helpWindow.SetActive(false);
        }

        /// <summary>
        /// An existing rulebook is reused. A new one is parented under helpWindow with scale and
        /// position reset, and opened at the remembered page. helpWindow must carry a
        /// CanvasGroupFader, or the GetComponent result is null.
        /// </summary>
        public void ShowHelp()
        {
            if (rulebook == null)
            {
                rulebook = Instantiate(rulebookPrefab, helpWindow.transform);
                rulebook.transform.localScale = Vector3.one;
                rulebook.transform.localPosition = Vector3.zero;
                rulebook.Init(lastRulebookPage);
            }

            pauseWindow.SetActive(false);

            var fader = helpWindow.GetComponent<CanvasGroupFader>();
            fader.Show(false);
        }

        /// <summary>
        /// DoRestartGame runs only when the popup is confirmed. Resume closes the pause menu and
        /// unfreezes time before the overlay is shown.
        /// </summary>
        public void RestartGame()
        {
            SimplePopup popup = Instantiate(popupPrefab);
            popup.SetHeader(LocaStrings.pausePopupRestartHeader);
            popup.SetDescription(LocaStrings.pausePopupRestartDescription);
            popup.SetButtonText(LocaStrings.accept, LocaStrings.cancel);
            popup.onPopupConfirmed += DoRestartGame;

            Resume();
            ScreenManager.TriggerShowOverlay(popup, null, null);
        }

        private void DoRestartGame()
        {
            gameController.RestartGame();
        }

        public void ReturnToMenu()
        {
            LoadingScreenController.LoadScene(1);
        }

        /// <summary>
        /// Application.Quit has no effect when running in the Unity Editor.
        /// </summary>
        public void QuitGame()
        {
            Application.Quit();
        }
    }
}
