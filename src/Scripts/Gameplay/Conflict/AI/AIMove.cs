/*
 * Describes one candidate AI action as plain values (action type, acting and target UIDs, grid
 * position, side), so it can be stored in search nodes and rebuilt later against any copy of the
 * conflict state. Each constructor picks a priority that orders moves when they are sorted. It
 * also sets a terribleScoreThreshold, and the search abandons a line of play whose score gain
 * falls below it. GetCommand turns the move into a command for simulation, and GetConflictAction
 * turns it into an action object; both look up tokens by UID in the state they are given.
 */
using UnityEngine;
using System;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Conflict.AI {
	public struct AIMove : IComparable<AIMove> {
		public readonly ConflictAction.ActionType moveType;
		public readonly byte priority; // how important is this (higher is better)

		/// <summary>
		/// The search compares this with the score change from the parent node's direct score, so
		/// -1.0 tolerates a drop of up to 1 point.
		/// </summary>
		public readonly double terribleScoreThreshold; // below this value, a move shouldn't be considered

		/// <summary>
		/// Side whose leader is looked up when the move is rebuilt; follower moves set -1 because
		/// they need no leader.
		/// </summary>
		readonly int leaderSide;
		readonly int actorUID;
		readonly int targetUID;
		readonly GridPos gridPos;

		/// <summary>
		/// Higher values sort earlier: attack 150, convoy play 130, leader play 100, then the lower
		/// variants down to end turn at 0, so ending the turn is queued after everything else.
		/// </summary>
		const byte priorityEndTurn = 0;
		const byte priorityPlayConvoy = 130;
		const byte priorityPlayConvoyNonAttackable = 50;
		const byte priorityPlayLeader = 100;
		const byte priorityPlayLeaderWrongTarget = 10;
		const byte priorityAttack = 150;
		const byte priorityAttackObstacle = 40;
		const byte priorityUnitMove = 30;
		const byte priorityUnityMoveNonAttackable = 20;

		public AIMove(ConflictAction.ActionType type, int leaderSide = -1) {
			this.moveType = type;
			this.leaderSide = leaderSide;
			this.actorUID = -1;
			this.targetUID = -1;
			this.gridPos = new GridPos();
			this.priority = priorityEndTurn;
			terribleScoreThreshold = -1.0;
		}
		public AIMove(ConflictData state, Leader leader, BoardCard card, BoardToken target) {
			this.moveType = ConflictAction.ActionType.PlayCard;
			this.leaderSide = leader.ownerSide;
			this.actorUID = card.UID;
			this.targetUID = target.UID;
			this.gridPos = new GridPos();
			// An attack card aimed at a token of its own side gets the lowest card priority, so
			// such plays are tried late.
			if (card.IsAttackCard() && target.ownerSide == leader.ownerSide) {
				this.priority = priorityPlayLeaderWrongTarget;
			} else {
				this.priority = priorityPlayLeader;
			}
			// The threshold grows with the card's value bonus and half its cost: a cost 4 card
			// with bonus 0 gives -1 + 0 + 2 = 1, so playing it must raise the score by at least 1
			// or the line is dropped.
			this.terribleScoreThreshold = -1 + card.cardLink.Asset.valueBonus + card.GetCost() * 0.5;
		}
		public AIMove(ConflictData state, Leader leader, BoardCard card, BoardToken target, bool needsAttackingPos, bool needsAttackablePos) {
			this.moveType = ConflictAction.ActionType.PlayCard;
			this.leaderSide = leader.ownerSide;
			this.actorUID = card.UID;
			this.targetUID = target.UID;
			this.gridPos = new GridPos();
			GridSlot gs = target as GridSlot;
			// Followers needing neither an attacking nor an attackable position rank as full
			// convoy plays; others do so only when the target is a grid slot from which an attack
			// is possible.
			if (!needsAttackablePos && !needsAttackingPos) {
				this.priority = priorityPlayConvoy;
			} else if (gs != null && state.CanAttackFromSlot(gs.Pos)) {
				this.priority = priorityPlayConvoy;
			} else {
				this.priority = priorityPlayConvoyNonAttackable;
			}
			this.terribleScoreThreshold = -1 + card.cardLink.Asset.valueBonus + card.GetCost() * 0.5;
		}
		public AIMove(BoardFollower follower, BoardToken target) {
			this.moveType = ConflictAction.ActionType.FollowerAttack;
			this.leaderSide = -1;
			this.actorUID = follower.UID;
			this.targetUID = target.UID;
			this.gridPos = new GridPos();
			BoardFollower bf = target as BoardFollower;
			// Attacks on followers that are not obstacles rank highest of all moves; attacks on
			// obstacles or on other tokens rank low.
			if (bf != null && !bf.IsObstacle()) {
				this.priority = priorityAttack;
			} else {
				this.priority = priorityAttackObstacle;
			}
			this.terribleScoreThreshold = -1.0;
		}
		public AIMove(ConflictData state, BoardFollower follower, GridSlot targetSlot, bool needsAttackingPos, bool needsAttackablePos) {
			this.moveType = ConflictAction.ActionType.FollowerMove;
			this.leaderSide = -1;
			this.actorUID = follower.UID;
			this.targetUID = -1;
			this.gridPos = targetSlot.Pos;
			if (!needsAttackablePos && !needsAttackingPos) {
				this.priority = priorityUnitMove;
			} else if (state.CanAttackFromSlot(targetSlot.Pos)) {
				this.priority = priorityUnitMove;
			} else {
				this.priority = priorityUnityMoveNonAttackable;
			}
			// A plain reposition must raise the score by at least 1 to be kept, so moves that gain
			// nothing are pruned.
			this.terribleScoreThreshold = 1.0;
		}

		public bool IsLegalMove() {
			return this.moveType != ConflictAction.ActionType.None;
		}

		public Command GetCommand(ConflictData state) {
			// Surrender and any other type fall through to null.
			switch(this.moveType) {
			case ConflictAction.ActionType.PlayCard:
				BoardCard card = state.GetTokenByUID(actorUID) as BoardCard;
				BoardToken target = state.GetTokenByUID(targetUID);
				// Null when either token no longer exists in the given state; the simulation skips
				// null commands.
				return card != null && target != null ? new ActionPlayCard(state.GetLeader(leaderSide), card, target) : null;
			case ConflictAction.ActionType.FollowerAttack:
				BoardFollower atkFollower = state.GetFollowerByUID(actorUID);
				BoardToken atkTarget = state.GetTokenByUID(targetUID);
				return atkFollower != null && atkTarget != null ? new ActionStartAttack(atkFollower, atkTarget) : null;
			case ConflictAction.ActionType.FollowerMove:
				return new ActionMoveFollower(state.GetTokenByUID(actorUID) as BoardFollower, this.gridPos, false, false);
			case ConflictAction.ActionType.EndTurn:
				Leader left = state.GetLeader(leaderSide);
				return new ActionEndTurn(left);
			}
			return null;
		}

		/// <summary>
		/// Same mapping as GetCommand, but builds action objects and casts the card directly.
		/// </summary>
		public ConflictAction GetConflictAction(ConflictData state) {
			switch(this.moveType) {
			case ConflictAction.ActionType.PlayCard:
				Leader left = state.GetLeader(leaderSide);
				BoardCard card = (BoardCard)state.GetTokenByUID(actorUID);
				BoardToken target = state.GetTokenByUID(targetUID);
				return new ConflictActionPlayCard(left, card, target);
			case ConflictAction.ActionType.FollowerAttack:
				BoardFollower atkFollower = state.GetFollowerByUID(actorUID);
				BoardToken atkTarget = state.GetTokenByUID(targetUID);
				return new ConflictActionAttackFollower(atkFollower, atkTarget);
			case ConflictAction.ActionType.FollowerMove:
				BoardFollower follower = state.GetFollowerByUID(actorUID);
				GridSlot targetSlot = state.GetSlot(gridPos);
				return new ConflictActionMoveFollower(follower, targetSlot);
			case ConflictAction.ActionType.EndTurn:
				Leader lefty = state.GetLeader(leaderSide);
				return new ConflictActionEndTurn(lefty);
			}
			return null;
		}

		/// <summary>
		/// Compares other to this, which gives descending order, so List.Sort places the highest
		/// priority first: an attack (150) sorts before a unit move (30).
		/// </summary>
		public int CompareTo(AIMove other) {
			return other.priority.CompareTo(this.priority);
		}
		public override string ToString() {
			return moveType.ToString();
		}
	}
}
