/*
 * Runs one conflict from setup to outcome and links ConflictData, the CommandHandler, the EnemyAI
 * and the views. Init has to run first, and data has to come from HandleStateParams or TriggerLoad
 * before Activate, which resumes at the state the data holds. A player request becomes a
 * ConflictAction. While the handler is busy the action is queued, and otherwise it is validated,
 * turned into a Command, logged and run. Each time the handler finishes, HandleOnHandlerDone saves
 * and then either shows the mulligan, resolves the outcome, runs the next queued action, or frees
 * the player and starts the AI on the enemy's turn. EndConflict writes rewards, stats, damage and
 * wounds back to the convoy and then drops the data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Conflict.AI;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents;
using NowhereProphet.StateMachine;
using Nortevik.Stats;
using NowhereProphet.Travel;
using NowhereProphet.Save;
using NowhereProphet.Progress;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Conflict
{
    public class ConflictController : MonoBehaviour, IGameSubController, ISaveTrigger
    {
        // ##### Fields ##### //

        public ConflictView view;
        public ConflictPrepView viewPrep;

        /// <summary>
        /// ConflictData holds all information on current conflict
        /// </summary>
        private ConflictData data;

        /// <summary>
        /// CommandHandler takes a CommandList from the CommandProcessor and executes the commands
        /// </summary>
        private CommandHandler commandHandler;
        private EnemyAI enemyAI;

        /// <summary>
        /// Set as soon as an end turn is requested, even while that request waits in the queue, and
        /// cleared together with the queue. IsNextTurnQeueued exposes it.
        /// </summary>
        private bool hasQueuedNextTurn;
        /// <summary>
        /// Holds actions requested while the command handler is busy. HandleOnHandlerDone takes one
        /// per completion, and the whole queue is dropped when an action fails validation or a turn
        /// ends.
        /// </summary>
        private Queue<ConflictAction> playerActions = new Queue<ConflictAction>();

       

        // ##### Events ##### //

        public event Action<GameOverReason> onEndGame;
        public event Action<GameStateCommand, GameStateParams> onSentStateCommand;
        public event Action<bool> onSaveFullGame;


        // ##### Init ##### //
        public void Init()
        {
            // Subscribes to handler completion, which drives the whole action loop, so this must
            // run before any command is started.
            commandHandler = GetComponent<CommandHandler>();
            commandHandler.onHandlerDone += HandleOnHandlerDone;
            commandHandler.Init();

            enemyAI = GetComponentInChildren<EnemyAI>();
            enemyAI.Init();
            enemyAI.onActionToExecute += DoAIAction;
        }

        public void InitView()
        {
            view.Init(this);
            viewPrep.Init(this);
        }

        /// <summary>
        /// When the ConflictsStarted stat read here is 0, the conflict starts at MulliganStart with
        /// the player side built from the convoy's prophet. Otherwise the state stored in the data
        /// is used as is, as after a load.
        /// </summary>
        public void InitConflictData(ConflictData d)
        {
            data = d;

            if (GameStats.GetInt("ConflictsStarted") == 0)
            {
                data.CurrentState = ConflictState.MulliganStart;

                data.InitSide(ConvoyHolder.Instance.prophet, Config.playerSide);
                view.playerSideView.Init(data, Config.playerSide);
            }

            enemyAI.InitAIConfig(data.AIConfig);

            // set up board
            if (data.CurrentState == ConflictState.ConflictSetup)
            {
                // skip this part, it is handled in the prep screen
            }
            else
            {
                // In ConflictSetup the board is built later by EndPrep. Every other state builds
                // the view and the token dictionary now.
                InitViewAndTokenDict();
            }
        }

        private void InitViewAndTokenDict()
        {
            view.InitData(data);
            data.InitTokenDict();

            
        }


        public ConflictData GetData()
        {
            return data;
        }


        // ##### State Machine ##### //

        public void HandleStateParams(GameStateParamsConflict conflictParams)
        {
            // New data is taken only when none is held and no outcome is passed. A passed outcome
            // moves the held data to ConflictOutcome, scales the rewards and shows the result. If
            // data is already held and no outcome is passed, nothing happens.
            if (conflictParams == null)
            {
                return;
            }

            // set new conflict data
            if (data == null && conflictParams.endConflict == ConflictOutcome.None)
            {
                InitConflictData(conflictParams.conflictData);
            }

            // send conflict result to IOU
            else if (conflictParams.endConflict != ConflictOutcome.None)
            {
                data.CurrentState = ConflictState.ConflictOutcome;
                ModifyRewards(conflictParams.endConflict);
                ResolveOutcome(conflictParams.endConflict);
            }
        }


        public void Activate()
        {
            // reapply music
            PlayMusicForPhase();



            if (data == null)
            {
                // Activation without data is treated as a hard error.
                throw new System.MissingMemberException();
            }

            // Increments the conflict-scoped counter once per conflict, because
            // SendEndConflictStats clears that scope at the end.
            if (GameStats.GetInt(GameStatsScope.Conflict, "ConflictsStarted") == 0)
            {
                // first conflict of the current run
                GameStats.Increment(GameStatsScope.Conflict, "ConflictsStarted", 1);
            }


            // A total count of exactly 1 means the game's first conflict. It goes straight to
            // ActionPhase and shows no mulligan choice.
            if (data.CurrentState == ConflictState.MulliganStart && GameStats.GetInt(GameStatsScope.Total, "ConflictsStarted") == 1)
            {
                // the first conflict of the game is a "tutorial" and does not need mulligan selection
                SkipMulligan();
            }
            else if (data.CurrentState == ConflictState.MulliganStart)
            {
                // a regular start
                StartMulligan();
            }
            else if (data.CurrentState == ConflictState.MulliganSelect)
            {
                // States reached through a save are resumed here. MulliganSelect shows the choice
                // again, and ConflictStart and ActionPhase start or restart play. Setup and
                // outcome states do nothing here.
                RestartMulligan();
            }
            else if (data.CurrentState == ConflictState.ConflictStart)
            {
                StartConflict();
            }
            else if (data.CurrentState == ConflictState.ActionPhase)
            {
                RestartConflict();
            }
        }

        public void Deactivate()
        {
            if (enemyAI != null)
            {
                enemyAI.Shutdown();
            }
        }


        protected void SendStartConflict(ConflictData data, AIConfig aiConfig)
        {
            Debug.Log("Can start conflict twice");
        }

        protected void SendStateCommand(GameStateCommand command, GameStateParams parameters = null)
        {
            if (onSentStateCommand != null)
            {
                onSentStateCommand(command, parameters);
            }
        }

        protected void SendEndGame(GameOverReason reason = GameOverReason.UNKNOWN)
        {
            if (onEndGame != null)
            {
                onEndGame(reason);
            }
        }


        // ##### PreGame Management ##### //

        public AbstractScreenController GetCurrentScreen()
        {
            // Only ConflictSetup uses the prep screen. Every later state, including the outcome,
            // uses the main view.
            switch (data.CurrentState)
            {
                case ConflictState.ConflictSetup:
                    return viewPrep;

                default:
                    return view;
            }
        }




        public void EndPrep()
        {
            // Builds the player side and the board that InitConflictData skipped for
            // ConflictSetup.
            data.InitSide(ConvoyHolder.Instance.prophet, Config.playerSide);
            view.playerSideView.Init(data, Config.playerSide);

            InitViewAndTokenDict();
            ScreenManager.TriggerShowScreen(view, null, null);

            // Unity's Invoke finds the method by its name as a string, so StartMulligan must keep
            // that name. The 0.3 second delay lets the view switch first.
            Invoke("StartMulligan", 0.3f);
        }


        private void StartMulligan()
        {
            view.ShowMulliganStart();

            // The state changes to MulliganSelect while the setup command runs. When it finishes,
            // HandleOnHandlerDone sees MulliganSelect and shows the mulligan actions.
            StartCommandHandler(new ActionConflictSetup());
            data.CurrentState = ConflictState.MulliganSelect;

            PlayMusicForPhase();
        }

        /// <summary>
        /// We got saved during mulligan, so there is nothing to 'resolve' yet. Just display the screen again.
        /// </summary>
        private void RestartMulligan()
        {

            // The zero delay defers the redisplay instead of running it inside Activate.
            Invoke("RestartMulliganDelayed", 0.0f);
        }

        private void RestartMulliganDelayed()
        {
            view.ShowMulliganStart();
            view.ShowMulliganActions();
        }


        /// <summary>
        /// For N chosen cards, queues N moves to the graveyard, N draws from each card's deck type,
        /// then N shuffles of the originals back into the deck, so the draws cannot return the
        /// cards being swapped. For 2 cards that is 6 card commands plus 4 around them, 10 in
        /// total.
        /// </summary>
        public void ResolveMulligan(List<BoardCard> cards)
        {
            // we are in ConflictState.Mulligan
            var list = new CommandList();

            var leader = data.GetLeader(Config.playerSide);

            // StartConflict runs before the list exists. It switches to ActionPhase, scores the
            // position and saves, so when the list finishes HandleOnHandlerDone goes on as it does
            // in a normal turn.
            StartConflict();
            list.AddCommand(new ActionSuppressTriggers(true));
            for(int i = 0; i < cards.Count; i++)
            {
                list.AddCommand(new ActionReshuffleCard(leader, cards[i], CardDeck.DeckTarget.Graveyard));
            }
            for (int i = 0; i < cards.Count; i++)
            {
                list.AddCommand(new ActionDrawCard(leader, cards[i].deckType, 0, 0, 0));
            }
            for (int i = 0; i < cards.Count; i++)
            {
                list.AddCommand(new ActionReshuffleCard(leader, cards[i], CardDeck.DeckTarget.ShuffledIntoDeck));
            }
            // Triggers are turned back on before the conflict-start and turn-start commands so
            // that responders react to those two.
            list.AddCommand(new ActionSuppressTriggers(false));
            list.AddCommand(new ActionStartConflict());
            list.AddCommand(new ActionStartTurn(data.GetActiveLeader()));

            StartCommandHandler(list);
        }

        private void SkipMulligan()
        {
       

            // Unlike StartMulligan, the state is already ActionPhase when setup runs, so no
            // mulligan choice appears when the handler finishes.
            StartConflict();

            StartCommandHandler(new ActionConflictSetup());
        }


        private void StartConflict()
        {
            data.CurrentState = ConflictState.ActionPhase;

            view.StartConflict(true);




            // The AI's score for the starting position becomes both the initial score and the
            // baseline for the last turn's score.
            data.initialScore = enemyAI.EvaluateState(1, data, data, false);
            data.lastTurnScore = data.initialScore;

            SaveFullGame(true);

            commandHandler.RegisterInitialResponders(data);
        }


        private void RestartConflict()
        {
            view.StartConflict(false);

            // As far as I know the responders are not saved, but I gotta make sure.
            // ## Reinitialize responders
            commandHandler.RegisterInitialResponders(data);

            StartCommandHandler(new ActionRestartConflict());
        }


        /// <summary>
        /// Does nothing when data is null, so a call after CleanUpConflict has no effect.
        /// ChangeConvoy still reads data, so the cleanup has to come last.
        /// </summary>
        public void EndConflict()
        {
            // DoubleCheck
            if (data == null)
            {
                return;
            }

            if (data.CurrentOutcome == ConflictOutcome.None)
            {
                // The default outcome is WinKill.
                data.CurrentOutcome = GetDefaultOutcome();
            }

            // give some rewards
            if (data.CurrentOutcome != ConflictOutcome.Loss && data.ConflictRewards != null)
            {
                for (int i = 0; i < data.ConflictRewards.Count; i++)
                {
                    ConvoyHolder.Instance.ActivateRewardCard(data.ConflictRewards[i]);
                }
            }

            SendEndConflictStats(data.CurrentOutcome);

            // send stuff back to travel mode
            SendStateCommand(GameStateCommand.EndConflict, new GameStateParamsGameEvent(data.CurrentOutcome));

            ChangeConvoy();

            PlayMusicforEnd();
            CleanUpConflict();
        }

        /// <summary>
        /// Picks the stat key: Loss gives ConflictsLost, WinKill gives ConflictsWon, and any other
        /// win gives ConflictsWonSurrender. A boss enemy counts as defeated for every outcome
        /// except Loss. The conflict scope is cleared only after analytics have read the data.
        /// </summary>
        private void SendEndConflictStats(ConflictOutcome outcome)
        {
            string outcomeKey;
            if (outcome == ConflictOutcome.Loss)
            {
                outcomeKey = "ConflictsLost";
            }
            else
            {
                outcomeKey = "ConflictsWon";
                if (outcome != ConflictOutcome.WinKill)
                {
                    // if not a kill then add to "Won Surrender"
                    outcomeKey += "Surrender";
                }

                if (data.GetLeader(Config.enemySide).enemyType == EnemyType.Boss)
                {
                    GameStats.Increment(GameStatsScope.Conflict, "ConflictBossesDefeated", 1);
                }
            }

            GameStats.Increment(GameStatsScope.Conflict, "ConflictTime", Mathf.RoundToInt(data.TimePlayed));
            GameStats.Increment(GameStatsScope.Conflict, outcomeKey, 1);

            GameAnalytics.SendEndConflict(data);

            GameStats.ClearScope(GameStatsScope.Conflict);
        }

        private void CleanUpConflict()
        {
            commandHandler.ResetHandler();
            data = null;
        }


        /// <summary>
        /// The prophet takes the damage from GetOutcomeDamage. Stat changes and wounds are imported
        /// only when the player leader ended with health above 0.
        /// </summary>
        private void ChangeConvoy()
        {
            Operator o = ConvoyHolder.Instance.prophet;
            Leader l = data.GetLeader(Config.playerSide);

            o.ClearTemporaryBuff();

            int damage = GetOutcomeDamage();
            if (damage != 0)
            {
                o.TakeDamage(damage, false);
            }

            if (l.Health == 0)
            {
                // don't import wounds etc if we died
                return;
            }

            for (int i = 0; i < data.ConflictStatChanges.Count; i++)
            {
                ConvoyHolder.Instance.ApplyStatChange(data.ConflictStatChanges[i]);
            }

            var followerList = data.GetAllDeadRealFollowers(Config.playerSide);
            for (int i = 0; i < followerList.Count; i++)
            {
                // Skips followers of other sides and those with UID 0, which the convoy lookup
                // below is not asked about.
                if (followerList[i].ownerSide != Config.playerSide || followerList[i].followerUID == 0)
                {
                    continue;
                }

                BoardFollower boardFollower = followerList[i];
                Follower convoyFollower = ConvoyHolder.Instance.GetFollowerByUID(boardFollower.followerUID, false);
                if (convoyFollower != null)
                {
                    // Only the difference is added. For example, a board follower at 2 wounds and
                    // a convoy record at 1 gives AddWound(1), and equal counts add nothing.
                    int diffWounds = boardFollower.followerWounds - convoyFollower.wounds;
                    if (diffWounds == 0)
                    {
                        continue;
                    }
                    ConvoyHolder.Instance.AddWound(convoyFollower, diffWounds);
                }
            }
        }

        /// <summary>
        /// Returns the player leader's health lost during the conflict. For example, startingHealth
        /// 30 and Health 12 give 18.
        /// </summary>
        public int GetOutcomeDamage()
        {
            Leader l = data.GetLeader(Config.playerSide);

            // if prophet health refills, take no damage for outcome (unless dead)
            if (ConvoyHolder.HasMutator(Mutator.ProphetHealth_Refills))
            {
                return 0;
            }

            // if we are dead, it's the same
            if (l.Health == 0)
            {
                return 0;
            }

            return l.startingHealth - l.Health;
        }

        /// <summary>
        /// Count the amount of wounds that the followers should get from outcome
        /// </summary>
        /// <param name="checkDead">If true, check if the follower died, otherwise return all that are not dead</param>
        /// <returns></returns>
        public int GetOutcomeFollowerWounds(bool checkDead)
        {
            int ret = 0;
            Leader l = data.GetLeader(Config.playerSide);
            if (l.Health == 0)
            {
                return 0;
            }


            var followerList = data.GetAllDeadRealFollowers(Config.playerSide);
            for (int i = 0; i < followerList.Count; i++)
            {
                if (followerList[i].ownerSide != Config.playerSide || followerList[i].followerUID == 0)
                {
                    continue;
                }

                BoardFollower boardFollower = followerList[i];
                Follower convoyFollower = ConvoyHolder.Instance.GetFollowerByUID(boardFollower.followerUID, false);
                if (convoyFollower == null)
                {
                    continue;
                }

                // if follower has 2 wounds, he is dead
                if (checkDead == (boardFollower.followerWounds >= 2))
                {
                    ret++;
                }
            }
            return ret;
        }

        /// <summary>
        /// Scales only wins other than WinKill, using a percentage based on the enemy leader's
        /// remaining health. The loop runs backwards so that RemoveAt does not skip the next entry,
        /// and saved rewards are left alone.
        /// </summary>
        private void ModifyRewards(ConflictOutcome outcome)
        {
            if (outcome == ConflictOutcome.Loss || outcome == ConflictOutcome.WinKill)
            {
                return;
            }

            var l = data.GetLeader(Config.enemySide);

            float rewardPerc = Config.GetRewardPercentage(l.Health, l.startingHealth);


            for (int i = data.ConflictRewards.Count - 1; i >= 0; i--)
            {
                if (data.ConflictRewards[i].isSaved)
                {
                    continue;
                }

                switch (data.ConflictRewards[i].type)
                {
                    case RewardCard.Type.StatChange:
                        int change = data.ConflictRewards[i].statChange.change;
                        // Mathf.RoundToInt rounds halves to even. A change of 5 at 0.5 becomes 2
                        // and is kept, while 1 at 0.4 becomes 0 and the reward is removed.
                        change = Mathf.RoundToInt(change * rewardPerc);
                        if (change > 0)
                        {
                            data.ConflictRewards[i].statChange.change = change;
                        }
                        else
                        {
                            data.ConflictRewards.RemoveAt(i);
                        }
                        break;
                    case RewardCard.Type.Valuable:
                        int value = data.ConflictRewards[i].valuable.value;
                        value = Mathf.RoundToInt(value * rewardPerc);
                        if (value <= 0)
                        {
                            data.ConflictRewards.RemoveAt(i);
                        }
                        else
                        {
                            data.ConflictRewards[i].valuable.value = value;
                        }
                        break;
                    case RewardCard.Type.Equipment:
                        // Random.value lies in [0,1], so p lies in [-0.1,0.9]. At a percentage of
                        // 0.5 the equipment is kept 60% of the time, and at 0.9 or more it is
                        // always kept.
                        float p = UnityEngine.Random.value - 0.1f; // bonus to help with very low percentages
                        if (p > rewardPerc)
                        {
                            data.ConflictRewards.RemoveAt(i);
                        }
                        break;
                    case RewardCard.Type.Follower:
                        // do nothing, may change in the future
                        break;
                }
            }
        }


        // ##### Conflict ##### //

        /// <summary>
        /// If "None", we did not get not load an outcome from the Engine, ie a disconnect because of an individual outcome. Resolve it for us.
        /// It should be safer to externalize resolving the outcome, instead of triggering it when the outcomescreen is shown.
        /// </summary>
        private void ResolveOutcome()
        {
            if (data.CurrentOutcome == ConflictOutcome.None)
            {
                data.CurrentOutcome = GetDefaultOutcome();
            }

            ResolveOutcome(data.CurrentOutcome);
        }

        /// <summary>
        /// Hiding the remaining actions before the popup means no further player action can start
        /// once the outcome is shown.
        /// </summary>
        private void ResolveOutcome(ConflictOutcome outcome)
        {
            PlayMusicForPhase();

            data.CurrentOutcome = outcome;

            // no rewards or stat changes for the final boss
            if (data.IsFinalBoss())
            {
                data.ConflictRewards.Clear();
                data.ConflictStatChanges.Clear();
            }
            else
            {
                // Any positive XP is recorded as an Experience stat change, which ChangeConvoy
                // later applies to the convoy.
                int xp = Config.GetConflictXP(data, ConvoyHolder.Difficulty);
                if (xp > 0)
                {
                    data.AddStatChange(new ConvoyStatChange(ConvoyStat.Experience, xp));
                }
            }

            // make sure no action buttons work
            view.HideRemainingActions();
            view.ShowOutcomePopup(data.CurrentOutcome);
        }

        private ConflictOutcome GetDefaultOutcome()
        {
            return ConflictOutcome.WinKill;
        }

        public void EnemyOfferSurrender()
        {
            GameEvent e;
            // A custom surrender event UID on the data takes precedence over the faction's default
            // surrender event.
            if (!string.IsNullOrEmpty(data.CustomSurrenderEvent))
            {
                e = Factory<GameEventFactory>.Instance.GetEventByUID(data.CustomSurrenderEvent);
            }
            else
            {
                e = Factory<GameEventFactory>.Instance.GetSurrenderEvent(data.TriggerData.faction);
            }
            
            if (e == null)
            {
                // When no event is found, the AI is not stopped and play continues.
                return;
            }
            SendStateCommand(GameStateCommand.StartEvent, new GameStateParamsGameEvent(e, (RouteTriggerData)null));
            enemyAI.StopAI();
        }


        private void PlayMusicForPhase()
        {
            // The music is chosen in this order: no data, setup, outcome, final combat, then the
            // music type stored in the data.
            if (data == null)
            {
                MusicManager.PlayMusic(Config.GetCombatMusicName(Config.MusicType.PRIMITIVE));
            }
            else if (data.CurrentState == ConflictState.ConflictSetup)
            {
                MusicManager.PlayMusic(Config.musicCombatPre);
            }
            else if (data.CurrentState == ConflictState.ConflictOutcome)
            {
                MusicManager.PlayMusic(Config.musicCombatPost);
            }
            else if(IsFinalCombat())
            {
                MusicManager.PlayMusic(Config.musicFinalCombat);
            }
            else
            {
                MusicManager.PlayMusic(Config.GetCombatMusicName(data.CurrentMusicType));
            }
        }

        private void PlayMusicforEnd()
        {
            MusicManager.PlayMusic(Config.GetTravelMapMusicName());
        }

        private bool IsFinalCombat()
        {
            // Final combat means a boss enemy on crypt terrain.
            return data.GetLeader(Config.enemySide).enemyType == EnemyType.Boss && data.TriggerData.terrainType == TerrainType.Crypt;
        }


        // ##### Conflict Actions ##### //

        public void DoPlayCard(Leader owner, BoardCard card, BoardToken target)
        {
            TryToRunAction(new ConflictActionPlayCard(owner, card, target));
        }

        public void DoUsePower(Leader owner, BoardPower power, BoardToken target)
        {
            TryToRunAction(new ConflictActionUsePower(owner, power, target));
        }


        public void DoFollowerMove(Leader owner, BoardFollower follower, GridSlot target)
        {
            TryToRunAction(new ConflictActionMoveFollower(follower, target));
        }

        public void DoFollowerAttack(Leader owner, BoardFollower follower, BoardToken target)
        {
            TryToRunAction(new ConflictActionAttackFollower(follower, target));
        }

        public void DoEndTurn(Leader actor)
        {
            // Set before the request is queued, so IsNextTurnQeueued reports true while the end
            // turn waits behind running commands.
            hasQueuedNextTurn = true;
            TryToRunAction(new ConflictActionEndTurn(actor));
        }


        private void TryToRunAction(ConflictAction action)
        {
            // Requests made while commands are still running wait here and are validated only when
            // they are dequeued, against the board as it is then.
            if (commandHandler.IsBusy())
            {
                playerActions.Enqueue(action);
                return;
            }

            ExecuteConflictAction(action);
        }

        private void ExecuteConflictAction(ConflictAction action)
        {
            // validate action
            if (!action.CanExecuteAction(data))
            {
                // One failed validation also drops every queued action and clears the queued-turn
                // flag.
                Debug.Log("Error in Conflict Action " + action + ". Cleaning Queue of " + playerActions.Count + " items.");
                ClearActionQueue();
                return;
            }

            Command a = GetCommandFromAction(action);


            // For an end turn, the view is told and the queue is cleared before the command is
            // logged and run.
            if(action.actionType == ConflictAction.ActionType.EndTurn)
            {
                ExecuteEndTurn();
            }

            data.LogAction(action, a);

            StartCommandHandler(a);
        }




        /// <summary>
        /// Each case casts to the subclass named by actionType. An end turn uses the active leader,
        /// and validation has already made sure it is on the actor's side. An unknown type yields
        /// null.
        /// </summary>
        private Command GetCommandFromAction(ConflictAction action)
        {
            switch (action.actionType)
            {
                case ConflictAction.ActionType.PlayCard:
                    var playCard = action as ConflictActionPlayCard;
                    return new ActionPlayCard(playCard.actor, playCard.card, playCard.target);

                case ConflictAction.ActionType.UsePower:
                    var usePower = action as ConflictActionUsePower;
                    return new ActionUsePower(usePower.actor, usePower.power, usePower.target);

                case ConflictAction.ActionType.FollowerMove:
                    var moveFollower = action as ConflictActionMoveFollower;
                    // The move command takes the slot's position rather than the slot itself.
                    return new ActionMoveFollower(moveFollower.follower, moveFollower.target.Pos, false);

                case ConflictAction.ActionType.FollowerAttack:
                    var attackFollower = action as ConflictActionAttackFollower;
                    return new ActionStartAttack(attackFollower.follower, attackFollower.target);

                case ConflictAction.ActionType.EndTurn:
                    return new ActionEndTurn(data.GetActiveLeader());

                default:
                    return null;
            }
        }



        public void ExecuteEndTurn()
        {
            view.EndTurn(data.GetActiveSide());

            // in case we queued actions already, clear the action queue
            ClearActionQueue();
        }

        public bool IsNextTurnQeueued()
        {
            return hasQueuedNextTurn;
        }

        /// <summary>
        /// If we still have queued actions which, dispose of them.
        /// </summary>
        private void ClearActionQueue()
        {
            playerActions.Clear();
            hasQueuedNextTurn = false;
        }



        // ##### Command Handler ##### //

        public bool IsCommandHandlerBusy() => commandHandler.IsBusy();

        private void StartCommandHandler(Command command)
        {
            commandHandler.StartCommandHandler(data, new CommandList(command));
        }

        public void StartCommandHandler(CommandList commandList)
        {
            commandHandler.StartCommandHandler(data, commandList);
        }


        /// <summary>
        /// If command handler runs out of commands, and there are still player actions queued, we may run them 
        /// and do not have to end the turn
        /// </summary>
        private void HandleOnHandlerDone()
        {
           

            // The game is saved after every finished command batch, before the state is checked.
            SaveFullGame(true);

            if (data.CurrentState == ConflictState.MulliganSelect)
            {
                view.ShowMulliganActions();
                return;
            }
            else if (data.CurrentState == ConflictState.ConflictOutcome)
            {
                ClearActionQueue();

                ResolveOutcome();

                enemyAI.StopAI();
                return;
            }
            else if (data.CurrentState != ConflictState.ActionPhase)
            {
                return;
            }


            // Only one queued action runs per completion. The next one waits until this action's
            // commands have finished.
            if (playerActions.Count > 0)
            {
                ExecuteConflictAction(playerActions.Dequeue());
                return;
            }

            
            // if no actions are queued, the player is free to do what he wants
            view.ShowRemainingActions(true);
            view.ShowHelp();
            // On the enemy's turn the AI is started, and it sends its moves back through
            // onActionToExecute into DoAIAction.
            if (!data.IsPlayerActive())
            {
                enemyAI.StartAI(data);
            }
        }

      


        private void DoAIAction(AIMove move)
        {
            if(move.moveType == ConflictAction.ActionType.Surrender)
            {
                // special case - no Command, the move isn't exactly correctly describable as an action
                EnemyOfferSurrender();
                // Cleared even when no surrender event was found, so this data no longer allows
                // surrender.
                data.CanSurrender = false;
                return;
            }

            // AIMove move is not serializable (only its Enum ActionType), so give what we might need
            view.ShowAIAction(move, move.GetCommand(data));
        }

        /// <summary>
        /// Logs the move's action with its command and runs it, the same path a player action takes
        /// after validation.
        /// </summary>
        public void RunAICommand(AIMove move, Command command)
        {
            data.LogAction(move.GetConflictAction(data), command);

            StartCommandHandler(command);
        }

        // ##### Saving ##### //

        public void SaveFullGame(bool onlyConflict = false)
        {
            if (onSaveFullGame != null)
            {
                onSaveFullGame(onlyConflict);
            }
        }

        /// <summary>
        /// A load that succeeds but holds state None returns true with data set to null. If
        /// relinking assets fails, the result is false and data is null.
        /// </summary>
        public bool TriggerLoad(bool loadBackup = false)
        {
            data = new ConflictData(false);

            bool success = SaveManager.Load<ConflictSaveGame, ConflictData>(data, loadBackup);

            // link all assets
            if (success && data.CurrentState != ConflictState.None)
            {
                success = data.RelinkAssetsAfterLoad();

                if (success)
                {
                    InitConflictData(data);
                }
            }

            if (!success || data.CurrentState == ConflictState.None)
            {
                data = null;
            }

            return success;
        }

        /// <summary>
        /// Returns false while commands are running, so no save is written in the middle of a
        /// command list.
        /// </summary>
        public bool TriggerSave()
        {
            if (commandHandler.IsBusy())
            {
                return false;
            }

            return SaveManager.Save<ConflictSaveGame, ConflictData>(data);
        }

        public bool TriggerDeleteSave()
        {
            return SaveManager.Delete<ConflictSaveGame, ConflictData>();
        }


    }
}
