/*
 * A single xUnit test starts a GameHost at the splash screen, sends it "Start" followed by a wait,
 * and checks that the game lands on the main menu showing trial-mode unlock text.
 */
using FiringRange2.Sections;
using Quasar.GameUtils.Game;
using Xunit;

namespace FiringRange2.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartReachesTheMainMenuWithUnlockInTheTrial()
        {
            using (GameHost host = new GameHost())
            {
                Assert.Contains("== FiringRangeSplashSection", host.Screen);
                // The command text holds two newline-separated lines, and the returned screen text
                // is what the assertions below check.
                string screen = host.Send("Start\nwait 30");
                Assert.IsType<MainMenuSection>(BaseGame.Instance.CurrentGameSection);
                Assert.Contains("UNLOCK FULL GAME", screen);
                Assert.Contains("Rank Points", screen);
            }
        }
    }
}
