/*
 * Plays game events through the scene's GameEventController and GameEventView, either by shipped
 * event id or as events built in code from node data. Each test starts a new game with NewGame,
 * which records every state command the controller sends and the game-over reason it reports.
 * Start then enters the event state the way a road trigger does. Tests drive the view's
 * SelectOption and AcceptOutcome, then read the convoy's stats, the state machine's current state,
 * the active scene and the view's private text and buttons. Conflict tests also play the
 * ConflictController through to its outcome popup and accept it.
 */
using System.Collections.Generic;
using System.Linq;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents;
using NowhereProphet.GameEvents.Data;
using NowhereProphet.GameEvents.Views;
using NowhereProphet.StateMachine;
using NowhereProphet.Travel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace NowhereProphet.Tests
{
    public class GameEventTests : EngineTestBase
    {
        GameEventController events;
        GameEventView view;
        ConvoyHolder convoy;
        /// <summary>
        /// Every command the controller sends, in order; tests compare it against the commands
        /// expected so far.
        /// </summary>
        readonly List<GameStateCommand> commands = new List<GameStateCommand>();
        /// <summary>
        /// Null until the controller reports a game end, then the reason it gave.
        /// </summary>
        GameOverReason? ended;

        GameStateMachine stateMachine;

        // A new game in the game scene, as the host loads it.
        void NewGame()
        {
            LoadGameScene();
            stateMachine = Object.FindObjectOfType<GameStateMachine>();
            events = Object.FindObjectOfType<GameEventController>();
            convoy = ConvoyHolder.Instance;
            // Subscribed once per new game, so commands and ended collect what this test's events
            // send.
            events.onSentStateCommand += (c, p) => commands.Add(c);
            events.onEndGame += r => ended = r;
            // The controller's screen, cast to GameEventView; tests keep this one view across
            // events.
            view = (GameEventView)events.GetScreen();
        }

        // As the travel's road triggers an event: the state machine enters the event state.
        void Start(GameEvent gameEvent)
        {
            // The event enters through the state machine with empty route trigger data; 30 frames
            // let the screen show its first text.
            stateMachine.ChangeState(GameStateCommand.StartEvent, new GameStateParamsGameEvent(gameEvent, new RouteTriggerData()));
            EngineHost.RunFrames(30);
        }

        static GameEvent Shipped(string id) => GameEventFactory.Instance.GetEventByUID(id);

        // What the event screen shows.
        string Text => ((TMPro.TextMeshProUGUI)typeof(GameEventView).GetField("descriptionText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view)).text;

        /// <summary>
        /// Localized text for a key, so the view's text can be compared with what the game would
        /// show.
        /// </summary>
        static string Loc(string key) => Nortevik.Localization.Localizer.Get(key, true);

        [Fact]
        public void EventShowsItsFirstTextAndTheChosenOptionAppliesTheOutcomeThenEnds()
        {
            NewGame();
            int food = convoy.Food.Value;
            Start(Shipped("ABANDONED_CART"));
            Assert.Equal(Loc("EVENT_ABANDONEDCART_INTRO"), Text);

            // Option 0 moves to its outcome text, but its food reward is not applied until the
            // outcome is accepted.
            view.SelectOption(0);
            Assert.Equal(Loc("EVENT_ABANDONEDCART_TAKE"), Text);
            Assert.Equal(food, convoy.Food.Value);
            // The first accept adds the 3 food; the second moves on without adding it again.
            view.AcceptOutcome();
            Assert.Equal(food + 3, convoy.Food.Value);
            view.AcceptOutcome();
            Assert.Equal(food + 3, convoy.Food.Value);

            // The final option ends the event, and EndEvent is the only command sent in the whole
            // test.
            view.SelectOption(0);
            Assert.Equal(new[] { GameStateCommand.EndEvent }, commands);
        }

        // Job: the scene's one event screen shows the next event too.
        [Fact]
        public void TheNextEventIsShownOnTheEventScreenAfterTheFirstEnds()
        {
            NewGame();
            Start(Shipped("ABANDONED_CART"));
            // Option 1 ends the cart event; after frames the machine is back in Travel.
            view.SelectOption(1);
            EngineHost.RunFrames(30);
            Assert.Equal(GameStateName.Travel, stateMachine.GetCurrentGameStateName());

            Start(Shipped("RIVER_CROSSING"));

            // The same view instance is the top overlay again and shows the second event's text
            // with its first option active.
            Assert.Same(view, ScreenManager.Instance.GetTopOverlay());
            Assert.True(view.gameObject.activeInHierarchy);
            Assert.Equal(Loc("EVENT_RIVERCROSSING_INTRO"), Text);
            Assert.True(OptionButtons()[0].gameObject.activeSelf);
        }

        [Fact]
        public void SecondOptionWithoutATargetEndsTheEventWithoutOutcome()
        {
            NewGame();
            int food = convoy.Food.Value;
            Start(Shipped("ABANDONED_CART"));
            // Option 1 has no target node, so the event ends at once with one EndEvent and no food
            // change.
            view.SelectOption(1);
            Assert.Equal(new[] { GameStateCommand.EndEvent }, commands);
            Assert.Equal(food, convoy.Food.Value);
        }

        [Fact]
        public void TextNamesTheConvoysFollowerPickedByTheEvent()
        {
            NewGame();
            Start(Shipped("RIVER_CROSSING"));
            // Option 0 makes the event pick a follower into its temp slot 0, and the shown text
            // holds that follower's name.
            view.SelectOption(0);
            Follower picked = events.GetData().GetTempFollower(0);
            Assert.NotNull(picked);
            Assert.Contains(picked.name, Text);
        }

        [Fact]
        public void SkillCheckPassesOrFailsByItsChance()
        {
            NewGame();
            // A seeded System.Random makes the run of skill rolls repeatable.
            events.GetData().rnd = new System.Random(1);
            var seen = new HashSet<string>();
            // Up to 12 crossings, stopping once both a pass and a fail have been seen; if seed 1
            // gave only one kind in 12 tries, the final assert fails.
            for (int run = 0; run < 12 && seen.Count < 2; run++)
            {
                int food = convoy.Food.Value, hope = convoy.Hope.Value;
                Start(Shipped("RIVER_CROSSING"));
                view.SelectOption(0);
                Follower picked = events.GetData().GetTempFollower(0);
                string shown = Text;
                view.AcceptOutcome();
                // A pass is told apart by its text containing "ford", and it gives 2 hope.
                if (shown.Contains("ford"))
                {
                    seen.Add("success");
                    Assert.Equal(hope + 2, convoy.Hope.Value);
                }
                else
                {
                    seen.Add("failure");
                    // A fail shows the failure text with #name# replaced by the picked follower,
                    // costs 2 food and wounds that follower.
                    Assert.Equal(Loc("EVENT_RIVERCROSSING_FAILURE").Replace("#name#", picked.name), shown);
                    Assert.Equal(food - 2, convoy.Food.Value);
                    Assert.True(picked.wounds > 0);
                }
                // The last option ends the event, so the next run can start a fresh one.
                view.SelectOption(0);
                EngineHost.RunFrames(30);
            }
            Assert.Equal(2, seen.Count);
        }

        /// <summary>
        /// Looked up again on each use, so it finds the conflict controller in the scene at that
        /// moment.
        /// </summary>
        ConflictController Conflict => Object.FindObjectOfType<ConflictController>();

        // The conflict's leader of a side falls; the player accepts the outcome popup.
        void EndConflictWithTheFallOf(int side)
        {
            ConflictData conflict = Conflict.GetData();
            // Side is 0 or 1; the other side's leader deals Blade damage equal to the fallen
            // leader's whole health.
            Leader fallen = conflict.GetLeader(side);
            Conflict.StartCommandHandler(new NowhereProphet.Conflict.Commands.CommandList(new List<NowhereProphet.Conflict.Commands.Command>
                { new NowhereProphet.Conflict.Commands.ActionDoDamage(conflict.GetLeader(1 - side), fallen, fallen.Health, DamageType.Blade) }));
            // Steps single frames, up to 600, stopping as soon as the conflict reaches its outcome
            // state.
            for (int i = 0; i < 600 && conflict.CurrentState != ConflictState.ConflictOutcome; i++) EngineHost.RunFrames(1);
            foreach (var popup in Object.FindObjectsOfType<NowhereProphet.Conflict.Views.ConflictOutcomePopup>())
                if (popup.gameObject.activeInHierarchy && popup.name.EndsWith("(Clone)")) popup.AcceptOutcome(); // the shown copy of the view's popup
            // Frames for the game to leave the conflict after the outcome is accepted.
            EngineHost.RunFrames(120);
        }

        // Job: an event's conflict node starts the conflict; when the conflict is won and the node leads on, the event carries on.
        [Fact]
        public void ConflictNodeStartsAConflictAndAWinCarriesTheEventOn()
        {
            NewGame();
            Start(Shipped("SCRIPTED_FIRSTCOMBAT"));
            view.SelectOption(0);
            EngineHost.RunFrames(120);
            // Option 0 of the scripted fight leads to a conflict node, and the machine enters the
            // Conflict state.
            Assert.Equal(GameStateName.Conflict, stateMachine.GetCurrentGameStateName());

            // Side 1 falling is a win for the player; side 0 is the prophet's side, as the
            // lost-conflict test uses it.
            EndConflictWithTheFallOf(1);

            // The conflict node's next node brings the machine back into the event with the won
            // text.
            Assert.Equal(GameStateName.TravelEvent, stateMachine.GetCurrentGameStateName());
            Assert.Equal(Loc("EVENT_FIRSTCOMBAT_WON"), Text);
        }

        // Job: a won conflict whose node leads nowhere shows the outcome's text and the convoy's changes on the event screen.
        [Fact]
        public void AWonConflictShowsItsOutcomeOnTheEventScreen()
        {
            NewGame();
            Start(Shipped("BEAST_AMBUSH"));
            view.SelectOption(0);
            EngineHost.RunFrames(120);

            EndConflictWithTheFallOf(1);

            // The text opens with the win line and the options are hidden; the private outcome
            // accept button then closes the event back to Travel.
            Assert.StartsWith(LocaStrings.conflictOutcomeWinFull, Text);
            Assert.False(OptionButtons()[0].gameObject.activeSelf);
            ((UnityEngine.UI.Button)typeof(GameEventView).GetField("outcomeAcceptButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view)).onClick.Invoke();
            EngineHost.RunFrames(60);
            Assert.Equal(GameStateName.Travel, stateMachine.GetCurrentGameStateName());
        }

        // Job: a lost conflict (the prophet falls) leads to the death event, which ends the game in the end scene.
        [Fact]
        public void ALostConflictEndsTheGameInTheEndScene()
        {
            NewGame();
            Start(Shipped("SCRIPTED_FIRSTCOMBAT"));
            view.SelectOption(0);
            EngineHost.RunFrames(120);

            EndConflictWithTheFallOf(0);
            // The prophet's fall leads into the death event, whose intro text is shown.
            Assert.Equal(Loc("EVENT_KILLED_INTRO"), Text);
            view.SelectOption(0);
            EngineHost.RunFrames(300);

            // The death event's option ends the game as Destroyed and loads the scene with build
            // index 3.
            Assert.Equal(GameOverReason.Destroyed, ended);
            Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
            EngineHost.RunFrames(120);
            string stats = ((TMPro.TextMeshProUGUI)typeof(NowhereProphet.Views.GameStatsView).GetField("labels", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(Object.FindObjectOfType<NowhereProphet.Views.GameStatsView>())).text; // the end screen's stats read as English
            // The end screen's stats must be localized: the English label is shown and no raw
            // GAMESTAT key remains.
            Assert.Contains("Conflicts won", stats);
            Assert.DoesNotContain("GAMESTAT", stats);
        }

        // The player leaves the camp and travels the first road, as the map's clicks do, until an event or the next node.
        void TravelTheFirstRoad()
        {
            // Leaving the rest opens the map; the first outgoing node of the route's current node
            // is the destination.
            Object.FindObjectOfType<NowhereProphet.Travel.Views.RestView>().LeaveRest();
            EngineHost.RunFrames(30);
            TravelData data = Object.FindObjectOfType<TravelController>().GetData();
            RouteNode target = data.CurrentRoute.CurrentNode.GetOutgoingNodes()[0];
            var node = Object.FindObjectsOfType<NowhereProphet.Travel.Views.RouteNodeView>().First(v => v.LinkedObject == target);
            var click = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            // The node view is clicked twice with the same pointer data, starting the travel
            // there.
            node.OnPointerClick(click);
            node.OnPointerClick(click);
            // Steps frames, up to 3000, until an event takes over; if none comes, the method
            // returns and the caller's asserts on the text fail.
            for (int i = 0; i < 3000 && stateMachine.GetCurrentGameStateName() != GameStateName.TravelEvent; i++) EngineHost.RunFrames(1);
        }

        // Job: a hungry convoy on the road meets the starving warning; its option ends the event.
        [Fact]
        public void AStarvingConvoyIsWarnedOnTheRoad()
        {
            NewGame();
            convoy.Food.Value = 0;
            convoy.GetData().hunger = 10; // days without food
            // A fixed Unity random seed keeps the road's rolls repeatable.
            Random.InitState(0);
            TravelTheFirstRoad();

            Assert.Equal(Loc("EVENT_STARVING_INTRO"), Text);
            view.SelectOption(0);
            // The starving option's last command is EndEvent, and no game over is reported.
            Assert.Equal(GameStateCommand.EndEvent, commands[commands.Count - 1]);
            Assert.Null(ended);
        }

        // Job: a convoy with no food and no followers left starves on the road: the game ends.
        [Fact]
        public void AConvoyWithNoFoodAndNoFollowersStarvesAndTheGameEnds()
        {
            NewGame();
            convoy.Food.Value = 0;
            // Each follower takes 10 wounds; the list is copied first so that changes to the
            // convoy's followers during the loop cannot disturb the walk.
            foreach (Follower follower in convoy.GetFollowers().ToArray())
                convoy.AddWound(follower, 10);
            TravelTheFirstRoad();

            Assert.Equal(Loc("EVENT_STARVED_INTRO"), Text);
            view.SelectOption(0);
            EngineHost.RunFrames(300);
            Assert.Equal(GameOverReason.Starved, ended);
            Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        }

        // Rule (FORTIFIED_CAMP's fight): a fortification's conflict rewards, for each faction the map gives its forts:
        // a follower reward holds followers of that faction, whatever rarity it rolls.
        [Fact]
        public void AFortificationsFollowerRewardHoldsFollowersOfItsFaction()
        {
            NewGame();
            // Both factions with 60 Unity seeds each; the second argument cycles 1 to 6 with the
            // seed, so seed 7 gives 1 + 7 % 6 = 2.
            foreach (Faction faction in new[] { Faction.Beast, Faction.Bandit })
                for (int seed = 0; seed < 60; seed++)
                {
                    Random.InitState(seed);
                    foreach (RewardCard card in Factory<RewardFactory>.Instance.GetConflictRewards(faction, 1 + seed % 6, true, false))
                        if (card.type == RewardCard.Type.Follower)
                            Assert.All(card.followerCards, f => Assert.Equal(faction, ((CardFollower)f.Asset).primaryFaction));
                }
        }

        /// <summary>
        /// The view's private option buttons, one array kept across events, so a held reference
        /// sees later events' changes.
        /// </summary>
        UnityEngine.UI.Button[] OptionButtons() =>
            (UnityEngine.UI.Button[])typeof(GameEventView).GetField("optionButtons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view);

        // start -> text with a flag option (hidden while locked), a food option (shown locked) and a plain option
        static GameEvent ConditionalEvent(string flag, int food)
        {
            var gameEvent = ScriptableObject.CreateInstance<GameEvent>();
            var start = new StartNodeData();
            // Only the options matter here: the text node carries empty replacement, change, loss
            // and reward arrays.
            var text = new TextNodeData { TextReplacements = new TextNodeReplaceSetting[0], DefinedChanges = new ConvoyStatChange[0], GenericLosses = new GameEventLossGeneric[0],
                DefinedLosses = new GameEventLoss[0], GenericRewards = new GameEventRewardGeneric[0], DefinedRewardCards = new GameEventReward[0] };
            text.Options.Add(new TextNodeOptionData { useSpecialCondition = true, hideWhenLocked = true,
                conditionSpecial = new GameEventConditionSpecial { checkFlag = true, eventFlagName = flag } });
            text.Options.Add(new TextNodeOptionData { useConvoyCondition = true,
                conditionConvoy = new GameEventConditionConvoy { useMinConvoyStat = true, minConvoyStat = new ConvoyStatChange(ConvoyStat.Food, food) } });
            text.Options.Add(new TextNodeOptionData());
            // The start node links to the text node by its Id, the way event nodes refer to one
            // another.
            start.OutGoingNodes.Add(text.Id);
            gameEvent.startNodes.Add(start);
            gameEvent.textNodes.Add(text);
            return gameEvent;
        }

        [Fact]
        public void OptionConditionsHideOrLockOptionsTheConvoyDoesNotMeet()
        {
            NewGame();
            // The food needed is one more than the convoy holds, so option 1 must be locked; no
            // flag is set, so option 0 is hidden.
            Start(ConditionalEvent("VOW_TAKEN", convoy.Food.Value + 1));
            var buttons = OptionButtons();
            Assert.False(buttons[0].gameObject.activeSelf);
            Assert.True(buttons[1].gameObject.activeSelf);
            Assert.False(buttons[1].interactable);
            Assert.True(buttons[2].gameObject.activeSelf && buttons[2].interactable);
            // A fourth button exists, but the event has only three options, so it stays hidden.
            Assert.False(buttons[3].gameObject.activeSelf);

            view.SelectOption(2); // the plain option ends the event
            EngineHost.RunFrames(30);
            // With food raised by one and the need equal to it, the same button becomes
            // interactable, so the minimum check includes equality.
            convoy.Food.Value++;
            Start(ConditionalEvent("VOW_TAKEN", convoy.Food.Value));
            Assert.True(buttons[1].interactable);
        }

        [Fact]
        public void FlagSetByOneEventUnlocksTheOptionOfALaterEvent()
        {
            NewGame();
            var vow = ScriptableObject.CreateInstance<GameEvent>();
            var start = new StartNodeData();
            // An event whose only node after start sets VOW_TAKEN; with no text to show, it ends
            // at once with a single EndEvent.
            var flag = new SetFlagNodeData { changeData = SetFlagNodeData.Type.SetFlag, flagName = "VOW_TAKEN" };
            start.OutGoingNodes.Add(flag.Id);
            vow.startNodes.Add(start);
            vow.setFlagNodes.Add(flag);
            Start(vow);
            Assert.Equal(new[] { GameStateCommand.EndEvent }, commands);

            // A later event shows its flag option unlocked, because the flag set earlier is still
            // held by the convoy.
            Start(ConditionalEvent("VOW_TAKEN", 0));
            Assert.True(OptionButtons()[0].gameObject.activeSelf);
            Assert.True(OptionButtons()[0].interactable);
        }

        [Fact]
        public void TriggerEventNodeCarriesOnInTheNamedEvent()
        {
            NewGame();
            var gameEvent = ScriptableObject.CreateInstance<GameEvent>();
            var start = new StartNodeData();
            // The trigger node names a shipped event by uid; play continues into it, so the cart's
            // intro shows and its option gives the 3 food.
            var trigger = new TriggerEventNodeData { eventName = "ABANDONED_CART" };
            start.OutGoingNodes.Add(trigger.Id);
            gameEvent.startNodes.Add(start);
            gameEvent.triggerEventNodes.Add(trigger);
            int food = convoy.Food.Value;

            Start(gameEvent);
            Assert.Equal(Loc("EVENT_ABANDONEDCART_INTRO"), Text);
            view.SelectOption(0);
            view.AcceptOutcome();
            Assert.Equal(food + 3, convoy.Food.Value);
        }

        // start -> random (all weight on the second branch) -> set flag -> game end
        [Fact]
        public void RandomNodePicksByWeightFlagIsSetAndGameEndNodeEndsTheGame()
        {
            NewGame();
            var gameEvent = ScriptableObject.CreateInstance<GameEvent>();
            var start = new StartNodeData();
            // Weights 0 and 1 put the whole chance on the second branch, so the dead end with
            // reason UNKNOWN is not picked and the flag branch runs.
            var random = new RandomNodeData { resultWeights = new List<float> { 0f, 1f } };
            var deadEnd = new GameEndNodeData { gameOverReason = GameOverReason.UNKNOWN };
            var flag = new SetFlagNodeData { changeData = SetFlagNodeData.Type.SetFlag, flagName = "VOW_TAKEN" };
            var end = new GameEndNodeData { gameOverReason = GameOverReason.FinalIsolated };
            start.OutGoingNodes.Add(random.Id);
            random.OutGoingNodes.AddRange(new[] { deadEnd.Id, flag.Id });
            flag.OutGoingNodes.Add(end.Id);
            gameEvent.startNodes.Add(start);
            gameEvent.randomNodes.Add(random);
            gameEvent.setFlagNodes.Add(flag);
            // Both game-end nodes are registered; only the one after the flag is reached.
            gameEvent.gameEndNodes.AddRange(new[] { deadEnd, end });

            Start(gameEvent);

            // The flag is set before the game ends with FinalIsolated, which shows the chosen
            // branch ran through in order.
            Assert.True(convoy.HasEventFlag("VOW_TAKEN"));
            Assert.Equal(GameOverReason.FinalIsolated, ended);
        }
    }
}
