/*
 * Drives the phase button of a conflict screen. It restyles the button as the active side changes
 * and as actions are queued or used up. Init hooks the button to a ConflictData's side-change
 * event and to the label transition's completion, and Deinit must undo both using the same data.
 * Every Mark call and side change goes through UpdateButton. UpdateButton stores the queued and
 * last-action flags and sets colours, border, label and interactivity from them. The label object
 * is active only while shown, and it is deactivated again when its hide transition reaches A.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views
{
    public class ConflictPhaseButton : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image background;
        [SerializeField] private Image border;
        [SerializeField] private Image icon;
        [Header("Transitions")]
        [SerializeField] private AbstractTransition alertTransition;
        [SerializeField] private AbstractTransition labelTransition;
        [SerializeField] private HoverButtonGraphicColor iconColorAnim;
        [SerializeField] private HoverButtonGraphicColor textColorAnim;

        /// <summary>
        /// Side 0 counts as the player, and every style and the interactable state depend on this
        /// flag.
        /// </summary>
        private bool isPlayerTurn;
        private bool isQueuedAction;
        private bool isLastAction;

        public event Action onButtonClicked;

        public void Init(ConflictData data)
        {
            data.onActiveSideChanged += UpdateActiveTeam;
            labelTransition.onTransitionDone += HandleOnTransitionDone;
            // Starts hidden; ShowLabel reactivates it when a last action is marked.
            labelTransition.gameObject.SetActive(false);
            // Applies the current side at once instead of waiting for the first change event.
            UpdateActiveTeam(data.GetActiveSide());
        }

        public void Deinit(ConflictData data) {

            data.onActiveSideChanged -= UpdateActiveTeam;
            labelTransition.onTransitionDone -= HandleOnTransitionDone;
        }

        public void UpdateActiveTeam(int side)
        {
            isPlayerTurn = side == 0;
            // A side change clears both action flags, and the button stays clickable only on the
            // player's turn.
            UpdateButton(false, false, isPlayerTurn);
        }

        public void MarkAsIdle()
        {
            // Already idle, so there is nothing to restyle.
            if (!isQueuedAction && !isLastAction)
            {
                return;
            }

            UpdateButton(false, false, true);
        }

        public void MarkAsQueuedAction() {
            if (isQueuedAction)
            {
                return;
            }
            UpdateButton(true, false, false);
        }

        public void MarkAsLastAction() {
            if (isLastAction)
            {
                return;
            }

            // Because of the early return above, the sound and alert fire only when entering this
            // state. After this call the flag is true, so the test reduces to whether it is the
            // player's turn.
            UpdateButton(false, true, true);

            if (isLastAction && isPlayerTurn) {
                SoundManager.PlaySfx("TurnExhausted");
                Alert();
            }
        }

        private void UpdateButton(bool isQueued, bool isLastAction, bool isInteractable)
        {
            isQueuedAction = isQueued;
            this.isLastAction = isLastAction;

            iconColorAnim.enabled = isPlayerTurn;
            textColorAnim.enabled = isPlayerTurn;

            if (!isPlayerTurn)
            {
                SetDefaultHexColor(Color.black);
                SetIconColor(Color.white);
                HideLabel();
                HideBorder();
            } 
            else
            {
                background.color = Color.white;
                SetIconColor(Color.black);
                // A queued action takes precedence over a last action, though the shown callers
                // never set both.
                if (isQueuedAction)
                {
                    SetDefaultHexColor(Config.positiveColor);
                    border.color = Config.positiveColor;
                    ShowBorder();
                    HideLabel();
                }
                else if (isLastAction) {
                    SetDefaultHexColor(Config.xpColor);
                    border.color = Config.xpColor;
                    ShowBorder();
                    ShowLabel();
                }
                else {
                    SetDefaultHexColor(Color.white);
                    HideBorder();
                    HideLabel(); 
                }
            }

            // For example, MarkAsQueuedAction passes false here, which locks the button even on
            // the player's turn.
            button.interactable = isPlayerTurn && isInteractable;
        }

        private void SetDefaultHexColor(Color color)
        {
            // ColorBlock is a struct, so it is copied, edited and assigned back for the change to
            // take effect.
            var testColorBlock = button.colors;
            testColorBlock.normalColor = color;
            button.colors = testColorBlock;
        }

        private void SetIconColor(Color color)
        {
            iconColorAnim.SetStartColor(color);
        }

        public void Alert()
        {
            if (alertTransition.gameObject.activeInHierarchy) {
                alertTransition.TransitFromBToA();
            }
        }

        private void ShowBorder()
        {
            border.gameObject.SetActive(true);
            border.CrossFadeAlpha(1, 0.1f, false);
        }

        private void HideBorder()
        {
            border.gameObject.SetActive(false);
            // Alpha is reset instantly so the next ShowBorder fades in from zero.
            border.CrossFadeAlpha(0, 0f, false);
        }

        private void ShowLabel()
        {
            labelTransition.gameObject.SetActive(true);
            labelTransition.TransitFromAToB();
        }

        private void HideLabel()
        {
            // Only an active label needs hiding; HandleOnTransitionDone deactivates it once the
            // transition lands on A.
            if (labelTransition.gameObject.activeSelf)
            {
                labelTransition.TransitFromBToA();
            }
        }

        private void HandleOnTransitionDone(AbstractTransition.AOrB currentItem)
        {
            if (currentItem == AbstractTransition.AOrB.A)
            {
                labelTransition.gameObject.SetActive(false);
            }
        }

        public void ButtonClicked()
        {
            onButtonClicked?.Invoke();
        }
    }
}
