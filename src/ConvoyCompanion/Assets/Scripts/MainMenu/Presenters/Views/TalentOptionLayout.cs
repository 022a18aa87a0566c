/*
 * Runs a talent-learning screen: a fixed row of TalentOptionButtons shows face-down options, and
 * the player turns over a limited number before picking one. Call Init once, then SetTalents and
 * SetUncoveredTalents with arrays indexed alike, then ShowTalents. After that, clicks drive the
 * flow. A click on a covered card uncovers it while the limit allows. A click on an uncovered card
 * selects it, and a second click on it, or the accept button, accepts it. Acceptance either
 * teaches the talent to the prophet or adds its card as a follower, plays the select and discard
 * animations, raises onTalentAccepted and clears the state.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Views;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views
{
    public class TalentOptionLayout : MonoBehaviour
    {
        public event Action<int, TalentOption> onTalentUncovered;
        public event Action<TalentOption> onTalentSelected;
        public event Action<TalentOption> onTalentAccepted;

        /// <summary>
        /// When set, learning a talent also levels up the prophet.
        /// </summary>
        [SerializeField] bool levelUpOnLearn;

        [SerializeField] Button btnAccept;
        [SerializeField] Button btnReturn;
        [SerializeField] TextMeshProUGUI instructions;

        [SerializeField] RectTransform buttonParent;
        [SerializeField] TalentOptionButton buttonPrefab;
        TalentOptionButton[] talentButtons;

        bool isTeacher;
        TalentOption[] availableTalents;
        bool[] uncovered;
        int numUncoveredTalents;
        TalentOption selectedTalent;
        /// <summary>
        /// Decides whether acceptance teaches a leader talent or adds a convoy follower.
        /// </summary>
        [SerializeField] DeckType targetDeck = DeckType.Leader;

        /// <summary>
        /// Scale applied to each spawned button.
        /// </summary>
        Vector3 buttonScale = new Vector3(0.75f, 0.75f, 0.75f);
        /// <summary>
        /// Lowest rarity among the current options; only cards that beat it get the highlight
        /// effect when uncovered.
        /// </summary>
        Rarity baseRarity = Rarity.Common;

        public void Init(int numTalentButtons, bool isTeacher)
        {
            this.isTeacher = isTeacher;
            // Buttons are built once here and reused for every later set of talents.
            BuildTalentButtons(numTalentButtons);

            btnAccept.onClick.AddListener(HandleOnTalentAccepted);
        }

        void BuildTalentButtons(int numButtons)
        {
            talentButtons = new TalentOptionButton[numButtons];
            for (int i = 0; i < numButtons; i++)
            {
                talentButtons[i] = BuildNewButton();
            }
        }

        TalentOptionButton BuildNewButton()
        {
            TalentOptionButton newButton = Instantiate(buttonPrefab, buttonParent);
            newButton.transform.localScale = buttonScale;
            newButton.transform.localPosition = Vector3.zero;

            // Spawned hidden; ShowTalents reveals only the ones in use.
            newButton.gameObject.SetActive(false);
            newButton.Init();
            newButton.onTalentOptionClicked += HandleOnTalentOptionClicked;

            return newButton;
        }

        public void SetTalents(TalentOption[] options)
        {
            availableTalents = options;

            // Needs at least one option and a card on every option, or this throws. Each candidate
            // replaces baseRarity when RarityHelper.IsRarityGreater(baseRarity, candidate) holds,
            // so if that helper tells whether its first rarity outranks its second, the result is
            // the lowest rarity, e.g. Common among Common, Rare and Mythic.
            baseRarity = options[0].card.rarity;
            for (int i = 1; i < options.Length; i++)
            {
                if (RarityHelper.IsRarityGreater(baseRarity, options[i].card.rarity))
                {
                    baseRarity = options[i].card.rarity;
                }
            }
        }

        public void SetUncoveredTalents(bool[] uncovered)
        {
            // Stored by reference, so UncoverTalent writes into the caller's array.
            this.uncovered = uncovered;

            this.numUncoveredTalents = 0;
            for (int i = 0; i < uncovered.Length; i++)
            {
                if (uncovered[i])
                {
                    numUncoveredTalents++;
                }
            }
        }

        bool CanUncoverTalent()
        {
            // Both limits apply. Example: with a limit of 2 and 3 options, one uncovered card
            // still allows another, but after the second no more can be turned.
            return numUncoveredTalents < Config.GetNumTalentOptionsUncoverable(isTeacher) && numUncoveredTalents < availableTalents.Length;
        }

        public void DeInit()
        {
            // Resets the selection and talent state, then hides every button.
            ClearFields();

            for (int i = 0; i < talentButtons.Length; i++)
            {
                talentButtons[i].ClearButton();
            }
        }

        void ClearFields()
        {
            selectedTalent = null;
            availableTalents = null;
            uncovered = null;
            numUncoveredTalents = 0;
        }

        public void ShowTalents()
        {
            // The top bar stays locked until a talent is accepted.
            TopBarView.EnableInteraction(false);

            bool canUncover = CanUncoverTalent();

            for (int i = 0; i < talentButtons.Length; i++)
            {
                if (i >= availableTalents.Length)
                {
                    talentButtons[i].gameObject.SetActive(false);
                    continue;
                }

                // Once the uncover limit is reached, cards that are still covered can never be
                // turned, so they are not shown.
                if (!canUncover && !uncovered[i])
                {
                    talentButtons[i].ShowTalent(null, uncovered[i]);
                    talentButtons[i].gameObject.SetActive(false);
                    continue;
                }

                talentButtons[i].ShowTalent(availableTalents[i], uncovered[i]);
                talentButtons[i].gameObject.SetActive(true);
                talentButtons[i].ShowAppearAnim();
            }

            UpdateTalentInteractivity();
            SoundManager.PlaySfx("ScrapCard");

            if (!isTeacher)
            {
                SoundManager.PlaySfx("LeaderLevelup");
            }
        }

        void UpdateTalentInteractivity()
        {
            bool canUncover = CanUncoverTalent();

            for (int i = 0; i < talentButtons.Length; i++)
            {
                // Buttons past the end of the uncovered array keep their current interactivity.
                if (i >= uncovered.Length)
                {
                    continue;
                }

                // A card is clickable if it can be selected (uncovered) or turned (limit not
                // reached).
                talentButtons[i].SetInteractable(uncovered[i] || canUncover);
            }
        }

        void DiscardUncoveredTalents()
        {
            for (int i = 0; i < talentButtons.Length; i++)
            {
                // Only cards that are still covered are discarded; uncovered ones stay selectable.
                if (i >= uncovered.Length || uncovered[i])
                {
                    continue;
                }

                talentButtons[i].ShowDiscardAnim();
            }
        }

        public void UpdateView()
        {
            UpdateButtons();
            UpdateInstructions();
        }

        void UpdateButtons()
        {
            // While talents are pending the accept button shows; after ClearFields it gives way to
            // the return button.
            btnAccept.gameObject.SetActive(availableTalents != null);
            // Accept stays disabled until a talent is selected.
            btnAccept.interactable = selectedTalent != null;
            btnReturn.gameObject.SetActive(availableTalents == null);
        }

        void UpdateCardSelection()
        {
            for (int i = 0; i < talentButtons.Length; i++)
            {
                bool selected = selectedTalent != null && talentButtons[i].IsOption(selectedTalent);
                talentButtons[i].ShowAsSelected(selected);
            }
        }

        void UpdateInstructions(bool isDone = false)
        {
            if (isDone)
            {
                instructions.text = LocaStrings.operatorLearnHintDone;
                return;
            }

            bool canUncover = CanUncoverTalent();

            // The hint has three states: nothing turned yet asks for a turn; some turned with the
            // limit not reached offers select or turn; the limit reached asks only for a
            // selection.
            if (numUncoveredTalents == 0)
            {
                instructions.text = LocaStrings.operatorLearnHintTurn;
            }
            else if (canUncover)
            {
                instructions.text = LocaStrings.operatorLearnHintSelectOrTurn;
            }
            else
            {
                instructions.text = LocaStrings.operatorLearnHintSelect;
            }
        }

        void HandleOnTalentOptionClicked(TalentOption talent)
        {
            // Ignores clicks once the talents have been cleared after acceptance.
            if (availableTalents == null)
            {
                return;
            }

            for (int i = 0; i < availableTalents.Length; i++)
            {
                // Options are matched by reference to find the parallel index into uncovered.
                if (availableTalents[i] != talent)
                {
                    continue;
                }

                if (uncovered[i])
                {
                    SelectTalent(talent);
                    return;
                }

                UncoverTalent(i);
                return;
            }
        }

        void UncoverTalent(int index)
        {
            if (!CanUncoverTalent())
            {
                return;
            }

            uncovered[index] = true;
            numUncoveredTalents++;

            // The uncover that reaches the limit also discards every card still covered.
            if (!CanUncoverTalent())
            {
                DiscardUncoveredTalents();
            }

            // The highlight and its sound play only when the new card outranks baseRarity.
            bool isRarer = RarityHelper.IsRarityGreater(availableTalents[index].card.rarity, baseRarity);

            talentButtons[index].ShowUncoverAnim(isRarer);

            UpdateView();

            onTalentUncovered?.Invoke(index, availableTalents[index]);
        }

        void SelectTalent(TalentOption talent)
        {
            // A second click on the selected card accepts it directly.
            if (selectedTalent == talent)
            {
                HandleOnTalentAccepted();
                return;
            }

            selectedTalent = talent;
            UpdateButtons();
            UpdateCardSelection();

            if (talent != null)
                SoundManager.PlaySfx("UIClickPositive");

            onTalentSelected?.Invoke(talent);
        }

        void HandleOnTalentAccepted()
        {
            if (targetDeck == DeckType.Leader)
            {
                LearnTalent(selectedTalent);
            }
            else if (targetDeck == DeckType.Convoy)
            {
                AddFollower(selectedTalent);
            }
            SoundManager.PlaySfx("CardLearned");

            // Runs before ClearFields, because the animations and the event below still need
            // selectedTalent.
            DoSelectionAndDiscardAnimsFor(selectedTalent);

            UpdateInstructions(isDone: true);

            onTalentAccepted?.Invoke(selectedTalent);

            // Without a selection the state is kept, so the top bar stays locked.
            if (selectedTalent != null)
            {
                ClearFields();
                UpdateButtons();
                TopBarView.EnableInteraction(true);
            }
        }

        void DoSelectionAndDiscardAnimsFor(TalentOption talent)
        {
            for (int i = 0; i < talentButtons.Length; i++)
            {
                // Hidden buttons, such as covered cards removed at the limit, get no animation.
                if (!talentButtons[i].gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (talentButtons[i].IsOption(talent))
                {
                    talentButtons[i].ShowSelectAnim(true);
                    continue;
                }

                talentButtons[i].ShowDiscardAnim();
            }
        }

        void LearnTalent(TalentOption talent)
        {
            if (talent == null)
            {
                return;
            }

            ConvoyHolder.Instance.prophet.LearnTalent(talent);

            if (levelUpOnLearn)
            {
                ConvoyHolder.Instance.prophet.LevelUp();
            }
        }

        void AddFollower(TalentOption talent)
        {
            // The cast gives null for cards that are not CardFollower, and the check below skips
            // those.
            var followers = new CardFollower[]
            {
                talent.card as CardFollower
            };

            if (followers[0] != null)
            {
                ConvoyHolder.Instance.AddFollowers(followers, null, true, false);
            }
        }
    }
}
