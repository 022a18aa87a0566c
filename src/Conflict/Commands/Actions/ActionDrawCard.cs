/*
 * A timed command that puts one card into a leader's hand for a deck type, either the next card
 * from the deck or a given card, and adds cost, attack and health modifiers to it. CanBeExecuted
 * must run before ChangeState because it decides whether this draw is a painful one and stores the
 * result. ChangeState, GetTriggerEventType and the view step all read that stored flag. A painful
 * draw queues an FX, outside simulation copies, and a health loss instead of touching the deck.
 * The drawn card, or null, is what the view and the change set report.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;

  // Draws the top card of a deck into the hand (or puts a given card there). Drawing from an empty deck hurts the leader,
  // drawing into a full hand does nothing.
  public class ActionDrawCard : TimedCommand, ITriggerResponderCommand {
    /// <summary>
    /// Subtracted from the leader's health on a painful draw, so each painful draw costs 2 health.
    /// </summary>
    public const int drawPainDamage = 2;

    public readonly Leader leader;
    public readonly DeckType deckType;
    readonly BoardCard cardToDraw;
    readonly int costModifier;
    readonly int damageModifier;
    readonly int healthModifier;
    BoardCard drawnCard;
    bool drawPain;

    public ActionDrawCard(Leader leader, DeckType deckType, int costModifier = 0, int damageModifier = 0, int healthModifier = 0)
      : this(leader, deckType, null, costModifier, damageModifier, healthModifier) {
    }

    public ActionDrawCard(Leader leader, DeckType deckType, BoardCard cardToDraw, int costModifier, int damageModifier, int healthModifier) {
      this.leader = leader;
      this.deckType = deckType;
      this.cardToDraw = cardToDraw;
      this.costModifier = costModifier;
      this.damageModifier = damageModifier;
      this.healthModifier = healthModifier;
    }

    public override bool CanBeExecuted(ConflictData data) {
      if (leader == null || !leader.IsAlive()) {
        return false;
      }
      CardDeck deck = data.GetDeck(deckType, leader.ownerSide);
      if (deck == null) {
        return false;
      }
      // Stored as a side effect for the later steps; a given card never causes pain, only a draw
      // from the deck can.
      drawPain = cardToDraw == null && deck.ShouldDrawPain();
      return drawPain || cardToDraw != null || deck.CanDrawCard();
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      // Reset so that a command which puts no card into the hand reports null to the view and the
      // change set.
      drawnCard = null;
      CardDeck deck = data.GetDeck(deckType, leader.ownerSide);
      if (drawPain) {
        if (!data.isSimCopy) {
          commands.AddInterruptCommand(new ActionShowFX(leader, FXDictionary.FXname.CARD_DRAW_PAIN));
        }
        commands.AddInterruptCommand(new ActionChangeHealth(leader, leader, -drawPainDamage, ActionChangeHealth.ChangeHealthSource.DrawPain));
        return;
      }

      if (cardToDraw != null) {
        // A given card that finds the hand full goes to the discard pile without any modifiers and
        // leaves drawnCard null.
        if (deck.handCards.Count >= deck.maxHandSize) {
          deck.AddCardToDiscard(cardToDraw);
          return;
        }
        deck.AddCardToHand(cardToDraw);
        drawnCard = cardToDraw;
      } else {
        if (!deck.CanDrawCard()) {
          return;
        }
        drawnCard = deck.DrawCard();
      }

      // Modifiers are added on top of what the card already carries, e.g. a card with cost
      // modifier -1 drawn with costModifier -1 ends at -2.
      drawnCard.costModifier += costModifier;
      drawnCard.attackModifier += damageModifier;
      drawnCard.healthModifier += healthModifier;
    }

    protected override void ChangeView(ConflictData data) {
      if (leader.sideView == null) return;
      DeckView handView = leader.sideView.GetHandView(deckType);
      if (drawnCard != null) {
        handView.DrawCard(leader, drawnCard);
      } else {
        // Reached whenever drawnCard is null, which covers a painful draw, a full hand and a deck
        // that can't draw.
        handView.CardAddedToGraveyard();
      }
    }

    public override string ToString() {
      return string.Format("ActionDrawCard({0}, {1})", leader.GetDisplayName(), deckType);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return drawPain ? TriggerEventType.OnDrawPain : TriggerEventType.OnDrawCard;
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
