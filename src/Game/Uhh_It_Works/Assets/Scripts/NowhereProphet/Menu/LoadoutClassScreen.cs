using System.Collections;
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Progress;
using Nortevik.Localization;
using Nortevik.ScriptableObjectDatabase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
    public class LoadoutClassScreen : AbstractScreenController
    {
        private MenuController controller;

        private LoadoutClassDatabase loadoutClassDB;
        private LoadoutClassData selectedClass;

        [SerializeField] private TextMeshProUGUI className;
        [SerializeField] private TextMeshProUGUI classDescription;
        [SerializeField] private LoadoutClassOperatorView classPog;
        [SerializeField] private ConflictCardMiniListView classCardList;
        [SerializeField] private Button prevClass;
        [SerializeField] private Button nextClass;
        [SerializeField] private Button selectButton;
        [SerializeField] private TextMeshProUGUI selectButtonText;

        public void Init(MenuController controller)
        {
            this.controller = controller;
            gameObject.SetActive(false);

            this.loadoutClassDB = DatabaseFactory.Instance.GetForGame<LoadoutClassDatabase>();

            prevClass.onClick.AddListener(SelectPrevClass);
            nextClass.onClick.AddListener(SelectNextClass);
            selectButton.onClick.AddListener(SelectClass);
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);

            MenuBackgroundView.Show(true);

            RestoreLastClass();
            UpdateView();
        }

        public override IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams)
        {
            ScreenManager.TriggerFadeFromBlack();
            yield return new WaitForSeconds(0.3f);
        }

        private void RestoreLastClass()
        {
            string lastClassID = PlayerPrefs.GetString("lastUsedClass");

            selectedClass = string.IsNullOrEmpty(lastClassID) ? null : loadoutClassDB.GetByUnlockID(lastClassID);
            if (selectedClass == null) {
                selectedClass = loadoutClassDB.GetDefault();
            }
        }

        private void UpdateView()
        {
            OperatorClass opsClass = selectedClass.leader.opsClass;

            className.text = Localizer.Get(opsClass.className);
            classDescription.text = Localizer.Get(opsClass.description);
            classPog.SetOperatorClass(opsClass);
            classCardList.ShowDeck(new List<Card>(selectedClass.leader.startingDeck));

            bool isUnlocked = GameProgress.IsLoadoutUnlocked(selectedClass);
            selectButton.interactable = isUnlocked;
            selectButtonText.text = isUnlocked ? Localizer.Get("ITEM_ACTION_SELECT") : Localizer.Get("BUTTON_NOTUNLOCKED");

            bool hasOnlyOneClass = loadoutClassDB.GetAll().Count <= 1;
            prevClass.interactable = !hasOnlyOneClass;
            nextClass.interactable = !hasOnlyOneClass;
        }

        private void SelectPrevClass()
        {
            ShiftClass(-1);
        }

        private void SelectNextClass()
        {
            ShiftClass(1);
        }

        private void ShiftClass(int offset)
        {
            List<LoadoutClassData> classes = loadoutClassDB.GetAll();
            int index = classes.IndexOf(selectedClass) + offset;

            if (index >= classes.Count) {
                index = 0;
            } else if (index < 0) {
                index = classes.Count - 1;
            }

            selectedClass = classes[index];
            UpdateView();
        }

        private void SelectClass()
        {
            if (!GameProgress.IsLoadoutUnlocked(selectedClass)) {
                return;
            }

            PlayerPrefs.SetString("lastUsedClass", selectedClass.unlockID);
            controller.GoBack();
        }
    }
}
