/*
 * Lets the player review and change the class and convoy for a new run, then start it. Init
 * fetches both loadout databases and restores the last class and convoy from PlayerPrefs, falling
 * back to database defaults. It also restores the leader name kept in DataTransfer. UpdateView
 * draws portraits, decks, combined resources and convoy perk progress from selectedClass and
 * selectedConvoy, so both must be set before the screen is shown. The arrow buttons and the
 * context/page hotkeys walk through unlocked loadouts, saving each pick to PlayerPrefs. StartGame
 * hands the current pair to MenuController through DataTransfer.
 */
using System.Collections;
using NowhereProphet.Save;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Progress;
using Nortevik;
using Nortevik.Localization;
using Nortevik.ScriptableObjectDatabase;
using Nortevik.Stats;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
    /// <summary>
    /// As an IInputResponder, ButtonEvent receives hotkeys only between OnEnable and OnDisable,
    /// which register and deregister the screen.
    /// </summary>
    public class LoadoutOverviewScreen : AbstractScreenController, IInputResponder
    {
        private MenuController controller;

        private LoadoutClassDatabase loadoutClassDB;
        private LoadoutConvoyDatabase loadoutConvoyDB;
        /// <summary>
        /// Current choice, read by UpdateView, SetRandomName and StartGame. After
        /// RestoreLastLoadouts these are null only if the database's GetDefault returns null.
        /// </summary>
        private LoadoutClassData selectedClass;
        private LoadoutConvoyData selectedConvoy;

        public TextMeshProUGUI header;

        [Header("Convoy")]
        public TextMeshProUGUI convoyName;
        public Image convoyImage;
        public ConflictCardMiniListView convoyCardList;
        public Button changeConvoyImage;
        public Button changeConvoy;
        public Button prevConvoy;
        public Button nextConvoy;

        [Header("Class")]
        public TextMeshProUGUI className;
        public Image classImage;
        public ConflictCardMiniListView classCardList;
        public Button changeClassPog;
        public Button changeClass;
        public Button prevClass;
        public Button nextClass;

        [Header("Stats")]
        public TextMeshProUGUI leaderName;
        public Button renameButton;
        public Button randomNameButton;

        public TextMeshProUGUI numBatteries;
        public TextMeshProUGUI numFood;
        public TextMeshProUGUI numHope;

        public GameObject perkViewLabel;
        public LoadoutPerkView[] perkViews;

        [Header("Game Mode specific")]
        public Button btnShowLeaderboard;

        [Header("Start Game")]
        public Button startGameButton;

        /// <summary>
        /// Called by MenuController.Init before the screen is first shown. Each call adds another
        /// listener to every button, so a second call would make each click run its handler twice.
        /// </summary>
        public void Init(MenuController controller)
        {
            this.controller = controller;
            gameObject.SetActive(false);

            // Both databases must be fetched before RestoreLastLoadouts, which looks entries up in
            // them.
            this.loadoutClassDB = DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>();
            this.loadoutConvoyDB = DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>();

            this.RestoreLastLoadouts();
            // Runs after the loadouts are restored, so a generated name can use the restored class
            // leader's gender.
            this.RestoreMiscSettings();

            renameButton.onClick.AddListener(ShowRenamePopup);
            randomNameButton.onClick.AddListener(SetRandomName);

            changeClass.onClick.AddListener(ShowClassSelection);
            changeClassPog.onClick.AddListener(ShowClassSelection);
            nextClass.onClick.AddListener(SelectNextClass);
            prevClass.onClick.AddListener(SelectPrevClass);

            changeConvoy.onClick.AddListener(ShowConvoySelection);
            changeConvoyImage.onClick.AddListener(ShowConvoySelection);
            nextConvoy.onClick.AddListener(SelectNextConvoy);
            prevConvoy.onClick.AddListener(SelectPrevConvoy);

            startGameButton.onClick.AddListener(StartGame);

            // The arrow buttons are enabled or disabled only here, not again on OnCreate or
            // OnUncover.
            SetButtonInteractivity();
        }

        /// <summary>
        /// PlayerPrefs.GetString returns an empty string for a missing key. In that case, or when
        /// the stored unlock ID finds no entry, the database default is used. Example: with no
        /// "lastUsedConvoy" key, selectedConvoy becomes loadoutConvoyDB.GetDefault().
        /// </summary>
        private void RestoreLastLoadouts()
        {
            string lastClassID = PlayerPrefs.GetString("lastUsedClass");
            string lastConvoyID = PlayerPrefs.GetString("lastUsedConvoy");

            if (!string.IsNullOrEmpty(lastClassID)) {
                this.selectedClass = loadoutClassDB.GetByUnlockID(lastClassID);
            } else {
                this.selectedClass = null;
            }
            if (this.selectedClass == null) {
                this.selectedClass = loadoutClassDB.GetDefault();
            }

            if (!string.IsNullOrEmpty(lastConvoyID)) {
                this.selectedConvoy = loadoutConvoyDB.GetByUnlockID(lastConvoyID);
            } else {
                this.selectedConvoy = null;
            }
            if (this.selectedConvoy == null) {
                this.selectedConvoy = loadoutConvoyDB.GetDefault();
            }
        }

        /// <summary>
        /// A name already in DataTransfer wins. Otherwise the saved "lastLeaderName" is used. With
        /// neither, a random name is generated; SetRandomName does not save it and shows it at half
        /// alpha.
        /// </summary>
        private void RestoreMiscSettings()
        {
            if (!DataTransfer.ExistsString("startProphetName")) {
                if (PlayerPrefs.HasKey("lastLeaderName")) {
                    DataTransfer.Set("startProphetName", PlayerPrefs.GetString("lastLeaderName"));
                } else {
                    SetRandomName();
                }
            }
        }

        /// <summary>
        /// Disable or enable selection buttons, based on how many loadouts there are.
        /// </summary>
        private void SetButtonInteractivity()
        {
            // When GameProgress reports a single class or convoy, both arrows for it are disabled.
            bool hasOnlyOneClass = GameProgress.HasOnlyOneClass();
            bool hasOnlyOneConvoy = GameProgress.HasOnlyOneConvoy();

            nextClass.interactable = !hasOnlyOneClass;
            prevClass.interactable = !hasOnlyOneClass;

            nextConvoy.interactable = !hasOnlyOneConvoy;
            prevConvoy.interactable = !hasOnlyOneConvoy;
        }

        /// <summary>
        /// Selections are re-read from PlayerPrefs on every creation, so any change to
        /// "lastUsedClass" or "lastUsedConvoy" made while this screen was away shows up here.
        /// </summary>
        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);

            MenuBackgroundView.Show(true);

            this.RestoreLastLoadouts();
            this.UpdateView();
        }

        public override IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams)
        {
            // Starts the fade-in and holds the show step for 0.3 seconds.
            ScreenManager.TriggerFadeFromBlack();
            yield return new WaitForSeconds(0.3f);
        }

        public override void OnHidden(ScreenParams screenParams)
        {
            base.OnHidden(screenParams);
        }

        /// <summary>
        /// Redraws from the current fields and DataTransfer when a covering screen is removed,
        /// without re-reading PlayerPrefs.
        /// </summary>
        public override void OnUncover(ScreenParams screenParams)
        {
            base.OnUncover(screenParams);

            this.UpdateView();
        }

        private void UpdateView()
        {
            // The game mode is stored in DataTransfer as an int and cast back to GameMode for the
            // header and for SetGameModeSpecifics.
            this.header.text = LocaStrings.GetGameMode((GameMode)DataTransfer.GetInt("startGameMode"));

            this.convoyImage.sprite = selectedConvoy.previewImage;
            this.convoyName.text = Localizer.Get(selectedConvoy.displayName);
            // ShowDeck takes a List<Card>, so the convoy's follower cards are wrapped in a new
            // list.
            this.convoyCardList.ShowDeck(new System.Collections.Generic.List<Card>(selectedConvoy.GetFollowerCards()));

            this.classImage.sprite = selectedClass.leader.opsClass.portraitData.GetPortrait(PortraitData.Action.IDLE);
            this.className.text = Localizer.Get(selectedClass.leader.opsClass.className);
            this.classCardList.ShowDeck(new System.Collections.Generic.List<Card>(selectedClass.leader.startingDeck));

            string prophetName = DataTransfer.GetString("startProphetName");
            leaderName.text = prophetName;

            // Each resource is the class value plus the convoy value. Example: class batteries 3
            // and convoy batteries 2 display "5".
            numBatteries.text = (selectedClass.batteries + selectedConvoy.batteries).ToString();
            numFood.text = (selectedClass.food + selectedConvoy.food).ToString();
            numHope.text = (selectedClass.hope + selectedConvoy.hope).ToString();

            // Perks come only from the convoy, keyed by its unlockID for progress lookup.
            SetPerks(selectedConvoy.unlockID, selectedConvoy.GetPerks());
            SetGameModeSpecifics((GameMode)DataTransfer.GetInt("startGameMode"));
        }

        /// <summary>
        /// Fills each perk view slot by index from the convoy's perks and its saved progress. Any
        /// slot without a perk is hidden.
        /// </summary>
        private void SetPerks(string unlockID, LoadoutPerk[] perks)
        {
            // A missing perk array, a missing unlock ID or zero perks hides every view and the
            // label.
            if (perks == null || unlockID == null || perks.Length == 0) {
                for (int i = 0; i < this.perkViews.Length; i++) {
                    this.perkViews[i].HidePerk();
                }

                this.perkViewLabel.SetActive(false);
                return;
            }
            this.perkViewLabel.SetActive(true);

            // Config holds one unlock threshold per perk slot, and GameProgress holds the convoy's
            // progress counters per slot.
            int[] perkUnlockValues = Config.convoyPerkUnlockValues;
            GameProgress.LoadoutProgress progress = GameProgress.GetLoadoutProgress(unlockID);
            for (int i = 0; i < this.perkViews.Length; i++) {
                // Slots beyond the perk array, or slots whose perk is null, stay hidden.
                if (i >= perks.Length || perks[i] == null) {
                    this.perkViews[i].HidePerk();
                    continue;
                }

                // A slot with no recorded progress counts as 0.
                uint value = (i < progress.progress.Length ? progress.progress[i] : 0);
                // Ratio is progress over that slot's threshold. Example: progress 3 with threshold
                // 10 gives 0.3. A slot past the end of the thresholds array gets 1.0.
                float valueRatio = (i < perkUnlockValues.Length ? (float)value / (float)perkUnlockValues[i] : 1.0f);
                this.perkViews[i].SetPerk(perks[i], i, value, valueRatio);
            }
        }

        private void SetGameModeSpecifics(GameMode gameMode)
        {
            // The leaderboard button appears only in DailyChallenge mode, and only if the game
            // service reports a leaderboard. The service is not queried in other modes.
            bool showLeaderboardButton = (gameMode == GameMode.DailyChallenge);

            if (showLeaderboardButton) {
                GameServiceManager serviceManager = SbManagerProvider.Get<GameServiceManager>();
                showLeaderboardButton &= serviceManager.Service.HasLeaderboard();
            }
            btnShowLeaderboard.gameObject.SetActive(showLeaderboardButton);
        }

        private void SetRandomName()
        {
            // Before any class is selected, the name is generated with Gender.Undefined.
            Convoy.Gender gender = (this.selectedClass != null ? this.selectedClass.leader.opsClass.gender : Convoy.Gender.Undefined);
            // Random.value < 0.8f is true about 80% of the time. Passing false deletes any saved
            // name and dims the label.
            SetProphetName(NameGenerator.GetFollowerName(gender, (Random.value < 0.8f), CardTag.NONE), false);
        }

        /// <summary>
        /// Holds the open rename popup so HandleOnNameConfirmed can read its text. It is cleared
        /// once confirmation is handled.
        /// </summary>
        private Views.SimpleTextInputPopup currentPopup;
        public Views.SimpleTextInputPopup renamePopupPrefab;

        /// <summary>
        /// Each click instantiates a new popup from the prefab, shows it as an overlay and
        /// subscribes to its confirmation only.
        /// </summary>
        private void ShowRenamePopup()
        {
            currentPopup = Instantiate(renamePopupPrefab);
            ScreenManager.TriggerShowOverlay(currentPopup);

            currentPopup.SetHeader(LocaStrings.operatorRenameHeader);
            currentPopup.SetDescription(LocaStrings.operatorRenameDescription);
            currentPopup.SetInitialText(DataTransfer.GetString("startProphetName"));
            currentPopup.SetMaxChars(32);
            currentPopup.SetContentType(TMP_InputField.ContentType.Standard);
            currentPopup.SetPlaceholderText(LocaStrings.operatorRenamePlaceholder);
            currentPopup.SetButtonText(LocaStrings.operatorRenameConfirm, LocaStrings.cancel);

            currentPopup.onPopupConfirmed += HandleOnNameConfirmed;
        }

        /// <summary>
        /// A confirmed name is saved to PlayerPrefs. The handler then unsubscribes and drops the
        /// popup reference.
        /// </summary>
        private void HandleOnNameConfirmed()
        {
            this.SetProphetName(currentPopup.GetTextInput(), true);
            currentPopup.onPopupConfirmed -= HandleOnNameConfirmed;
            currentPopup = null;
        }

        /// <summary>
        /// Trims surrounding whitespace. Input that is empty after trimming is ignored, so the
        /// previous name stays.
        /// </summary>
        private void SetProphetName(string name, bool savePrefs)
        {
            name = name.Trim();
            if (string.IsNullOrEmpty(name)) {
                return;
            }

            // A typed name persists across sessions. A generated name deletes the key, which lets
            // SelectNextClass and SelectPrevClass reroll the name when the class changes.
            if (savePrefs) {
                PlayerPrefs.SetString("lastLeaderName", name);
            } else {
                PlayerPrefs.DeleteKey("lastLeaderName");
            }
            DataTransfer.Set("startProphetName", name);
            this.leaderName.text = name;
            // Full alpha marks a chosen name; half alpha marks a generated one.
            this.leaderName.canvasRenderer.SetAlpha(savePrefs ? 1.0f : 0.5f);
        }

        private void ShowClassSelection()
        {
            controller.ShowLoadoutClass();
        }

        /// <summary>
        /// Set by each Select method and read by ButtonEvent right after dispatch to decide whether
        /// the click sound plays.
        /// </summary>
        private bool isHotkeySuccessful;

        private void SelectNextClass()
        {
            // This is stored for playing sound effects
            isHotkeySuccessful = this.ShiftLoadoutSelection(1, this.loadoutClassDB.GetAll(), this.selectedClass, true);
            // If the player never typed a name, a fresh one is generated to match the new class
            // leader's gender.
            if (isHotkeySuccessful && !PlayerPrefs.HasKey("lastLeaderName")) {
                this.SetRandomName();
            }
        }

        private void SelectPrevClass()
        {
            // This is stored for playing sound effects
            isHotkeySuccessful = this.ShiftLoadoutSelection(-1, this.loadoutClassDB.GetAll(), this.selectedClass, true);
            if (isHotkeySuccessful && !PlayerPrefs.HasKey("lastLeaderName")) {
                this.SetRandomName();
            }
        }

        private void ShowConvoySelection()
        {
            controller.ShowLoadoutConvoy();
        }

        private void SelectNextConvoy()
        {
            // This is stored for playing sound effects
            isHotkeySuccessful = this.ShiftLoadoutSelection(1, this.loadoutConvoyDB.GetAll(), this.selectedConvoy, false);
        }

        private void SelectPrevConvoy()
        {
            // This is stored for playing sound effects
            isHotkeySuccessful = this.ShiftLoadoutSelection(-1, this.loadoutConvoyDB.GetAll(), this.selectedConvoy, false);
        }

        /// <summary>
        /// Steps from the current entry by offset, wrapping at both ends, and skips locked entries.
        /// The first unlocked entry is saved to PlayerPrefs, stored in the matching field and
        /// drawn. The method returns true only if that entry differs from the start. Example: 4
        /// entries, current 3, offset +1, index 0 locked and index 1 unlocked: index 1 is selected
        /// and the result is true. If the current entry is not in the list, nothing changes and the
        /// result is false.
        /// </summary>
        private bool ShiftLoadoutSelection<T>(int offset, System.Collections.Generic.List<T> loadouts, T current, bool isClass) where T : LoadoutBaseData
        {
            int oldIndex = GetLoadoutIndex(loadouts, current);
            int index = oldIndex;
            if (oldIndex < 0) {
                return false;
            }

            // Count steps of ±1 visit every index once, ending on the current one. When it is the
            // only unlocked entry, it is re-saved and redrawn, and the method returns false.
            for (int i = 0; i < loadouts.Count; i++) {
                index += offset;
                if (index >= loadouts.Count) {
                    index = 0;
                } else if (index < 0) {
                    index = loadouts.Count - 1;
                }

                if (!GameProgress.IsLoadoutUnlocked(loadouts[index])) {
                    continue;
                }

                // isClass picks which field and PlayerPrefs key are written. The as cast yields
                // null if T does not match that field's type.
                if (isClass) {
                    PlayerPrefs.SetString("lastUsedClass", loadouts[index].unlockID);
                    this.selectedClass = loadouts[index] as LoadoutClassData;
                } else {
                    PlayerPrefs.SetString("lastUsedConvoy", loadouts[index].unlockID);
                    this.selectedConvoy = loadouts[index] as LoadoutConvoyData;
                }
                this.UpdateView();
                return (index != oldIndex);
            }
            return false;
        }

        /// <summary>
        /// Finds the current entry by == comparison, returning -1 when it is absent.
        /// </summary>
        private int GetLoadoutIndex<T>(System.Collections.Generic.List<T> loadouts, T current) where T : LoadoutBaseData
        {
            for (int i = 0; i < loadouts.Count; i++) {
                if (loadouts[i] == current) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The selected pair reaches the game scene through DataTransfer. Passing false lets
        /// MenuController ask before replacing an existing savegame.
        /// </summary>
        public void StartGame()
        {
            DataTransfer.Set("startLoadoutClass", this.selectedClass);
            DataTransfer.Set("startLoadoutConvoy", this.selectedConvoy);
            controller.StartNewGame(false);
        }

        private void OnEnable()
        {
            // Registers with default(InputHelper.Button), the enum's zero value.
            InputHelper.RegisterResponder(this, default(InputHelper.Button));
        }

        private void OnDisable()
        {
            InputHelper.DeRegisterResponder(this);
        }

        public void ButtonEvent(InputHelper.Button buttons)
        {
            // Hotkeys are ignored while an overlay such as the rename popup is open.
            if (ScreenManager.Instance.HasActiveOverlay()) {
                return;
            }

            // Only one action runs per event, checked in this order. Example: flags holding both
            // PrevContext and PrevPage change only the class.
            if (buttons.HasFlag(InputHelper.Button.PrevContext)) {
                this.SelectPrevClass();
            } else if (buttons.HasFlag(InputHelper.Button.NextContext)) {
                this.SelectNextClass();
            } else if (buttons.HasFlag(InputHelper.Button.PrevPage)) {
                this.SelectPrevConvoy();
            } else if (buttons.HasFlag(InputHelper.Button.NextPage)) {
                this.SelectNextConvoy();
            }

            if (this.isHotkeySuccessful) {
                SoundManager.PlaySfx("UIClickPositive");
            }
        }

    }
}
