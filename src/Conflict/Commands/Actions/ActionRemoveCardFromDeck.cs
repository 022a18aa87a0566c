/*
 * Takes a card out of its owner's hand in the game state, then plays the discard animation for it
 * through the owner's hand view. If the card is not in hand, the state step does nothing, but the
 * view step still runs.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;

  public class ActionRemoveCardFromDeck : TimedCommand {
    public readonly Leader owner;
    BoardCard card;

    public ActionRemoveCardFromDeck(Leader owner, BoardCard card) {
      this.owner = owner;
      this.card = card;
    }

    public override bool CanBeExecuted(ConflictData data) {
      return card != null;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      var deck = data.GetDeck(card);
      if (deck.IsCardInHand(card)) {
        deck.RemoveCardFromHand(card);
      }
    }

    protected override void ChangeView(ConflictData data) {
      // Cards with no spawned view have nothing to animate.
      if (card.view == null) return;
      var deck = owner.sideView.GetHandView(card.deckType);
      AttachToFX(card.view.gameObject);
      deck.DiscardCard(card);
    }

    public override string ToString() {
      return string.Format("ActionRemoveCardFromDeck({0})", card.GetDisplayName());
    }
  }

}
