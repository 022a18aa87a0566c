using UnityEngine;

namespace NowhereProphet.Conflict.AI
{
    /// <summary>
    /// Scores a board state from one side's view; higher is better for that side. Init must run
    /// before GetResult. Arrays and fields are reused across calls, so one instance must not score
    /// two states at once.
    /// </summary>
    public class MCTSEvaluation
    {
        /// <summary> Represents the evaluation factors used to calculate the score of a given board state. 
        /// All these values are constant, except for some which are adjusted by the AIConfig. </summary>
        public class EvaluationFactors
        {
            public const double momentumSelf = 0.2;
            public const double cardsLeaderSelf = 0.1;
            public const double cardsConvoySelf = 0.2;
            public readonly double healthSelf = 1.1;
            public readonly double followerSelf = 1.1;
            public readonly double obstaclesSelf = 0.5;


            public const double momentumEnemy = -0.1;
            public const double cardsLeaderEnemy = -0.02;
            public const double cardsConvoyEnemy = -0.04;
            public readonly double healthEnemy = -1.2;
            public readonly double followerEnemy = -2;
            public readonly double obstaclesEnemy = -0.5;

            public const double freeLaneSelf = -4;
            public const double freeLaneEnemy = 2;

            public const double followerDiffThreshold = 30;
            public const double followerDiffThresholdVariance = 15;
            public const double followerDiffThresholdRamp = 10;
            public const double followerDiffConvoyFactor = 10;


            /// <summary>
            /// Only followerSelf and healthEnemy depend on the config. The other readonly fields
            /// keep their initial values. Example: followerValue 1 gives followerSelf 1.3;
            /// faceValue 1 gives healthEnemy -1.8.
            /// </summary>
            public EvaluationFactors(AIConfig config)
            {
                followerSelf = 1.1 + config.followerValue * 0.2;
                healthEnemy = -1.3 - config.faceValue * 0.5;
            }
        }

        private ConflictData state;
        private Leader leader, opponent;

        private double followerValueDiff = 0;
        private float[] blockedLanes;
        private float[] leaderHealths;
        private double value, tempValue;

        private AIConfig aiConfig;
        private EvaluationFactors factors;


        public void Init(AIConfig config)
        {
            aiConfig = config;
            factors = new EvaluationFactors(config);
            blockedLanes = new float[2];
            leaderHealths = new float[2];
        }

        /// <summary>
        /// Gets the result of the board state for the given side. Used to determine which state is better for the side.
        /// </summary>
        /// <returns>score of the state</returns>
        public double GetResult(ConflictData state, ConflictData compareState, int side, bool verbose = false)
        {
            this.state = state;
            leader = state.GetLeader(side);
            opponent = state.GetOpponent(side);

            value = 0;

            // This check runs before the own-death check. With the flag off, a state where both
            // leaders are dead returns MaxValue. With the flag on, a dead opponent is scored
            // normally.
            if (!aiConfig.isDick && !opponent.IsAlive())
            {
                return double.MaxValue;
            }
            if (!leader.IsAlive())
            {
                return double.MinValue;
            }

            // EvaluateUnits must run before EvaluateSelf. It builds followerValueDiff, which Deck
            // reads for our convoy. The reset keeps earlier calls from adding to it.
            followerValueDiff = 0;
            EvaluateUnits();
            EvaluateSelf();
            EvaluateOpponent();

            return value;
        }


        private void EvaluateSelf()
        {
            value += LeaderHealth(leader.ownerSide, factors.healthSelf);
            value += Deck(leader.ownerSide, DeckType.Leader, EvaluationFactors.cardsLeaderSelf);
            value += Deck(leader.ownerSide, DeckType.Convoy, EvaluationFactors.cardsConvoySelf);
            value += Momentum(leader.ownerSide, EvaluationFactors.momentumSelf);
        }

        private void EvaluateOpponent()
        {
            value += LeaderHealth(opponent.ownerSide, factors.healthEnemy);
            value += Deck(opponent.ownerSide, DeckType.Leader, EvaluationFactors.cardsLeaderEnemy);
            value += Deck(opponent.ownerSide, DeckType.Convoy, EvaluationFactors.cardsConvoyEnemy);
            value += Momentum(opponent.ownerSide, EvaluationFactors.momentumEnemy);
        }


        private double LeaderHealth(int side, double factor)
        {
            // Armor counts as extra health.
            tempValue = state.GetLeader(side).Health;
            tempValue += state.GetLeader(side).Armor;
            return tempValue * factor;
        }

        // Evaluates the card deck of a leader
        private double Deck(int side, DeckType deckType, double factor)
        {
            CardDeck deck = state.GetDeck(deckType, side);
            // Each hand card is worth 1 before any value bonus.
            tempValue = deck.handCards.Count;
            // Special case: For hands, we also account for the actual AI value of the cards
            if (deckType == DeckType.Leader)
            {
                for (int i = 0; i < deck.handCards.Count; i++)
                {
                    if (!deck.handCards[i].IsFollowerCard())
                    {
                        tempValue += deck.handCards[i].cardLink.Asset.valueBonus;
                    }
                }
            }
            // Special case: For the same side, check if our allied leader is far enough ahead (the threshold grows with recklessness).
            // If the bot is ahead by more than that, we start reducing the value of our convoy to encourage it to play all cards and spend less resources
            else if (side == leader.ownerSide)
            {
                var diffThreshold = EvaluationFactors.followerDiffThreshold + (aiConfig.convoyRecklessness * EvaluationFactors.followerDiffThresholdVariance);
                // Example: recklessness 1 gives a threshold of 45. A diff of 50 gives (50 - 45) /
                // 10 = 0.5, so the convoy value becomes count - count * 0.5 * 10 = -4 * count. The
                // capped maximum is -9 * count.
                var overFactor = followerValueDiff - diffThreshold;
                if (overFactor > 0)
                {
                    overFactor /= EvaluationFactors.followerDiffThresholdRamp;
                    if (overFactor > 1)
                    {
                        overFactor = 1;
                    }
                    tempValue -= tempValue * overFactor * EvaluationFactors.followerDiffConvoyFactor;
                }
            }
            return tempValue * factor;
        }

        private double Momentum(int side, double weight)
        {
            return state.GetLeader(side).Momentum * weight;
        }


        private void EvaluateUnits()
        {
            var followers = state.GetAllFollowers();

            // Both sides are precomputed because obstacles and taunts index these arrays by their
            // owner's side.
            leaderHealths[0] = GetLeaderHealthPercentage(0);
            leaderHealths[1] = GetLeaderHealthPercentage(1);
            blockedLanes[0] = GetBlockedLanes(0);
            blockedLanes[1] = GetBlockedLanes(1);

            for (int i = 0; i < followers.Count; i++)
            {
                if (followers[i].IsObstacle())
                {
                    tempValue = EvaluateObstacle(followers[i], blockedLanes, leaderHealths);
                }
                else
                {
                    tempValue = EvaluateFollower(followers[i], leaderHealths);
                }
                value += tempValue;
            }
        }

        float GetLeaderHealthPercentage(int side)
        {
            var leader = state.GetLeader(side);
            // Can exceed 1 when armor pushes the total past startingHealth. A startingHealth of 0
            // gives infinity or NaN.
            return (float)(leader.Health + leader.Armor) / leader.startingHealth;
        }

        float GetBlockedLanes(int side)
        {
            var grid = state.GetGrid(side);
            var maxLanes = grid.Height;
            var followers = state.GetAllFollowers();
            var blockedLanes = 0;

            for (int i = 0; i < followers.Count; i++)
            {
                if (followers[i].ownerSide == side)
                {
                    // Only obstacles in the front row (x 0) block a lane.
                    if (followers[i].Pos.x == 0 && followers[i].IsObstacle())
                    {
                        if (followers[i].HasKeyword(Keywords.Cover))
                        {
                            var pos = new GridPos(followers[i].Pos.side, 1, followers[i].Pos.y);
                            var coveringFollower = state.GetFollowerAtPos(pos);
                            if (coveringFollower == null || !coveringFollower.IsObstacle()) continue; // cover only blocks if an obstacle stands behind it
                        }
                        blockedLanes++;
                    }
                }
            }

            // Stays in 0..1 while the count does not exceed Height. The power of 1.5 makes a
            // partly blocked row count less: 2 of 4 lanes gives about 0.35.
            var percentage = blockedLanes / (float)maxLanes;
            return Mathf.Pow(percentage, 1.5f);
        }


        /// <summary>
        /// Calculates the value of an obstacle.
        /// </summary>
        double EvaluateObstacle(BoardFollower follower, float[] blockedLanes, float[] leaderHealths)
        {
            tempValue = follower.boardCard.cardLink.Asset.valueBonus;

            if (follower.HasKeyword(Keywords.Cover))
            {
                var pos = new GridPos(follower.Pos.side, 1, follower.Pos.y);
                var coveredFollower = state.GetFollowerAtPos(pos);
                // The slot behind counts as an ally when it is empty or holds a non-obstacle.
                var coversAlly = coveredFollower == null || !coveredFollower.IsObstacle();

                // if we actually cover an ally, count its health like a follower's
                if (coversAlly)
                {
                    tempValue += follower.Health;
                }
            }

            if (follower.HasKeyword(Keywords.Taunt))
            {
                if (follower.IsInAttackablePos)
                {
                    tempValue += GetTauntBonus(leaderHealths[follower.ownerSide]);
                }
            }

            // Obstacles are weighted by the side they belong to
            var obstacleFactor = follower.ownerSide == leader.ownerSide ? factors.obstaclesSelf : factors.obstaclesEnemy;
            // The lane adjustment below is added after this scaling, so obstacleFactor does not
            // weight it.
            tempValue *= obstacleFactor;

            // Front row obstacles without taunt are adjusted by the share of blocked lanes
            if (follower.Pos.x == 0 && !follower.HasKeyword(Keywords.Taunt))
            {
                if (follower.ownerSide == leader.ownerSide)
                {
                    // This is added once per qualifying obstacle, so each front-row obstacle
                    // repeats the whole share. Own blocked lanes lower the score and enemy blocked
                    // lanes raise it.
                    tempValue += blockedLanes[follower.ownerSide] * EvaluationFactors.freeLaneSelf;
                }
                else
                {
                    tempValue += blockedLanes[follower.ownerSide] * EvaluationFactors.freeLaneEnemy;
                }
            }

            return tempValue;
        }

        /// <summary>
        /// Evaluates the value of a follower. This includes its attack, health and keywords.
        /// </summary>
        double EvaluateFollower(BoardFollower follower, float[] leaderHealths)
        {
            tempValue = 0;

            // slightly increased value if follower can act this turn
            if (follower.CanAct())
            {
                tempValue += 0.05f;
            }

            // lowered base value if follower can't attack
            tempValue += (follower.IsInAttackPos && follower.canAttack) ? follower.Attack : follower.Attack * 0.5f;
            // Together with the halving above, this can remove the whole attack. Example: attack 4
            // outside attack position gives 2, and being stunned brings it to 0.
            if (follower.IsInAttackablePos && follower.isStunned)
            {
                tempValue -= follower.Attack * 0.5f;
            }
            tempValue += follower.Health;

            // Add the AI value any card has (usually 0)
            if (!follower.isBlackedOut)
            {
                tempValue += follower.card.valueBonus;
            }

            // Special case: taunt. we don't count it in any threat area, so we have to take care of its (endgame) value separately
            if (follower.HasKeyword(Keywords.Taunt))
            {
                if (follower.IsInAttackablePos)
                {
                    tempValue += GetTauntBonus(leaderHealths[follower.ownerSide]);
                }
            }
            // DEFAULT: follower is locked if it can't attack and can't be attacked
            else if (!follower.canAttack && !follower.IsInAttackablePos)
            {
                // A locked follower counts its health twice.
                tempValue += follower.Health;
            }

            if (follower.HasAnyKeyword())
            {
                EvaluateFollowerKeywords(follower);
            }

            // followerValueDiff adds the unweighted value of our followers and subtracts the
            // enemy's. A follower owned by neither side scores 0 and leaves the diff unchanged.
            if (follower.ownerSide == leader.ownerSide)
            {
                followerValueDiff += tempValue;
                return tempValue * factors.followerSelf;
            }
            else if (follower.ownerSide == opponent.ownerSide)
            {
                followerValueDiff -= tempValue;
                return tempValue * factors.followerEnemy;
            }

            return 0;
        }

        float GetTauntBonus(float leaderHealth)
        {
            // Mathf.Lerp clamps t to 0..1, so any leader at 50% or more gives 3. At 25% it gives
            // 4.5.
            return Mathf.Lerp(6, 3, leaderHealth * 2); // Lethal: 6. Any health of the leader decreases the resulting bonus further
        }

        void EvaluateFollowerKeywords(BoardFollower follower)
        {
            if (follower.HasKeyword(Keywords.Poison))
            {
                tempValue += 4;
            }
            if (follower.HasKeyword(Keywords.Rage))
            {
                tempValue += 4;
            }
            if (follower.HasKeyword(Keywords.Sniper))
            {
                // Adds 2 for each occupied slot at a lower x in the same row.
                tempValue += 2 * GetOccupiedSlotsInDirection(follower.Pos, -1, true);
            }
            if (follower.HasKeyword(Keywords.Overwhelming))
            {
                tempValue += 2;
            }
            if (follower.HasKeyword(Keywords.FirstStrike))
            {
                tempValue += 2;
            }
            if (follower.HasKeyword(Keywords.Blast))
            {
                tempValue += 4;
            }
            if (follower.HasKeyword(Keywords.Robust))
            {
                // Adds (2 + attack) for each empty slot at a higher x in the same row.
                tempValue += (2 + follower.Attack) * GetOccupiedSlotsInDirection(follower.Pos, 1, false);
            }
            if (follower.HasKeyword(Keywords.Shielded))
            {
                tempValue += 2;
            }
            if (follower.HasKeyword(Keywords.Stealth))
            {
                tempValue += 1.5f;
            }
            if (follower.HasKeyword(Keywords.Barrier))
            {
                tempValue += 2;
            }
            if (follower.HasKeyword(Keywords.Cover))
            {
                tempValue++;
            }
        }

        /// <summary>
        /// Calculates the amount of slots matching the given occupation state, starting next to the given position
        /// and moving along x in the given direction.
        /// </summary>
        /// <param name="direction"> Amount and direction to move along x for each iteration. </param>
        private int GetOccupiedSlotsInDirection(GridPos pos, int direction, bool occupied)
        {
            var grid = state.GetGrid(pos.side);
            var occupiedSlots = 0;
            // Starts one step away from pos and stops at the grid edge. Direction must be nonzero
            // or the loop never ends.
            for (int i = pos.x + direction; ((i >= 0) && (i < grid.Width)); i += direction)
            {
                if (grid.GetSlot(i, pos.y).isOccupied == occupied)
                {
                    occupiedSlots++;
                }
            }
            return occupiedSlots;
        }
    }
}
