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
            Assert.Equal("TitleScreen", GameHost.TopScreen);
            var log = GameHost.Log();
            Assert.Contains("Starting game.", log);
            Assert.Contains("ScreenManager: setting up events.", log);
            Assert.Contains("DrawManager: loaded", log);
            Assert.Contains("Loadscreen done.", log);
            Assert.Equal("Bounty Hunter", GameHost.Run(() => Localization.Get("gametitle")));
            Assert.Equal(1024u, GameHost.Run(() => Globals.screenManager.App.Size.X));
        }
    }
}
