/*
 * Fills a detail panel for one operator with its name, a class and level line, hit points,
 * starting armor, experience progress, deck size, item powers and board buffs. SetOperator is the
 * entry point and calls each Show method in turn. armorAmount, xpTotal and the deck widgets are
 * checked for null, so the panel still works if they are left unassigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Nortevik;
using Nortevik.Localization;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Convoy;

namespace NowhereProphet.Views
{
	public class OperatorStatsView : MonoBehaviour
	{
        [SerializeField]
        private TextMeshProUGUI nameText;
        [SerializeField]
        private TextMeshProUGUI flavorText;

        [Header("HP")]
        [SerializeField]
        private TextMeshProUGUI hpAmount;
        [SerializeField]
        private FillableBarView hpBar;

        [Header("Armor")]
        [SerializeField]
        private TextMeshProUGUI armorAmount;

        [Header("XP")]
        [SerializeField]
        private GameObject xpInfo;
        [SerializeField]
        private TextMeshProUGUI xpAmount;
        [SerializeField]
        private TextMeshProUGUI xpTotal;
        [SerializeField]
        private FillableBarView xpBar;

        [Header("Deck")]
        [SerializeField]
        private GameObject deckInfo;
        [SerializeField]
        private TextMeshProUGUI deckSize;
        [SerializeField]
        private GameObject discardInfo;
        [SerializeField]
        private TextMeshProUGUI discardSize;

        [Header("Buffs & Powers")]
        [SerializeField]
        private Conflict.Views.BuffMiniListView buffListView;

        public void SetOperator(Operator ops)
        {
            nameText.text = ops.name;

            // The line is the localized class name, a dash, the localized level word and the level
            // number.
            flavorText.text = Localizer.Get(ops.operatorClass.Asset.className, true) + " - " + LocaStrings.level + " " + ops.Level.Value;

            // Shows GetDamagedHitpoints against GetHitpoints, both as text and as a bar.
            ShowHP(ops.GetDamagedHitpoints(), ops.GetHitpoints());
            // Passing true makes the armor label use the starting-armor wording.
            ShowArmor(ops.GetArmor(), true);
            ShowOperatorXP(ops);
            ShowDeckDetails(ops);
            ShowPowers(ops);
        }

        private void ShowFlavorText(string text)
        {
            if (text == null)
            {
                flavorText.gameObject.SetActive(false);
                return;
            }

            flavorText.text = text;
            flavorText.gameObject.SetActive(true);
        }

        private void ShowHP(int current, int max)
        {
            hpAmount.text = current + " / " + max;
            hpBar.SetBar(current, max);
        }

        private void ShowArmor(int current, bool isStartingArmor)
        {
            if (armorAmount == null)
                return;

            if (isStartingArmor)
                armorAmount.text = LocaStrings.GetNumStartingArmor(current);
            else
                armorAmount.text = current.ToString();
        }

        private void ShowOperatorXP(Operator ops)
        {
            // With no operator, or at level 10 or above, the XP block is hidden.
            if (ops == null || ops.Level.Value >= 10)
            {
                xpInfo.gameObject.SetActive(false);
                return;
            }

            // XP is shown relative to the current level. For example, thresholds of 100 and 250
            // with 175 total XP give 75 / 150.
            int cur = Config.GetXpForLevel(ops.Level.Value);
            int max = Config.GetXpForLevel(ops.Level.Value + 1) - cur;
            int f = ops.Experience.Value - cur;

            xpInfo.gameObject.SetActive(true);
            xpAmount.text = f + " / " + max;
            xpBar.SetBar(f, max);

            if (xpTotal != null)
                xpTotal.text = LocaStrings.total + ": " + ops.Experience.Value.ToString();
        }

        /// <summary>
        /// Deck details appear only when all four deck widgets are assigned.
        /// </summary>
        private bool CanShowDeckDetails()
        {
            return deckInfo != null && deckSize != null && discardInfo != null && discardSize != null;
        }

        private void ShowDeckDetails(Operator ops)
        {
            if (ops == null || !CanShowDeckDetails()) {
                return;
            }

            deckInfo.gameObject.SetActive(true);
            deckSize.text = ops.GetLeaderCards().Count.ToString();

            // The discard pile is always hidden here, and the deck size is the count of leader
            // cards.
            discardInfo.gameObject.SetActive(false);
        }

        private void ShowPowers(Operator ops)
        {
            List<Power> powers = ops.GetItemPowers();
            List<BoardBuff> buffs = ops.GetConflictBoardBuffs();
            buffListView.ShowPowers(powers);
            // The two zeros and the temporary buff count are passed to the buff list as given.
            buffListView.ShowBuffs(buffs, 0, 0, ops.GetTemporaryBuffCount());
            buffListView.UpdateVisibility();
        }
	}
}
