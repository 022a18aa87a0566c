using NowhereProphet.Menu;
using NowhereProphet.StateMachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace NowhereProphet.Tests
{
    // The program as the host starts it: the scene list of example/Program.cs and the player loop.
    public class StartTests : EngineTestBase
    {
        static GameStateMachine StartNewGame()
        {
            Program.RegisterScenes();
            DataTransfer.Set("loadGame", false);
            SceneManager.LoadScene(2);
            EngineHost.RunFrames(120);
            return Object.FindObjectOfType<GameStateMachine>();
        }

        [Fact]
        public void TheIntroPlaysAndTheMenuSceneShowsTheMainMenu()
        {
            Program.RegisterScenes();
            SceneManager.LoadScene(0);
            EngineHost.RunFrames(300);

            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.IsType<MainMenuScreen>(ScreenManager.Instance.GetCurrentScreen());
        }

        [Fact]
        public void TheGameSceneStartsANewGameWithTheDefaultLoadoutInTheTravelState()
        {
            GameStateMachine stateMachine = StartNewGame();

            Assert.Equal(GameStateName.Travel, stateMachine.GetCurrentGameStateName());
            Assert.Equal("CLASS_WANDERER", ConvoyHolder.Instance.GetClassLoadoutID());
            Assert.NotNull(Object.FindObjectOfType<NowhereProphet.Travel.TravelController>());
        }
    }
}
