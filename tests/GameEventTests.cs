using System.Collections.Generic;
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
        readonly List<GameStateCommand> commands = new List<GameStateCommand>();
        GameOverReason? ended;

        GameStateMachine stateMachine;

        // A new game in the game scene, as the host loads it.
        void NewGame()
        {
            Program.RegisterScenes();
            PlayerPrefs.SetInt("helpDisabled", 1); // no tutorial popup pauses the game
            DataTransfer.Set("loadGame", false);
            SceneManager.LoadScene(2);
            EngineHost.RunFrames(120);
            stateMachine = Object.FindObjectOfType<GameStateMachine>();
            events = Object.FindObjectOfType<GameEventController>();
            convoy = ConvoyHolder.Instance;
            events.onSentStateCommand += (c, p) => commands.Add(c);
            events.onEndGame += r => ended = r;
            view = (GameEventView)events.GetScreen();
        }

        // As the travel's road triggers an event: the state machine enters the event state.
        void Start(GameEvent gameEvent)
        {
            stateMachine.ChangeState(GameStateCommand.StartEvent, new GameStateParamsGameEvent(gameEvent, new RouteTriggerData()));
            EngineHost.RunFrames(30);
        }

        static GameEvent Shipped(string id) => GameEventFactory.Instance.GetEventByUID(id);

        [Fact]
        public void EventShowsItsFirstTextAndTheChosenOptionAppliesTheOutcomeThenEnds()
        {
            NewGame();
            int food = convoy.Food.Value;
            Start(Shipped("ABANDONED_CART"));
            Assert.Equal("intro", view.CurrentNode.Id);

            view.SelectOption(0);
            Assert.Equal("take", view.CurrentNode.Id);
            Assert.Equal(food, convoy.Food.Value);
            view.AcceptOutcome();
            Assert.Equal(food + 3, convoy.Food.Value);
            view.AcceptOutcome();
            Assert.Equal(food + 3, convoy.Food.Value);

            view.SelectOption(0);
            Assert.Equal(new[] { GameStateCommand.EndEvent }, commands);
        }

        [Fact]
        public void SecondOptionWithoutATargetEndsTheEventWithoutOutcome()
        {
            NewGame();
            int food = convoy.Food.Value;
            Start(Shipped("ABANDONED_CART"));
            view.SelectOption(1);
            Assert.Equal(new[] { GameStateCommand.EndEvent }, commands);
            Assert.Equal(food, convoy.Food.Value);
        }

        [Fact]
        public void TextNamesTheConvoysFollowerPickedByTheEvent()
        {
            NewGame();
            Start(Shipped("RIVER_CROSSING"));
            view.SelectOption(0);
            Follower picked = view.TempFollowers[0];
            Assert.NotNull(picked);
            Assert.Contains(picked.name, view.CurrentText);
        }

        [Fact]
        public void SkillCheckPassesOrFailsByItsChance()
        {
            NewGame();
            var seen = new HashSet<string>();
            for (int run = 0; run < 12 && seen.Count < 2; run++)
            {
                int food = convoy.Food.Value, hope = convoy.Hope.Value;
                Start(Shipped("RIVER_CROSSING"));
                view.SelectOption(0);
                string outcome = view.CurrentNode.Id;
                seen.Add(outcome);
                view.AcceptOutcome();
                if (outcome == "success")
                    Assert.Equal(hope + 2, convoy.Hope.Value);
                else
                {
                    Assert.Equal("failure", outcome);
                    Assert.Equal(food - 2, convoy.Food.Value);
                    Assert.True(view.TempFollowers[0].wounds > 0);
                }
                view.SelectOption(0);
            }
            Assert.Equal(2, seen.Count);
        }

        [Fact]
        public void ConflictNodeStartsAConflictAndAWinCarriesTheEventOn()
        {
            NewGame();
            Start(Shipped("BEAST_AMBUSH"));
            view.SelectOption(0);
            Assert.Equal(new[] { GameStateCommand.StartConflict }, commands);

            events.HandleStateParams(new GameStateParamsGameEvent(ConflictOutcome.WinKill));
            events.Activate();
            Assert.Equal("won", view.CurrentNode.Id);
            view.SelectOption(0);
            Assert.Equal(GameStateCommand.EndEvent, commands[commands.Count - 1]);
        }

        UnityEngine.UI.Button[] OptionButtons() =>
            (UnityEngine.UI.Button[])typeof(GameEventView).GetField("optionButtons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view);

        // start -> text with a flag option (hidden while locked), a food option (shown locked) and a plain option
        static GameEvent ConditionalEvent(string flag, int food)
        {
            var gameEvent = ScriptableObject.CreateInstance<GameEvent>();
            var start = new StartNodeData();
            var text = new TextNodeData { TextReplacements = new TextNodeReplaceSetting[0], DefinedChanges = new ConvoyStatChange[0], GenericLosses = new GameEventLossGeneric[0],
                DefinedLosses = new GameEventLoss[0], GenericRewards = new GameEventRewardGeneric[0], DefinedRewardCards = new GameEventReward[0] };
            text.Options.Add(new TextNodeOptionData { useSpecialCondition = true, hideWhenLocked = true,
                conditionSpecial = new GameEventConditionSpecial { checkFlag = true, eventFlagName = flag } });
            text.Options.Add(new TextNodeOptionData { useConvoyCondition = true,
                conditionConvoy = new GameEventConditionConvoy { useMinConvoyStat = true, minConvoyStat = new ConvoyStatChange(ConvoyStat.Food, food) } });
            text.Options.Add(new TextNodeOptionData());
            start.OutGoingNodes.Add(text.Id);
            gameEvent.startNodes.Add(start);
            gameEvent.textNodes.Add(text);
            return gameEvent;
        }

        [Fact]
        public void OptionConditionsHideOrLockOptionsTheConvoyDoesNotMeet()
        {
            NewGame();
            Start(ConditionalEvent("VOW_TAKEN", convoy.Food.Value + 1));
            var buttons = OptionButtons();
            Assert.False(buttons[0].gameObject.activeSelf);
            Assert.True(buttons[1].gameObject.activeSelf);
            Assert.False(buttons[1].interactable);
            Assert.True(buttons[2].gameObject.activeSelf && buttons[2].interactable);
            Assert.False(buttons[3].gameObject.activeSelf);

            view.SelectOption(2); // the plain option ends the event
            EngineHost.RunFrames(30);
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
            var flag = new SetFlagNodeData { changeData = SetFlagNodeData.Type.SetFlag, flagName = "VOW_TAKEN" };
            start.OutGoingNodes.Add(flag.Id);
            vow.startNodes.Add(start);
            vow.setFlagNodes.Add(flag);
            Start(vow);
            Assert.Equal(new[] { GameStateCommand.EndEvent }, commands);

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
            var trigger = new TriggerEventNodeData { eventName = "ABANDONED_CART" };
            start.OutGoingNodes.Add(trigger.Id);
            gameEvent.startNodes.Add(start);
            gameEvent.triggerEventNodes.Add(trigger);
            int food = convoy.Food.Value;

            Start(gameEvent);
            Assert.Equal("intro", view.CurrentNode.Id);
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
            gameEvent.gameEndNodes.AddRange(new[] { deadEnd, end });

            Start(gameEvent);

            Assert.True(convoy.HasEventFlag("VOW_TAKEN"));
            Assert.Equal(GameOverReason.FinalIsolated, ended);
        }
    }
}
