/*
 * Shows the end-of-game summary from the outcome, score and unlocks that the game left in
 * DataTransfer, GameStats and GameProgress. OnEnable runs in a fixed order: load data, grant
 * achievements, build the page list, init the page animator, hook up buttons and input, draw the
 * fixed visuals and the current page, then start the intro animation after a delay. There are two
 * pages (overview and detailed stats), plus a score page in daily challenge. The prev/next buttons
 * or paging input switch pages through ShiftMode, which animates the old page out, redraws and
 * animates the new one in. The shared isBusy flag blocks paging and leaving while the intro delay
 * or a page transition runs.
 */
using NowhereProphet.Convoy.Views;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Progress;
using NowhereProphet.Views;
using Nortevik.Localization;
using Nortevik.Stats;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
    public class EndScreenController : MonoBehaviour, IInputResponder
    {
        /// <summary>
        /// Each page's value equals its index in availableScreens because SetAvailableScreens adds
        /// the pages in this order, and ShiftMode depends on that.
        /// </summary>
        private enum SubScreens : byte
        {
            Overview = 0,
            Stats = 1,
            Score = 2,
        }

        [Header("Constant Visuals")]
        [SerializeField] private Image background = null;
        [SerializeField] private Sprite victorySprite = null;

        [SerializeField] private TextMeshProUGUI buttonText = null;
        [SerializeField] private Animation showAnim = null;

        [Header("Changing Visuals")]
        [SerializeField] private TextMeshProUGUI title = null;
        [SerializeField] private TextMeshProUGUI header = null;
        [SerializeField] private GameStatsView statsView = null;
        [SerializeField] private TextMeshProUGUI footer = null;
        [SerializeField] private GameObject firstNoUnlocks = null;

        [Header("Screen change")]
        [SerializeField] private PaginatedViewAnimator pageAnimator = null;
        [SerializeField] private Button btnPrev = null;
        [SerializeField] private Button btnNext = null;

        /// <summary>
        /// Set from OnEnable until StartAnim runs, and for the whole of each page transition.
        /// </summary>
        private bool isBusy = false;

        private SubScreens currentScreen = SubScreens.Overview;
        /// <summary>
        /// Built by SetAvailableScreens and holds either two or three pages.
        /// </summary>
        private SubScreens[] availableScreens = null;

        private GameMode gameMode;
        private GameOverReason endReason;

        private bool isVictory;
        private bool isFirstGame;

        /// <summary>
        /// These four fields and the outcome fields above are filled once per enable by
        /// SetDataValues and only read afterwards.
        /// </summary>
        private GameScore scoreDetails;
        private int daysTravelled;
        private List<LoadoutBaseData> loadoutsUnlocked;
        private List<string> miscUnlocks;

        /// <summary>
        /// Data must load first because the achievements, the page list and the views all read the
        /// fields SetDataValues fills. The page list must exist before UpdatePersitentViews reads
        /// its length to show the paging buttons.
        /// </summary>
        private void OnEnable()
        {
            SetDataValues();
            UnlockAchievements();
            SetAvailableScreens();
            pageAnimator.Init();

            btnPrev.onClick.AddListener(PrevSubScreen);
            btnNext.onClick.AddListener(NextSubscreen);

            InputHelper.RegisterResponder(this, InputHelper.Button.Space);

            UpdatePersitentViews();
            UpdateView();
            // Paging and leaving stay blocked for the 0.35 s until StartAnim clears the flag.
            isBusy = true;
            Invoke("StartAnim", 0.35f);
        }

        private void OnDisable()
        {
            InputHelper.DeRegisterResponder(this);
        }

        #region Startup

        /// <summary>
        /// Called by name through Invoke. After the flag clears, IsBusy still reports busy until
        /// the intro clip stops.
        /// </summary>
        private void StartAnim()
        {
            showAnim.Play();
            isBusy = false;
        }

        private bool IsBusy()
        {
            // Paging waits for the intro clip as well as the flag, so a press during the show
            // animation is ignored even though isBusy is false.
            return isBusy || showAnim.IsPlaying(showAnim.clip.name);
        }

        private void SetDataValues()
        {
            gameMode = GetGameMode();
            // The stored int is cast straight to GameOverReason, and IsVictory decides win or loss
            // from it.
            endReason = (GameOverReason)DataTransfer.GetInt("gameEndCode");
            isVictory = IsVictory(endReason);
            // True only when the lifetime GamesEnded stat equals 1.
            isFirstGame = GameStats.GetInt(GameStatsScope.Total, "GamesEnded") == 1;

            scoreDetails = (GameScore)DataTransfer.GetObject("gameScoreDetails");
            daysTravelled = GameStats.GetInt(GameStatsScope.Game, "DaysTravelled");
            loadoutsUnlocked = GetNewUnlockedLoadouts();
            miscUnlocks = GetNewMiscUnlocks();
        }

        private void UnlockAchievements()
        {
            // Only wins grant achievements.
            if(!isVictory) { return; }

            if(gameMode == GameMode.Campaign)
            {
                GameAchievements.UnlockAchievement("campaign_won");
                // The quick-win threshold includes its limit: 250 days qualifies, 251 does not.
                if (daysTravelled <= 250)
                {
                    GameAchievements.UnlockAchievement("campaign_wonquick");
                }
            }
            else if (gameMode == GameMode.DailyChallenge && scoreDetails.GetTotal() >= 25000)
            {
                // A daily challenge win needs a total score of at least 25000, so 24999 grants
                // nothing.
                GameAchievements.UnlockAchievement("dailychallenge_highscore");
            }
        }

        private void SetAvailableScreens()
        {
            List<SubScreens> subScreens = new List<SubScreens>(3);

            subScreens.Add(SubScreens.Overview);
            subScreens.Add(SubScreens.Stats);

            // The score page exists only in daily challenge, so there are three pages there and
            // two in every other mode.
            if(gameMode == GameMode.DailyChallenge)
            {
                subScreens.Add(SubScreens.Score);
            }

            availableScreens = subScreens.ToArray();
        }

        /// <summary>
        /// Only the listed endings count as a win. Every other reason, including any value not
        /// named here, is a loss.
        /// </summary>
        private bool IsVictory(GameOverReason reason)
        {
            switch (reason)
            {
                case GameOverReason.VictoryUnknown:
                case GameOverReason.FinalIsolated:
                case GameOverReason.FinalConquer:
                case GameOverReason.FinalCivilize:
                case GameOverReason.FinalSymbiosisOrder:
                case GameOverReason.FinalSymbiosisCivilization:
                case GameOverReason.FinalSurrender:
                case GameOverReason.FinalCorrupted:
                    return true;

                default:
                    return false;
            }
        }

        private GameMode GetGameMode()
        {
            // When no startGameMode was stored, the run is treated as Campaign.
            if(DataTransfer.ExistsInt("startGameMode"))
            {
                return (GameMode)DataTransfer.GetInt("startGameMode");
            }

            return GameMode.Campaign;
        }

        #endregion Startup

        public void LeaveScreen()
        {
            if (isBusy) { return; }

            // A win loads build index 7 directly. A loss loads build index 1 through
            // LoadingScreenController.
            if (isVictory)
            {
                SceneManager.LoadScene(7);
            }
            else
            {
                LoadingScreenController.LoadScene(1);
            }
        }

        #region PersistentViews

        // Updated only when OnEnable is called
        private void UpdatePersitentViews()
        {
            // Update Visuals
            if (isVictory)
            {
                // overrideSprite replaces the image's sprite on a win. Setting it to null on a
                // loss brings back the image's own sprite.
                background.overrideSprite = victorySprite;
                buttonText.text = LocaStrings.textContinue;
            }
            else
            {
                background.overrideSprite = null;
                buttonText.text = LocaStrings.returnToMenu;
            }

            // Play Music
            if (MusicManager.Get().IsOn())
                MusicManager.PlayMusic(isVictory ? "Victory" : "GameOver");

            // The paging buttons appear only when there is more than one page. With two or three
            // pages, they are shown here in every mode.
            btnPrev.gameObject.SetActive(availableScreens.Length > 1);
            btnNext.gameObject.SetActive(availableScreens.Length > 1);
        }
        #endregion PersistentViews

        #region Views

        /// <summary>
        /// Every page sets the title, header, stats view, footer and first-game hint, so nothing
        /// left from the previous page stays visible.
        /// </summary>
        private void UpdateView()
        {
            switch (currentScreen)
            {
                case SubScreens.Overview:
                    UpdateOverview();
                    break;
                case SubScreens.Stats:
                    UpdateStats();
                    break;
                case SubScreens.Score:
                    UpdateScore();
                    break;
            }
        }

        // Update the normal screen
        private void UpdateOverview()
        {
            //  Title
            title.text = isVictory ? LocaStrings.endGameHeaderWon : LocaStrings.endGameHeaderLost;
            //  Days / Score survived
            header.gameObject.SetActive(true);
            // Daily challenge shows the score total. Other modes show the days travelled, worded
            // for a win or a loss.
            header.text = GetOverviewSubtitle();
            //  Stats
            ShowSimpleStats();
            //  New Unlocks
            footer.gameObject.SetActive((loadoutsUnlocked.Count != 0 || miscUnlocks.Count != 0));
            // This text is null when nothing was unlocked, and the footer is hidden in that case.
            footer.text = GetNewUnlocksText();

            // The hint shows only after a first game that was lost.
            firstNoUnlocks.gameObject.SetActive(isFirstGame && !isVictory);
        }

        private void UpdateStats()
        {
            // The stats and score pages hide the header and footer and fill only the title and the
            // stats view.
            title.text = Localizer.Get("BUTTON_CARGOSTATS");

            header.gameObject.SetActive(false);
            ShowDetailedStats();

            footer.gameObject.SetActive(false);
            firstNoUnlocks.gameObject.SetActive(false);
        }


        private void UpdateScore()
        {
            title.text = Localizer.Get("TEXT_YOURSCORE");

            header.gameObject.SetActive(false);
            ShowScoreStats(scoreDetails);

            footer.gameObject.SetActive(false);
            firstNoUnlocks.gameObject.SetActive(false);
        }

        private string GetOverviewSubtitle()
        {
            if(gameMode == GameMode.DailyChallenge)
            {
                return LocaStrings.EndGameScoreText(scoreDetails.GetTotal());
            }

            return LocaStrings.EndGameSubtitle(isVictory, daysTravelled);
        }

        private void ShowSimpleStats()
        {
            List<GameStatsView.Row> rows = new List<GameStatsView.Row>();

            // Four rows, all read from the current game's stats.
            rows.Add(new GameStatsView.Row(GameStatsScope.Game, "NodesVisited"));

            rows.Add(new GameStatsView.Row(GameStatsScope.Game, "ConflictsWon"));
            rows.Add(new GameStatsView.Row(GameStatsScope.Game, "ConflictEnemiesKilled"));

            rows.Add(new GameStatsView.Row(GameStatsScope.Game, "FollowersLost"));

            statsView.gameObject.SetActive(true);
            statsView.UpdateStats(rows);
        }

        private string GetNewUnlocksText()
        {
            // Returns null when there is nothing to list.
            if (loadoutsUnlocked.Count == 0 && miscUnlocks.Count == 0) { return null; }

            StringBuilder builder = new StringBuilder();
            builder.Append("<b>");
            builder.Append(LocaStrings.loadoutsUnlockedHeader);
            builder.AppendLine("</b>");

            // counter is shared by both loops, so at most nine entries are written in total, with
            // loadouts first.
            int counter = 0;
            for (int i = 0; i < loadoutsUnlocked.Count; i++)
            {
                if (counter < 9)
                {
                    builder.AppendLine(Localizer.Get(loadoutsUnlocked[i].displayName));
                    counter++;
                }
            }

            for (int i = 0; i < miscUnlocks.Count; i++)
            {
                if (counter < 9)
                {
                    builder.AppendLine(miscUnlocks[i]);
                    counter++;
                }
            }

            // The ellipsis is added once nine entries are written. For example, with 5 loadouts
            // and 6 game modes, all 5 loadouts and 4 modes are listed, 2 modes are dropped, and
            // "..." follows.
            if(counter >= 9)
            {
                builder.AppendLine("...");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Merges newly unlocked classes, then convoys, into one list. A null result from either
        /// query is skipped, so the list can be empty but is never null.
        /// </summary>
        private List<LoadoutBaseData> GetNewUnlockedLoadouts()
        {
            List<LoadoutBaseData> newUnlocks = new List<LoadoutBaseData>();

            List<LoadoutClassData> newClasses = GameProgress.GetUnlockedClasses(true);
            List<LoadoutConvoyData> newConvoys = GameProgress.GetUnlockedConvoys(true);

            if (newClasses != null)
            {
                for (int i = 0; i < newClasses.Count; i++)
                    newUnlocks.Add(newClasses[i]);
            }
            if (newConvoys != null)
            {
                for (int i = 0; i < newConvoys.Count; i++)
                    newUnlocks.Add(newConvoys[i]);
            }

            return newUnlocks;
        }

        /// <summary>
        /// Turns each newly unlocked game mode into its localized name for the unlocks footer.
        /// </summary>
        private List<string> GetNewMiscUnlocks()
        {
            List<string> newUnlocks = new List<string>();
            List<GameMode> newGameModes = GameProgress.GetUnlockedGameModes(true);

            for (int i = 0; i < newGameModes.Count; i++)
            {
                newUnlocks.Add(LocaStrings.GetGameMode(newGameModes[i]));
            }

            return newUnlocks;
        }

        private void ShowDetailedStats()
        {
            // Two groups of game-scope stats, travel then combat, each opened by a row built from
            // a single key.
            List<GameStatsView.Row> rows = new List<GameStatsView.Row>()
            {
                new GameStatsView.Row("GAMESTATHEADER_TRAVEL"),
                new GameStatsView.Row(GameStatsScope.Game, "DaysTravelled"),
                new GameStatsView.Row(GameStatsScope.Game, "milestonesReached"),
                new GameStatsView.Row(GameStatsScope.Game, "NodesVisited"),
                new GameStatsView.Row(GameStatsScope.Game, "BatteriesEarned"),
                new GameStatsView.Row(GameStatsScope.Game, "FollowersLost"),

                new GameStatsView.Row("GAMESTATHEADER_COMBAT"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictsWon"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictEnemiesKilled"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictObstaclesDestroyed"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictBossesDefeated"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictCardsPlayed"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictCardsScrapped"),
            };

            statsView.gameObject.SetActive(true);
            statsView.UpdateStats(rows);
        }

        /// <summary>
        /// Values come from the GameScore passed in, not from GameStats. This page is reached only
        /// in daily challenge, the only mode with a score page. Row(false) entries sit between the
        /// groups, and the last row is the total from GetTotal.
        /// </summary>
        private void ShowScoreStats(GameScore score)
        {
            List<GameStatsView.Row> rows = new List<GameStatsView.Row>()
            {
                new GameStatsView.Row(LocaStrings.GetGameStatName("DaysTravelled"), score.days),
                new GameStatsView.Row(Localizer.Get("GAMESTAT_RESOURCES_REMAINING"), score.resourcesRemaining),
                new GameStatsView.Row(Localizer.Get("GAMESTAT_MINDSETS_REMAINING"), score.mindsetRemaining),
                new GameStatsView.Row(false),

                new GameStatsView.Row(LocaStrings.GetGameStatName("ConflictEnemiesKilled"), score.unitsKilled),
                new GameStatsView.Row(LocaStrings.GetGameStatName("ConflictsWon"), score.fightsWon),
                new GameStatsView.Row(LocaStrings.GetGameStatName("ConflictBossesDefeated"), score.bossesDefeated),
                new GameStatsView.Row(false),

                new GameStatsView.Row(Localizer.Get("GAMESTAT_FOLLOWERSSURVIVED"), score.followersSurvived),
                new GameStatsView.Row(LocaStrings.GetGameStatName("FollowersLost"), score.followersLost),

                new GameStatsView.Row(Localizer.Get("GAMESTAT_PROPHETLEVEL"), score.prophetLevel),
                new GameStatsView.Row(Localizer.Get("STAT_HEALTH"), score.prophetHealth),
                new GameStatsView.Row(false),

                new GameStatsView.Row(Localizer.Get("TEXT_TOTAL"), score.GetTotal())
            };

            statsView.gameObject.SetActive(true);
            statsView.UpdateStats(rows);
        }

        #endregion Views

        #region Actions

        private void PrevSubScreen()
        {
            ShiftMode(false);
        }

        private void NextSubscreen()
        {
            ShiftMode(true);
        }

        /// <summary>
        /// If both paging flags are set, PrevPage wins. The click sound plays only when ShiftMode
        /// actually changed the page.
        /// </summary>
        public void ButtonEvent(InputHelper.Button buttons)
        {
            bool changed = false;

            if (buttons.HasFlag(InputHelper.Button.PrevPage))
            {
                changed = ShiftMode(false);
            }
            else if (buttons.HasFlag(InputHelper.Button.NextPage))
            {
                changed = ShiftMode(true);
            }

            if (changed)
                SoundManager.PlaySfx("UIClickPositive");
        }

        /// <summary>
        /// Moves one page forward or back with wrap-around and returns whether it moved. It returns
        /// false without moving while busy.
        /// </summary>
        private bool ShiftMode(bool up)
        {
            if(availableScreens.Length == 0 || IsBusy()) { return false; }

            // The enum value serves as the current index, which is valid because the pages are
            // added in enum order.
            int current = (byte)currentScreen;
            if(current < 0) { return false; }

            SubScreens newScreen;

            if (up)
            {
                // Example: in daily challenge on Score (index 2), moving forward fails the check
                // because 3 is not below 3, so it wraps to Overview. With two pages, moving
                // forward from Stats also wraps to Overview.
                if(current + 1 < availableScreens.Length)
                {
                    newScreen = availableScreens[current + 1];
                }
                else
                {
                    newScreen = availableScreens[0];
                }
            }
            else
            {
                // Moving back from Overview wraps to the last page.
                if (current - 1 >= 0)
                {
                    newScreen = availableScreens[current - 1];
                }
                else
                {
                    newScreen = availableScreens[availableScreens.Length - 1];
                }
            }

            currentScreen = newScreen;
            // Moving forward hides the old page to the left and shows the new one from the right.
            // Moving back mirrors this.
            if(up)
            {
                UpdateViewWithAnim(PaginatedViewAnimator.Direction.Left, PaginatedViewAnimator.Direction.Right);
            }
            else
            {
                UpdateViewWithAnim(PaginatedViewAnimator.Direction.Right, PaginatedViewAnimator.Direction.Left);
            }

            return true;
        }

        private void UpdateViewWithAnim(PaginatedViewAnimator.Direction hideTransition, PaginatedViewAnimator.Direction showTransition)
        {
            // Coroutines cannot start on an inactive object, so in that case the page is redrawn
            // at once without animation. StopAllCoroutines cancels any transition still running
            // before a new one starts.
            if(gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(DoPageTransition(hideTransition, showTransition));
            }
            else
            {
                UpdateView();
            }
        }

        private IEnumerator DoPageTransition(PaginatedViewAnimator.Direction hideTransition, PaginatedViewAnimator.Direction showTransition)
        {
            // isBusy covers both 0.3 s halves, so paging is ignored for about 0.6 s. The content
            // swap happens between the hide and the show, so the change is not seen.
            isBusy = true;
            pageAnimator.StartHideAnim(hideTransition);
            yield return new WaitForSeconds(0.3f);
            UpdateView();
            pageAnimator.StartShowAnim(showTransition);
            yield return new WaitForSeconds(0.3f);
            isBusy = false;
        }
        #endregion Actions

    }
}
