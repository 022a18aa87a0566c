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
    public class LoadoutConvoyScreen : AbstractScreenController
    {
        private MenuController controller;

        private LoadoutConvoyDatabase loadoutConvoyDB;
        private LoadoutConvoyData selectedConvoy;

        [SerializeField] private TextMeshProUGUI convoyName;
        [SerializeField] private Image convoyImage;
        [SerializeField] private ConflictCardMiniListView convoyCardList;

        [SerializeField] private TextMeshProUGUI numBatteries;
        [SerializeField] private TextMeshProUGUI numFood;
        [SerializeField] private TextMeshProUGUI numHope;

        [SerializeField] private GameObject perkViewLabel;
        [SerializeField] private LoadoutPerkView[] perkViews;

        [SerializeField] private Button prevConvoy;
        [SerializeField] private Button nextConvoy;
        [SerializeField] private Button selectButton;
        [SerializeField] private TextMeshProUGUI selectButtonText;

        public void Init(MenuController controller)
        {
            this.controller = controller;
            gameObject.SetActive(false);

            this.loadoutConvoyDB = DatabaseFactory.Instance.GetForGame<LoadoutConvoyDatabase>();

            prevConvoy.onClick.AddListener(SelectPrevConvoy);
            nextConvoy.onClick.AddListener(SelectNextConvoy);
            selectButton.onClick.AddListener(SelectConvoy);
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);

            MenuBackgroundView.Show(true);

            RestoreLastConvoy();
            UpdateView();
        }

        public override IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams)
        {
            ScreenManager.TriggerFadeFromBlack();
            yield return new WaitForSeconds(0.3f);
        }

        private void RestoreLastConvoy()
        {
            string lastConvoyID = PlayerPrefs.GetString("lastUsedConvoy");

            selectedConvoy = string.IsNullOrEmpty(lastConvoyID) ? null : loadoutConvoyDB.GetByUnlockID(lastConvoyID);
            if (selectedConvoy == null) {
                selectedConvoy = loadoutConvoyDB.GetDefault();
            }
        }

        private void UpdateView()
        {
            convoyName.text = Localizer.Get(selectedConvoy.displayName);
            convoyImage.sprite = selectedConvoy.previewImage;
            convoyCardList.ShowDeck(new List<Card>(selectedConvoy.GetFollowerCards()));

            numBatteries.text = selectedConvoy.batteries.ToString();
            numFood.text = selectedConvoy.food.ToString();
            numHope.text = selectedConvoy.hope.ToString();

            SetPerks(selectedConvoy.unlockID, selectedConvoy.GetPerks());

            bool isUnlocked = GameProgress.IsLoadoutUnlocked(selectedConvoy);
            selectButton.interactable = isUnlocked;
            selectButtonText.text = isUnlocked ? Localizer.Get("ITEM_ACTION_SELECT") : Localizer.Get("BUTTON_NOTUNLOCKED");

            bool hasOnlyOneConvoy = loadoutConvoyDB.GetAll().Count <= 1;
            prevConvoy.interactable = !hasOnlyOneConvoy;
            nextConvoy.interactable = !hasOnlyOneConvoy;
        }

        private void SetPerks(string unlockID, LoadoutPerk[] perks)
        {
            if (perks == null || unlockID == null || perks.Length == 0) {
                for (int i = 0; i < perkViews.Length; i++) {
                    perkViews[i].HidePerk();
                }

                perkViewLabel.SetActive(false);
                return;
            }
            perkViewLabel.SetActive(true);

            int[] perkUnlockValues = Config.convoyPerkUnlockValues;
            GameProgress.LoadoutProgress progress = GameProgress.GetLoadoutProgress(unlockID);
            for (int i = 0; i < perkViews.Length; i++) {
                if (i >= perks.Length || perks[i] == null) {
                    perkViews[i].HidePerk();
                    continue;
                }

                uint value = (i < progress.progress.Length ? progress.progress[i] : 0);
                float valueRatio = (i < perkUnlockValues.Length ? (float)value / (float)perkUnlockValues[i] : 1.0f);
                perkViews[i].SetPerk(perks[i], i, value, valueRatio);
            }
        }

        private void SelectPrevConvoy()
        {
            ShiftConvoy(-1);
        }

        private void SelectNextConvoy()
        {
            ShiftConvoy(1);
        }

        private void ShiftConvoy(int offset)
        {
            List<LoadoutConvoyData> convoys = loadoutConvoyDB.GetAll();
            int index = convoys.IndexOf(selectedConvoy) + offset;

            if (index >= convoys.Count) {
                index = 0;
            } else if (index < 0) {
                index = convoys.Count - 1;
            }

            selectedConvoy = convoys[index];
            UpdateView();
        }

        private void SelectConvoy()
        {
            if (!GameProgress.IsLoadoutUnlocked(selectedConvoy)) {
                return;
            }

            PlayerPrefs.SetString("lastUsedConvoy", selectedConvoy.unlockID);
            controller.GoBack();
        }
    }
}
