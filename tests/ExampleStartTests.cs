using Xunit;

namespace NowhereProphet.Tests
{
    public class ExampleStartTests : EngineTestBase
    {
        [Fact]
        public void SceneWhoseStartClassIsOutOfTheBuildSaysSoAndFails()
        {
            var output = new System.IO.StringWriter();
            var old = System.Console.Error;
            System.Console.SetError(output);
            try { Assert.Equal(2, Program.Main(new[] { "1" })); }
            finally { System.Console.SetError(old); }
            Assert.Contains("MenuController is not built yet", output.ToString());
        }
    }
}
