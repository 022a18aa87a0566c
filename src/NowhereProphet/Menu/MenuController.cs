/*
 * Boots the menu scene and routes menu navigation and game start. Start waits for the loading
 * screen, then Init sets up services and every screen with this controller, starts music and marks
 * the controller initialized. Navigation, credits and game start do nothing until that flag is
 * set. Starting or loading a game sets DataTransfer flags and updates GameStats. It then fades to
 * black, locking the interface, and loads a scene by build index.
 */
using System.Collections;
using NowhereProphet.Save;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Progress;
using NowhereProphet.Views;
using Nortevik.ScriptableObjectDatabase;
using Nortevik.Stats;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NowhereProphet.Menu
{
    public class MenuController : MonoBehaviour
    {
        [SerializeField] private BlackoutFader blackoutFader;

        public MenuBackgroundView menuBackground;

        public VersionCheck versionCheck;
        public FirstPlayScreen firstPlayScreen;
        public MainMenuScreen mainMenuScreen;
        public GameModeSelectScreen gameModeSelectScreen;
        public LoadoutOverviewScreen loadoutOverviewScreen;
        public LoadoutClassScreen loadoutClassScreen;
        public LoadoutConvoyScreen loadoutConvoyScreen;
        public OptionsScreen optionsScreen;
        public CollectionScreen collectionScreen;
        public HelpArchiveScreen helpScreen;
        public LeaderboardScreen leaderboardScreen;

        [SerializeField] private SimplePopup SimplePopupPrefab;

        private bool initialized;

        private void Start()
        {
            this.blackoutFader.gameObject.SetActive(true);
            this.StartCoroutine(this.DoGameStart());
        }

        private IEnumerator DoGameStart()
        {
            // Polls once per frame until loading finishes.
            while (LoadingScreenController.IsLoading) {
                yield return null;
            }
            this.Init();
            // Realtime wait, so the short pause before the first screen ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(0.05f);
            this.SetStartingScreen();
        }

        private void Init()
        {
            this.versionCheck.DoVersionCheck();

            this.menuBackground.Init();
            // NameGenerator must be ready before loadoutOverviewScreen.Init, which may generate a
            // leader name.
            NameGenerator.Init();
            GameServiceHelper.InitServices();

            this.firstPlayScreen.Init(this);
            this.mainMenuScreen.Init(this);
            this.gameModeSelectScreen.Init(this);
            this.loadoutOverviewScreen.Init(this);
            this.loadoutClassScreen.Init(this);
            this.loadoutConvoyScreen.Init(this);
            this.leaderboardScreen.Init();
            this.optionsScreen.Init(this);
            this.collectionScreen.Init(this);
            this.helpScreen.Init();

            this.StartMusic();

            // Set last, so every navigation guard stays closed until all screens are initialized.
            this.initialized = true;
        }

        private void StartMusic()
        {
            MusicManager.Get();
            SoundManager.Get();
            if (MusicManager.Get().IsOn()) {
                MusicManager.PlayMusic("Menu");
            }
        }

        private void SetStartingScreen()
        {
            this.ShowScreen(mainMenuScreen);
            this.blackoutFader.FadeFromBlack();
        }

        public bool HasExistingSavegame()
        {
            // A savegame counts as existing only when both the travel and convoy files are
            // present.
            if (!SaveFileWriter.SaveFileExists("travelData")) {
                return false;
            }
            if (!SaveFileWriter.SaveFileExists("convoyData")) {
                return false;
            }
            return true;
        }

        public bool HasExistingProgress()
        {
            return SaveFileWriter.SaveFileExists("progressData");
        }

        public void ShowMainMenu()
        {
            this.ShowScreen(mainMenuScreen);
        }

        public void ShowGameModeSelect()
        {
            // With no games started yet, mode and loadout selection are skipped and StartFirstGame
            // begins with defaults.
            if (GameStats.GetInt(GameStatsScope.Total, "GamesStarted") == 0) {
                this.StartFirstGame();
            } else {
                this.ShowScreen(gameModeSelectScreen);
            }
        }

        public void ShowLoadout()
        {
            this.ShowScreen(loadoutOverviewScreen);
        }

        public void ShowLoadoutClass()
        {
            this.ShowScreen(loadoutClassScreen);
        }

        public void ShowLoadoutConvoy()
        {
            this.ShowScreen(loadoutConvoyScreen);
        }

        public void ShowOptions()
        {
            this.ShowScreen(optionsScreen);
        }

        public void ShowCollection()
        {
            this.ShowScreen(collectionScreen);
        }

        public void ShowHelp()
        {
            this.ShowScreen(helpScreen);
        }

        public void ShowLeaderboard()
        {
            this.ShowScreen(leaderboardScreen);
        }

        public void GoBack()
        {
            if (this.initialized) {
                ScreenManager.TriggerShowLastScreen();
            }
        }

        private void ShowScreen(AbstractScreenController screen)
        {
            if (this.initialized) {
                ScreenManager.TriggerShowScreen(screen);
            }
        }

        public void ShowCredits()
        {
            if (this.initialized) {
                StartCoroutine(DelayedLoadScene(7, false));
            }
        }

        public void LoadGame()
        {
            this.DoStartGame(true);
        }

        public void StartNewGame(bool hidePopup = false)
        {
            // Starts immediately when asked to or when there is no savegame to overwrite.
            // Otherwise a popup asks first, and TriggerStartGame runs only on confirm.
            if (hidePopup || !this.HasExistingSavegame()) {
                this.TriggerStartGame();
            } else {
                Views.SimplePopup popup = GetPopup();
                popup.SetHeader(LocaStrings.menuReplaceSaveHeader);
                popup.SetDescription(LocaStrings.menuReplaceSaveDescription);
                popup.SetButtonText(LocaStrings.accept, LocaStrings.back);
                popup.onPopupConfirmed += TriggerStartGame;
                ScreenManager.TriggerShowOverlay(popup);
            }
        }

        private void TriggerStartGame()
        {
            this.DoStartGame(false);
        }

        private void StartFirstGame()
        {
            LoadoutClassDatabase loadoutClassDB = DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>();
            LoadoutConvoyDatabase loadoutConvoyDB = DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>();

            // Stores the default class and convoy with difficulty 1, and records them as last used
            // so the loadout screen restores them later.
            DataTransfer.Set("startLoadoutClass", loadoutClassDB.GetDefault());
            DataTransfer.Set("startLoadoutConvoy", loadoutConvoyDB.GetDefault());
            DataTransfer.Set("startDifficulty", 1);
            PlayerPrefs.SetString("lastUsedClass", loadoutClassDB.GetDefault().unlockID);
            PlayerPrefs.SetString("lastUsedConvoy", loadoutConvoyDB.GetDefault().unlockID);

            // Resets per-game stats and counts the start, as DoStartGame does for new games.
            GameStats.ClearScope(GameStatsScope.Game);
            GameStats.Increment(GameStatsScope.Total, "GamesStarted");

            StartCoroutine(DelayedLoadScene(6, true));
        }

        private void DoStartGame(bool loadGame)
        {
            if (!this.initialized) {
                return;
            }
            // Tells the next scene whether to load the save or start fresh.
            DataTransfer.Set("loadGame", loadGame);

            // Only new games reset the Game stats scope and raise GamesStarted.
            if (!loadGame) {
                GameStats.ClearScope(GameStatsScope.Game);
                GameStats.Increment(GameStatsScope.Total, "GamesStarted");
            }
            int nextScene = GetStartGameScene(loadGame);
            StartCoroutine(DelayedLoadScene(nextScene, true));
        }

        /// <summary>
        /// Loading goes to scene 2. A new game goes to 8 once the first-play warning was seen or on
        /// conference builds, otherwise to 6.
        /// </summary>
        private int GetStartGameScene(bool loadGame)
        {
            if (loadGame) {
                return 2;
            }
            if (GameStats.GetBool(GameStatsScope.Total, "SeenTutorial_FirstPlayWarning") || Config.conferenceVersion) {
                return 8;
            }
            return 6;
        }

        private IEnumerator DelayedLoadScene(int scene, bool stopMusic)
        {
            yield return StartCoroutine(FadeToBlack());

            if (stopMusic) {
                MusicManager.StopMusic();
            }

            // Only scene 2 goes through LoadingScreenController; other indices load directly.
            if (scene == 2) {
                LoadingScreenController.LoadScene(scene);
            } else {
                SceneManager.LoadScene(scene);
            }
        }

        /// <summary>
        /// Shared by scene loads and MainMenuScreen's quit. It locks the interface and yields for
        /// the fader's configured duration.
        /// </summary>
        public IEnumerator FadeToBlack()
        {
            blackoutFader.FadeToBlack();
            ScreenManager.LockInterface();
            yield return new WaitForSeconds(blackoutFader.durationFadeToBlack);
        }

        /// <summary>
        /// Returns a new, unshown popup. The caller sets its text, subscribes and shows it.
        /// </summary>
        public SimplePopup GetPopup()
        {
            return Instantiate(SimplePopupPrefab);
        }
    }
}
