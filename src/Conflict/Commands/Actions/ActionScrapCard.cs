/*
 * Scraps a card from a leader's hand by removing it from hand, then queuing a discard and
 * ActionRefreshLeader(false), and reporting the scrap to stats and analytics. It also raises the
 * OnScrapCard trigger, with the leader as owner and actor and the card as target and card.
 */
namespace NowhereProphet.Conflict.Commands {

  using NowhereProphet.Conflict.Views;
  using UnityEngine;

  public class ActionScrapCard : Command, ITriggerResponderCommand {

    public BoardCard card;
    public Leader leader;

    public ActionScrapCard(Leader leader, BoardCard card) {
      this.leader = leader;
      this.card = card;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // Scrapping needs leader.isRefreshed, and ChangeState queues ActionRefreshLeader(false)
      // after the discard.
      return leader.isRefreshed && card != null;
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      var deck = data.GetDeck(card.deckType, card.ownerSide);
      if(deck != null && deck.IsCardInHand(card)) {
        deck.RemoveCardFromHand(card);
      }
      commands.AddInterruptCommand(new ActionDiscardCard(leader, card));
      commands.AddInterruptCommand(new ActionRefreshLeader(false));
      // Stats count only side 0's scraps in the live conflict, not in simulation copies.
      if (!data.isSimCopy && leader.ownerSide == 0) {
        Nortevik.Stats.GameStats.Increment(Nortevik.Stats.GameStatsScope.Conflict, "ConflictCardsScrapped", 1);
      }
      NowhereProphet.Progress.GameAnalytics.CardScrapped(card.GetCard());
    }

    protected override void ChangeView(ConflictData data) {
      SoundManager.PlaySfx("ScrapCard");
    }

    #region ITriggerResponderCommand implementation

    public TriggerEventType GetTriggerEventType() {
      return TriggerEventType.OnScrapCard;
    }

    public CommandChangeSet GetCommandChangeSet() {
      return new CommandChangeSet() {
        lastOwner = leader,
        lastActor = leader,
        lastTarget = card,
        lastCard = card,
      };
    }
    
    #endregion

  }
}
