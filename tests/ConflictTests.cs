using System.Collections.Generic;
using System.Linq;
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents;
using NowhereProphet.GameEvents.Data;
using NowhereProphet.StateMachine;
using NowhereProphet.Travel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace NowhereProphet.Tests
{
    public class ConflictTests : EngineTestBase, System.IDisposable
    {
        // The search thread draws from the shared Random: it ends (the reset destroys the AI, which stops it) before the next test deals.
        void System.IDisposable.Dispose()
        {
            // The threads are read before Dispose, because the reset destroys the AIs. The private
            // field name "thread" is read by reflection, so renaming it breaks this. The field is
            // null when no search started, and each join waits at most 5 s.
            var searches = Object.FindObjectsOfType<NowhereProphet.Conflict.AI.EnemyAI>().Select(ai => (System.Threading.Thread)typeof(NowhereProphet.Conflict.AI.EnemyAI).GetField("thread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ai)).ToList();
            // Unhooked first, so the teardown's messages never reach this test's output helper
            // once the test is over.
            Application.logMessageReceived -= Log;
            Dispose();
            foreach (var search in searches) search?.Join(5000);
        }

        readonly ITestOutputHelper output;
        public ConflictTests(ITestOutputHelper o) { output = o; Application.logMessageReceived += Log; }
        /// <summary>
        /// Plain logs are dropped; warnings, errors, asserts and exceptions are written with their
        /// stack trace.
        /// </summary>
        void Log(string message, string stackTrace, LogType type) { if (type != LogType.Log) output.WriteLine(type + ": " + message + " " + stackTrace); }

        ConflictController cc;

        /// <summary>
        /// Loads scene 2 and lets it settle for 30 frames, then deals with a fixed seed. The
        /// scripted first combat is entered straight through ConflictGameState, so tests that pick
        /// cards from the hand rely on the deal this seed gives.
        /// </summary>
        ConflictData StartConflict(int dealSeed = 3, int conflictsBefore = 0)
        {
            PlayerPrefs.SetInt(Config.playerPrefsHelpDisabled, 1); // no help popups (they pause the game)
            Program.RegisterScenes();
            SceneManager.LoadScene(2);
            cc = Object.FindObjectOfType<ConflictController>();
            EngineHost.RunFrames(30);
            if (conflictsBefore > 0)
                Nortevik.Stats.GameStats.Increment(Nortevik.Stats.GameStatsScope.Total, "ConflictsStarted", conflictsBefore);
            UnityEngine.Random.InitState(dealSeed); // the deal, after the map, whose making draws a varying number of values
            var ev = Resources.Load<GameEvent>("Databases/GameEvent/SCRIPTED_FIRSTCOMBAT");
            var node = ev.conflictNodes[0];
            var data = node.BuildConflictData(new RouteTriggerData());
            cc.StartCoroutine(new ConflictGameState(cc).OnEnter(GameStateCommand.StartConflict, new GameStateParamsConflict(data)));
            RunUntilIdle();
            return cc.GetData();
        }

        /// <summary>
        /// Two frames always run, even if the handler is already idle. After that it runs one frame
        /// at a time while the handler is busy, for at most max frames. It returns silently on
        /// timeout, so the asserts that follow are what fail.
        /// </summary>
        void RunUntilIdle(int max = 2000)
        {
            EngineHost.RunFrames(2);
            for (int i = 0; i < max && cc.IsCommandHandlerBusy(); i++) EngineHost.RunFrames(1);
        }

        // Job: a conflict is set up from the data ConflictNodeData.BuildConflictData makes for Beast_Pack (first conflict: no mulligan).
        [Fact]
        public void ConflictIsSetUpFromTheFirstCombatEvent()
        {
            var d = StartConflict();
            Assert.Equal(ConflictState.ActionPhase, d.CurrentState);
            Assert.NotNull(d.GetGrid(0));
            Assert.NotNull(d.GetGrid(1));
            var enemyConvoy = d.GetConvoyDeck(1);
            // Draw pile and hand are joined and sorted, so how the four cards were dealt between
            // them does not matter.
            var names = enemyConvoy.drawPile.Concat(enemyConvoy.handCards).Select(c => c.GetCard().name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "Hound", "Hound", "Wolf", "Wolf" }, names);
            Assert.True(d.GetLeader(1).Health > 0);
            Assert.True(d.GetLeader(0).Health > 0);
        }

        // Job: from the second conflict of a game on, the player redraws the hand cards chosen in the mulligan.
        [Fact]
        public void TheMulliganRedrawsTheChosenCards()
        {
            var d = StartConflict(conflictsBefore: 1);
            // Thirty frames pass before polling, so the mulligan screen can come up.
            cc.EndPrep(); // the prep screen's start button
            EngineHost.RunFrames(30);
            RunUntilIdle();
            Assert.Equal(ConflictState.MulliganSelect, d.CurrentState);
            var hand = d.GetHandCards(DeckType.Convoy, 0);
            int handSize = hand.Count;
            var chosen = hand.Take(2).ToList();

            cc.ResolveMulligan(chosen);
            RunUntilIdle();

            Assert.Equal(ConflictState.ActionPhase, d.CurrentState);
            // The redraw keeps the hand size but none of the chosen cards.
            Assert.Equal(handSize, d.GetHandCards(DeckType.Convoy, 0).Count);
            Assert.All(chosen, c => Assert.DoesNotContain(c, d.GetHandCards(DeckType.Convoy, 0)));
        }

        // Job: the player plays a follower card on an empty slot of their grid and an attack card on the enemy leader.
        [Fact]
        public void PlayingCardsPaysMomentumAndResolvesTheirEffects()
        {
            var d = StartConflict();
            var me = d.GetLeader(0);
            int momentum = me.Momentum, enemyHealth = d.GetLeader(1).Health;
            // The strict < leaves at least one momentum for the attack card played next.
            var follower = d.GetHandCards(DeckType.Convoy, 0).First(c => c.IsFollowerCard() && c.GetCard().momentumCost < momentum);
            var slot = d.GetFreeSlots(0)[0];
            cc.DoPlayCard(me, follower, slot);
            RunUntilIdle();
            Assert.Equal(follower.GetCard().name, d.GetFollowerInSlot(slot)?.card.name);
            Assert.Equal(momentum - follower.GetCard().momentumCost, me.Momentum);

            var attack = d.GetHandCards(DeckType.Leader, 0).First(c => c.GetCard() is NowhereProphet.AssetPrototypes.CardAttack && c.GetCard().momentumCost <= me.Momentum);
            momentum = me.Momentum;
            cc.DoPlayCard(me, attack, d.GetLeader(1));
            RunUntilIdle();
            Assert.Equal(momentum - attack.GetCard().momentumCost, me.Momentum);
            // The enemy's health drops by exactly the card's damage, with nothing absorbed.
            Assert.Equal(enemyHealth - ((NowhereProphet.AssetPrototypes.CardAttack)attack.GetCard()).damage, d.GetLeader(1).Health);
        }

        // Job: a follower card dragged onto the enemy's grid is refused with the illegal-target message; nothing is paid.
        [Fact]
        public void AnIllegalTargetIsRefusedWithItsMessage()
        {
            var d = StartConflict();
            var card = d.GetHandCards(DeckType.Convoy, 0).First(c => c.IsFollowerCard() && c.GetCost() <= d.GetLeader(0).Momentum);
            var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            card.baseView.OnBeginDrag(pointer);
            d.GetFreeSlots(1)[0].view.OnDrop(pointer);
            card.baseView.OnEndDrag(pointer);
            RunUntilIdle();
            // 3 is this deal's starting momentum; the refused drop must leave it untouched.
            Assert.Equal(3, d.GetLeader(0).Momentum);
            Assert.Contains(card, d.GetHandCards(DeckType.Convoy, 0));
            // The message is read two frames later, once the view has shown it.
            EngineHost.RunFrames(2);
            Assert.Equal(LocaStrings.messageConflictCardIllegalTarget, Object.FindObjectOfType<ScreenMessageView>().messageText.text);
        }

        // Job: input on the views: a follower card dragged from the hand onto a free slot of the player's grid is played.
        [Fact]
        public void AFollowerCardDraggedOntoAFreeSlotIsPlayedThroughTheController()
        {
            var d = StartConflict();
            var me = d.GetLeader(0);
            int momentum = me.Momentum;
            var card = d.GetHandCards(DeckType.Convoy, 0).First(c => c.IsFollowerCard() && c.GetCard().momentumCost <= momentum);
            var slot = d.GetFreeSlots(0)[0];
            var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            card.baseView.OnBeginDrag(pointer);
            slot.view.OnDrop(pointer);
            card.baseView.OnEndDrag(pointer);
            RunUntilIdle();

            Assert.Equal(card.GetCard().name, d.GetFollowerInSlot(slot)?.card.name);
            Assert.Equal(momentum - card.GetCard().momentumCost, me.Momentum);
            Assert.DoesNotContain(card, d.GetHandCards(DeckType.Convoy, 0));
        }

        // Job: the player ends the turn; the AI plays legal actions on the enemy's turn until it ends it.
        [Fact]
        public void TheEnemyAIPlaysItsTurnAndEndsIt()
        {
            var d = StartConflict();
            cc.DoEndTurn(d.GetLeader(0));
            RunUntilIdle();
            Assert.Equal(1, d.GetActiveSide());
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // The AI searches on its own thread. Frames keep running and the sleep yields to that
            // thread until the turn comes back, with a 60 s wall-clock cap.
            while (sw.ElapsedMilliseconds < 60000 && d.GetActiveSide() == 1) { EngineHost.RunFrames(1); System.Threading.Thread.Sleep(2); }
            Assert.Equal(0, d.GetActiveSide());
            var enemyActions = d.GetLog().Where(a => a != null && a.GetSide() == 1).ToList();
            Assert.True(enemyActions.Count >= 2, "the AI played something before ending its turn");
            Assert.Equal(ConflictAction.ActionType.EndTurn, enemyActions[0].actionType); // the log is newest first
        }
    
        /// <summary>
        /// Runs the commands on the handler directly, not through the Do* calls that the player's
        /// input uses.
        /// </summary>
        void Run(params NowhereProphet.Conflict.Commands.Command[] commands)
        {
            cc.StartCommandHandler(new NowhereProphet.Conflict.Commands.CommandList(commands.ToList()));
            RunUntilIdle();
        }

        // Job: ending the turn starts the other side's: its momentum cap grows by Config's per-round step and refills; it draws a card.
        [Fact]
        public void TheNextTurnRefillsMomentumAndDrawsForTheNewSide()
        {
            var d = StartConflict();
            var enemy = d.GetLeader(1);
            var deck = d.GetDeck(DeckType.Convoy, 1);
            int cap = enemy.MomentumCap, hand = deck.handCards.Count, pile = deck.drawPile.Count;
            cc.DoEndTurn(d.GetLeader(0));
            RunUntilIdle(); // the AI's first move comes in a later frame
            Assert.Equal(1, d.GetActiveSide());
            // The enemy's cap grows by Config.momentumCapPerRound, its momentum refills to the new
            // cap, and one card moves from its pile to its hand.
            Assert.Equal(cap + Config.momentumCapPerRound, enemy.MomentumCap);
            Assert.Equal(enemy.MomentumCap, enemy.Momentum);
            Assert.Equal(hand + 1, deck.handCards.Count);
            Assert.Equal(pile - 1, deck.drawPile.Count);
        }

        // Job: the enemy leader falls; the outcome popup's accept ends the conflict and its experience and food rewards reach the convoy.
        [Fact]
        public void AWinAppliesTheConflictsStatChangesToTheConvoy()
        {
            var d = StartConflict();
            var me = d.GetLeader(0);
            var enemy = d.GetLeader(1);
            int xp = ConvoyHolder.Instance.prophet.Experience.Value, food = ConvoyHolder.Instance.GetStat(ConvoyStat.Food);
            // Damage equal to the enemy's remaining health brings it to 0, which gives WinKill.
            Run(new NowhereProphet.Conflict.Commands.ActionDoDamage(me, enemy, enemy.Health, DamageType.Blade));
            Assert.Equal(ConflictState.ConflictOutcome, d.CurrentState);
            Assert.Equal(ConflictOutcome.WinKill, d.CurrentOutcome);
            int gained = d.ConflictStatChanges.Where(c => c.stat == ConvoyStat.Experience).Sum(c => c.change);
            Assert.True(gained > 0);
            int foodReward = d.ConflictRewards.Where(r => r.type == RewardCard.Type.StatChange && r.statChange.stat == ConvoyStat.Food).Sum(r => r.statChange.change);
            Assert.True(foodReward > 0, "the first combat's won node rewards food");
            foreach (var popup in Object.FindObjectsOfType<NowhereProphet.Conflict.Views.ConflictOutcomePopup>())
                popup.AcceptOutcome(); // the shown copy; the view's blank template has no listener
            // Accepting ends the conflict and clears the controller's data; only then do the
            // rewards reach the convoy.
            Assert.Null(cc.GetData());
            Assert.Equal(xp + gained, ConvoyHolder.Instance.prophet.Experience.Value);
            Assert.Equal(food + foodReward, ConvoyHolder.Instance.GetStat(ConvoyStat.Food));
        }

        // Job: a hand card handed to the scrap power is discarded and replaced; the leader is spent until its next turn.
        [Fact]
        public void ScrappingACardDiscardsItDrawsAnotherAndSpendsTheLeader()
        {
            var d = StartConflict();
            var me = d.GetLeader(0);
            var scrap = me.boardPowers.First(p => p.IsScrapPower());
            var deck = d.GetDeck(DeckType.Convoy, 0);
            var card = deck.handCards[0];
            int hand = deck.handCards.Count, momentum = me.Momentum;
            cc.DoUsePower(me, scrap, card);
            RunUntilIdle();
            Assert.DoesNotContain(card, deck.handCards);
            Assert.Contains(card, deck.discardPile);
            Assert.Equal(hand, deck.handCards.Count);
            // Scrapping costs no momentum. It spends the leader instead: the leader is not
            // refreshed and cannot use the power again this turn.
            Assert.Equal(momentum, me.Momentum);
            Assert.False(me.isRefreshed);
            Assert.False(me.CanUse(scrap));

            // a hand card sent to the graveyard lands on the discard pile
            var sent = deck.handCards[0];
            Run(new NowhereProphet.Conflict.Commands.ActionReshuffleCard(me, sent, CardDeck.DeckTarget.Graveyard));
            Assert.DoesNotContain(sent, deck.handCards);
            Assert.Contains(sent, deck.discardPile);
        }

        // Job: Rally gives a follower Emboldened (+1 attack) for 2 turns; each end of its side's turn depletes it, the last removes it.
        [Fact]
        public void RallysBuffDepletesAtTurnEnds()
        {
            var d = StartConflict();
            var me = d.GetLeader(0);
            var leaderDeck = d.GetDeck(DeckType.Leader, 0);
            // A fresh Rally for side 0, added to the hand by command because the deal need not
            // hold one.
            var rally = new BoardCard(Resources.Load<NowhereProphet.AssetPrototypes.Card>("Cards/LeaderCard/Rally"), 0, DeckType.Leader);
            // The strict < leaves momentum to pay for Rally afterwards.
            var followerCard = d.GetHandCards(DeckType.Convoy, 0).First(c => c.IsFollowerCard() && c.GetCost() < me.Momentum);
            cc.DoPlayCard(me, followerCard, d.GetFreeSlots(0)[0]);
            RunUntilIdle();
            var follower = d.GetAllFollowersByOwner(0)[0];
            int attack = follower.Attack;
            Run(new NowhereProphet.Conflict.Commands.ActionAddCard(leaderDeck, rally, CardDeck.DeckTarget.Hand));
            cc.DoPlayCard(me, rally, follower);
            RunUntilIdle();
            var buff = follower.GetBuffs().Single(b => b.buffLink.Asset.name == "Emboldened");
            Assert.Equal(attack + 1, follower.Attack);
            Assert.Equal(2, buff.duration);
            // One depletion by hand takes the buff from 2 to 1. The player's turn end then gives
            // the last depletion, which removes the buff and its +1.
            Run(new NowhereProphet.Conflict.Commands.ActionDepleteBuff(follower, buff));
            Assert.Equal(1, buff.duration);
            cc.DoEndTurn(me);
            RunUntilIdle(); // the AI's first move comes in a later frame
            Assert.DoesNotContain(buff, follower.GetBuffs());
            Assert.Equal(attack, follower.Attack);
        }

        // Job: with a Strike in hand and the player leader in its reach, the AI plays the winning attack.
        [Fact]
        public void TheAITakesAMoveThatWinsAtOnce()
        {
            var d = StartConflict();
            var me = d.GetLeader(0);
            var enemy = d.GetLeader(1);
            // A Strike for side 1 is put in the enemy's hand, and the player's leader is left at 2
            // health, within reach of a winning attack.
            var strike = new BoardCard(Resources.Load<NowhereProphet.AssetPrototypes.Card>("Cards/LeaderCard/Strike"), 1, DeckType.Leader);
            Run(new NowhereProphet.Conflict.Commands.ActionDoDamage(enemy, me, me.Health - 2, DamageType.Blade),
                new NowhereProphet.Conflict.Commands.ActionAddCard(d.GetDeck(DeckType.Leader, 1), strike, CardDeck.DeckTarget.Hand));
            cc.DoEndTurn(me);
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // Stops at the outcome, when the turn comes back to the player, or after 60 s.
            while (sw.ElapsedMilliseconds < 60000 && d.CurrentState != ConflictState.ConflictOutcome && d.GetActiveSide() != 0) { EngineHost.RunFrames(1); System.Threading.Thread.Sleep(2); }
            Assert.Equal(0, me.Health);
            Assert.Equal(ConflictOutcome.Loss, d.CurrentOutcome);
        }

        // Job: a follower moves on the grid and, on a later turn, attacks: armor absorbs damage first; a follower at 0 health dies.
        [Fact]
        public void AFollowerMovesThenAttacksThroughArmorAndKills()
        {
            var d = StartConflict();
            var me = d.GetLeader(0);
            var enemy = d.GetLeader(1);
            cc.DoPlayCard(me, d.GetHandCards(DeckType.Convoy, 0).First(c => c.IsFollowerCard() && c.GetCost() <= me.Momentum), d.GetFreeSlots(0)[0]);
            RunUntilIdle();
            var follower = d.GetAllFollowersByOwner(0)[0];
            Run(new NowhereProphet.Conflict.Commands.ActionExhaustFollower(follower, false)); // as the next turn's start does
            var from = follower.Pos;
            var slot = (GridSlot)d.GetFollowerAttackMoveTargets(follower, false, true).targetList.First(t => t is GridSlot);
            cc.DoFollowerMove(me, follower, slot);
            RunUntilIdle();
            Assert.Equal(slot.Pos, follower.Pos);
            Assert.Null(d.GetFollowerInSlot(d.GetGrid(0).GetSlot(from)));
            Assert.True(follower.isExhausted);

            Run(new NowhereProphet.Conflict.Commands.ActionExhaustFollower(follower, false),
                new NowhereProphet.Conflict.Commands.ActionChangeArmor(enemy, 1, setToValue: true));
            int health = enemy.Health;
            cc.DoFollowerAttack(me, follower, enemy);
            RunUntilIdle();
            Assert.Equal(0, enemy.Armor);
            Assert.Equal(health - (follower.Attack - 1), enemy.Health);
            Assert.True(follower.isExhausted);

            // The victim is built from the enemy's first draw-pile card and spawned for side 1.
            var victim = new BoardFollower((NowhereProphet.AssetPrototypes.CardFollower)d.GetDeck(DeckType.Convoy, 1).drawPile[0].GetCard(), 1);
            Run(new NowhereProphet.Conflict.Commands.ActionSpawnFollower(victim),
                new NowhereProphet.Conflict.Commands.ActionExhaustFollower(follower, false));
            // The victim is left at 1 health, so an attack of at least 1 kills it.
            Run(new NowhereProphet.Conflict.Commands.ActionDoDamage(me, victim, victim.Health - 1, DamageType.Blade));
            cc.DoFollowerAttack(me, follower, victim);
            RunUntilIdle();
            Assert.Equal(0, victim.Health);
            Assert.DoesNotContain(victim, d.GetAllFollowersByOwner(1));
        }

        // Job: a card the leader cannot pay for is refused with the no-momentum message; nothing is paid.
        [Fact]
        public void ACardTheLeaderCannotPayForIsRefused()
        {
            var d = StartConflict();
            var me = d.GetLeader(0);
            // A cost above 0 keeps cost - 1 from going negative.
            var card = d.GetHandCards(DeckType.Convoy, 0).First(c => c.IsFollowerCard() && c.GetCost() > 0);
            Run(new NowhereProphet.Conflict.Commands.ActionChangeMomentum(me, card.GetCost() - 1, relative: true)); // true sets the value
            // Momentum is read after the change; the refused drop must leave it unchanged.
            int momentum = me.Momentum;
            var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            card.baseView.OnBeginDrag(pointer);
            d.GetFreeSlots(0)[0].view.OnDrop(pointer);
            card.baseView.OnEndDrag(pointer);
            RunUntilIdle();
            Assert.Equal(momentum, me.Momentum);
            Assert.Contains(card, d.GetHandCards(DeckType.Convoy, 0));
            Assert.Empty(d.GetAllFollowersByOwner(0));
            EngineHost.RunFrames(2);
            Assert.Equal(LocaStrings.messageConflictCardNoMomentum, Object.FindObjectOfType<ScreenMessageView>().messageText.text);
        }

        // Job: the end-turn button's click ends the player's turn through the controller.
        [Fact]
        public void ThePhaseButtonEndsTheTurn()
        {
            var d = StartConflict();
            ((UnityEngine.UI.Button)typeof(NowhereProphet.Conflict.Views.ConflictPhaseButton).GetField("button", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(cc.view.conflictPhaseButton)).onClick.Invoke();
            RunUntilIdle();
            Assert.Equal(1, d.GetActiveSide());
            // The log is newest first, so side 0's latest entry must be the turn end.
            Assert.Equal(ConflictAction.ActionType.EndTurn, d.GetLog().First(a => a != null && a.GetSide() == 0).actionType);
        }

        // Job: a hand card dropped on the leader's scrap power is scrapped: discarded and replaced
        // (DropWidgetScrap's events have no listener in the game: the drop lands on the power's view).
        [Fact]
        public void ACardDroppedOnTheScrapPowerIsScrapped()
        {
            var d = StartConflict();
            var deck = d.GetDeck(DeckType.Convoy, 0);
            var card = deck.handCards[0];
            int hand = deck.handCards.Count;
            var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            card.baseView.OnBeginDrag(pointer);
            // The drop lands on the power's own view.
            d.GetLeader(0).boardPowers.First(p => p.IsScrapPower()).view.OnDrop(pointer);
            card.baseView.OnEndDrag(pointer);
            RunUntilIdle();
            Assert.Contains(card, deck.discardPile);
            Assert.Equal(hand, deck.handCards.Count);
            // The leader is spent, as with DoUsePower.
            Assert.False(d.GetLeader(0).isRefreshed);
        }
}
}
