/*
 * Node of the AI search tree, holding one move, its children and a queue of moves not yet
 * expanded. Scores only rise, and each rise propagates to ancestors, so a node's score is the best
 * found anywhere below it. Untried-move counts are pushed up to the root in the same way.
 * GetBestMove picks among the root's children with a tolerance set by cleverness.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NowhereProphet.Conflict.AI {

	public class AINode {
		System.Random rnd;

		public AINode parent;
		public AIMove move;
		public List<AINode> children;
		public Queue<AIMove> untriedMoves;
		public int numUntriedMoves, numCummulativeUntriedMoves;
		public int nodeDepth;
		public double score;
		public double scoreDirect; // score of just this move, for determining if future moves should be explored

		public AINode() {
			rnd = new System.Random();
			children = new List<AINode>();
			untriedMoves = new Queue<AIMove>();
		}

		/// <summary>
		/// True once every queued move has been expanded and at least one child exists, so
		/// selection can descend into it.
		/// </summary>
		public bool NodeIsFullyExpandedAndNonterminal {
			get {
				return untriedMoves.Count == 0 && children.Count != 0;
			}
		}

		public void ClearBasicData() {
			parent = null;
			nodeDepth = 0;
			score = double.MinValue;
			
			children.Clear();
			untriedMoves.Clear();
		}

		public void SetBasicData(AINode parent, AIMove move) {
			this.parent = parent;
			if (parent != null) {
				this.nodeDepth = parent.nodeDepth + 1;
			} else {
				this.nodeDepth = 0;
			}
			this.move = move;
			score = double.MinValue;

			children.Clear();
			untriedMoves.Clear();
		}


		public void SetChildMoves(Queue<AIMove> moves) {
			untriedMoves = moves;
			AddUntriedMoveCount(untriedMoves.Count);
		}

		/// <summary>
		/// Applied to this node and to each ancestor, so the root's cumulative count reflects
		/// untried moves across the tree.
		/// </summary>
		void AddUntriedMoveCount(int num) {
			numUntriedMoves += num;
			numCummulativeUntriedMoves += num;
			if (parent != null) {
				parent.AddUntriedMoveCount(num);
			}
		}

		public void AddChild(AINode child) {
			children.Add(child);
		}

		public AINode GetRandomChild() {
			return children.ElementAt(rnd.Next(children.Count()));
		}

		public void SetScore(double newScore, bool setDirectScore = true) {
			if (setDirectScore) {
				scoreDirect = newScore;
			}
			// A lower or equal score stops here, so propagation ends at the first ancestor that
			// already holds a better score.
			if (newScore <= score) {
				return;
			}
			score = newScore;
			if (parent != null) {
				// Ancestors keep their own direct score.
				parent.SetScore(newScore, false);
			}
		}

		public bool HasUntriedMoves() {
			return untriedMoves.Count != 0;
		}

		public AIMove GetNextUntriedMove() {
			AddUntriedMoveCount(-1);
			return untriedMoves.Dequeue();
		}

		public bool HasBestMove() {
			return children != null && children.Count > 0;
		}

		public AIMove GetBestMove(float cleverness) {
			if (children.Count == 1) {
				return children[0].move;
			}
			double best = double.MinValue;
			double worst = double.MaxValue;
			for (int i = 0; i < children.Count; i++) {
				if (children[i].score > best) {
					best = children[i].score;
				}
				if (children[i].score < worst) {
					worst = children[i].score;
				}
			}
			// Example: best 10, worst 0, cleverness 0 gives a = 0.95 and a cutoff of 9.5, so only
			// children scoring at least 9.5 are kept and one is chosen at random.
			double a = (0.95f + 0.05f * cleverness);
			// Cleverness is clamped to -1..1, so a ranges from 0.9 to 1, and float rounding at
			// cleverness 1 can land just above 1.
			if (a > 1) {
				a = 1;
			}
			worst += (best - worst) * a;
			List<AINode> filteredChildren = new List<AINode>();
			for (int i = 0; i < children.Count; i++) {
				if (children[i].score >= worst) {
					filteredChildren.Add(children[i]);
				}
			}
			// The list is never empty here, because the best child always meets the cutoff when a
			// is at most 1.
			return filteredChildren[rnd.Next(filteredChildren.Count)].move;
		}
	}
}
