/*
 * A timed command for a leader playing one card from hand at a target. ChangeState reads the
 * card's cost once, pays it from momentum, removes the card from hand and queues the card's own
 * commands as interrupt commands. The stored cost then feeds both the momentum display and the
 * change set's lastChangedDelta, so triggers see how much momentum was spent.
 */
namespace NowhereProphet.Conflict.Commands {

  // A leader plays a card from hand: pays its momentum, takes it from hand and resolves its commands on the target.
  public class ActionPlayCard : TimedCommand, ITriggerResponderCommand {

    public readonly Leader leader;
    public readonly BoardCard card;
    public readonly BoardToken target;
    int cost;

    public ActionPlayCard(Leader leader, BoardCard card, BoardToken target) {
      this.leader = leader;
      this.card = card;
      this.target = target;
    }

    public override bool CanBeExecuted(ConflictData data) {
      if (leader == null || card == null || !leader.IsAlive()) {
        return false;
      }
      CardDeck deck = data.GetDeck(card);
      // The card must still be in the hand of its own deck, and the leader must be able to use it.
      return deck != null && deck.IsCardInHand(card) && leader.CanUse(card);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      // Cost is read at play time, so modifiers present now set the price; e.g. a card with cost 3
      // takes momentum from 5 to 2.
      cost = card.GetCost();
      leader.Momentum -= cost;

      CardDeck deck = data.GetDeck(card);
      deck.RemoveCardFromHand(card);
      // Follower cards go to the discard pile when their follower leaves the board
      if (!card.IsFollowerCard()) {
        deck.AddCardToDiscard(card);
      }

      // The card's commands are built only after it has left the hand.
      commands.AddInterruptCommands(card.GetCommands(data, leader, target));
    }

    protected override void ChangeView(ConflictData data) {
      if (leader.view != null) {
        // Shows the new momentum together with the change, which is the negative cost.
        leader.view.UpdateMomentum(leader.Momentum, -cost);
      }
      if (card.view == null || leader.sideView == null) {
        return;
      }
      AttachToFX(card.view.gameObject);
      leader.sideView.GetHandView(card.deckType).DiscardCard(card);
    }

    public override string ToString() {
      return string.Format("ActionPlayCard({0}, {1}, {2})", leader.GetDisplayName(), card.GetDisplayName(), target);
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnPlayCard;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = leader,
        lastActor = leader,
        lastTarget = target,
        lastCard = card,
        lastChangedDelta = cost
      };
    }
    #endregion
  }
}
