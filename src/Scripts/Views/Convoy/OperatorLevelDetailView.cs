/*
 * Shows the leader's level, current XP, the next XP threshold, and a row of boxes in which each
 * box stands for a level. The boxes are coloured by progress, and one filler image is reparented
 * into the box for the level currently being earned.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Convoy.Views {
    public class OperatorLevelDetailView : MonoBehaviour {

        [SerializeField] TextMeshProUGUI currentLevel;
        [SerializeField] TextMeshProUGUI currentXP;
        [SerializeField] TextMeshProUGUI targetXP;
        [SerializeField] Image[] levelProgressBoxes;
        [SerializeField] Image levelProgressFiller;
        
        public void SetOperator(Operator prophet) {
            SetValues(prophet.Level.Value, prophet.Experience.Value);
        }

        /// <summary>
        /// Level 10 is the cap: at that level the target text becomes a hint and the filler is
        /// hidden. Box i stands for level i+1: white once reached, tier-coloured when the XP is
        /// earned but the level is not taken, partly filled for the level in progress, and black
        /// otherwise.
        /// </summary>
        void SetValues(int level, int xp) {
            int curXPThreshold = Config.GetXpForLevel(level);
            int nextXPThreshold = Config.GetXpForLevel(level + 1);
            float ratio = Mathf.Clamp01((float)(xp - curXPThreshold) / (float)(nextXPThreshold - curXPThreshold));

            currentLevel.text = LocaStrings.level + " " + level;
            currentXP.text = LocaStrings.operatorCurrentXP + " " + xp;

            if (level < 10) {
                targetXP.text = LocaStrings.operatorNextXP + " " + nextXPThreshold;
            }
            else {
                targetXP.text = LocaStrings.operatorLevelMaxHint;
            }

            // The filler is also hidden once XP reaches the level-10 threshold.
            bool showFiller = level < 10 && xp < Config.GetXpForLevel(10);
            levelProgressFiller.gameObject.SetActive(showFiller);

            for (int i = 0; i < levelProgressBoxes.Length; i++) {
                if (i+1 <= level) {
                    levelProgressBoxes[i].color = Color.white;
                }
                
                // if earned => colored
                else if (xp >= Config.GetXpForLevel(i+1)) {
                    levelProgressBoxes[i].color = GetColorForLevel(i+1);
                }
                
                // if ratio fills => fill
                // if ratio not full => normal
                else if (showFiller && xp < Config.GetXpForLevel(i+2)) {
                    //move filler
                    curXPThreshold = Config.GetXpForLevel(i);
                    // Example: for box 2 (level 3), with thresholds of 100 for level 2 and 200 for
                    // level 3 and an XP of 150, the ratio is 0.5 and anchorMax.x is 0.475.
                    nextXPThreshold = Config.GetXpForLevel(i+1);
                    ratio = Mathf.Clamp01((float)(xp - curXPThreshold) / (float)(nextXPThreshold - curXPThreshold));

                    //fill layout position
                    levelProgressBoxes[i].color = Color.black;
                    levelProgressFiller.color = GetColorForLevel(i+1);
                    levelProgressFiller.transform.SetParent(levelProgressBoxes[i].transform);
                    levelProgressFiller.rectTransform.anchoredPosition = Vector3.zero;
                    levelProgressFiller.rectTransform.sizeDelta = Vector2.zero;
                    levelProgressFiller.rectTransform.anchorMin = Vector2.zero;
                    levelProgressFiller.rectTransform.anchorMax = new Vector2(ratio * 0.95f, 1f); //margin of 0.05f on some edges
                    // Cleared so the filler is placed in only the first box that qualifies.
                    showFiller = false;
                }
                else {
                    levelProgressBoxes[i].color = Color.black;
                }
            }
        }

        /// <summary>
        /// A level's colour is the rarity colour of the tier that the level falls in.
        /// </summary>
        Color GetColorForLevel(int level) {
            int tier = Config.GetTierForLevel(level);
            return Config.GetCardRarityColor(Config.GetRarityForTier(tier), false);
        }

        
    }
}
