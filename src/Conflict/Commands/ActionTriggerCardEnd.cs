/*
 * Marks the end of a card trigger and changes nothing. It runs only outside simulation copies,
 * while the card's view is active and the card is in its deck's hand.
 */
namespace NowhereProphet.Conflict.Commands {
  public class ActionTriggerCardEnd : TimedCommand {
    private BoardCard card;

    public ActionTriggerCardEnd(Leader owner, BoardCard card) {
      this.card = card;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return !data.isSimCopy && card.view != null && card.view.gameObject.activeSelf && data.GetDeck(card).IsCardInHand(card);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) { }

    protected override void ChangeView(ConflictData data) {
    }
  }
}
