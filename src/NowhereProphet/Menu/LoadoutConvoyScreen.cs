/*
 * Fills the convoy page of the loadout selection from the selected convoy. It shows the localized
 * name, the preview image, the follower cards and the starting batteries, food and hope. Each perk
 * view gets its perk, its index, the stored progress value for that index, and that value as a
 * share of the unlock value from Config. LastUsedKey gives the base select screen the key
 * "lastUsedConvoy".
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Progress;
using Nortevik.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
    public class LoadoutConvoyScreen : LoadoutSelectScreen<LoadoutConvoyData, LoadoutConvoyDatabase>
    {
        [SerializeField] private TextMeshProUGUI convoyName;
        [SerializeField] private Image convoyImage;
        [SerializeField] private ConflictCardMiniListView convoyCardList;

        [SerializeField] private TextMeshProUGUI numBatteries;
        [SerializeField] private TextMeshProUGUI numFood;
        [SerializeField] private TextMeshProUGUI numHope;

        [SerializeField] private GameObject perkViewLabel;
        [SerializeField] private LoadoutPerkView[] perkViews;

        protected override string LastUsedKey => "lastUsedConvoy";

        protected override void ShowSelected()
        {
            convoyName.text = Localizer.Get(selected.displayName);
            convoyImage.sprite = selected.previewImage;
            convoyCardList.ShowDeck(new List<Card>(selected.GetFollowerCards()));

            numBatteries.text = selected.batteries.ToString();
            numFood.text = selected.food.ToString();
            numHope.text = selected.hope.ToString();

            SetPerks(selected.unlockID, selected.GetPerks());
        }

        private void SetPerks(string unlockID, LoadoutPerk[] perks)
        {
            // With no perks, or no unlock id to look up progress by, every perk view and the label
            // are hidden.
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
                // Views past the end of the perk array, or whose perk is null, are hidden, so
                // there can be more views than perks.
                if (i >= perks.Length || perks[i] == null) {
                    perkViews[i].HidePerk();
                    continue;
                }

                // An index with no stored progress counts as 0.
                uint value = (i < progress.progress.Length ? progress.progress[i] : 0);
                // Progress 3 against an unlock value of 10 gives 0.3. An index that has no unlock
                // value in Config gets a ratio of 1.0.
                float valueRatio = (i < perkUnlockValues.Length ? (float)value / (float)perkUnlockValues[i] : 1.0f);
                perkViews[i].SetPerk(perks[i], i, value, valueRatio);
            }
        }
    }
}
