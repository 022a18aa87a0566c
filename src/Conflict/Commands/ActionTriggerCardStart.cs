/*
 * Shows a glow on a triggering card in hand. This happens only in live play, while the card's view
 * is active and the card is in hand.
 */
using NowhereProphet.Conflict.Views;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Commands {
  public class ActionTriggerCardStart : TimedCommand {
    private BoardCard card;

    public ActionTriggerCardStart(Leader owner, BoardCard card) {
      this.card = card;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return !data.isSimCopy && card.view != null && card.view.gameObject.activeSelf && data.GetDeck(card).IsCardInHand(card);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) { }

    protected override void ChangeView(ConflictData data) {
      if (card.view != null) {
        GameObject cardGlow = PrefabPoolManager.Get(FXDictionary.FXname.CARD_TRIGGER_ACTIVE);
        cardGlow.transform.SetParent(card.view.transform);
        cardGlow.transform.localPosition = Vector3.zero;
        cardGlow.transform.localScale = Vector3.one;
        // As the first sibling, the glow is drawn behind the card's other UI children.
        cardGlow.transform.SetAsFirstSibling();
        // Side 0 gets the positive color; any other side gets the warning color.
        cardGlow.GetComponent<Image>().color = (card.ownerSide == 0) ? Config.positiveColor : Config.warningColor;
        // Attaching makes the handler wait until the glow's FX reports done.
        AttachToFX(cardGlow);

        cardGlow.SetActive(true);
      }
    }
  }
}
