/*
 * Chooses the enemy leader's next move with a Monte Carlo style tree search run on a worker
 * thread. StartAI snapshots the game as a serialized string, builds a root node and starts
 * ComputeMCTS. That loop repeatedly rebuilds a simulation state from the string, replays moves
 * down a randomly chosen path, then expands new moves while scoring each resulting state. When the
 * search ends, SelectBestMove stores the pick and returns all nodes to a pool, and Update on the
 * main thread raises onActionToExecute. Init must run before InitAIConfig, and both before
 * StartAI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.Conflict.AI {
	public class EnemyAI : MonoBehaviour {
		const float uctk = 0.7f; // UCT K exploration factor, original 1.414 2 p ** .5
		/// <summary>
		/// A node gets moves only while fewer than this many turns have passed in simulation and
		/// its depth is at most maxAISimMove, so search stays within the current turn.
		/// </summary>
		public const int maxAISimTurns = 1;
		public const int maxAISimMove = 8;

		const int numIterationsVariance = 300; // default: 300
		const int numIterationsNormal = 600; // default: 600

		public event Action<AIMove> onActionToExecute;

		/// <summary>
		/// InitAIConfig replaces this with 600 + 300 * cleverness: cleverness 1 gives 900
		/// iterations and -1 gives 300.
		/// </summary>
		int maxIterations = 500;

		CommandHandler commandHandler;
		MCTSEvaluation stateEval;

		string startingState;
		ConflictData originState;

		ConflictData simState;

		AIConfig aiConfig;

		Queue<AINode> aiNodePool;
		AINode rootNode;

		/// <summary>
		/// Written by the worker thread and read by Update on the main thread.
		/// </summary>
		bool hasSelectedMove;
		AIMove selectedMove;

		bool abort, abortWithError;
		Thread thread;

		/// <summary>
		/// Held by the worker for the whole search.
		/// </summary>
		object aiLock = new object();
		/// <summary>
		/// Starts signaled, so WaitOne in the search loop passes through unless the event is reset.
		/// </summary>
		ManualResetEvent mrse = new System.Threading.ManualResetEvent(true);

		/// <summary>
		/// Turn on which the surrender check last ran, so the check runs at most once per turn.
		/// </summary>
		int currentTurn = -1;

		[NonSerialized]
		List<BoardCard> m_allHandCards = new List<BoardCard>(10);		// Additional memory pool pro tip: Declare memory that has to be
		[NonSerialized]
		List<AIMove> m_aiMoves = new List<AIMove>(4 * 200);				// allocated once and then kept

		void Update() {
			// Raises the move once, then clears the flag so the same pick is not raised again next
			// frame.
			if (hasSelectedMove && selectedMove.IsLegalMove()) {
				if (onActionToExecute != null) {
					onActionToExecute(selectedMove);
				}
				// Set when the search failed and fell back to ending the turn; the warning
				// accompanies that move.
				if (abortWithError) {
					ScreenManager.ShowMessage(LocaStrings.messageConflictAIError, ScreenMessageView.MessageType.Warning);
				}
				selectedMove = new AIMove();
				hasSelectedMove = false;
			}
		}

		void OnDestroy() {
			if (thread == null) {
				return;
			}
			Shutdown();
		}

		public void Init() {
			commandHandler = this.GetComponent<CommandHandler>();
			commandHandler.Init();
			stateEval = new MCTSEvaluation();
			aiNodePool = new Queue<AINode>(8000);
			// Stays disabled until StartAI, so Update does not poll before any search.
			enabled = false;
			abortWithError = false;
		}

		public void InitAIConfig(AIConfig config) {
			aiConfig = config;
			aiConfig.cleverness = Mathf.Clamp(aiConfig.cleverness, -1f, 1f);
			aiConfig.faceValue = Mathf.Clamp(aiConfig.faceValue, -1f, 1f);
			aiConfig.followerValue = Mathf.Clamp(aiConfig.followerValue, -1f, 1f);
			aiConfig.convoyRecklessness = Mathf.Clamp(aiConfig.convoyRecklessness, -1f, 1f);

			stateEval.Init(config);

			maxIterations = Mathf.RoundToInt(numIterationsNormal + numIterationsVariance * config.cleverness);
		}

		public void StartAI(ConflictData gameState) {
			// Stops and joins any running search first, so two workers never share the node tree.
			StopAI();
			try {
				StartAIInternal(gameState);
			} catch (Exception ex) {
				UnityEngine.Debug.LogWarning("AI Could not be started. Exception: " + ex);
				// Falls back to ending the turn and flags the error for Update to report.
				SelectEndTurnMove(true);
			}
		}

		void StartAIInternal(ConflictData gameState) {
			enabled = true;
			// Runs only on the first start within a turn, because the check appends to the state's
			// score history.
			if (gameState.CanSurrender && currentTurn != gameState.TurnsTaken && EvaluateSurender(gameState)) {
				// Surrender uses side 1, the side the AI evaluates throughout.
				selectedMove = new AIMove(ConflictAction.ActionType.Surrender, 1);
				hasSelectedMove = true;
				return;
			}
			abort = false;
			abortWithError = false;
			originState = gameState;
			// The serialized snapshot lets every iteration start from an identical copy without
			// touching the live state.
			startingState = gameState.GetSerializedState();
			simState = new ConflictData(true);
			simState.DeserializeState(startingState);
			rootNode = GetNewAINode(null, new AIMove(), simState, 0);

			thread = new Thread(ComputeMCTS);
			thread.Start();

			if (currentTurn != gameState.TurnsTaken) {
				currentTurn = gameState.TurnsTaken;
			}
		}

		public void ForceMove() {
			StopAI();
			SelectBestMove();
		}

		/// <summary>
		/// Join blocks the caller until the worker has left its loop, which happens at the next
		/// abort check.
		/// </summary>
		public void StopAI() {
			abort = true;
			if (thread != null) {
				thread.Interrupt(); // Thread.Abort is not supported on .NET (Core); the abort flag ends the search
			}
			if (commandHandler != null) {
				commandHandler.Abort();
			}
			if (thread != null) {
				thread.Join();
			}
		}

		public void Shutdown() {
			StopAI();
			thread = null;
			originState = null;
			startingState = null;
			simState = null;
			rootNode = null;
			enabled = false;
		}

		void ComputeMCTS() {

			lock (aiLock) {
				try {
					BeginSample("resetting sim state");
					int startingTurn = originState.TurnsTaken;
					// Seeds the root's direct score, so the first expanded move is judged by how
					// much it improves on the current position.
					double startScore = EvaluateState(1, originState, null);
					rootNode.SetScore(startScore);

					// monte carlo tree search begins
					for (int k = 0; k < maxIterations; k++) {
						EndSample();
						// stop the ai if it's been ordered to
						if (abort) {
							break;
						}
						mrse.WaitOne();

						BeginSample("resetting sim state");
						AINode node = rootNode;

						// After the first pass, a root count of zero stops the search early with
						// the best move found so far.
						if (node.numCummulativeUntriedMoves == 0 && k != 0) {
							SelectBestMove();
							return;
						}

						// Every iteration replays from the original snapshot, because moves change
						// simState in place.
						simState = new ConflictData(true);
						simState.DeserializeState(startingState);
						commandHandler.RegisterInitialResponders(simState);
						EndSample();

						// selection
						BeginSample("selection");
						// Descent is random rather than score-weighted: each fully expanded node
						// passes to any child, and that child's move is replayed to rebuild its
						// position.
						while (node.NodeIsFullyExpandedAndNonterminal && abort == false) {
							node = node.GetRandomChild();
							DoSimMove(node.move);
						}
						EndSample();

						// A line that has already ended the turn is not expanded further.
						if (node.move.moveType == ConflictAction.ActionType.EndTurn) {
							continue;
						}

						// expansion
						BeginSample("expansion");
						double lastMoveScore = double.MinValue;
						// Each iteration expands one chain of at most 12 consecutive moves, and
						// each new node becomes the parent of the next.
						for (int i = 0; i < 12; i++) {
							// end expansion when there are no possible actions
							if (abort) {
								break;
							}
							if (node.HasUntriedMoves() == false) {
								break;
							}

							BeginSample("expansion iterating");
							AIMove m = node.GetNextUntriedMove();
							DoSimMove(m);
							if (m.moveType == ConflictAction.ActionType.EndTurn) {
								// Ending the turn inherits the parent's score, so its gain is 0
								// and its -1 threshold never prunes it.
								lastMoveScore = node.scoreDirect;
							} else {
								lastMoveScore = EvaluateState(1, simState, originState);
							}
							// Example: with a parent direct score of 5, a card with threshold 1
							// that yields 5.5 gains 0.5 < 1, so the chain stops; the move was
							// already dequeued, so this node loses it for good.
							if (lastMoveScore - node.scoreDirect < m.terribleScoreThreshold) {
								// we expect this move to leave us with a terrible position, stop exploring
								break;
							}
							// The turn offset passed here decides whether the new node receives
							// moves of its own.
							AINode nodeNew = GetNewAINode(node, m, simState, simState.TurnsTaken - startingTurn);
							node.AddChild(nodeNew);
							node = nodeNew;
							EndSample();

							node.SetScore(lastMoveScore);
							// A maximal score ends the chain; at depth 1 the node is a direct
							// child of the root, so that move is picked at once.
							if (lastMoveScore == double.MaxValue) {
								if (node.nodeDepth <= 1) {
									SelectBestMove();
									return;
								}
								break;
							}
						}
						EndSample();
					}
					EndSample();
					SelectBestMove();
				} catch (Exception ex) {
					EndSample();
					UnityEngine.Debug.LogWarning("AI aborting mid-move. Exception: " + ex);
					// Any exception during the search ends the turn with the error flag set.
					SelectEndTurnMove(true);
				}
			}
		}

		void DoSimMove(AIMove move) {
			Command c = move.GetCommand(simState);
			if (c != null) {
				commandHandler.StartInstantCommandHandler(simState, new CommandList(c));
			}
		}

		void SelectBestMove() {
			if (rootNode == null) {
				return;
			}
			if (rootNode.HasBestMove()) {
				selectedMove = rootNode.GetBestMove(aiConfig.cleverness);
				hasSelectedMove = true;
			} else {
				SelectEndTurnMove();
			}
			// Nodes go back to the pool right after the pick, because the chosen move has already
			// been copied out.
			FreeNodes();
		}

		void SelectEndTurnMove(bool withError = false) {
			selectedMove = new AIMove(ConflictAction.ActionType.EndTurn, 1);
			hasSelectedMove = true;
			if (withError) {
				abortWithError = true;
			}
		}

		#region ObjectPool
		AINode GetNewAINode(AINode parent, AIMove move, ConflictData state, int turn) {
			AINode aiNode;

			if (aiNodePool.Count > 0) {
				aiNode = aiNodePool.Dequeue();
			} else {
				aiNode = new AINode();
			}
			aiNode.SetBasicData(parent, move);
			// we set our AI moves as soon as we can set aside the memory
			if (turn < maxAISimTurns && aiNode.nodeDepth <= maxAISimMove) {
				SetNodeAIMoves(state, aiNode);
			}
			return aiNode;
		}

		void FreeNodes() {
			if(rootNode != null)
				ReturnNodeToPool(rootNode);
		}

		void ReturnNodeToPool(AINode node) {
			// Children are returned before the parent is cleared, because clearing empties its
			// child list.
			for (int i = 0; i < node.children.Count; i++) {
				ReturnNodeToPool(node.children[i]);
			}
			node.ClearBasicData();
			aiNodePool.Enqueue(node);
		}

		#endregion

		public void SetNodeAIMoves(ConflictData state, AINode node) {
			Leader leader = state.GetActiveLeader();
			// Shared buffer, reused on every call to avoid allocations.
			m_aiMoves.Clear();
			GetPlayCardMoves(state, leader, ref m_aiMoves);
			GetFollowerMoves(state, leader, ref m_aiMoves);
			// Sorted by descending priority, so expansion dequeues the most promising kinds of
			// move first; ending the turn is always queued last.
			m_aiMoves.Sort();
			for (int i = 0; i < m_aiMoves.Count; i++) {
				node.untriedMoves.Enqueue(m_aiMoves[i]);
			}
			node.untriedMoves.Enqueue(new AIMove(ConflictAction.ActionType.EndTurn, leader.ownerSide));
		}


		[Conditional("AIPROFILE")]
		public static void BeginSample(string sampleName) {
		}

		[Conditional("AIPROFILE")]
		public static void EndSample() {
		}
		#region AI GetPossibleActions
		void GetPlayCardMoves(ConflictData state, Leader leader, ref List<AIMove> moveList) {
			m_allHandCards.Clear();
			m_allHandCards.AddRange(state.GetDeck(DeckType.Convoy, leader.ownerSide).handCards);
			m_allHandCards.AddRange(state.GetDeck(DeckType.Leader, leader.ownerSide).handCards);

			for (int i = 0; i < m_allHandCards.Count; i++) {
				// Cards the leader cannot use are skipped before any target lookup.
				if (leader.CanUse(m_allHandCards[i]) == false) {
					// continue early for performance reasons
					continue;
				}
				var card = m_allHandCards[i];
				// Cards without a manual target are recorded with the leader as their target.
				if (card.HasNoManualTarget()) {
					moveList.Add(new AIMove(state, leader, card, leader));
				} else {
					ViewTargetInfo targetInfo = card.GetTargetInfo(state, leader);
					if (card.IsFollowerCard()) {
						CardFollower cf = card.cardLink.Asset as CardFollower;
						// Followers that can attack and lack Sniper must land where they can
						// attack; Taunt followers must land where they can be attacked.
						var needsAttackPos = cf.canAttack && !((cf.keywords & Keywords.Sniper) == Keywords.Sniper);
						var needsAttackablePos = (cf.keywords & Keywords.Taunt) == Keywords.Taunt;
						for (int j = 0; j < targetInfo.targetList.Count; j++) {
							moveList.Add(new AIMove(state, leader, card, targetInfo.targetList[j], needsAttackPos, needsAttackablePos));
						}
					} else {
						for (int j = 0; j < targetInfo.targetList.Count; j++) {
							moveList.Add(new AIMove(state, leader, card, targetInfo.targetList[j]));
						}
					}
				}
			}
		}

		void GetFollowerMoves(ConflictData state, Leader leader, ref List<AIMove> moveList) {
			List<BoardFollower> allFollowers = state.GetAllFollowers();
			for (int i = 0; i < allFollowers.Count; i++) {
				if (allFollowers[i].ownerSide != leader.ownerSide) {
					continue;
				}
				if (allFollowers[i].isExhausted || !allFollowers[i].IsAlive()) {
					continue;
				}
				if (allFollowers[i].IsObstacle()) {
					continue;
				}
				// Attacks are offered only when the follower can strike from its current slot;
				// otherwise only moves are listed.
				bool canAttackOnSpot = allFollowers[i].IsInAttackPos && allFollowers[i].CanAttack();
				bool canMove = allFollowers[i].CanMove();
				bool needsAttackingPos = canMove && !allFollowers[i].HasKeyword(Keywords.Sniper) && allFollowers[i].CanAttack();
				bool needsAttackablePos = canMove && allFollowers[i].HasKeyword(Keywords.Taunt);
				var targetInfo = state.GetFollowerAttackMoveTargets(allFollowers[i], true, true);
				for (int j = 0; j < targetInfo.targetList.Count; j++) {
					// sort these into either attack moves or follower actions
					if (canAttackOnSpot && targetInfo.actionList[j] == ViewTargetInfo.ActionType.FollowerAttack) {
						// immediate attacks get added asap to save AI thinking power
						moveList.Add(new AIMove(allFollowers[i], targetInfo.targetList[j]));
					} else if (canMove && targetInfo.actionList[j] == ViewTargetInfo.ActionType.FollowerMove) {
						moveList.Add(new AIMove(state, allFollowers[i], targetInfo.targetList[j] as GridSlot, needsAttackingPos, needsAttackablePos));
					}
				}
			}
		}
		#endregion

		#region AI Leader evaluation
		public double EvaluateState(int side, ConflictData state, ConflictData compareState, bool verbose = false) {
			return stateEval.GetResult(state, compareState, side, verbose);
		}

		bool EvaluateSurender(ConflictData gameState) {
			// evaluate if the AI should sur-render
			if(aiConfig.surrenderChance <= 0) {
				return false;
			}
			int leaderSide = 1;
			double currentScore = EvaluateState(leaderSide, gameState, gameState);
			// The delta is recorded before the turn check, so history builds up from the first
			// turns.
			gameState.lastDeltaScores.Add(currentScore - gameState.lastTurnScore);
			gameState.lastTurnScore = currentScore;
			if (gameState.TurnsTaken < 6) {
				// AI doesn't consider to surrender before turn 6
				return false;
			}
			if (gameState.GetConvoyDeck(leaderSide).handCards.Count == 0 && gameState.GetConvoyDeck(leaderSide).drawPile.Count == 0) {
				if (gameState.GetLeaderDeck(leaderSide).handCards.Count == 0 && gameState.GetLeaderDeck(leaderSide).drawPile.Count == 0) {
					if (gameState.GetAllFollowersByOwner(leaderSide).Count == 0) {
						// the AI doesn't have a follower, a leader card, a convoy card and is not able to draw anything from their decks! surrender immediately!
						return true;
					}
				}
			}

			double totalDelta = 0;
			// Sums up to the last three deltas: a history of -2, -5, 1, -4 gives -4 + 1 + -5 = -8.
			int mod = Mathf.Min(gameState.lastDeltaScores.Count, 3);
			for (int i = 1; i <= mod; i++) {
				totalDelta += gameState.lastDeltaScores[gameState.lastDeltaScores.Count - i];
			}
			Leader leader = gameState.GetLeader(leaderSide);
			// sums last x turn scores into one to check if the AI is in a hopeless situation
			float currentChance = Config.GetAISurrenderChanceBase((float)totalDelta, (float)gameState.initialScore, ConvoyHolder.Difficulty);
			// HP percent based bonus (if an AI is in a bad position, having lost leader health, it's more likely to surrender)
			currentChance = Config.GetAISurrenderChanceForHealth(currentChance, leader.Health, leader.startingHealth);
			// Custom bonus - the stages can set an increased chance by setting the surrender event
			if (gameState.CustomSurrenderEvent != null) {
				currentChance *= 2f;
			}
			// besiege difficulty chance multiplier
			currentChance *= aiConfig.surrenderChance;
			if (currentChance <= 0) {
				return false;
			}
			// Draws from the game state's own random source.
			return gameState.rnd.NextDouble() < currentChance;
		}
		#endregion
	}
}
