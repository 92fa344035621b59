using System.Linq;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    [Collection("game")]
    public class MainMenuTests
    {
        readonly GameFixture game;
        public MainMenuTests(GameFixture game) { this.game = game; }

        [Fact]
        public void TheGameStartsIntoTheMainMenuWithItsButtons()
        {
            Assert.Equal(InputManager.gameMode.mainMenu, InputManager.I.currentMode);
            var names = GameFixture.Field<Tactics.UI.Window>(InputManager.I, "mainMenu").uiParts.Select(p => p.name).ToList();
            foreach (var n in new[] { "mainMenu_continue", "mainMenu_newGame", "mainMenu_options", "mainMenu_quit" })
                Assert.Contains(n, names);
            Assert.True(InputManager.I.getMainMenuVisible());
        }
    }
}
