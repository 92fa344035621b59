/*
 * Drives the debug console through faked key presses and the mods window through its UI part
 * handlers. Keys are faked by adding them to and removing them from the held-key list the game
 * reads each frame, and then stepping frames. The helpers leave that list empty, so no key stays
 * down into the next step. WithMods points the settings and mod folders at a temporary folder of
 * generated mods, runs a check, and then restores the paths, the mod infos and the woodPlank item
 * type that mod loading overwrites. RestartReadsMods stands for the next start of the game.
 */
using System;
using System.Collections.Generic;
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
    /// The debug console (Shift+~, typed commands run as tasks, history) and the mods window (local
    /// mod folders listed, switched on and off, reordered, and their data read over the game's).
    /// </summary>
    [Collection("game")]
    public class ConsoleModsTests
    {
        readonly GameFixture game;
        public ConsoleModsTests(GameFixture game) { this.game = game; }

        #region keyboard and menu

        /// <summary>The keys the game reads as held (MonoGame's keyboard list, which SDL fills).</summary>
        static List<Keys> Held() => GameFixture.HeldKeys();

        /// <summary>
        /// All the keys go down together for one frame and come up for one more. The game only sees
        /// a press once the key is down and then up.
        /// </summary>
        void Press(params Keys[] keys)
        {
            Held().AddRange(keys);
            game.Frames(1);
            foreach (Keys k in keys) Held().Remove(k);
            game.Frames(1);
        }

        /// <summary>
        /// Maps by offset in the Keys enum: digits count from D0, letters from A, so 'g' gives
        /// Keys.A + 6, which is Keys.G. Capitals map to the same key as lower case.
        /// </summary>
        static Keys KeyOf(char c)
        {
            if (c == ' ') return Keys.Space;
            if (char.IsDigit(c)) return Keys.D0 + (c - '0');
            return Keys.A + (char.ToLower(c) - 'a');
        }

        /// <summary>
        /// Types the text a key a frame, each key let go as the next goes down (a key typed twice
        /// running is let go for a frame between); capitals with Shift held.
        /// </summary>
        void Type(string text)
        {
            // Holds the previous key, so it can be released as the next one goes down.
            Keys last = Keys.None;
            foreach (char c in text)
            {
                Keys k = KeyOf(c);
                Held().Remove(last);
                // A repeated letter needs a frame with the key up between the two, or the game
                // would see one long press instead of two.
                if (k == last) game.Frames(1);
                // Shift is dropped before each character and held again only for capitals. In
                // "timeS", Shift is down only for the S.
                Held().Remove(Keys.LeftShift);
                if (char.IsUpper(c)) Held().Add(Keys.LeftShift);
                Held().Add(k);
                game.Frames(1);
                last = k;
            }
            // Releases the last key and lets a frame read the release.
            Held().Clear();
            game.Frames(1);
        }

        /// <summary>Shift+~ as a player presses it: the tilde is let go while Shift is still held.</summary>
        void OpenConsole()
        {
            // Shift has to stay down while the tilde is released, or the console is not opened.
            Held().AddRange(new[] { Keys.LeftShift, Keys.OemTilde });
            game.Frames(1);
            Held().Remove(Keys.OemTilde);
            game.Frames(1);
            Held().Remove(Keys.LeftShift);
            game.Frames(1);
            Assert.Equal(InputManager.gameMode.console, InputManager.I.currentMode);
        }

        /// <summary>
        /// Reads the private console text through reflection, as GameFixture.Field does.
        /// </summary>
        string ConsoleLine => GameFixture.Field<string>(InputManager.I, "consoleString");

        void ToMainMenu()
        {
            // Keys left held by an earlier test are cleared first, and any loading is waited out
            // for up to 600 frames.
            Held().Clear();
            game.Until(() => !InputManager.I.loading && Game1.currentGameMode != Game1.GameMode.Loading, 600);
            // Escape closes an open console. Any other mode is left by the quit-to-main-menu
            // button.
            if (InputManager.I.currentMode == InputManager.gameMode.console) Press(Keys.Escape);
            if (InputManager.I.currentMode != InputManager.gameMode.mainMenu)
            {
                InputManager.I.handleUIPartInput("quitToMainMenu_lm", "quitToMainMenu", -1, "");
                game.Frames(1);
                Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.mainMenu
                    && !InputManager.I.loading && Game1.currentGameMode != Game1.GameMode.Loading, 600));
            }
            // Input waits out the pause a window sets when it opens (the mods window's 0.7 s).
            game.Until(() => InputManager.I.delay_preventInteraction <= 0, 300);
            // Two more frames let the menu take input before the test starts pressing keys.
            game.Frames(2);
        }

        #endregion

        [Fact]
        public void ACommandTypedInTheConsoleAndEnteredChangesTheGame()
        {
            ToMainMenu();
            OpenConsole();
            // Keeps the money before the command, so the change can be checked afterwards.
            int money = Game1.currentGameState.money;
            Type("gp 50");
            Press(Keys.Enter);

            Assert.Equal(money + 50, Game1.currentGameState.money);
            // The line empties once the command is entered.
            Assert.Equal("", ConsoleLine);
            // Each entered command is appended to consoleCommands.txt in the working directory as
            // "cc=...;".
            Assert.Contains("cc=gp 50;", File.ReadAllText("consoleCommands.txt"));
            Press(Keys.Up); // the history brings the command back
            Assert.Equal("gp 50", ConsoleLine);

            // Escape closes the console, and the game returns to the main menu it was opened from.
            Press(Keys.Escape);
            Assert.Equal(InputManager.gameMode.mainMenu, InputManager.I.currentMode);
        }

        [Fact]
        public void QAndBackspaceEditTheConsoleLineInsteadOfClosingIt()
        {
            ToMainMenu();
            OpenConsole();
            Type("set q 78");
            Assert.Equal(InputManager.gameMode.console, InputManager.I.currentMode);
            // Backspace removes only the last character, leaving "set q 7". Entering that sets the
            // global variable q to 7.
            Press(Keys.Back);
            Assert.Equal(InputManager.gameMode.console, InputManager.I.currentMode);
            Assert.Equal("set q 7", ConsoleLine);
            Press(Keys.Enter);
            Assert.Equal(7f, Game1.currentGameState.getGlobalVar("q"));
            Press(Keys.Escape);
        }

        [Fact]
        public void TabAndHelpKnowTheTaskIDsAndTheConsolesOwnCommands()
        {
            ToMainMenu();
            OpenConsole();
            Type("timeS");
            // Tab completes the typed start to the full task ID.
            Press(Keys.Tab);
            Assert.Equal("timeSpeed", ConsoleLine);
            Press(Keys.Escape);

            Assert.True(InputManager.I.handleConsoleCommand("help timeSpeed"));
            Assert.Contains("how fast time runs", Game1.debug_getString("help"));
            // Help without an argument spreads its list over three answers. These are joined with
            // spaces, so " go " matches only the whole word.
            Assert.True(InputManager.I.handleConsoleCommand("help"));
            string listed = Game1.debug_getString("help") + " " + Game1.debug_getString("help2") + " " + Game1.debug_getString("help3");
            Assert.Contains(" go ", listed);
            Assert.DoesNotContain("setGlobalVar", listed); // task types outside the console's part are not listed
            // A typed start finds even a task that the full list leaves out.
            Assert.True(InputManager.I.handleConsoleCommand("help setGlo"));
            Assert.Contains("setGlobalVar", Game1.debug_getString("help"));
            Assert.False(InputManager.I.handleConsoleCommand("help zzz"));
        }

        [Fact]
        public void ConsoleSwitchesAndAnUnknownZoneAreAnswered()
        {
            // The tooltip switch is global, so the finally block restores it for the other tests.
            bool before = Globals.drawTooltips;
            try
            {
                // With no argument the switch flips, and "true" sets it outright.
                Assert.True(InputManager.I.handleConsoleCommand("toggleTooltips"));
                Assert.Equal(!before, Globals.drawTooltips);
                Assert.True(InputManager.I.handleConsoleCommand("toggleTooltips true"));
                Assert.True(Globals.drawTooltips);
            }
            finally { Globals.drawTooltips = before; }
            string zone = ZoneManager.I.z.ID;
            // go refuses a zone that does not exist and leaves the current zone unchanged.
            Assert.False(InputManager.I.handleConsoleCommand("go noSuchZone"));
            Assert.Equal(zone, ZoneManager.I.z.ID);
        }

        #region mods

        /// <summary>
        /// Points the game's mod folder and settings folder at a fresh temporary folder holding the
        /// given mods (folder name, data file text), runs the check, and puts everything back.
        /// </summary>
        void WithMods(Action<string> check, params (string name, string data)[] mods)
        {
            // A GUID keeps each run's folder apart from the others. The trailing slash is there
            // because paths below are built by joining strings.
            string root = Path.Combine(Path.GetTempPath(), "tactics-mods-" + Guid.NewGuid().ToString("N")) + "/";
            string oldIni = Data.filepath_Ini, oldMods = Data.filepath_ModData;
            // Mod loading replaces this entry, so the game's own entry is kept here to be put back
            // afterwards.
            ItemType plank = Data.itemTypes["woodPlank"];
            // A copy is taken, because the live dictionary is cleared and refilled later.
            Dictionary<string, ModInfo> oldInfos = new Dictionary<string, ModInfo>(DataManager.modInfos);
            Directory.CreateDirectory(root + "Mods/");
            foreach (var m in mods)
            {
                Directory.CreateDirectory(root + "Mods/" + m.name);
                // Each mod is a folder holding one items.txt with the given text.
                File.WriteAllText(root + "Mods/" + m.name + "/items.txt", m.data);
            }
            // With the settings folder moved, mods.ini is written under the temporary folder too.
            Data.filepath_Ini = root;
            Data.filepath_ModData = root + "Mods/";
            try
            {
                check(root);
            }
            finally
            {
                Window modsWindow = GameFixture.Field<Window>(InputManager.I, "modsWindow");
                // The window is closed through its button, as in play, before the paths are
                // restored.
                if (modsWindow.visible) InputManager.I.handleUIPartInput("closeModMenu_lm", "closeModMenu", -1, "");
                Data.filepath_Ini = oldIni;
                Data.filepath_ModData = oldMods;
                // The live dictionary is refilled in place rather than replaced.
                DataManager.modInfos.Clear();
                foreach (var kv in oldInfos) DataManager.modInfos[kv.Key] = kv.Value;
                // The entry is restored in both the dictionary and the array indexed by its IDnum.
                Data.itemTypes["woodPlank"] = plank;
                Data.itemTypes_array[plank.IDnum] = plank;
                Directory.Delete(root, true);
            }
        }

        /// <summary>What the game does on its next start: read mods.ini, then the enabled mods.</summary>
        static void RestartReadsMods(string root)
        {
            // Clears the known mods and reads the saved settings from mods.ini. refreshModData
            // then loads the enabled mods.
            DataManager.modInfos.Clear();
            DataManager.loadTextFile(root + "mods.ini");
            DataManager.refreshModData();
        }

        /// <summary>What a click on a checkbox does to it before it reports its action.</summary>
        static void SetCheck(UIPart box, bool check)
        {
            // Reflection is used because only the property name "check" is used here. The handler
            // is told the new state separately.
            box.GetType().GetProperty("check").SetValue(box, check);
        }

        /// <summary>
        /// Gives the row names in grid order, one row for each mod.
        /// </summary>
        static List<string> Rows(UIGrid grid) => grid.uiParts.Select(p => p.name).ToList();

        [Fact]
        public void ALocalModIsListedAndWhenEnabledItsDefinitionIsLoaded()
        {
            ToMainMenu();
            WithMods(root =>
            {
                // The mods menu is opened first, and then its local list.
                InputManager.I.handleUIPartInput("mainMenu_mods_lm", "mainMenu_mods", -1, "");
                InputManager.I.handleUIPartInput("mainMenu_mods_local_lm", "mainMenu_mods_local", -1, "");
                Window modsWindow = GameFixture.Field<Window>(InputManager.I, "modsWindow");
                UIGrid grid = GameFixture.Field<UIGrid>(InputManager.I, "modsGrid");
                Assert.True(modsWindow.visible);
                // One row, named after the mod's folder.
                Assert.Equal(new[] { "PlankMod" }, Rows(grid));
                UIGroup row = (UIGroup)grid.uiParts[0];
                Assert.Equal(Data.filepath_ModData + "PlankMod", row.uiPartsDict["filepathToShow"].text);

                // Switched off (the checkbox clicked): mods.ini says so and the next start skips it.
                UIPart box = row.uiPartsDict["PlankMod"]; // the row's checkbox, named by the mod
                // A new mod is listed as enabled.
                Assert.True((bool)box.GetType().GetProperty("check").GetValue(box));
                SetCheck(box, false);
                // The new state is reported as the string "False".
                InputManager.I.handleUIPartInput("checkboxToggled_mod", "PlankMod", -1, "False");
                // mods.ini records the switch, and the next start reads it from there.
                Assert.Contains("enabled=False", File.ReadAllText(root + "mods.ini"));
                RestartReadsMods(root);
                // With the mod off, the plank keeps the game's own name.
                Assert.Equal("Wooden Plank", Data.itemTypes["woodPlank"].name);

                // Switched on again: its definition is read over the game's own.
                SetCheck(box, true);
                InputManager.I.handleUIPartInput("checkboxToggled_mod", "PlankMod", -1, "True");
                InputManager.I.handleUIPartInput("closeModMenu_lm", "closeModMenu", -1, "");
                // Closing the window hides it.
                Assert.False(modsWindow.visible);
                RestartReadsMods(root);
                // The mod's entry sets only the name. Every field it leaves out keeps the game's
                // own value.
                Assert.Equal("Mod Plank", Data.itemTypes["woodPlank"].name);
                Assert.Equal(1f, Data.itemTypes["woodPlank"].weight); // the rest comes from the game's entry
            }, ("PlankMod", "[ItemType] ID=woodPlank; name=Mod Plank;\n"));
        }

        [Fact]
        public void MovingAModUpMakesTheOtherLoadLast()
        {
            ToMainMenu();
            WithMods(root =>
            {
                InputManager.I.handleUIPartInput("mainMenu_mods_local_lm", "mainMenu_mods_local", -1, "");
                UIGrid grid = GameFixture.Field<UIGrid>(InputManager.I, "modsGrid");
                // The mods are listed as A, then B.
                Assert.Equal(new[] { "A", "B" }, Rows(grid));
                InputManager.I.handleUIPartInput("closeModMenu_lm", "closeModMenu", -1, "");
                RestartReadsMods(root);
                // A mod loaded later overwrites an earlier one, so B's name wins.
                Assert.Equal("Plank B", Data.itemTypes["woodPlank"].name);

                InputManager.I.handleUIPartInput("mainMenu_mods_local_lm", "mainMenu_mods_local", -1, "");
                // The command form returns whether the move was made, which lets the test refuse a
                // second move once B is first.
                Assert.True(InputManager.I.handleUIPartInput_command("moveModUp_lm", "moveModUp", -1, "B", -1));
                Assert.Equal(new[] { "B", "A" }, Rows(grid));
                Assert.False(InputManager.I.handleUIPartInput_command("moveModUp_lm", "moveModUp", -1, "B", -1)); // already first
                InputManager.I.handleUIPartInput("closeModMenu_lm", "closeModMenu", -1, "");
                RestartReadsMods(root);
                // Now A loads last, so its name wins.
                Assert.Equal("Plank A", Data.itemTypes["woodPlank"].name);

                // The window opened again keeps the saved order.
                InputManager.I.handleUIPartInput("mainMenu_mods_local_lm", "mainMenu_mods_local", -1, "");
                // Reopening the window reads back the order that was saved.
                Assert.Equal(new[] { "B", "A" }, Rows(grid));
            }, ("A", "[ItemType] ID=woodPlank; name=Plank A;\n"), ("B", "[ItemType] ID=woodPlank; name=Plank B;\n"));
        }

        [Fact]
        public void AWorkshopModIsToldApartFromALocalOne()
        {
            ToMainMenu();
            WithMods(root =>
            {
                InputManager.I.handleUIPartInput("mainMenu_mods_local_lm", "mainMenu_mods_local", -1, "");
                UIGrid grid = GameFixture.Field<UIGrid>(InputManager.I, "modsGrid");
                // A listing whose path lies under the workshop mod folder is keyed by its last
                // path part, "123456".
                InputManager.I.addNewModListing("Some Mod", Data.filepath_ModData_Steam + "/123456");
                UIGroup workshop = (UIGroup)grid.uiPartsDict["123456"];
                Assert.True(workshop.uiPartsDict.ContainsKey("openURL"));
                // Only a workshop row gets a button to open its page, and the button's value ends
                // with the item ID. A local row such as "L" has none.
                Assert.EndsWith("123456", ((Button)workshop.uiPartsDict["openURL"]).value);
                UIGroup local = (UIGroup)grid.uiPartsDict["L"];
                Assert.False(local.uiPartsDict.ContainsKey("openURL"));
            }, ("L", "[ItemType] ID=woodPlank; name=Local Plank;\n"));
        }

        #endregion
    }
}
