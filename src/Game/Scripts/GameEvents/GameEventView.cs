/*
 * Drives the event screen's widgets from the controller data given to Init. A text node fills the
 * description through the text builder and lays out one button per option. A conflict outcome
 * replaces the options with a single accept button. Clicks are passed on as events: an option
 * click raises onOptionButtonClicked with its index, and the accept button raises
 * onOutcomeAcceptClicked followed by option 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

        public void Init(GameEventControllerData data) {
            this.data = data;

            for (int i = 0; i < optionButtons.Length; i++) {
                // Each listener captures its own copy of the index; capturing i directly would
                // hand every button the loop's final value.
                int index = i;
                optionButtons[i].onClick.AddListener(() => SelectOption(index));
            }
            outcomeAcceptButton.onClick.AddListener(() => {
                AcceptOutcome();
                SelectOption(0); // past the conflict's outcome the event goes on
            });
        }

        // The scene's one event screen is shown again for each event: removing the overlay keeps it.
        public override void OnKill(ScreenParams screenParams) {
        }

        public void DisplayHeaderImage(Sprite sprite) {
            headerImage.sprite = sprite;
            // The image is hidden when no sprite is given.
            headerImage.gameObject.SetActive(sprite != null);
        }

        public void DisplayGameEventNode(TextNodeData nodeData) {
            descriptionText.text = textBuilder.BuildText(nodeData, data);

            Follower[] tempFollowers = data.GetTempFollowers();
            for (int i = 0; i < optionButtons.Length; i++) {
                // Buttons beyond the node's option count are hidden. An option that is not usable
                // can still appear, disabled, when IsVisible allows it; usability depends on the
                // trigger data and the temp followers.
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
            // The accept button belongs to conflict outcomes, so it is hidden for text nodes.
            outcomeAcceptButton.gameObject.SetActive(false);
        }

        // The outcome's full text and the stat changes, written as the conflict's outcome popup writes them.
        public void DisplayConflictOutcome(ConflictOutcome outcome, FactionData factionData, List<ConvoyStatChange> statChanges) {
            // Any outcome other than Loss and WinSurrender gets the full win text.
            string text = outcome == ConflictOutcome.Loss ? LocaStrings.conflictOutcomeLoseFull
                : outcome == ConflictOutcome.WinSurrender ? LocaStrings.conflictOutcomeSurrenderFull : LocaStrings.conflictOutcomeWinFull;
            if (statChanges != null && statChanges.Count > 0) {
                // Experience changes are written as a plus sign, the amount and the stat name;
                // other stats use their icon description. All of them are joined by commas on a
                // new line.
                text += "\n" + string.Join(", ", statChanges.Select(c => c.stat == ConvoyStat.Experience
                    ? "+" + c.change + " " + LocaStrings.GetNameForConvoyStat(ConvoyStat.Experience) : c.GetIconDescription(true)));
            }
            descriptionText.text = text;

            // Option buttons are hidden so that only the accept button can move the event on.
            for (int i = 0; i < optionButtons.Length; i++) {
                optionButtons[i].gameObject.SetActive(false);
            }
            outcomeAcceptButton.gameObject.SetActive(true);
        }

        // The event screen shows no follower cards: the temp followers appear in the text only.
        public void UpdateFollowerPreview() {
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
