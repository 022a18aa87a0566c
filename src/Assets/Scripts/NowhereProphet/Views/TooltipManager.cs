/*
 * Tooltip triggers send show and hide requests to the single Instance, which is set in Awake. A
 * show request first clears the current tooltip. It then starts a coroutine that, after DelayTime
 * seconds of real time, moves the chosen view to the target's position and activates it. As a
 * result, a new target replaces a pending or visible tooltip. Lock calls nest: each Lock hides
 * everything, and each needs a matching Unlock before shows resume.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Views
{
    // Shows one tooltip at a time (a text box or a card) after a delay, and the keyword legend beside a card.
    // The ScreenManager locks it while screens change.
    public class TooltipManager : MonoBehaviour
    {
        public static TooltipManager Instance { get; private set; }

        [SerializeField] private RectTransform tooltipBox;
        [SerializeField] private TextMeshProUGUI tooltipText;
        [SerializeField] private CardTooltipContent cardTooltip;
        [SerializeField] private CardPreviewLegend cardLegend;

        /// <summary>
        /// Half a second by default; a saved tooltipDelay player preference replaces it in Awake.
        /// </summary>
        public float DelayTime { get; set; } = 0.5f;

        /// <summary>
        /// Count of outstanding Lock calls. Any value above zero blocks all show requests, and
        /// Unlock never takes it below zero.
        /// </summary>
        private int locks;

        private void Awake()
        {
            Instance = this;
            if (PlayerPrefs.HasKey("tooltipDelay"))
                DelayTime = PlayerPrefs.GetFloat("tooltipDelay");
            cardTooltip.Init();
            HideTooltip();
            HideCardLegend();
        }

        public void Lock()
        {
            locks++;
            HideTooltip();
            HideCardLegend();
        }

        public void Unlock()
        {
            if (locks > 0)
                locks--;
        }

        public void ShowTooltip(string text, RectTransform target)
        {
            if (locks > 0 || string.IsNullOrEmpty(text))
                return;

            HideTooltip();
            tooltipText.text = text;
            StartCoroutine(DoShow(tooltipBox.gameObject, target));
        }

        public void ShowCardTooltip(BoardCard card, RectTransform target)
        {
            if (locks > 0 || card == null)
                return;

            HideTooltip();
            cardTooltip.SetBoardCard(card);
            StartCoroutine(DoShow(cardTooltip.gameObject, target));
        }

        public void ShowFollowerTooltip(BoardFollower follower, RectTransform target)
        {
            if (locks > 0 || follower == null)
                return;

            HideTooltip();
            cardTooltip.SetBoardFollower(follower);
            StartCoroutine(DoShow(cardTooltip.gameObject, target));
        }

        public void HideTooltip()
        {
            // Stopping all coroutines cancels any pending DoShow, so a tooltip hidden during its
            // delay never appears.
            StopAllCoroutines();
            tooltipBox.gameObject.SetActive(false);
            cardTooltip.gameObject.SetActive(false);
        }

        public void ShowCardLegend(CardViewVisuals cardVisuals)
        {
            // The legend appears at once, without the delay the other tooltips use.
            if (locks > 0)
                return;

            cardLegend.ShowForCardView(cardVisuals);
        }

        public void HideCardLegend()
        {
            cardLegend.Hide();
        }

        private IEnumerator DoShow(GameObject view, RectTransform target)
        {
            // realtime, as tooltips also show in the pause menu
            yield return new WaitForSecondsRealtime(DelayTime);
            // The position is read after the delay, so the tooltip appears where the target is at
            // that moment, not where it was when the pointer entered.
            view.transform.position = target.position;
            view.SetActive(true);
        }
    }
}
