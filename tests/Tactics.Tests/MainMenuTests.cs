/*
 * Checks the main menu through the shared game fixture: that going back to it shows its four
 * buttons, and that a direction key under keyboard controls puts the button cursor on the top
 * shown button. Both tests first return to the main menu, since other tests share the one running
 * game.
 */
using System.Linq;
using Tactics;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// Tests in the "game" collection share one GameFixture and do not run in parallel with each
    /// other.
    /// </summary>
    [Collection("game")]
    public class MainMenuTests
    {
        readonly GameFixture game;
        public MainMenuTests(GameFixture game) { this.game = game; }

        [Fact]
        public void TheGameStartsIntoTheMainMenuWithItsButtons()
        {
            // Other tests may have left a game going: quit to the main menu as the escape menu does.
            Assert.True(game.MainMenu());
            Assert.Equal(InputManager.gameMode.mainMenu, InputManager.I.currentMode);
            var names = GameFixture.Field<Tactics.UI.Window>(InputManager.I, "mainMenu").uiParts.Select(p => p.name).ToList();
            foreach (var n in new[] { "mainMenu_continue", "mainMenu_newGame", "mainMenu_options", "mainMenu_quit" })
                Assert.Contains(n, names);
            Assert.True(InputManager.I.getMainMenuVisible());
        }

        [Fact]
        public void ADirectionKeyOnTheMainMenuPutsTheKeyboardCursorOnItsButtons()
        {
            Assert.True(game.MainMenu());
            // Waits until delay_preventInteraction has counted down to zero or below, or 600
            // frames pass.
            Assert.True(game.Until(() => InputManager.I.delay_preventInteraction <= 0));
            var mainMenu = GameFixture.Field<Tactics.UI.Window>(InputManager.I, "mainMenu");
            // The top button is Continue while it is visible, otherwise New Game.
            string expected = mainMenu.uiPartsDict["mainMenu_continue"].visible ? "mainMenu_continue" : "mainMenu_newGame";
            // These globals are restored in finally so later tests see them unchanged.
            bool cursorBefore = Globals.enableButtonCursor, keyboardBefore = Globals.prioritizeKeyboardControls;
            try
            {
                // the options' keyboard control on, the cursor not yet on any button; Up, as the
                // same press then moves the cursor on, and nothing lies above the top button
                Globals.enableButtonCursor = true;
                Globals.prioritizeKeyboardControls = true;
                InputManager.I.buttonCursorMode = false;
                InputManager.I.buttonCursor_button = null;
                InputManager.I.buttonCursor_disableUntilNextUseRelease = false;
                // Press holds Up for one frame and releases it for the next.
                game.Press(Microsoft.Xna.Framework.Input.Keys.Up);
                Assert.True(InputManager.I.buttonCursorMode);
                Assert.NotNull(InputManager.I.buttonCursor_button);
                Assert.Equal(expected, InputManager.I.buttonCursor_button.name);
            }
            finally
            {
                InputManager.I.buttonCursorMode = false;
                InputManager.I.buttonCursor_button = null;
                Globals.enableButtonCursor = cursorBefore;
                Globals.prioritizeKeyboardControls = keyboardBefore;
                // One frame so the game runs once with the restored settings before the next test.
                game.Frames(1);
            }
        }
    }
}
