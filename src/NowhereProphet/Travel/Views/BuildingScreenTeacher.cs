/*
 * Runs a teacher building's screen, which offers two paid services. Levelling up lets the player
 * choose one of several talents of the building's operator class; forgetting a card opens the
 * operator deck screen. The levelling state lives on the building as a seed, a shuffled order,
 * per-card reveal flags and an isLearning flag, so closing and reopening the screen shows the same
 * offer. SetBuilding prepares the talents, and OnCreate chooses between the start view and the
 * talent layout. Accepting a talent clears that state, spends one use and, while uses remain,
 * prepares the next offer.
 */
using System.Collections.Generic;
using System.Text;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Convoy;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Menu;
using Nortevik.Stats;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Travel.Views
{
    public class BuildingScreenTeacher : BuildingPopup
    {
        [SerializeField] private GameObject learnView = null;
        [SerializeField] private GameObject startLearnView = null;
        [SerializeField] private TextMeshProUGUI teacherClass = null;
        [SerializeField] private LoadoutClassOperatorView teacherClassPog = null;
        [SerializeField] private TextMeshProUGUI learnDescription = null;

        [Header("LearnCard")]
        [SerializeField] private Button btnLevelUp = null;
        [SerializeField] private TextMeshProUGUI btnLevelUpCost = null;
        [SerializeField] private TalentOptionLayout talentLayout = null;

        [Header("Forget Card")]
        [SerializeField] private Button btnForgetCard = null;

        [SerializeField] private TextMeshProUGUI btnForgetCardCost = null;

        public override void Init()
        {
            base.Init();
            btnLevelUp.onClick.AddListener(HandleOnStartLevelUp);
            talentLayout.Init(5, true);
            // The layout raises onTalentAccepted when a talent is chosen, which ends the level-up
            // in HandleOnTalentLearned.
            talentLayout.onTalentAccepted += HandleOnTalentLearned;
            btnForgetCard.onClick.AddListener(HandleOnStartForgetCard);
        }

        public override void SetBuilding(Building building)
        {
            base.SetBuilding(building);
            // Talent data is prepared on every assignment, before OnCreate decides which view to
            // show.
            InitTalentData();
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);
            CampBackgroundView.Show(true);
            UpdateView();
        }

        public override void OnHidden(ScreenParams screenParams)
        {
            base.OnHidden(screenParams);
            talentLayout.DeInit();
        }

        private NowhereProphet.AssetPrototypes.Card[] GetDeckData()
        {
            return ConvoyHolder.Instance.prophet.GetLeaderCards(0, filterForDeckUse: true).ToArray();
        }

        private void InitTalentData()
        {
            // Nothing is prepared when the building cannot be used.
            if(!building.CanBeUsed())
            {
                return;
            }
            //Select a new talent on every level up and set the flow for the choose cards animation accordingly
            if (building.levellingTalentSeed == null)
            {
                // The seed is stored on the building, so GetTalentsForLevel returns the same set
                // on every reopen. Unity's integer Random.Range excludes its maximum.
                building.levellingTalentSeed = Random.Range(int.MinValue, int.MaxValue);
            }
            //Get all possible talents that this building can offer
            int level = GetTalentLevel();
            TalentOption[] availableTalents = building.operatorClass.Asset.GetTalentsForLevel(level, building.levellingTalentSeed);
            int cardExtensionAmmount = availableTalents.Length;
            TalentOption[] finalTalents = new TalentOption[cardExtensionAmmount];

            //Generate flow that remains consistent until the player either selects one talent or restarts a level up
            if (building.levellingTalentSequence == null)
            {
                // The order is a shuffled permutation of 0..n-1 used to rearrange the offered
                // talents. For example, three talents with order [2, 0, 1] are shown as the third,
                // first and second.
                building.levellingTalentSequence = GetTalentIndices(availableTalents);
            }
            if (building.uncoveredTalentSequence == null)
            {
                // One reveal flag per talent card, kept on the building so that uncovered cards
                // stay uncovered when the screen reopens.
                building.uncoveredTalentSequence = new bool[cardExtensionAmmount];
            }
            for (int i = 0; i < cardExtensionAmmount; i++)
            {
                finalTalents[i] = availableTalents[building.levellingTalentSequence[i]];
            }
            talentLayout.SetTalents(finalTalents);
            talentLayout.SetUncoveredTalents(building.uncoveredTalentSequence);
        }

        private int GetTalentLevel()
        {
            // A minor building at level 3 teaches level 2 talents, and one at level 0 stays at 0.
            // A major building uses its level directly. Every result is clamped to 0..10.
            int level = building.isMajor ? building.level : Mathf.Max(0, building.level - 1);
            level = Mathf.Clamp(level, 0, 10);
            return level;
        }

        private int[] GetTalentIndices(TalentOption[] talents)
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < talents.Length; i++)
            {
                indices.Add(i);
            }
            indices.Shuffle();
            return indices.ToArray();
        }

        private bool HasStartedLevelling()
        {
            // Levelling counts as started only when both the reveal array and the isLearning flag
            // are set; a null building also returns false.
            if(building == null || building.uncoveredTalentSequence == null)
            {
                return false;
            }
            return building.isLearning;
        }

        private void UpdateView()
        {
            ShowCardLayout(HasStartedLevelling());
        }

        private void ShowCardLayout(bool showCards)
        {
            startLearnView.gameObject.SetActive(!showCards);
            talentLayout.gameObject.SetActive(showCards);
            if (showCards)
            {
                talentLayout.ShowTalents();
                talentLayout.UpdateView();
            }
            else
            {
                UpdateLearnView();
            }
        }

        public void UpdateLearnView()
        {
            // Each button needs the building to be usable and its own cost to be payable, and an
            // unpayable cost is shown in the warning colour. The forget cost depends on the
            // building's level and on whether it is major.
            bool isAffordable;
            bool canBeUsed = building.CanBeUsed();
            ConvoyStatChange forgetCost = Config.GetTeacherForgetCost(building.level, building.isMajor);
            //Update level up button
            isAffordable = ConvoyHolder.Instance.CanPayStatCost(building.useCost);
            btnLevelUp.interactable = canBeUsed && isAffordable;
            btnLevelUpCost.text = LocaStrings.GetNumIconForConvoyStatChange(building.useCost);
            btnLevelUpCost.color = isAffordable ? Color.white : Config.warningColor;
            
            //Update erase card button
            isAffordable = ConvoyHolder.Instance.CanPayStatCost(forgetCost);
            btnForgetCard.interactable = canBeUsed && isAffordable;
            btnForgetCardCost.text = LocaStrings.GetNumIconForConvoyStatChange(forgetCost);
            btnForgetCardCost.color = isAffordable ? Color.white : Config.warningColor;
            
            //Update description
            teacherClassPog.SetOperatorClass(building.operatorClass.Asset);
            teacherClass.text = GetTeacherClassText(LocaStrings.GetNameForOperatorClass(building.operatorClass.assetName), GetTalentLevel());
            learnDescription.text = canBeUsed ? LocaStrings.teacherLevellingDescription : LocaStrings.teacherLevellingDescriptionBlocked;
        }

        private string GetTeacherClassText(string className, int level)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(LocaStrings.teacherClass);
            sb.Append(": ");
            sb.Append(className);
            sb.Append(" (");
            sb.Append(LocaStrings.level);
            sb.Append(" ");
            sb.Append(level);
            sb.Append(")");
            return sb.ToString();
        }

        private void HandleOnStartLevelUp()
        {
            // Paying the use cost sets isLearning, so a reopen goes straight to the talent cards.
            // The use itself is consumed only when a talent is accepted.
            if (!building.CanBeUsed() || !ConvoyHolder.Instance.CanPayStatCost(building.useCost))
            {
                return;
            }
            ConvoyHolder.Instance.ApplyStatCost(building.useCost);
            building.isLearning = true;
            ShowCardLayout(true);
        }

        private void HandleOnTalentLearned(TalentOption option)
        {
            //Reset data for next card upgrade only after current one is finished
            building.levellingTalentSequence = null;
            building.uncoveredTalentSequence = null;
            building.isLearning = false;
            building.RemoveOneUse();
            // If uses remain, a fresh order and reveal array are built for the next level-up.
            if (building.CanBeUsed())
            {
                //Do not close, otherwise this needs to bootstrap a follower dialogue
                InitTalentData();
            }
        }

        private void HandleOnStartForgetCard()
        {
            if (!building.CanBeUsed())
            {
                return;
            }
            ConvoyStatChange forgetCost = Config.GetTeacherForgetCost(building.level, building.isMajor);
            if (!ConvoyHolder.Instance.CanPayStatCost(forgetCost))
            {
                return;
            }
            //Trigger rift event that forces the player to replace a card
            ConvoyHolder.Instance.ApplyStatCost(forgetCost);
            // Besides paying the cost, the convoy gains 1 Focus and the journey stat
            // TeacherFocusPoints rises by 1. One use is spent before the screen switches.
            ConvoyHolder.Instance.ModifyStat(ConvoyStat.Focus, 1);
            GameStats.Increment(GameStatsScope.Journey, "TeacherFocusPoints", 1);
            building.RemoveOneUse();
            // The travel controller is looked up in the scene and switched to the operator deck
            // screen.
            TravelController travelController = FindObjectOfType<TravelController>();
            travelController.ShowTravelScreen(TravelData.TravelScreen.OperatorDeck);
        }
    }
}
