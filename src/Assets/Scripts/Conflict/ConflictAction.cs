/*
 * Describes the moves a player or the AI can request during a conflict as small objects that hold
 * their actor and targets and can check themselves against the current ConflictData. The abstract
 * base holds an ActionType tag, which each subclass constructor sets, and the controller switches
 * on that tag to build the matching command. The base check only confirms that the action's side
 * is the active side. Each override calls it first and then adds its own rules, returning false at
 * the first test that fails.
 */
using UnityEngine;

namespace NowhereProphet.Conflict
{
    public abstract class ConflictAction
    {
        /// <summary>
        /// Defaults to None and is overwritten in every subclass constructor. The controller's
        /// command mapping casts to the subclass named by this tag, so tag and type must match.
        /// </summary>
        public ActionType actionType = ActionType.None;

        /// <summary>
        /// Surrender has no subclass here. The controller handles it as an AI move type without
        /// building a command.
        /// </summary>
        public enum ActionType
        {
            None,
            PlayCard,
            UsePower,
            EndTurn,
            FollowerMove,
            FollowerAttack,
            Surrender
        }


        /// <summary>
        /// Shared rule for every override: the side reported by GetSide must equal the side
        /// ConflictData reports as active. The end-turn action relies on this rule alone.
        /// </summary>
        public virtual bool CanExecuteAction(ConflictData data)
        {
            return data.GetActiveSide() == GetSide();
        }

        /// <summary>
        /// Returns the owner side of whoever performs the action: the leader for card, power and
        /// end-turn actions, and the follower for move and attack actions.
        /// </summary>
        public abstract int GetSide();
    }

    public class ConflictActionEndTurn : ConflictAction
    {
        public readonly Leader actor;

        public ConflictActionEndTurn(Leader actor)
        {
            this.actor = actor;

            actionType = ActionType.EndTurn;
        }

        public override int GetSide()
        {
            return actor.ownerSide;
        }

        /// <summary>
        /// Appears in the controller's log line when validation fails, so the owner side is
        /// included to show which leader tried to end the turn.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " (ownerSide: " + actor.ownerSide + ")";
        }
    }

    public class ConflictActionPlayCard : ConflictAction
    {
        public readonly Leader actor;
        public readonly BoardCard card;
        public readonly BoardToken target;

        public ConflictActionPlayCard(Leader actor, BoardCard card, BoardToken target)
        {
            actionType = ActionType.PlayCard;
            this.actor = actor;
            this.card = card;
            this.target = target;
        }


        /// <summary>
        /// Checks in order: active side, player side only, the leader can use the card, the card is
        /// in its deck's hand, and for follower cards a free grid slot as the target.
        /// </summary>
        public override bool CanExecuteAction(ConflictData data)
        {
            if (!base.CanExecuteAction(data))
            {
                return false;
            }

            // only player can trigger card actions
            if (actor.ownerSide != Config.playerSide)
            {
                return false;
            }

            if (!actor.CanUse(card))
            {
                return false;
            }

            // The card must still be in the hand of the deck that GetDeck returns for it. A card
            // that was already played or discarded while this action waited in the controller's
            // queue is rejected here.
            if (!data.GetDeck(card).handCards.Contains(card))
            {
                return false;
            }

            // Follower cards are placed on the board, so the target must be an unoccupied
            // GridSlot. A null target or any other kind of token fails the cast and the check.
            if (card.IsFollowerCard())
            {
                var slot = target as GridSlot;
                if (slot == null || slot.isOccupied)
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetSide()
        {
            return actor.ownerSide;
        }
    }

    public class ConflictActionUsePower : ConflictAction
    {
        public readonly Leader actor;
        public readonly BoardPower power;
        public readonly BoardToken target;

        public ConflictActionUsePower(Leader actor, BoardPower power, BoardToken target)
        {
            actionType = ActionType.UsePower;
            this.actor = actor;
            this.power = power;
            this.target = target;
        }

        /// <summary>
        /// Same as the card check but with no hand rule and no target rule. The target token is not
        /// validated here.
        /// </summary>
        public override bool CanExecuteAction(ConflictData data)
        {
            if (!base.CanExecuteAction(data))
            {
                return false;
            }

            // only player can trigger power actions
            if (actor.ownerSide != Config.playerSide)
            {
                return false;
            }

            if (!actor.CanUse(power))
            {
                return false;
            }

            return true;
        }

        public override int GetSide()
        {
            return actor.ownerSide;
        }
    }

    public class ConflictActionMoveFollower : ConflictAction
    {
        public readonly BoardFollower follower;
        public readonly GridSlot target;

        public ConflictActionMoveFollower(BoardFollower follower, GridSlot target)
        {
            actionType = ActionType.FollowerMove;
            this.follower = follower;
            this.target = target;
        }


        /// <summary>
        /// The move is valid only if the target is one of the move targets ConflictData computes
        /// for this follower. The two flags are the reverse of those used in the attack check.
        /// </summary>
        public override bool CanExecuteAction(ConflictData data)
        {
            if (!base.CanExecuteAction(data))
            {
                return false;
            }

            if (follower.isExhausted)
            {
                return false;
            }

            if (target == null)
            {
                return false;
            }

            var moveTargets = data.GetFollowerAttackMoveTargets(follower, false, true);
            for (int i = 0; i < moveTargets.targetList.Count; i++)
            {
                if (moveTargets.targetList[i] == target)
                {
                    return true;
                }
            }
            return false;
        }


        public override int GetSide()
        {
            return follower.ownerSide;
        }
    }


    public class ConflictActionAttackFollower : ConflictAction
    {
        public readonly BoardFollower follower;
        public readonly BoardToken target;

        public ConflictActionAttackFollower(BoardFollower follower, BoardToken target)
        {
            actionType = ActionType.FollowerAttack;
            this.follower = follower;
            this.target = target;
        }


        /// <summary>
        /// The target must be in the attack target list, and the parallel actionList must hold
        /// FollowerAttack at the same index. A target that is listed for some other action type
        /// does not count.
        /// </summary>
        public override bool CanExecuteAction(ConflictData data)
        {
            if (!base.CanExecuteAction(data))
            {
                return false;
            }

            if (!follower.IsAlive())
            {
                return false;
            }

            if (follower.isExhausted)
            {
                return false;
            }

            if (target == null)
            {
                return false;
            }

            var attackTargets = data.GetFollowerAttackMoveTargets(follower, true, false);
            for (int i = 0; i < attackTargets.targetList.Count; i++)
            {
                if (attackTargets.targetList[i] == target && attackTargets.actionList[i] == ViewTargetInfo.ActionType.FollowerAttack)
                {
                    return true;
                }
            }
            return false;
        }


        public override int GetSide()
        {
            return follower.ownerSide;
        }
    }

}
