using System.IO;
using System.Reflection;
using Tactics;
using Tactics.UI;
using Xunit;

namespace Tactics.Tests
{
    [Collection("game")]
    public class MenusOptionsJournalTests
    {
        readonly GameFixture game;
        public MenusOptionsJournalTests(GameFixture game) { this.game = game; }

        static Window Win(string field) { return GameFixture.Field<Window>(InputManager.I, field); }
        static UIGroup Settings() { return GameFixture.Field<UIGroup>(InputManager.I, "options_settings"); }

        [Fact]
        public void AnOptionSavedInTheOptionsWindowIsWrittenToConfigIniAndReadBack()
        {
            bool colorblindBefore = Globals.ColorblindAdjustments;
            float masterBefore = SoundManager.I.masterVolume;
            // Options open from the main menu or, in a game, from the escape menu.
            if (InputManager.I.currentMode != InputManager.gameMode.mainMenu && InputManager.I.currentMode != InputManager.gameMode.menu)
                InputManager.I.handleUIPartInput("openEscMenu_lm", "menuBtn");
            try
            {
                InputManager.I.handleUIPartInput("openOptions_lm", "mainMenu_options");
                Assert.True(Win("optionsWindow").visible);
                Assert.True(Settings().visible);

                // Tick the colorblind box and type 40 into the master volume, then Save.
                // (as a click on the box does: it flips, then reports its action)
                UIPart box = Settings().uiPartsDict["colorblind"];
                box.GetType().GetProperty("check").SetValue(box, !colorblindBefore);
                InputManager.I.handleUIPartInput("options_UI", "colorblind", -1, (!colorblindBefore).ToString());
                Settings().uiPartsDict["masterVolume"].text = "40";
                InputManager.I.handleUIPartInput("options_volume_textEntered", "masterVolume", -1, "40");
                InputManager.I.handleUIPartInput("saveOptions_lm", "");
                game.Frames(2);

                Assert.False(Win("optionsWindow").visible);
                Assert.Equal(!colorblindBefore, Globals.ColorblindAdjustments);
                Assert.Equal(0.4f, SoundManager.I.masterVolume, 3);
                string ini = File.ReadAllText(Data.filepath_Ini + "config.ini");
                Assert.Contains("colorblind=" + (!colorblindBefore) + ";", ini);
                Assert.Contains("masterVolume=0.4;", ini);

                // The game reads the file back as it does on start.
                Globals.ColorblindAdjustments = colorblindBefore;
                SoundManager.I.masterVolume = 1f;
                Assert.True(DataManager.loadTextFile(Data.filepath_Ini + "config.ini"));
                Assert.Equal(!colorblindBefore, Globals.ColorblindAdjustments);
                Assert.Equal(0.4f, SoundManager.I.masterVolume, 3);

                // The keybinds page lists the bindings of the controls.
                InputManager.I.handleUIPartInput("openOptions_lm", "mainMenu_options");
                InputManager.I.handleUIPartInput("showKeybinds_lm", "showKeybinds");
                UIGrid keybinds = GameFixture.Field<UIGrid>(InputManager.I, "keybindsGrid");
                Assert.True(GameFixture.Field<UIGroup>(InputManager.I, "options_keybinds").visible);
                Assert.Equal(ControlsManager.I.getKeyStringOfCommand("up"), keybinds.uiPartsDict[Data.keybindingNames["up"] + "_kb"].text);
                Assert.NotEqual("", keybinds.uiPartsDict[Data.keybindingNames["up"] + "_kb"].text);
                InputManager.I.handleUIPartInput("closeOptions_lm", "");
                Assert.False(Win("optionsWindow").visible);
            }
            finally
            {
                Globals.ColorblindAdjustments = colorblindBefore;
                SoundManager.I.masterVolume = masterBefore;
                Globals.PauseOnLossOfFocus = false;
                DataManager.writeFile(Data.filepath_Ini + "config.ini", Game1.currentGameState.ToGameSettingsString());
                Win("optionsWindow").visible = false;
                if (InputManager.I.currentMode == InputManager.gameMode.menu)
                    InputManager.I.handleUIPartInput("resumeGame_lm", "resumeGame");
            }
        }

        /// <summary>
        /// One release of the Escape key as the keyboard handler sees it: Escape is bound both to
        /// "esc" (back) and "escMenu" (menu).
        /// </summary>
        static void ReleaseEscape()
        {
            ControlsManager.I.commandReleased["esc"] = true;
            ControlsManager.I.commandReleased["escMenu"] = true;
            InputManager.I.escPressAlreadyHandled = false;
            typeof(InputManager).GetMethod("handleKeyboardInput_All", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(InputManager.I, null);
            ControlsManager.I.commandReleased["esc"] = false;
            ControlsManager.I.commandReleased["escMenu"] = false;
        }

        [Fact]
        public void TheEscapeMenuOpensAndClosesInAGame()
        {
            game.NewGame();
            Window escMenu = Win("escMenuWindow");
            Assert.False(escMenu.visible);

            // Escape opens it.
            ReleaseEscape();
            game.Frames(2);
            Assert.Equal(InputManager.gameMode.menu, InputManager.I.currentMode);
            Assert.True(escMenu.visible);

            // Its options button, then Escape, comes back to it: one press closes one layer.
            InputManager.I.handleUIPartInput("openOptions_lm", "openOptions");
            Assert.True(Win("optionsWindow").visible);
            Assert.False(escMenu.visible);
            ReleaseEscape();
            Assert.False(Win("optionsWindow").visible);
            Assert.True(escMenu.visible);
            Assert.Equal(InputManager.gameMode.menu, InputManager.I.currentMode);

            // Escape again closes it and play goes on.
            ReleaseEscape();
            game.Frames(2);
            Assert.Equal(InputManager.gameMode.travel, InputManager.I.currentMode);
            Assert.False(escMenu.visible);
            Assert.False(Win("escMenuBGWindow").visible);

            // The menu button opens it, its resume button closes it.
            InputManager.I.handleUIPartInput("openEscMenu_lm", "menuBtn");
            Assert.True(escMenu.visible);
            InputManager.I.handleUIPartInput("resumeGame_lm", "resumeGame");
            game.Frames(2);
            Assert.Equal(InputManager.gameMode.travel, InputManager.I.currentMode);
            Assert.False(escMenu.visible);
        }

        [Fact]
        public void TheJournalShowsAnEntryTheGameAdded()
        {
            game.NewGame();
            Assert.DoesNotContain("creature_bandit", Game1.currentGameState.kj);
            Assert.True(Tasker.executeTask(new Task("learnJournalEntry", "creature_bandit"), Game1.currentGameState.playerActorID));
            Assert.Contains("creature_bandit", Game1.currentGameState.kj);

            Window journal = InputManager.I.journalWindow;
            InputManager.I.handleUIPartInput("toggleJournal_lm", "journalBtn");
            game.Frames(2);
            Assert.True(journal.visible);

            // The creatures tab opens its page, which lists the new entry.
            InputManager.I.handleUIPartInput("journal_creature_lm", "creatureBtn");
            game.Frames(2);
            var list = (UIGrid)journal.uiPartsDict["grid_journal"];
            Assert.True(list.visible);
            Assert.Contains(list.uiParts, p => p.name == "creature_bandit" && p.text == "Bandit");

            // Its title opens the entry's page with its text.
            InputManager.I.handleUIPartInput("journal_gotoEntry_lm", "creature_bandit");
            game.Frames(2);
            Assert.False(list.visible);
            Assert.Equal(Data.journalEntries["creature_bandit"].text, JournalText());

            // Another tab switches the page.
            InputManager.I.handleUIPartInput("journal_notes_lm", "notesBtn");
            Assert.True(journal.uiPartsDict["notesInput"].visible);

            InputManager.I.handleUIPartInput("toggleJournal_lm", "journalBtn");
            Assert.False(journal.visible);
        }

        [Fact]
        public void ABlockingScreenTintPlayedAfterADelayShowsAndHoldsOffOtherTints()
        {
            game.NewGame();
            ScreenTint black = Data.FXs["blackenScreen"].tint;
            black.preventOtherTints = true;
            try
            {
                // The screen-blackening effect, played a fifth of a second late, turns the world
                // black when its delay is over.
                Camera.addFXtoQueue("blackenScreen", true, 0.2f);
                Assert.True(game.Until(() => Game1.worldTint == Microsoft.Xna.Framework.Color.Black, 60));

                // While it shows, another tint is dropped.
                Game1.camera.tintScreen(new ScreenTint(Microsoft.Xna.Framework.Color.Red, 0, 1));
                Assert.Equal(Microsoft.Xna.Framework.Color.Black, Game1.worldTint);
            }
            finally { black.preventOtherTints = false; }
        }

        static string JournalText()
        {
            return InputManager.I.journalWindow.uiPartsDict["text1"].text;
        }
    }
}
