/*
 * Takes a follower off the board. The state change flags the follower as off the board and removes
 * it from the conflict data. It queues removal of each of its buffs as interrupts that run next.
 * When asked, and only if the card came from hand, it puts the card in its deck's discard. The
 * view plays an unsummon FX and a kill animation and moves the card view to the discard. As an
 * IModifyResponderCommand, it makes the handler deregister the follower after it runs.
 */
using UnityEngine;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Conflict.Commands {
  public class ActionUnspawnFollower : TimedCommand, IModifyResponderCommand {
    public readonly BoardFollower target;
    public readonly bool putCardIntoDiscard;

    public ActionUnspawnFollower(BoardFollower target, bool putCardIntoDiscard) {
      this.target = target;
      this.putCardIntoDiscard = putCardIntoDiscard;
    }

    public override bool CanBeExecuted(ConflictData data) {
      // A follower already removed fails this check, so a second unspawn of the same follower is
      // skipped.
      return target != null && data.IsFollowerOnBoard(target);
    }

    protected override void ChangeState(ConflictData data, CommandList commands) {
      // The flag also makes ActionTriggerFollower reject any trigger still queued for this
      // follower.
      target.isOffTheBoard = true;
      data.RemoveFollower(target, putCardIntoDiscard);
      for (int i = 0; i < target.boardBuffs.Count; i++) {
        commands.AddInterruptCommand(new ActionRemoveBuff(target, target.boardBuffs[i]));
      }
      if (putCardIntoDiscard) ReturnCardToDiscardPile(data);
    }

    private void ReturnCardToDiscardPile(ConflictData data) {
      if (!target.playedFromHand) return; // It is a token or spawned by a card effect
      CardDeck deck = data.GetDeck(target.boardCard);
      if (deck != null) deck.AddCardToDiscard(target.boardCard);
    }

    protected override void ChangeView(ConflictData data) {
      if (target.view == null) return;
      
      GameObject effectObject = PrefabPoolManager.Get(FXDictionary.FXname.UNIT_UNSUMMON);
      effectObject.transform.SetParent(target.view.transform.parent);
      effectObject.transform.position = target.view.transform.position;
      effectObject.transform.localScale = Vector3.one;
      // As the last sibling, the FX is drawn above the follower views that share its parent.
      effectObject.transform.SetAsLastSibling();
      effectObject.SetActive(true);
      AttachToFX(effectObject);

      target.view.TriggerKill();

      if (putCardIntoDiscard && target.playedFromHand && target.boardCard != null) {
        Leader leader = data.GetLeader(target.boardCard.ownerSide);
        DeckView handView = leader.sideView.GetHandView(target.boardCard.deckType);
        handView.DiscardDeadFollowerCard(target.boardCard);
      }
    }

    protected override void OnResolveFX() {
      // The view is cleared of its follower at the FX's resolve point, after the kill animation
      // has started.
      target.view.SetFollower(null);
    }

    public override string ToString() {
      return string.Format("ActionUnspawnFollower({0})", target);
    }

    // -- IModifyResponderCommand
    public ICommandResponder GetResponder() { return this.target; }
    public TriggerCaller.Action GetModifyResponderAction() { return TriggerCaller.Action.Deregister;  }
  }
}
