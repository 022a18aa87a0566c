using System;
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.GameEvents.Views {
    // The event screen: shows the current text node with its options, or the outcome of a conflict.
    public class GameEventView : AbstractOverlayController {
        [SerializeField] private GameEventTextBuilder textBuilder;
        [SerializeField] private Image headerImage;
        [SerializeField] private TextMeshProUGUI descriptionText;
        [SerializeField] private Button[] optionButtons;
        [SerializeField] private Button outcomeAcceptButton;

        public event Action<int> onOptionButtonClicked;
        public event Action onOutcomeAcceptClicked;

        private GameEventControllerData data;

        public TextNodeData CurrentNode { get; private set; }
        public string CurrentText { get; private set; }
        public Follower[] TempFollowers { get; private set; }
        public ConflictOutcome ConflictOutcome { get; private set; }
        public FactionData OutcomeFaction { get; private set; }
        public List<ConvoyStatChange> OutcomeStatChanges { get; private set; }

        public void Init(GameEventControllerData data) {
            this.data = data;

            for (int i = 0; i < optionButtons.Length; i++) {
                int index = i;
                optionButtons[i].onClick.AddListener(() => SelectOption(index));
            }
            outcomeAcceptButton.onClick.AddListener(AcceptOutcome);
        }

        // The scene's one event screen is shown again for each event: removing the overlay keeps it.
        public override void OnKill(ScreenParams screenParams) {
        }

        public void DisplayHeaderImage(Sprite sprite) {
            headerImage.sprite = sprite;
            headerImage.gameObject.SetActive(sprite != null);
        }

        public void DisplayGameEventNode(TextNodeData nodeData) {
            CurrentNode = nodeData;
            OutcomeFaction = null;
            OutcomeStatChanges = null;
            CurrentText = textBuilder.BuildText(nodeData, data);
            descriptionText.text = CurrentText;
            UpdateFollowerPreview();

            Follower[] tempFollowers = data.GetTempFollowers();
            for (int i = 0; i < optionButtons.Length; i++) {
                bool hasOption = i < nodeData.Options.Count;
                bool isUsable = hasOption && nodeData.Options[i].IsUsable(data.triggerData, tempFollowers);
                optionButtons[i].gameObject.SetActive(hasOption && nodeData.Options[i].IsVisible(isUsable));
                optionButtons[i].interactable = isUsable;
                if (hasOption) {
                    TextMeshProUGUI label = optionButtons[i].GetComponentInChildren<TextMeshProUGUI>();
                    if (label != null) {
                        label.text = nodeData.Options[i].GetDisplayName();
                    }
                }
            }
            outcomeAcceptButton.gameObject.SetActive(false);
        }

        public void DisplayConflictOutcome(ConflictOutcome outcome, FactionData factionData, List<ConvoyStatChange> statChanges) {
            CurrentNode = null;
            ConflictOutcome = outcome;
            OutcomeFaction = factionData;
            OutcomeStatChanges = statChanges;

            for (int i = 0; i < optionButtons.Length; i++) {
                optionButtons[i].gameObject.SetActive(false);
            }
            outcomeAcceptButton.gameObject.SetActive(true);
        }

        public void UpdateFollowerPreview() {
            TempFollowers = data.GetTempFollowers();
        }

        public void SelectOption(int index) {
            if (onOptionButtonClicked != null) {
                onOptionButtonClicked(index);
            }
        }

        public void AcceptOutcome() {
            if (onOutcomeAcceptClicked != null) {
                onOutcomeAcceptClicked();
            }
        }
    }
}
