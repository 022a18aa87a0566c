/*
 * Timed command that moves a card to its deck's discard pile, picking a random hand card from the
 * leader's deck when no card is given. It then animates the discard and reports the card to
 * OnDiscardCard triggers. The chosen card is stored, so the view, ToString and the change set all
 * refer to it.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;

  // Discards a given card, or a random hand card of a deck, into its discard pile.
  public class ActionDiscardCard : TimedCommand, ITriggerResponderCommand {
    public readonly Leader leader;
    readonly DeckType deckType;
    /// <summary>
    /// Not readonly, because the random-card form fills it in during ChangeState.
    /// </summary>
    BoardCard card;

    public ActionDiscardCard(Leader leader, BoardCard card) {
      this.leader = leader;
      this.card = card;
      // A null card falls back to the Convoy deck type.
      this.deckType = card != null ? card.deckType : DeckType.Convoy;
    }

    public ActionDiscardCard(Leader leader, DeckType deckType) {
      this.leader = leader;
      this.deckType = deckType;
    }

    public override bool CanBeExecuted(ConflictData data) {
      if (leader == null) {
        return false;
      }
      if (card != null) {
        return true;
      }
      CardDeck deck = data.GetDeck(deckType, leader.ownerSide);
      // The random form needs at least one hand card to pick from.
      return deck != null && deck.handCards.Count > 0;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      CardDeck deck;
      if (card == null) {
        deck = data.GetDeck(deckType, leader.ownerSide);
        // The pick uses the conflict's own random source, data.rnd.
        card = deck.handCards[data.rnd.Next(deck.handCards.Count)];
      } else {
        deck = data.GetDeck(card);
      }

      // A hand card is discarded normally; a card elsewhere in the deck is removed and added to
      // the pile; a card already in the pile is left where it is.
      if (deck.IsCardInHand(card)) {
        deck.DiscardCard(card);
      } else if (!deck.discardPile.Contains(card)) {
        deck.RemoveCardFromDeck(card);
        deck.AddCardToDiscard(card);
      }
    }

    protected override void ChangeView(ConflictData data) {
      if (leader.sideView == null) return;
      DeckView handView = leader.sideView.GetHandView(card.deckType);
      // With a card view, the FX attach to that view and the card animates out of the hand;
      // otherwise only the graveyard count is updated.
      if (card.view != null) {
        AttachToFX(card.view.gameObject);
        handView.DiscardCard(card);
      } else {
        handView.CardAddedToGraveyard();
      }
    }

    public override string ToString() {
      return string.Format("ActionDiscardCard({0}, {1})", leader.GetDisplayName(), card != null ? card.GetDisplayName() : deckType.ToString());
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnDiscardCard;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = leader,
        lastActor = leader,
        lastTarget = card,
        lastCard = card
      };
    }
    #endregion
  }
}
