using NowhereProphet.Menu;
using UnityEngine.SceneManagement;
using Xunit;

namespace NowhereProphet.Tests
{
    // The program as the host starts it: the scene list of example/Program.cs and the player loop.
    public class StartTests : EngineTestBase
    {
        [Fact]
        public void TheIntroPlaysAndTheMenuSceneShowsTheMainMenu()
        {
            // Scenes are registered before loading; 300 frames let the intro in scene 0 finish and
            // the menu scene show the main menu.
            Program.RegisterScenes();
            SceneManager.LoadScene(0);
            UnityEngine.EngineHost.RunFrames(300);

            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.IsType<MainMenuScreen>(ScreenManager.Instance.GetCurrentScreen());
        }
    }
}
