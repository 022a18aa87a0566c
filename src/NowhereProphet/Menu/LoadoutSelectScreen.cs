/*
 * Lets the player page through all loadouts of the game's TDatabase and pick an unlocked one for
 * later games, keeping its unlockID in PlayerPrefs under the subclass's LastUsedKey. Init must run
 * first: it stores the controller, hides the screen, fetches the database and wires the three
 * buttons. Each OnCreate reads the stored ID again and refreshes the view. Paging wraps around the
 * list. Selecting saves the ID and goes back, and does nothing for a locked loadout.
 */
using System.Collections;
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Progress;
using Nortevik.Localization;
using Nortevik.ScriptableObjectDatabase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
    // A menu screen that pages through the loadouts of one database and selects an unlocked one for the next game.
    public abstract class LoadoutSelectScreen<T, TDatabase> : AbstractScreenController
        where T : LoadoutBaseData
        where TDatabase : LoadoutDatabase<T>, new()
    {
        /// <summary>
        /// Set in Init and used by Select to leave the screen.
        /// </summary>
        private MenuController controller;

        private TDatabase database;
        /// <summary>
        /// The loadout on show, which may be locked.
        /// </summary>
        protected T selected;

        [SerializeField] protected Button prevButton;
        [SerializeField] protected Button nextButton;
        [SerializeField] protected Button selectButton;
        [SerializeField] protected TextMeshProUGUI selectButtonText;

        // The PlayerPrefs key that keeps the selection for the loadout overview.
        protected abstract string LastUsedKey { get; }

        /// <summary>
        /// The subclass draws selected here. UpdateView calls it before it sets the button states.
        /// </summary>
        protected abstract void ShowSelected();

        public void Init(MenuController controller)
        {
            this.controller = controller;
            gameObject.SetActive(false);

            this.database = DatabaseFactory.Instance.GetForGame<TDatabase>();

            prevButton.onClick.AddListener(SelectPrev);
            nextButton.onClick.AddListener(SelectNext);
            selectButton.onClick.AddListener(Select);
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);

            MenuBackgroundView.Show(true);

            // RestoreLastUsed must run before UpdateView, which reads selected.
            RestoreLastUsed();
            UpdateView();
        }

        public override IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams)
        {
            ScreenManager.TriggerFadeFromBlack();
            // Holds the show step for 0.3 seconds of scaled time while the fade from black plays.
            yield return new WaitForSeconds(0.3f);
        }

        private void RestoreLastUsed()
        {
            string lastID = PlayerPrefs.GetString(LastUsedKey);

            // With no stored ID, or a lookup that gives null, the database default is used below.
            selected = string.IsNullOrEmpty(lastID) ? null : database.GetByUnlockID(lastID);
            if (selected == null) {
                selected = database.GetDefault();
            }
        }

        private void UpdateView()
        {
            ShowSelected();

            bool isUnlocked = GameProgress.IsLoadoutUnlocked(selected);
            selectButton.interactable = isUnlocked;
            selectButtonText.text = isUnlocked ? Localizer.Get("ITEM_ACTION_SELECT") : Localizer.Get("BUTTON_NOTUNLOCKED");

            // With one loadout or none, paging could only land on the same entry, so both arrows
            // are disabled.
            bool hasOnlyOne = database.GetAll().Count <= 1;
            prevButton.interactable = !hasOnlyOne;
            nextButton.interactable = !hasOnlyOne;
        }

        private void SelectPrev()
        {
            Shift(-1);
        }

        private void SelectNext()
        {
            Shift(1);
        }

        private void Shift(int offset)
        {
            List<T> loadouts = database.GetAll();
            // With 3 loadouts, Next from index 2 gives 3, which wraps to 0, and Prev from 0 gives
            // -1, which wraps to 2. If selected is not in the list, IndexOf gives -1, so Next
            // lands on 0 and Prev lands on the last entry.
            int index = loadouts.IndexOf(selected) + offset;

            if (index >= loadouts.Count) {
                index = 0;
            } else if (index < 0) {
                index = loadouts.Count - 1;
            }

            selected = loadouts[index];
            UpdateView();
        }

        private void Select()
        {
            // Checks the lock again, because only UpdateView sets the button's interactable state.
            if (!GameProgress.IsLoadoutUnlocked(selected)) {
                return;
            }

            // RestoreLastUsed looks up this same unlockID with GetByUnlockID on the next OnCreate.
            PlayerPrefs.SetString(LastUsedKey, selected.unlockID);
            controller.GoBack();
        }
    }
}
