/*
 * A timed command that draws the next card from a leader's deck and then queues one ActionDrawCard
 * per copy, each carrying a fresh BoardCard built from the drawn card's card data, owner side and
 * deck type. A painful draw is handed off entirely to an ActionDrawCard, which makes its own pain
 * check and deals the damage. Which cards get the cost, attack and health modifiers depends on
 * modifyCopy, and whether copies inherit the drawn card's modifiers depends on copyOriginalStats.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;

  // Draws a card and puts copies of it into the hand as well. The modifiers go onto the copies or onto the drawn card.
  public class ActionDrawCardAndCopy : TimedCommand, ITriggerResponderCommand {

    public readonly Leader leader;
    public readonly DeckType deckType;
    readonly int numCopies;
    readonly bool copyOriginalStats;
    readonly bool modifyCopy;
    readonly int costModifier;
    readonly int damageModifier;
    readonly int healthModifier;
    BoardCard drawnCard;

    public ActionDrawCardAndCopy(Leader leader, DeckType deckType, int numCopies, bool copyOriginalStats, bool modifyCopy, int costModifier, int damageModifier, int healthModifier) {
      this.leader = leader;
      this.deckType = deckType;
      this.numCopies = numCopies;
      this.copyOriginalStats = copyOriginalStats;
      this.modifyCopy = modifyCopy;
      this.costModifier = costModifier;
      this.damageModifier = damageModifier;
      this.healthModifier = healthModifier;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // Does not check whether a card can be drawn; ChangeState simply does nothing when the deck
      // can neither draw nor cause pain.
      return leader != null && leader.IsAlive() && data.GetDeck(deckType, leader.ownerSide) != null;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      drawnCard = null;
      CardDeck deck = data.GetDeck(deckType, leader.ownerSide);
      if (deck.ShouldDrawPain()) {
        commands.AddInterruptCommand(new ActionDrawCard(leader, deckType));
        return;
      }
      if (!deck.CanDrawCard()) {
        return;
      }

      drawnCard = deck.DrawCard();
      // With modifyCopy false the drawn card is modified before copying, so with copyOriginalStats
      // set the copies inherit it: costModifier -1 and two copies give the original and both
      // copies -1 cost.
      if (!modifyCopy) {
        Modify(drawnCard);
      }

      for (int i = 0; i < numCopies; i++) {
        BoardCard copy = new BoardCard(drawnCard.GetCard(), drawnCard.ownerSide, drawnCard.deckType);
        if (copyOriginalStats) {
          copy.costModifier = drawnCard.costModifier;
          copy.attackModifier = drawnCard.attackModifier;
          copy.healthModifier = drawnCard.healthModifier;
        }
        if (modifyCopy) {
          Modify(copy);
        }
        // Each copy is registered as a token before its draw is queued; ActionDrawCard sends a
        // given card to the discard pile if the hand is already full.
        data.RegisterToken(copy);
        commands.AddInterruptCommand(new ActionDrawCard(leader, deckType, copy, 0, 0, 0));
      }
    }

    void Modify(BoardCard card) {
      card.costModifier += costModifier;
      card.attackModifier += damageModifier;
      card.healthModifier += healthModifier;
    }

    protected override void ChangeView(ConflictData data) {
      // Only the drawn card is shown here; each copy is shown by its own queued ActionDrawCard.
      if (drawnCard == null || leader.sideView == null) return;
      DeckView handView = leader.sideView.GetHandView(deckType);
      handView.DrawCard(leader, drawnCard);
    }

    public override string ToString() {
      return string.Format("ActionDrawCardAndCopy({0}, {1}, {2})", leader.GetDisplayName(), deckType, numCopies);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnDrawCard;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = leader,
        lastActor = leader,
        lastTarget = drawnCard,
        lastCard = drawnCard
      };
    }
    #endregion
  }
}
