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
            // Other tests may have left a game going: quit to the main menu as the escape menu does.
            game.Until(() => !InputManager.I.loading && Game1.currentGameMode != Game1.GameMode.Loading);
            if (InputManager.I.currentMode != InputManager.gameMode.mainMenu)
                InputManager.I.handleUIPartInput("quitToMainMenu_lm", "quitToMainMenu", -1, "");
            Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.mainMenu && !InputManager.I.loading));
            Assert.Equal(InputManager.gameMode.mainMenu, InputManager.I.currentMode);
            var names = GameFixture.Field<Tactics.UI.Window>(InputManager.I, "mainMenu").uiParts.Select(p => p.name).ToList();
            foreach (var n in new[] { "mainMenu_continue", "mainMenu_newGame", "mainMenu_options", "mainMenu_quit" })
                Assert.Contains(n, names);
            Assert.True(InputManager.I.getMainMenuVisible());
        }
    }
}
