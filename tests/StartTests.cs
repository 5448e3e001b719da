/*
 * Checks that GameHost.Start logs each loading step, down to adding the title screen, and that the
 * gametitle key then resolves to the expected title when looked up through GameHost.Run.
 */
using bounty1;
using Xunit;

namespace bounty1.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadsEveryStepAndOpensTheTitleScreen()
        {
            GameHost.Start();
            var log = GameHost.Log();
            Assert.Contains("Starting game.", log);
            Assert.Contains("ScreenManager: setting up events.", log);
            Assert.Contains("DrawManager: loaded", log);
            Assert.Contains("Loadscreen done.", log);
            Assert.Contains("AddScreen: bounty1.TitleScreen", log);
            Assert.Equal("Bounty Hunter", GameHost.Run(() => Localization.Get("gametitle")));
        }
    }
}
