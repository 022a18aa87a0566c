/*
 * Runs the camp cargo screen, which has two tabs: a cargo grid where the player trashes cargo or
 * shares luxury valuables, and a convoy summary of run stats, the temporary board buff, unlocked
 * loadout perks and mutators. Init runs first to wire the tab buttons and the grid's events.
 * OnCreate then puts the grid in trash mode, opens the cargo tab and builds the convoy summary,
 * and OnShown queues tutorial help. Grid actions come back through HandleOnCargoAction, which
 * plays a vanish effect and refuses further actions through isShowingCargoFX until the effect's
 * callback reloads the grid. OnHidden tears the grid down and marks all cargo as seen, and the
 * controller's next and previous context buttons switch tabs.
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Progress;
using NowhereProphet.Travel.Views;
using NowhereProphet.Views;
using Nortevik;
using Nortevik.ScriptableObjectDatabase;
using Nortevik.Stats;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views
{
    public class CargoView : AbstractScreenController, IInputResponder
    {
        [SerializeField] private Button btnConvoyView;
        [SerializeField] private Button btnCargoView;

        [SerializeField] private Image tabConvoyView;
        [SerializeField] private Image tabCargoView;

        [Header("Stats")] [SerializeField] private GameObject statsViewParent;

        [Header("Stats: Stats")]
        [SerializeField] private GameStatsView statsView;

        [Header("Stats: Benefits")]
        [SerializeField] private GameObject benefitsBox;
        [SerializeField] private GameObject perkHeader;
        [SerializeField] private LoadoutPerkView[] perkViews;
        
        [SerializeField] private GameObject mutatorHeader;
        [SerializeField] private MutatorView[] mutatorViews;

        [Header("Cargo")] 
        [SerializeField] private GameObject cargoViewParent;
        [SerializeField] private CargoGridManager cargoGrid;

        [SerializeField] private GameObject noCargoDetails;
        [SerializeField] private BuffTravelView buffView;

        [Header("Popups")] 
        [SerializeField] private EquipmentDetailsPopup equipmentDetailsPopup;
        [SerializeField] private ValuablesDetailsView valuablesDetailsPopup;

        /// <summary>
        /// Set while a vanish effect is playing, so HandleOnCargoAction ignores a second action on
        /// a card that is already vanishing. It is cleared by CargoVanishFXDone, or by OnHidden if
        /// the screen closes first.
        /// </summary>
        private bool isShowingCargoFX;
        
        /// <summary>
        /// Subscribes handlers without removing earlier ones, so calling it a second time would
        /// make every click and grid event fire twice. The screen starts hidden until the screen
        /// system shows it.
        /// </summary>
        public void Init()
        {
            gameObject.SetActive(false);

            btnConvoyView.onClick.AddListener(ShowConvoyView);
            btnCargoView.onClick.AddListener(ShowCargoView);

            equipmentDetailsPopup.Init();

            cargoGrid.Init();
            cargoGrid.onCargoActionTriggered += HandleOnCargoAction;
            cargoGrid.onCargoDetailsShown += HandleOnDetailsShown;
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            // The grid is switched to trash mode and its filter refreshed before base.OnCreate
            // runs, so the first render already uses that mode.
            cargoGrid.SetActionType(CargoGridManager.CargoActionType.Trash);
            cargoGrid.UpdateFilter();
            
            CampBackgroundView.Show(true);
            
            base.OnCreate(screenParams);
            
            ShowCargoView(true);
            // The convoy summary is built only here, so its content reflects the state when the
            // screen was created, even if the player switches tabs later.
            UpdateConvoyView();
        }

        public override void OnShown(ScreenParams screenParams)
        {
            base.OnShown(screenParams);
            ShowHelp();
        }

        private void ShowHelp()
        {
            // The no-action hint is only a fallback. It is shown when the basics hint is new and
            // neither the share hint nor the equip hint applies. For example, on a first visit
            // with a luxury valuable in cargo, the help is basics plus canshare, and noaction is
            // left out.
            bool showNoActionHelp = false;
            // The capacity of 3 is the largest number of IDs this method can collect.
            List<string> helpIDs = new List<string>(3);
            
            if (!TutorialManager.HasSeenTutorial("cargo_basics"))
            {
                helpIDs.Add("cargo_basics");
                showNoActionHelp = true;
            }
            if (!TutorialManager.HasSeenTutorial("cargo_canshare") && ConvoyHolder.Instance.HasValuables(Valuable.ValuableType.Luxury))
            {
                helpIDs.Add("cargo_canshare");
                showNoActionHelp = false;
            }
            if (!TutorialManager.HasSeenTutorial("cargo_canequip") && ConvoyHolder.Instance.HasEquipment())
            {
                helpIDs.Add("cargo_canequip");
                showNoActionHelp = false;
            }
            if (showNoActionHelp)
            {
                helpIDs.Add("cargo_noaction");
            }
            TutorialManager.ShowHelp(helpIDs.ToArray(), false);
        }

        public override void OnHidden(ScreenParams screenParams)
        {
            base.OnHidden(screenParams);
            cargoGrid.DeInit();
            isShowingCargoFX = false;
            // Hiding the screen counts as the player having looked at everything in cargo.
            ConvoyHolder.Instance.MarkAllCargoAsSeen();
        }

        public override void OnUncover(ScreenParams screenParams)
        {
            base.OnUncover(screenParams);
            // When a covering screen closes, the grid reloads its data with false, while opening
            // the cargo tab passes true.
            cargoGrid.SetCargoData(false);
        }

        private void ShowConvoyView()
        {
            ShowCargoView(false);
        }

        private void ShowCargoView()
        {
            ShowCargoView(true);
        }

        private void ShowCargoView(bool showCargo)
        {
            // Only the cargo tab reloads grid data. Switching to the convoy tab just swaps which
            // panel and tab highlight are visible.
            if (showCargo)
            {
                cargoGrid.SetCargoData(true);
            }

            statsViewParent.gameObject.SetActive(!showCargo);
            cargoViewParent.gameObject.SetActive(showCargo);

            tabCargoView.gameObject.SetActive(showCargo);
            tabConvoyView.gameObject.SetActive(!showCargo);
        }

        // ==========================================
        // Convoy View
        // ==========================================
        private void UpdateConvoyView()
        {
            UpdateBuff();
            UpdateStats();
            
            // UpdateMutators is placed on the left of the || so that it always runs. Written as
            // stuffAdded || UpdateMutators(), it would be skipped whenever perks were shown,
            // leaving the mutator views stale.
            bool stuffAdded = UpdatePerks();
            stuffAdded = UpdateMutators() || stuffAdded;
            
            // The benefits box appears only if at least one perk or mutator was shown.
            benefitsBox.SetActive(stuffAdded);
        }

        private void UpdateBuff()
        {
            // The buff view shows the temporary board buff only while the prophet has one.
            // Otherwise the view is hidden.
            if (ConvoyHolder.Instance.prophet.GetTemporaryBuffCount() > 0)
            {
                var buff = ConvoyHolder.Instance.prophet.GetTemporaryBoardBuff();
                
                buffView.SetBuff(buff, Buff.Source.Temporary);
            }
            else
            {
                buffView.Hide();
            }
        }

        private void UpdateStats()
        {
            // A row built from a single key is a section header. Rows built from a scope and a key
            // show a stat for the whole game.
            List<GameStatsView.Row> stats = new List<GameStatsView.Row>
            {
                new GameStatsView.Row("GAMESTATHEADER_TRAVEL"),
                new GameStatsView.Row(GameStatsScope.Game, "DaysTravelled"),
                new GameStatsView.Row(GameStatsScope.Game, "milestonesReached"),
                new GameStatsView.Row(GameStatsScope.Game, "NodesVisited"),
                new GameStatsView.Row(GameStatsScope.Game, "FollowersLost"),

                new GameStatsView.Row("GAMESTATHEADER_COMBAT"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictsWon"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictBossesDefeated"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictEnemiesKilled"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictCardsPlayed"),
                new GameStatsView.Row(GameStatsScope.Game, "ConflictCardsScrapped"),
            };

            if (ConvoyHolder.Instance.GetGameMode() == GameMode.DailyChallenge)
            {
                int dailySeed = ConvoyHolder.Instance.GetRandomSeed();
                // A daily challenge's start date is recovered from the run's random seed, not from
                // a stored date.
                var dailyDate = TimeCheck.GetDateFromSeed(dailySeed);

                string expiredMessage;

                var gameService = SbManagerProvider.Get<GameServiceManager>();
                var success = gameService.Service.GetServerTimeUTC(out var onlineTime);
                // The expired note is added only when the server time was actually fetched and the
                // score can no longer be saved for that date. If fetching fails, the date is shown
                // without the note.
                if (success && !Config.CanSaveDailyScore(dailyDate, onlineTime))
                {
                    // The leading space separates the date from the expired text. When
                    // expiredMessage is null, concatenating it yields the date alone.
                    expiredMessage = " ";
                    expiredMessage += LocaStrings.dailyChallengeGameExpired;
                }
                else
                {
                    expiredMessage = null;
                }
                
                stats.Add(new GameStatsView.Row("GAMEMODE_DAILYCHALLENGE"));
                stats.Add(new GameStatsView.Row("GAMESTAT_DAILYCHALLENGE_STARTED", dailyDate.ToShortDateString() + expiredMessage));
            }
            
            statsView.UpdateStats(stats);
        }

        /// <summary>
        /// Returns true if any stat was added
        /// </summary>
        private bool UpdatePerks()
        {
            string unlockIDRoute = ConvoyHolder.Instance.GetConvoyLoadoutID();
            var routeDatabase = DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>(string.Empty);
            var routeData = routeDatabase.GetByUnlockID(unlockIDRoute);
            
            // With no route data for the loadout, every perk slot and the perk header are hidden.
            if(routeData == null)
            {
                for (int p = 0; p < perkViews.Length; p++)
                {
                    perkViews[p].HidePerk();
                }
                perkHeader.SetActive(false);

                return false;
            }

            var lvls = routeData.GetPerks();
            var routeProgress = GameProgress.GetLoadoutProgress(unlockIDRoute);
            var unlocks = routeProgress.GetUnlocks();
                
            bool stuffAdded = false;
            for (int i = 0; i < perkViews.Length; i++)
            {
                // A slot past the end of the unlock array counts as locked.
                bool unlocked = i < unlocks.Length ? unlocks[i] : false;
                // The header depends only on unlock flags. An unlocked slot with no perk data
                // still turns the header on, while its own view is hidden.
                stuffAdded = stuffAdded || unlocked;

                // Example: with unlocks [true, false] and two perks, view 0 shows perk 0, view 1
                // is hidden, and the method returns true. Views beyond the perk array are hidden.
                if (unlocked && i < lvls.Length && lvls[i] != null)
                {
                    perkViews[i].SetPerk(lvls[i]);
                }
                else
                {
                    perkViews[i].HidePerk();
                }
            }
            
            perkHeader.SetActive(stuffAdded);

            return stuffAdded;
        }

        /// <summary>
        /// Returns true if any stat was added
        /// </summary>
        private bool UpdateMutators()
        {
            Mutator[] mutators = ConvoyHolder.Instance.GetMutators();
            
            // A null or empty mutator array hides every view and the header.
            bool stuffAdded = mutators != null && mutators.Length > 0;
            for (int m = 0; m < mutatorViews.Length; m++)
            {
                // Views past the number of mutators are hidden. Mutators past the number of views
                // are not shown at all.
                if (stuffAdded && m < mutators.Length)
                {
                    mutatorViews[m].SetMutator(mutators[m]);
                }
                else
                {
                    mutatorViews[m].Hide();
                }
            }
            
            mutatorHeader.SetActive(stuffAdded);
            
            return stuffAdded;
        }
        
        // ==========================================
        // Card View: Handlers
        // ==========================================

        private void HandleOnDetailsShown(Cargo cargo)
        {
            // The no-details panel appears only when the grid reports no selected cargo while a
            // temporary buff exists. The buff view is then refreshed so the panel shows it.
            bool noDetails = cargo == null && ConvoyHolder.Instance.prophet.GetTemporaryBuffCount() > 0;
            noCargoDetails.SetActive(noDetails);

            if (noDetails)
            {
                UpdateBuff();
            }
        }

        private void HandleOnCargoAction(CargoCard card)
        {
            // Actions are ignored for cards whose cargo can't be removed, and while a previous
            // vanish effect is still playing.
            if (card == null || !card.LinkedObject.CanBeRemoved() || isShowingCargoFX)
            {
                return;
            }

            var valuable = card.LinkedObject as Valuable;
            // Luxury valuables are shared with the convoy instead of being trashed. Every other
            // cargo type falls through to trashing.
            if (valuable != null && valuable.valuableType == Valuable.ValuableType.Luxury)
            {
                // Share luxury
                bool shared = ConvoyHolder.Instance.ShareSelectedCargo(valuable);
                
                // If sharing fails, the card stays and a warning about maximum hope is shown.
                if (shared)
                {
                    SoundManager.PlaySfx("LuxuryShare");
                    ShowCargoVanishFX(card.transform);
                    cargoGrid.HideCargoDetails();
                    ShowPostShareHelp();
                }
                else
                {
                    ScreenManager.ShowMessage(LocaStrings.messageConvoyNoShareMaxHope, ScreenMessageView.MessageType.Warning);
                }
            }
            else
            {
                // Trash valuable/equipment
                var equipment = card.LinkedObject as Equipment;
                SoundManager.PlaySfx("CargoDismantle");
                // Equipment with a dismantle effect also plays a level-up sound on top of the
                // normal dismantle sound.
                if (equipment != null && equipment.HasDismantleEffect())
                {
                    SoundManager.PlaySfx("LeaderLevelup");
                }
                // Cargo is removed from the convoy before the effect starts. The grid itself is
                // reloaded only when the effect finishes.
                ConvoyHolder.Instance.TrashCargo(card.LinkedObject);
                cargoGrid.HideCargoDetails();
                ShowCargoVanishFX(card.transform);
            }
        }

        private void ShowPostShareHelp()
        {
            TutorialManager.ShowHelp("cargo_shared", false);
        }

        private void ShowCargoVanishFX(Transform card)
        {
            // Setting the flag first blocks further cargo actions until CargoVanishFXDone runs. If
            // the effect never calls back, the flag stays set until OnHidden.
            isShowingCargoFX = true;
            var go = PrefabPoolManager.Get(@"FX/TravelFX/FXCargoVanishRemove");
            // The pooled effect is placed under the card's parent, at the card's position and at
            // unit scale, so it appears where the card was.
            go.transform.SetParent(card.parent);
            go.transform.position = card.position;
            go.transform.localScale = Vector3.one;
            go.gameObject.SetActive(true);

            // The card is hidden at once, so it is not visible while the effect plays and before
            // the grid reloads.
            card.gameObject.SetActive(false);
            
            var communicator = go.GetComponent<FXCommunicator>();
            communicator.InitCallbacks(null, CargoVanishFXDone);
        }

        private void CargoVanishFXDone()
        {
            isShowingCargoFX = false;
            // Reloading the grid drops the removed card from the list.
            cargoGrid.SetCargoData(false);
        }
        
        // ==========================================
        // Input
        // ==========================================
        private void OnEnable()
        {
            // The screen takes controller input only while its GameObject is active, and registers
            // with priority 0.
            InputHelper.RegisterResponder(this, 0);
        }

        private void OnDisable()
        {
            InputHelper.DeRegisterResponder(this);
        }

        #region Implementation of IInputResponder

        public void ButtonEvent(InputHelper.Button buttons)
        {
            // NextContext opens the convoy tab and PrevContext opens the cargo tab. If both flags
            // arrive together, NextContext wins.
            if (buttons.HasFlag(InputHelper.Button.NextContext))
            {
                ShowCargoView(false);
            }
            else if (buttons.HasFlag(InputHelper.Button.PrevContext))
            {
                ShowCargoView(true);
            }
        }

        #endregion
    }
}
