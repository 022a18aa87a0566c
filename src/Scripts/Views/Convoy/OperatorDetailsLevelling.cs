/*
 * Runs the leader's level-up: a start panel with XP and battery cost, a talent-choice panel, and a
 * results panel that reveals stat gains. The talent offer is kept on the prophet as a seed, a
 * shuffled index order and flags for uncovered cards, so closing and reopening the screen rebuilds
 * the same offer in the same state. Starting a level pays batteries and sets isLevelling, which
 * makes later openings resume at the talent panel. Accepting a talent clears that stored state,
 * refreshes the view, shows the results and, if another level is available, prepares a fresh offer
 * right away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

using NowhereProphet.Conflict.Views;
using NowhereProphet.Views;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Travel;
using NowhereProphet.Progress;
using NowhereProphet.Travel.Views;

namespace NowhereProphet.Convoy.Views {
    public class OperatorDetailsLevelling : AbstractScreenController {

        [Header("Start Levelling")]
        [SerializeField] GameObject startLevelling;
        [SerializeField] TextMeshProUGUI levellingDescription;
        [SerializeField] Button btnLevelUp;
        [SerializeField] TextMeshProUGUI btnLevelUpCost;
        [SerializeField] OperatorLevelDetailView opsLevelDetails;
        
        [Header("Do Levelling")]
        [SerializeField] GameObject doLevelling;
        [SerializeField] TalentOptionLayout talentLayout;
        
        [Header("Done Levelling")]
        [SerializeField] GameObject doneLevelling;
        [SerializeField] RectTransform hpParent;
        [SerializeField] TextMeshProUGUI hpGain;
        [SerializeField] RectTransform focusParent;
        [SerializeField] TextMeshProUGUI focusGain;
        [SerializeField] RectTransform slotParent;
        [SerializeField] Image slotImage;
        [SerializeField] Sprite slotImageTool;
        [SerializeField] Sprite slotImageGear;

        Operator prophet {
            get { return ConvoyHolder.Instance.prophet; }
        }

        /// <summary>
        /// Call once; each call subscribes the button and the talent handler again.
        /// </summary>
        public void Init(TravelController controller) {
            gameObject.SetActive(false);

            btnLevelUp.onClick.AddListener(HandleOnStartLevelUp);

            talentLayout.Init(5, false);
            talentLayout.onTalentAccepted += HandleOnTalentLearned;
        }

        /// <summary>
        /// InitTalentData must run before ShowCardLayout so the layout already holds this level's
        /// talents when it is shown.
        /// </summary>
        public override void OnCreate (ScreenParams screenParams) {
            base.OnCreate (screenParams);
            
            CampBackgroundView.Show(true);
            
            InitTalentData();
            UpdateView();
            ShowCardLayout(HasStartedLevelling()); //shows either levelling options or choose talents
        }

        public override void OnShown(ScreenParams screenParams) {
            base.OnShown(screenParams);
        }

        /// <summary>
        /// The layout is de-initialised on hide; OnCreate sets the talents again on the next
        /// opening.
        /// </summary>
        public override void OnHidden(ScreenParams screenParams) {
            base.OnHidden(screenParams);
            talentLayout.DeInit();
        }

        /// <summary>
        /// Each stored piece is created only when null, so an offer started earlier keeps its seed,
        /// order and uncovered cards. Example: with 3 talents and a stored sequence of [2,0,1], the
        /// layout receives talents 2, 0, 1 in that order.
        /// </summary>
        void InitTalentData() {
            if (prophet.levellingTalentSeed == null) {
                // Unity's integer Random.Range excludes its upper bound, so any int except
                // int.MaxValue can be the seed.
                prophet.levellingTalentSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            }

            // The same stored seed must give the same talent list, so that the stored indices
            // still match it.
            TalentOption[] levelTalents = prophet.GetTalentsForNextLevel(prophet.levellingTalentSeed);

            int numTalents = levelTalents.Length;
            TalentOption[] shuffledTalents = new TalentOption[numTalents];
            
            if (prophet.levellingTalentSequence == null) {
                prophet.levellingTalentSequence = GetTalentIndices(levelTalents);
            }

            if (prophet.uncoveredTalentSequence == null) {
                prophet.uncoveredTalentSequence = new bool[numTalents];
            }

            for (int i = 0; i < numTalents; i++) {
                shuffledTalents[i] = levelTalents[prophet.levellingTalentSequence[i]];
            }

            talentLayout.SetTalents(shuffledTalents);
            talentLayout.SetUncoveredTalents(prophet.uncoveredTalentSequence);
        }

        /// <summary>
        /// Returns a shuffled permutation of 0..n-1, for example [3,0,2,1] for four talents, or an
        /// empty array for none.
        /// </summary>
        int[] GetTalentIndices(TalentOption[] talents) {
            List<int> list = new List<int>();
            for (int i = 0; i < talents.Length; i++) {
                list.Add(i);
            }

            list.Shuffle();

            return list.ToArray();
        }

        /// <summary>
        /// Resuming at the talent panel needs both the isLevelling flag and an uncovered array;
        /// with no prophet it is false.
        /// </summary>
        bool HasStartedLevelling() {
            if (prophet == null || prophet.uncoveredTalentSequence == null) {
                return false;
            }

            return prophet.isLevelling;
        }

        /// <summary>
        /// The start and talent panels are mutually exclusive, and the results panel is always
        /// hidden here.
        /// </summary>
        void ShowCardLayout(bool showCards) {
            startLevelling.gameObject.SetActive(!showCards);
            doLevelling.gameObject.SetActive(showCards);
            if (showCards) {
                talentLayout.ShowTalents();
                talentLayout.UpdateView();
            }

            ShowLevelUpResults(false);
        }

        /// <summary>
        /// The three stat groups are hidden first so DoLevelledStatsAnim can reveal them one by
        /// one. Gains are computed for the current level, and at level 0 HP and focus gains stay
        /// zero.
        /// </summary>
        void ShowLevelUpResults(bool show) {
            hpParent.gameObject.SetActive(false);
            focusParent.gameObject.SetActive(false);
            slotParent.gameObject.SetActive(false);

            doneLevelling.SetActive(show);
            
            if (!show) {
                return;
            }

            int hpIncrease = 0; //by default, max HP is unchanged
            int focusIncrease = 0; 
            int operatorLevel = ConvoyHolder.Instance.prophet.Level.Value;
            // Equipment.ItemType.Any here means no new slot unlocks at this level.
            Equipment.ItemType mgrSlotIncrease = Operator.GetUnlockedSlotAtLevel(operatorLevel);

            if (operatorLevel > 0) { //when level 1 not yet reached, when leveling from level 1 to level 2, etc.
                OperatorClass opsClass = ConvoyHolder.Instance.prophet.operatorClass.Asset;

                // The HP gain is the difference in base hitpoints between this level and the
                // previous one; 30 against 25 shows "+5", and a negative value keeps only its
                // minus sign.
                hpIncrease = ConvoyHolder.Instance.prophet.GetBaseHitpoints(operatorLevel) -
                             ConvoyHolder.Instance.prophet.GetBaseHitpoints(operatorLevel-1);

                focusIncrease = Config.GetNumFocusPerLevel(operatorLevel, ConvoyHolder.Difficulty);
            }

            bool hpChanged = hpIncrease != 0;
            bool focusChanged = focusIncrease != 0;
            bool slotChanged = mgrSlotIncrease != Equipment.ItemType.Any;

            int numChanged = 0;
            if (hpChanged) numChanged++;
            if (focusChanged) numChanged++;
            if (slotChanged) numChanged++;
            // Groups sit 300 units apart, centred on 0: three changes give -300, 0 and 300; two
            // give -150 and 150; one gives 0.
            float left = -(numChanged - 1)/2f * 300;
             
            if (hpChanged) {
                hpParent.anchoredPosition = new Vector2(left, 0);
                hpGain.text = (hpIncrease > 0 ? "+" : string.Empty) + hpIncrease;
                left += 300f;
            }

            if (focusChanged) {
                focusParent.anchoredPosition = new Vector2(left, 0);
                focusGain.text = (focusIncrease > 0 ? "+" : string.Empty) + focusIncrease;
                left += 300f;
            }

            if (slotChanged) {
                slotParent.anchoredPosition = new Vector2(left, 0);
                // Any slot type other than Tool uses the gear sprite.
                slotImage.sprite = mgrSlotIncrease == Equipment.ItemType.Tool ? slotImageTool : 
                                                                                slotImageGear;
            }
            
            StartCoroutine(DoLevelledStatsAnim(hpChanged, focusChanged, slotChanged));
        }

        /// <summary>
        /// Waits 1.75 s, then shows each changed group in HP, focus, slot order with 0.25 s between
        /// them.
        /// </summary>
        IEnumerator DoLevelledStatsAnim(bool hp, bool focus, bool slot) {            
            yield return new WaitForSeconds(1.75f);

            if (hp) {
                hpParent.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.25f);
            }

            if (focus) {
                focusParent.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.25f);
            }

            if (slot) {
                slotParent.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.25f);
            }
        }

        /// <summary>
        /// Returns with no prophet. The button needs CanLevelUp and enough batteries for
        /// GetNextLevelCost, and the cost label is hidden when the cost is 0.
        /// </summary>
        public void UpdateView() {
            if (prophet == null) {
                return;
            }

            //check can level up
            if (!prophet.CanLevelUp()) {
                levellingDescription.text = LocaStrings.operatorLevellingDescriptionBlocked;
            }
            else {
                levellingDescription.text = LocaStrings.operatorLevellingDescription;
            }

            int batteryCost = prophet.GetNextLevelCost();
            btnLevelUp.interactable = prophet.CanLevelUp() && ConvoyHolder.Instance.Batteries.Value >= batteryCost; 
            btnLevelUpCost.gameObject.SetActive(batteryCost > 0);
            // The number is followed by a TextMeshPro style tag named batteries.
            btnLevelUpCost.text = batteryCost + "<style=batteries>";

            //set level exp and battery cost
            opsLevelDetails.SetOperator(prophet);
        }

        /// <summary>
        /// If the batteries do not cover Config.GetLevelUpBatteryCost for the next level, the click
        /// is ignored. Otherwise the cost is taken and isLevelling is set, so the talent choice is
        /// resumed if the screen is closed first.
        /// </summary>
        void HandleOnStartLevelUp() {
            int batteryCost = Config.GetLevelUpBatteryCost(prophet.Level.Value + 1);

            if (ConvoyHolder.Instance.Batteries.Value < batteryCost) {
                return;
            }

            //take cost
            ConvoyHolder.Instance.Batteries.Value -= batteryCost;

            //show talent layout
            prophet.isLevelling = true;
            ShowCardLayout(true);
        }

        void HandleOnTalentLearned(TalentOption option) {
            //clear levelling seed
            prophet.levellingTalentSequence = null;
            // Nulling all three makes the next InitTalentData roll a new seed and a new order.
            prophet.uncoveredTalentSequence = null;
            prophet.levellingTalentSeed = null;
            prophet.isLevelling = false;
            
            // The view is refreshed before the results are computed, so the panel reflects the
            // level and costs after learning.
            UpdateView();

            ShowLevelUpResults(true);
            // Invoked by method name after 2 s; ShowPostLevelHelp checks that the screen is still
            // active.
            Invoke("ShowPostLevelHelp", 2f);

            Progress.GameAnalytics.SendLevelUp(option);

            // The next offer is loaded into the layout at once, using a freshly rolled seed.
            if (prophet.CanLevelUp()) { //show again right away
                InitTalentData();
            }
        }

        /// <summary>
        /// Skips the help if the screen was closed during the delay.
        /// </summary>
        void ShowPostLevelHelp() {
            if (gameObject.activeInHierarchy) {
                TutorialManager.ShowHelp("leader_leveled", false);
            }
        }
    }
}
