/*
 * Builds a help box beside a card view listing rarity, blackout, keyword hints, tag, follower
 * trigger type, keywords and active buffs. It then places the box to the left or right of the
 * card, and for long text above or below its middle, depending on which half of the screen the
 * card is in. ShowForCardView gathers the text, matches this rect to the card's scaled size,
 * positions it, sets the mirror flags and finally lays out the text. SetText reads those flags and
 * viewHeight, so that order matters. With no card or no text, nothing is shown.
 */
using NowhereProphet;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;
using System;
using System.Text;
using TMPro;
using NowhereProphet.Cards;
using UnityEngine;
using UnityEngine.UI;
using NowhereProphet.AssetPrototypes;
using Nortevik.Localization;

public class CardPreviewLegend : MonoBehaviour
{
    public TextMeshProUGUI legendText;
    public RectTransform boxRect;
    public RectTransform arrow;

    private bool isMirroredX;
    private bool isMirroredY;
    /// <summary>
    /// Replaced on each show by the card's scaled height; only the multi-line layout uses it.
    /// </summary>
    private float viewHeight = 512.0f;
    /// <summary>
    /// Character count, including markup, above which the box uses the multi-line layout.
    /// </summary>
    private int maxTextLength = 200;
    private float offsetX = 50.0f;

    public void ShowForCardView(CardViewVisuals cardView, bool? forceMirrorX = null, BoardFollower follower = null)
    {
        BoardCard card = cardView.GetCard();
        if (card == null)
        {
            return;
        }

        string drawerText = GetText(card, follower);

        drawerText.Trim();

        if (drawerText.Length == 0)
        {
            return;
        }

        RectTransform trans = transform as RectTransform;
        RectTransform cardTrans = cardView.transform as RectTransform;

        Canvas canvas = cardView.GetComponentInParent<Canvas>();
        // For example, a rect height of 300 at a scale of 2 gives 600.
        viewHeight = cardTrans.rect.height * cardTrans.transform.localScale.y;

        // For non-overlay canvases, the card's world position is converted to a screen point, and
        // the legend is placed at those pixel coordinates.
        if (canvas.renderMode != RenderMode.ScreenSpaceOverlay)
        {
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, cardView.transform.position);
            transform.position = new Vector3(screenPos.x, screenPos.y);
        }
        else
        {
            transform.position = cardView.transform.position;
        }

        // Matches the card's scaled size so the box and arrow anchor to the card's edges.
        trans.sizeDelta = new Vector2(cardTrans.sizeDelta.x * cardTrans.localScale.x, cardTrans.sizeDelta.y * cardTrans.localScale.y);

        SetMirrorState(transform.position, forceMirrorX);
        SetText(drawerText);

        gameObject.SetActive(true);
    }

    private void SetMirrorState(Vector3 position, bool? forceMirrorX)
    {
        if (!forceMirrorX.HasValue)
        {
            // For example, on a canvas 1920 wide, a card at x = 1200 is past 960, so the box is
            // mirrored to the card's left.
            isMirroredX = position.x > legendText.canvas.pixelRect.width * 0.5f;
        }
        else
        {
            isMirroredX = forceMirrorX.Value;
        }
        // The vertical side is never forced; it always follows the screen half.
        isMirroredY = position.y > legendText.canvas.pixelRect.height * 0.5f;
    }

    private string GetText(BoardCard boardCard, BoardFollower follower)
    {
        StringBuilder sb = new StringBuilder();

        Card card = boardCard.GetCard();

        // Rarity
        if (card.rarity != Rarity.Common && card.rarity != Rarity.Impossible)
        {
            AddHelpText(sb, LocaStrings.CardHelpRarity(card.rarity));
        }


        // Blackout first.
        if (follower != null && follower.isBlackedOut)
        {
            AddHelpText(sb, LocaStrings.cardHelpKeywordBlackout);
        }

        // Card Given Keywords
        if (card.keywordHints != null)
        {
            for (int i = 0; i < card.keywordHints.Length; i++)
            {
                AddHelpText(sb, Localizer.Get(card.keywordHints[i]));
            }
        }


        if (card.cardTag != CardTag.None)
        {
            AddHelpText(sb, LocaStrings.CardHelpTag(card.cardTag));
        }


        // Follower keywords
        if (card.IsFollowerCard())
        {
            CardFollower cardFollower = card as CardFollower;

            // Every Keywords value is tested as a flag, in declaration order.
            Keywords[] keywords = (Keywords[])Enum.GetValues(typeof(Keywords));

            AddTextFromCardTriggerType(sb, cardFollower);

            // Without a board follower, the card's printed keywords are listed; with one, the
            // follower's current keywords are.
            if (follower == null)
            {
                for (int i = 0; i < keywords.Length; i++)
                {
                    if (cardFollower.keywords.HasFlag(keywords[i]))
                    {
                        AddTextFromKeyword(sb, keywords[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < keywords.Length; i++)
                {
                    if (follower.HasKeyword(keywords[i]))
                    {
                        AddTextFromKeyword(sb, keywords[i]);
                    }
                }
            }



        }

        if (follower != null)
        {
            for (int i = 0; i < follower.boardBuffs.Count; i++)
            {
                AddTextFromBuff(sb, follower.boardBuffs[i]);
            }
        }
        // Each entry ends in a blank line, which TrimEnd drops from the last one.
        return sb.ToString().TrimEnd();
    }

    private void AddHelpText(StringBuilder stringBuilder, string text)
    {
        stringBuilder.Append(text + "\n\n");
    }

    private void AddTextFromCardTriggerType(StringBuilder stringBuilder, CardFollower card)
    {
        if (card is CardFollowerFury)
        {
            AddHelpText(stringBuilder, LocaStrings.cardHelpTriggerFury);
        }
        else if (card is CardFollowerIncite)
        {
            AddHelpText(stringBuilder, LocaStrings.cardHelpTriggerIncite);
        }
        else if (card is CardFollowerRevenge)
        {
            AddHelpText(stringBuilder, LocaStrings.cardHelpTriggerRevenge);
        }
    }

    private void AddTextFromKeyword(StringBuilder stringBuilder, Keywords keyword)
    {
        AddHelpText(stringBuilder, LocaStrings.CardHelpKeyword(keyword));
    }

    private void AddTextFromBuff(StringBuilder stringBuilder, BoardBuff buff)
    {
        AddHelpText(stringBuilder, "<b>" + buff.GetDisplayName() + "</b>\n" + buff.GetDescription() + " " + buff.GetDurationDescription(true));
    }



    private void SetText(string text)
    {
        legendText.text = text;

        // Unmirrored, the box anchors to the card's right edge with a left pivot and a +50 offset.
        // Mirrored, it uses the left edge, a right pivot and -50.
        float xSide = isMirroredX ? 0.0f : 1.0f;
        float pivotX = isMirroredX ? 1.0f : 0.0f;
        float xOffset = offsetX * (isMirroredX ? -1.0f : 1.0f);

        // Single line
        if (text.Length <= maxTextLength)
        {
            boxRect.anchorMax = new Vector2(xSide, 0.5f);
            boxRect.anchorMin = new Vector2(xSide, 0.5f);
            boxRect.pivot = new Vector2(pivotX, 0.5f);
            boxRect.anchoredPosition = new Vector2(xOffset, 0.0f);
        }
        // Multi-line
        else
        {
            // For a card in the upper half, the box pivots on its top and sits half a card height
            // up, so it hangs down from the card's top edge. Otherwise it rises from the bottom
            // edge. With a viewHeight of 600, that offset is ±300.
            float pivotY = isMirroredY ? 1.0f : 0.0f;
            float yOffset = viewHeight * 0.5f * (isMirroredY ? 1.0f : -1.0f);
            boxRect.anchorMax = new Vector2(xSide, 0.5f);
            boxRect.anchorMin = new Vector2(xSide, 0.5f);
            boxRect.pivot = new Vector2(pivotX, pivotY);
            boxRect.anchoredPosition = new Vector2(xOffset, yOffset);
        }

        arrow.anchorMax = new Vector2(xSide, 0.5f);
        arrow.anchorMin = new Vector2(xSide, 0.5f);
        arrow.anchoredPosition = new Vector2(xOffset, 0.0f);
        // The arrow stays at the card's vertical middle and is turned 180° when mirrored, so it
        // faces the other side.
        arrow.localRotation = Quaternion.Euler(0.0f, 0.0f, isMirroredX ? 180.0f : 0.0f);

    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
