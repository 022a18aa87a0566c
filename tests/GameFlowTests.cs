using System.Collections.Generic;
using Nortevik.Stats;
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents;
using NowhereProphet.GameEvents.Views;
using NowhereProphet.Progress;
using NowhereProphet.Save;
using NowhereProphet.StateMachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace NowhereProphet.Tests
{
    // The game scene's flow through GameController, as the host starts it.
    public class GameFlowTests : EngineTestBase
    {
        static GameStateMachine StartGame(bool load)
        {
            Program.RegisterScenes();
            PlayerPrefs.SetInt("helpDisabled", 1); // help turned off in the options: no tutorial popup pauses the game
            DataTransfer.Set("loadGame", load);
            SceneManager.LoadScene(2);
            EngineHost.RunFrames(120);
            return Object.FindObjectOfType<GameStateMachine>();
        }

        [Fact]
        public void TheGameSceneStartsANewGameWithTheDefaultLoadoutInTheTravelState()
        {
            GameStateMachine stateMachine = StartGame(false);

            Assert.Equal(GameStateName.Travel, stateMachine.GetCurrentGameStateName());
            Assert.Equal("CLASS_WANDERER", ConvoyHolder.Instance.GetClassLoadoutID());
            Assert.NotNull(Object.FindObjectOfType<NowhereProphet.Travel.TravelController>().GetData().CurrentRoute);
        }

        [Fact]
        public void TheGameAutosavesAndAStartedGameContinuesFromItsSave()
        {
            StartGame(false);
            string prophet = ConvoyHolder.Instance.prophet.name;
            SceneManager.LoadScene(1);
            EngineHost.RunFrames(5);
            Assert.True(SaveFileWriter.SaveFileExists("convoyData"));
            Assert.True(SaveFileWriter.SaveFileExists("travelData"));

            GameStateMachine stateMachine = StartGame(true);

            Assert.Equal(GameStateName.Travel, stateMachine.GetCurrentGameStateName());
            Assert.Equal(prophet, ConvoyHolder.Instance.prophet.name);
        }

        [Fact]
        public void TheStateMachineTakesOnlyTheTransitionsOfItsTable()
        {
            GameStateMachine stateMachine = StartGame(false);

            stateMachine.ChangeState(GameStateCommand.EndConflict);
            EngineHost.RunFrames(5);
            Assert.Equal(GameStateName.Travel, stateMachine.GetCurrentGameStateName());

            stateMachine.ChangeState(GameStateCommand.StartEvent);
            EngineHost.RunFrames(30);
            Assert.Equal(GameStateName.TravelEvent, stateMachine.GetCurrentGameStateName());
        }

        [Fact]
        public void AnAcceptedSurrenderOfferEndsTheConflictAsASurrender()
        {
            GameStateMachine stateMachine = StartGame(false);
            GameEvent firstCombat = GameEventFactory.Instance.GetEventByUID("SCRIPTED_FIRSTCOMBAT");
            stateMachine.ChangeState(GameStateCommand.StartEvent, new GameStateParamsGameEvent(firstCombat, new RouteTriggerData()));
            EngineHost.RunFrames(30);
            GameEventView view = Object.FindObjectOfType<GameEventView>();
            view.SelectOption(0); // the first combat's text leads into its conflict
            EngineHost.RunFrames(120);
            Assert.Equal(GameStateName.Conflict, stateMachine.GetCurrentGameStateName());

            ConflictController conflict = Object.FindObjectOfType<ConflictController>();
            conflict.EnemyOfferSurrender(); // what the AI does when Config's surrender chance says so
            EngineHost.RunFrames(60);
            Assert.Equal(GameStateName.ConflictEvent, stateMachine.GetCurrentGameStateName());
            view.SelectOption(0); // accept
            EngineHost.RunFrames(60);

            Assert.Equal(GameStateName.Conflict, stateMachine.GetCurrentGameStateName());
            Assert.Equal(ConflictOutcome.WinSurrender, conflict.GetData().CurrentOutcome);
        }

        [Fact]
        public void TheProphetsDeathEndsTheGameWithItsScoreAndLoadsTheEndScene()
        {
            StartGame(false);
            int ended = GameStats.GetInt(GameStatsScope.Total, "GamesEnded");

            Operator prophet = ConvoyHolder.Instance.prophet;
            prophet.TakeDamage(prophet.GetHitpoints(), true);
            EngineHost.RunFrames(120);

            Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
            Assert.IsType<GameScore>(DataTransfer.GetObject("gameScoreDetails"));
            Assert.Equal(ended + 1, GameStats.GetInt(GameStatsScope.Total, "GamesEnded"));
            Assert.False(SaveFileWriter.SaveFileExists("convoyData"));
        }

        [Fact]
        public void ServicesStartOnceAndFallBackToTheNullService()
        {
            Assert.True(GameServiceHelper.InitServices());
            GameServiceManager manager = SbManagerProvider.Get<GameServiceManager>();

            Assert.True(GameServiceHelper.InitServices());
            Assert.Same(manager, SbManagerProvider.Get<GameServiceManager>());
            Assert.Equal(GameServiceManager.GameService.None, manager.CurrentGameService);
            Assert.IsType<GameServiceProxyNull>(manager.Service);
            Assert.False(manager.Service.HasLeaderboard());
        }
    }
}
