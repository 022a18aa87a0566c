/*
 * The helpers put each test in a known menu: OpenMenu registers the scenes, turns help off and
 * loads the menu scene; Press clicks a named button through its onClick; Get reads a private field
 * by reflection. After each action a test runs a fixed number of frames, then checks the active
 * scene's build index, the ScreenManager's current screen or top overlay, PlayerPrefs keys or
 * GameStats counters. NotTheFirstGame seeds the stats so that starting a game skips the first-play
 * warning, while the first-game test clears them to get that warning and the intro. The end and
 * error tests fill DataTransfer or call the error display directly instead of playing to those
 * scenes.
 */
using System.Reflection;
using Nortevik.Localization;
using Nortevik.Stats;
using NowhereProphet.Help;
using NowhereProphet.Menu;
using NowhereProphet.Progress;
using NowhereProphet.Save;
using NowhereProphet.Views;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace NowhereProphet.Tests
{
    // The menu scene's screens, the scenes between menu and game, the pause menu, the end and error scenes,
    // driven through the calls their buttons make.
    public class MenuTests : EngineTestBase
    {
        static MenuController OpenMenu()
        {
            // The scene list has to be registered before any LoadScene by build index.
            Program.RegisterScenes();
            PlayerPrefs.SetInt("helpDisabled", 1); // help turned off in the options: no tutorial popup pauses the game
            SceneManager.LoadScene(1);
            EngineHost.RunFrames(60);
            return Object.FindObjectOfType<MenuController>();
        }

        // A button the scene gives its own object (example/Program.cs), pressed.
        static void Press(string button)
        {
            // GameObject.Find finds only active objects, so the button's screen has to be showing;
            // a missing button throws a NullReferenceException.
            GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFrames(60);
        }

        /// <summary>
        /// Reads an instance field, public or not, by name; it throws if the field does not exist
        /// or T does not match its type.
        /// </summary>
        static T Get<T>(object view, string field) =>
            (T)view.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(view);

        /// <summary>
        /// Evaluated again on every access, so each assert sees the screen current at that moment.
        /// </summary>
        static object CurrentScreen => ScreenManager.Instance.GetCurrentScreen();

        static void NotTheFirstGame()
        {
            // One counted game and the first-play warning marked as seen make StartNewGame go to
            // mode select instead of the warning scene.
            GameStats.Increment(GameStatsScope.Total, "GamesStarted");
            GameStats.SetStat(GameStatsScope.Total, "SeenTutorial_FirstPlayWarning", true);
        }

        [Fact]
        public void ANewGameTakesTheChosenModeAndLoadoutIntoTheGameScene()
        {
            GameServiceHelper.InitServices();
            // The daily challenge has to be unlocked for btnNextMode to reach it; the asserts
            // below expect one press to land on it.
            GameProgress.UnlockMisc("MODE_DAILYCHALLENGE");
            NotTheFirstGame();
            MenuController menu = OpenMenu();

            menu.mainMenuScreen.StartNewGame();
            EngineHost.RunFrames(60);
            Assert.IsType<GameModeSelectScreen>(CurrentScreen);
            Press("btnNextMode");
            // The asserts below expect a value of 2 to give Difficulty.Hard.
            menu.gameModeSelectScreen.SetDifficulty(2f);
            Press("btnContinue");
            Assert.IsType<LoadoutOverviewScreen>(CurrentScreen);

            Press("changeClass");
            Assert.IsType<LoadoutClassScreen>(CurrentScreen);
            // Keeps the class that is offered first; the wanderer class is expected in the game.
            Press("selectButton");
            Press("changeConvoy");
            Assert.IsType<LoadoutConvoyScreen>(CurrentScreen);
            Press("selectButton");
            Assert.IsType<LoadoutOverviewScreen>(CurrentScreen);
            Press("renameButton");
            // The rename button opens a text popup as the top overlay; its text is set and
            // confirmed the way typing and pressing OK would.
            var rename = (SimpleTextInputPopup)ScreenManager.Instance.GetTopOverlay();
            rename.SetInitialText("Ada");
            rename.Confirm();
            EngineHost.RunFrames(60);
            Press("startGameButton");
            // Six hundred frames cover the scene change into the game scene (build index 2).
            EngineHost.RunFrames(600);

            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            ConvoyHolder convoy = ConvoyHolder.Instance;
            Assert.Equal("Ada", convoy.prophet.name);
            Assert.Equal(GameMode.DailyChallenge, convoy.GetGameMode());
            // The daily challenge's mutators must be the ones derived from the daily seed.
            Assert.Equal(new MutatorProvider().GetMutators(Config.DailyRandomSeed()), convoy.GetMutators());
            Assert.Equal(Difficulty.Hard, ConvoyHolder.Difficulty);
            Assert.Equal("CLASS_WANDERER", convoy.GetClassLoadoutID());
            // The convoy is the one remembered in PlayerPrefs as last used.
            Assert.Equal(PlayerPrefs.GetString("lastUsedConvoy"), convoy.GetConvoyLoadoutID());
        }

        [Fact]
        public void TheFirstGameShowsTheWarningAndTheIntroBeforeTheGame()
        {
            // With the total stats cleared, the game counts as a first game.
            GameStats.ClearScope(GameStatsScope.Total);
            MenuController menu = OpenMenu();

            menu.mainMenuScreen.StartNewGame();
            EngineHost.RunFrames(120);
            // The first game opens the warning scene (build index 6) instead of the game.
            Assert.Equal(6, SceneManager.GetActiveScene().buildIndex);
            Object.FindObjectOfType<WarningScreenController>().CloseScreen();
            EngineHost.RunFrames(120);
            // Closing the warning leads to scene 8, which after 300 more frames hands over to the
            // game scene.
            Assert.Equal(8, SceneManager.GetActiveScene().buildIndex);
            EngineHost.RunFrames(300);

            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal("CLASS_WANDERER", ConvoyHolder.Instance.GetClassLoadoutID());
            // The first game gets the default class and Normal difficulty, and GamesStarted counts
            // up from zero to 1.
            Assert.Equal(Difficulty.Normal, ConvoyHolder.Difficulty);
            Assert.Equal(1, GameStats.GetInt(GameStatsScope.Total, "GamesStarted"));
        }

        [Fact]
        public void TheMenuContinuesAStartedGame()
        {
            LoadGameScene();
            string prophet = ConvoyHolder.Instance.prophet.name;
            MenuController menu = OpenMenu();
            // Once a save exists, the main menu has to show its resume button.
            Assert.True(Get<Button>(menu.mainMenuScreen, "resumeGameButton").gameObject.activeSelf);

            menu.mainMenuScreen.ResumeGame();
            EngineHost.RunFrames(120);

            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(prophet, ConvoyHolder.Instance.prophet.name);
        }

        [Fact]
        public void ANewGameOverASaveAsksFirstAndStartsOnlyOnConfirm()
        {
            LoadGameScene();
            NotTheFirstGame();
            int started = GameStats.GetInt(GameStatsScope.Total, "GamesStarted");
            MenuController menu = OpenMenu();

            // StartGame is called with a save present, so a confirmation popup appears instead of
            // the game starting.
            menu.loadoutOverviewScreen.StartGame();
            EngineHost.RunFrames(60);
            ((SimplePopup)ScreenManager.Instance.GetTopOverlay()).Cancel();
            EngineHost.RunFrames(60);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            // Cancel must keep the menu scene and close the popup, leaving no overlay.
            Assert.False(ScreenManager.Instance.HasActiveOverlay());

            menu.loadoutOverviewScreen.StartGame();
            EngineHost.RunFrames(60);
            ((SimplePopup)ScreenManager.Instance.GetTopOverlay()).Confirm();
            EngineHost.RunFrames(600);

            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            // Confirming starts a new game over the save: the load flag is off and one more game
            // is counted.
            Assert.False(DataTransfer.GetBool("loadGame"));
            Assert.Equal(started + 1, GameStats.GetInt(GameStatsScope.Total, "GamesStarted"));
        }

        [Fact]
        public void TheOptionsChangeAndKeepTheirSettings()
        {
            MenuController menu = OpenMenu();
            menu.ShowOptions();
            EngineHost.RunFrames(60);
            OptionsScreen options = menu.optionsScreen;

            // Volumes go in steps of one tenth: 3 is stored as 0.3 and 5 as 0.5, compared to three
            // decimals below.
            options.SetSoundVolume(3);
            options.SetMusicVolume(5);
            options.SetQualitySetting(1);
            options.SetResolution(0);
            options.AcceptResolution();
            // Shifting by one from the first language must store the second ISO code of the list.
            options.ShiftLanguage(1);

            Assert.Equal(0.3f, PlayerPrefs.GetFloat("volumeSound"), 3);
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("volumeMusic"), 3);
            Assert.Equal(Config.availableISOCodes[1], PlayerPrefs.GetString("languageISOCode"));
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            // Quality level 1 is expected to set the frame rate target to 30.
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal(Screen.resolutions[0].width, Screen.width);
        }

        // Job: the speeds and the tooltip delay chosen in Options are what Options shows when opened again; Credits loads its scene.
        [Fact]
        public void OptionsOpenedAgainKeepTheChosenValuesAndCreditsLoadsItsScene()
        {
            MenuController menu = OpenMenu();
            menu.ShowOptions();
            EngineHost.RunFrames(60);
            // The asserts expect a text speed of 3 and an enemy card speed of 4 to both be stored
            // as 0.25, and a tooltip delay of 4 as 0.
            menu.optionsScreen.SetTextSpeed(3);
            menu.optionsScreen.SetEnemyCardSpeed(4);
            menu.optionsScreen.SetTooltipDelay(4);
            // Leaving and reopening the screen makes the sliders read their values back from the
            // kept settings; the text speed slider must show 3 again.
            menu.GoBack();
            EngineHost.RunFrames(60);
            menu.ShowOptions();
            EngineHost.RunFrames(60);

            Assert.Equal(0.25f, PlayerPrefs.GetFloat("textRevealSpeed"));
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("enemyCardSpeed"));
            Assert.Equal(0f, PlayerPrefs.GetFloat("tooltipDelay"));
            Assert.Equal(3f, Get<Slider>(menu.optionsScreen, "textSpeedSlider").value);

            menu.optionsScreen.ShowCredits();
            EngineHost.RunFrames(120);
            // Credits replaces the menu with the scene whose index Config names.
            Assert.Equal(Config.creditsScene, SceneManager.GetActiveScene().buildIndex);
        }

        // Job: the tooltip delay chosen in Options holds in the game scene and, after a restart, from the program's start on.
        [Fact]
        public void TheTooltipDelayChosenInOptionsHoldsInTheGameAndAfterARestart()
        {
            MenuController menu = OpenMenu();
            menu.ShowOptions();
            EngineHost.RunFrames(60);
            menu.optionsScreen.SetTooltipDelay(4); // instant
            LoadGameScene();
            // The delay is already in force in the game scene of the same run.
            Assert.Equal(0f, TooltipManager.Instance.DelayTime);

            EngineHost.Reset(); // the program ends; its next start reads the kept settings again
            Program.RegisterScenes();
            // Scene 0 is the program's start scene; after 120 frames it must have moved on to the
            // menu with the delay read back as 0.
            SceneManager.LoadScene(0);
            EngineHost.RunFrames(120);

            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(0f, TooltipManager.Instance.DelayTime);
        }

        [Fact]
        public void TheHelpArchiveShowsItsPages()
        {
            MenuController menu = OpenMenu();
            menu.ShowHelp();
            EngineHost.RunFrames(60);
            HelpArchiveManager archive = Object.FindObjectOfType<HelpArchiveManager>();
            HelpArchivePageButton button = Object.FindObjectOfType<HelpArchivePageButton>();
            // The first page button's label is the English title of the basics page.
            Assert.Equal("Basics", button.GetComponentInChildren<TextMeshProUGUI>().text);

            button.TriggerButton();
            EngineHost.RunFrames(60);

            // Pressing it opens page 0 and makes the page view visible.
            Assert.Equal(0, archive.GetCurrentPage());
            Assert.True(Get<HelpArchivePageView>(archive, "pageView").gameObject.activeSelf);
        }

        [Fact]
        public void TheLeaderboardCanNotLoadWithTheNullService()
        {
            MenuController menu = OpenMenu();
            menu.ShowLeaderboard();
            EngineHost.RunFrames(60);

            // With the null game service the leaderboard cannot load, so its status hint shows the
            // error text.
            Assert.Equal(LocaStrings.leaderboardHintError, Get<TextMeshProUGUI>(menu.leaderboardScreen, "statusHint").text);
        }

        [Fact]
        public void ThePauseMenuResumesRestartsAndReturnsToTheMenuWithTheGameSaved()
        {
            LoadGameScene();
            string prophet = ConvoyHolder.Instance.prophet.name;
            PauseMenu pause = ScreenManager.Instance.pauseMenu;

            pause.ShowPause();
            EngineHost.RunFrames(1);
            // Pausing stops game time; one frame is enough for the pause screen to show.
            Assert.Equal(0f, Time.timeScale);
            // The hint must say that leaving now saves the game.
            Assert.Equal(LocaStrings.pauseHintSaveEnabled, Get<TextMeshProUGUI>(pause, "saveHint").text);
            pause.Resume();
            // Resume restores time at once and hides the pause screen, with no frames in between.
            Assert.Equal(1f, Time.timeScale);
            Assert.False(pause.gameObject.activeSelf);

            // Restarting asks first; once confirmed, the game scene reloads with the same prophet.
            pause.RestartGame();
            EngineHost.RunFrames(60);
            ((SimplePopup)ScreenManager.Instance.GetTopOverlay()).Confirm();
            EngineHost.RunFrames(120);
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(prophet, ConvoyHolder.Instance.prophet.name);

            ScreenManager.Instance.pauseMenu.ReturnToMenu();
            EngineHost.RunFrames(60);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            // Returning to the menu must leave a save behind, which the menu then detects.
            Assert.True(Object.FindObjectOfType<MenuController>().HasExistingSavegame());
        }

        [Fact]
        public void TheEndSceneShowsTheScoreAndTheStatsAndReturnsToTheMenu()
        {
            LoadGameScene();
            // Two won conflicts give the stats page a line to show.
            GameStats.Increment(GameStatsScope.Game, "ConflictsWon", 2);
            var score = new GameScore(ConvoyHolder.Instance, false);
            DataTransfer.Set("gameScoreDetails", score);
            // The end scene reads these DataTransfer values, which the game would set when a run
            // ends.
            DataTransfer.Set("gameEndCode", (int)GameOverReason.Destroyed);
            DataTransfer.Set("startGameMode", (int)GameMode.DailyChallenge);
            SceneManager.LoadScene(3);
            EngineHost.RunFrames(60);
            EndScreenController end = Object.FindObjectOfType<EndScreenController>();
            GameStatsView stats = Get<GameStatsView>(end, "statsView");

            Assert.Equal(LocaStrings.EndGameScoreText(score.GetTotal()), Get<TextMeshProUGUI>(end, "header").text);
            Assert.Contains(LocaStrings.GetGameStatName("ConflictsWon"), Get<TextMeshProUGUI>(stats, "labels").text);
            // Two NextPage presses move the end screen to the stats page that shows the values.
            end.ButtonEvent(InputHelper.Button.NextPage);
            EngineHost.RunFrames(60);
            end.ButtonEvent(InputHelper.Button.NextPage);
            EngineHost.RunFrames(60);
            // The last value is the score total with group separators in the current culture; for
            // example 12345 reads "12,345" under English formatting.
            Assert.EndsWith(string.Format("{0:n0}", score.GetTotal()), Get<TextMeshProUGUI>(stats, "values").text.TrimEnd());

            end.LeaveScreen();
            EngineHost.RunFrames(60);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void TheErrorSceneShowsTheErrorAndReturnsToTheMenu()
        {
            Program.RegisterScenes();
            // Given the key, the error scene must show the text localized under the key with the
            // ERROR_ prefix.
            ErrorScreenController.DisplayError("SAVEGAME_CANTLOAD");
            EngineHost.RunFrames(60);
            ErrorScreenController error = Object.FindObjectOfType<ErrorScreenController>();
            Assert.Equal(Localizer.Get("ERROR_SAVEGAME_CANTLOAD"), error.descriptionText.text);

            error.CloseScreen();
            EngineHost.RunFrames(120);

            // Closing the error scene returns to the menu scene.
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
