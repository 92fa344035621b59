/*
 * Runs xUnit tests on a shared game fixture in the "game" collection, driving the live
 * InputManager, UIManager and ControlsManager singletons directly. One test opens the save list,
 * clicks an empty slot's name field, types a generated name with simulated key presses and saves
 * under it. Another checks the up command on an emptied number field. A third writes the settings
 * text to a temporary file and reads debugMode back, and the last returns to the main menu and
 * checks that the save window is in front. Each test undoes the globals, files or menus it
 * changes, often in a finally block, because the game state carries over between tests.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Tactics;
using Tactics.UI;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// Text fields take a click and typed text (the save list's name field); config.ini with the
    /// game's own comment lines keeps debugMode; the save list comes in front of the main menu.
    /// </summary>
    [Collection("game")]
    public class TextFieldSettingsTests
    {
        /// <summary>
        /// One fixture serves the whole collection, so whatever a test leaves behind is what the
        /// next test starts from.
        /// </summary>
        readonly GameFixture game;
        public TextFieldSettingsTests(GameFixture game) { this.game = game; }

        void Press(params Keys[] keys) => game.Press(keys);

        /// <summary>
        /// True once neither save-list refresh timer remains, meaning the list has rebuilt its
        /// slots; false if the limit of 1200 passed to Until runs out first.
        /// </summary>
        bool SaveListFilled() => game.Until(() => !UIManager.I.doesTimerExist("finishSaveRefresh") && !UIManager.I.doesTimerExist("addNewSaveSlot"), 1200);

        [Fact]
        public void ASaveNameTypedIntoTheSaveListsFieldNamesTheSave()
        {
            game.NewGame();
            InputManager im = InputManager.I;
            Window saveMenu = GameFixture.Field<Window>(im, "saveMenuWindow");
            UIGrid grid = GameFixture.Field<UIGrid>(im, "saveSelectGrid");
            // The game is put in menu mode before the save menu is opened through the same handler
            // call a button press makes.
            im.changeMode(InputManager.gameMode.menu);
            im.handleUIPartInput("openSaveMenu_lm", "openSaveMenu", -1, "openSaveMenu");
            Assert.True(SaveListFilled());
            // The two frames let the window draw, so the lastScreenPos values read below are set.
            game.Frames(2);

            // a click on the empty slot's name field, through the save window as the mouse reaches it
            UIGroup slot = grid.uiParts.OfType<UIGroup>().First(g => !g.uiPartsDict["loadButton"].visible);
            // The slot's name field is stored under the group's own name.
            UIPart field = slot.uiPartsDict[slot.name];
            // Aims 4 units in from the field's right edge and 6 down from its top, then scales to
            // screen pixels; with lastScreenPos.X 100, size.X 200 and screenScale 2 this gives X =
            // (100 + 200 - 4) * 2 = 592.
            Mouse.SetPosition((int)((field.lastScreenPos.X + field.size.X - 4) * Globals.screenScale), (int)((field.lastScreenPos.Y + 6) * Globals.screenScale));
            // One frame passes so the game reads the new mouse position before the click.
            game.Frames(1);
            // Fakes a released left click; the finally clears it so a stuck click cannot reach
            // later input.
            ControlsManager.I.commandReleased["lm"] = true;
            try { Assert.True(saveMenu.handleInput(Microsoft.Xna.Framework.Vector2.Zero)); }
            finally { ControlsManager.I.commandReleased["lm"] = false; }
            Assert.True(ControlsManager.I.textInputMode);

            // The name is "inn" plus five hex characters, so it holds only lowercase a–f and
            // digits, which the key mapping below can type.
            string name = "inn" + System.Guid.NewGuid().ToString("N").Substring(0, 5);
            // One backspace per character of the slot's current name clears the prefilled text.
            Press(Enumerable.Repeat(Keys.Back, slot.name.Length).ToArray());
            // Digits map to Keys.D0 plus their value and letters to Keys.A plus their offset: '7'
            // gives Keys.D7 and 'c' gives Keys.A + 2, which is Keys.C.
            Press(name.Select(c => char.IsDigit(c) ? Keys.D0 + (c - '0') : Keys.A + (c - 'a')).ToArray());
            Press(Keys.Enter);
            // Enter ends the typing and the save list refreshes, so the test waits for it again.
            Assert.True(SaveListFilled());
            try
            {
                // The empty slot is looked up again after the refresh rather than reusing the
                // earlier group.
                UIGroup renamed = grid.uiParts.OfType<UIGroup>().First(g => !g.uiPartsDict["loadButton"].visible);
                Assert.Equal(name, renamed.name);
                // The save button's own value is passed as the handler's last argument, as a click
                // on it would pass.
                im.handleUIPartInput("saveButton_lm", "saveButton", -1, ((Button)renamed.uiPartsDict["saveButton"]).value);
                Assert.True(DataManager.checkIfSaveExists(name));
            }
            finally
            {
                // The save folder is deleted so later runs do not start with a save of this name.
                if (Directory.Exists(Data.filepath_SaveData + name)) Directory.Delete(Data.filepath_SaveData + name, true);
                im.handleUIPartInput("closeSaveMenu_lm", "closeSaveMenu", -1, "closeSaveMenu");
                im.handleUIPartInput("resumeGame_lm", "resumeGame", -1, "resumeGame");
                game.Frames(2);
            }
        }

        [Fact]
        public void UpOnANumberFieldWhoseDigitsWereAllDeletedCountsFromZero()
        {
            // the options' master volume field, typed in with the button cursor on
            UIPart volume = GameFixture.Field<UIGroup>(InputManager.I, "options_settings").uiPartsDict["masterVolume"];
            string before = volume.text;
            bool cursorBefore = Globals.enableButtonCursor;
            try
            {
                Globals.enableButtonCursor = true;
                // Both the button cursor and text input mode are switched on, because the field is
                // driven through its mouseless focus handler.
                ControlsManager.I.textInputMode = true;
                volume.text = "";
                ControlsManager.I.commandPressed["up"] = true;
                Assert.True(volume.handleInput_MouselessFocus());
                // With every digit gone the field counts up from zero, so one up press gives "1".
                Assert.Equal("1", volume.text);
            }
            finally
            {
                ControlsManager.I.commandPressed["up"] = false;
                ControlsManager.I.textInputMode = false;
                Globals.enableButtonCursor = cursorBefore;
                volume.text = before;
            }
        }

        [Fact]
        public void DebugModeWrittenUnderTheGamesOwnCommentLinesIsReadBack()
        {
            bool before = Globals.debugMode;
            // A GUID in the file name keeps each run's temporary file separate.
            string path = Path.Combine(Path.GetTempPath(), "config" + System.Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                Globals.debugMode = true;
                string text = Game1.currentGameState.ToGameSettingsString();
                // The settings text must contain a line starting with "--", the game's own comment
                // lines, for the read-back below to be tested past them.
                Assert.Contains("\n--", text);
                File.WriteAllText(path, text);
                // debugMode is cleared before loading, so a true value afterwards can only come
                // from the file.
                Globals.debugMode = false;
                Assert.True(DataManager.loadTextFile(path));
                Assert.True(Globals.debugMode);
            }
            finally
            {
                Globals.debugMode = before;
                File.Delete(path);
            }
        }

        [Fact]
        public void TheMainMenusContinueShowsTheSaveListInFrontOfTheMenu()
        {
            game.NewGame();
            InputManager.I.handleUIPartInput("quitToMainMenu_lm", "quitToMainMenu", -1, "");
            game.Frames(1);
            // Waits up to 600 for main menu mode with loading finished, since quitting to the menu
            // loads over several frames.
            Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.mainMenu && !InputManager.I.loading, 600));
            // The main menu's continue button goes through the same openSaveMenu handler, naming
            // the part mainMenu_continue.
            InputManager.I.handleUIPartInput("openSaveMenu_lm", "mainMenu_continue", -1, "");
            Assert.True(SaveListFilled());
            Window saveMenu = GameFixture.Field<Window>(InputManager.I, "saveMenuWindow");
            // The last visible entry of UIManager.windows is taken as the window in front.
            Assert.Same(saveMenu, UIManager.I.windows.Last(w => w.visible));
            // The save menu is closed again so later tests do not begin with it open.
            InputManager.I.handleUIPartInput("closeSaveMenu_lm", "closeSaveMenu", -1, "closeSaveMenu");
        }
    }
}
