/*
 * Moves a card to a chosen position within its own deck, which is looked up by the card's deck
 * type and owner side. The view side plays the hand view's discard animation for the card.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;

  public class ActionReshuffleCard : TimedCommand {
    private readonly Leader owner;
    private readonly CardDeck.DeckTarget targetDeckPos;
    private readonly BoardCard card;

    public ActionReshuffleCard(Leader owner, BoardCard card, CardDeck.DeckTarget targetDeckPos) {
      this.owner = owner;
      this.card = card;
      this.targetDeckPos = targetDeckPos;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // Hand is not an allowed destination for this command.
      return card != null && targetDeckPos != CardDeck.DeckTarget.Hand;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      var deck = data.GetDeck(card.deckType, card.ownerSide);
      if (deck != null) {
        // The card is removed and then reinserted at targetDeckPos, and a missing deck skips both
        // steps.
        deck.RemoveCardFromDeck(card);
        deck.PutCardIntoPos(card, targetDeckPos);
      }
    }

    protected override void ChangeView(ConflictData data) {
      if (card.view == null) return;
      var deck = owner.sideView.GetHandView(card.deckType);
      AttachToFX(card.view.gameObject);
      deck.DiscardCard(card);
    }

    public override string ToString() {
      return string.Format("ActionReshuffleCard({0})", card.GetDisplayName());
    }

  }
}
