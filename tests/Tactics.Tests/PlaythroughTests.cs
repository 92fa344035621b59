using System.Linq;
using Tactics;
using Tactics.UI;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>Faults found playing the main jobs through as a new user, each driven as the game joins it.</summary>
    [Collection("game")]
    public class PlaythroughTests
    {
        readonly GameFixture game;
        public PlaythroughTests(GameFixture game) { this.game = game; }

        static InputManager IM => InputManager.I;

        /// <summary>One frame's input with Escape (bound to "esc" and "escMenu") just released.</summary>
        static void ReleaseEscape()
        {
            ControlsManager.I.commandReleased["esc"] = true;
            ControlsManager.I.commandReleased["escMenu"] = true;
            try { IM.Update(1f / 60f, ZoneManager.I.getPlayer()); }
            finally
            {
                ControlsManager.I.commandReleased["esc"] = false;
                ControlsManager.I.commandReleased["escMenu"] = false;
            }
        }

        // Fault: a dialog begun from the console ("talk merchant1") ended back in the console with
        // the ended dialog as its previous mode; Escape closed the console into that dialog and
        // handleEscPress then read Data.dialogNodes[""] (KeyNotFoundException).
        [Fact]
        public void EscapeAfterADialogTheConsoleStartedLeavesTheConsoleForPlay()
        {
            game.NewGame();
            IM.changeMode(InputManager.gameMode.build);
            IM.changeMode(InputManager.gameMode.console);
            Assert.True(IM.handleConsoleCommand("talk merchant1"));
            for (int i = 0; i < 6 && !IM.dialogWindowPC.visible; i++) { IM.handleUIPartInput("advanceDialog"); game.Frames(2); }
            Button bye = IM.dialogOptionButtons.Single(b => b.visible && b.text.Contains("Goodbye"));
            IM.handleUIPartInput(bye.action + "_lm", bye.name, bye.IDnum, bye.value);
            Assert.Equal(InputManager.gameMode.console, IM.currentMode);

            ReleaseEscape();
            Assert.NotEqual(InputManager.gameMode.dialog, IM.currentMode);
            Assert.NotEqual(InputManager.gameMode.console, IM.currentMode);
            ReleaseEscape();
            Assert.NotEqual(InputManager.gameMode.dialog, IM.currentMode);
        }

        // Fault: the idle AI ran its update every frame, so Mira walked off before a double click
        // could reach her.
        [Fact]
        public void MiraStandsStillBetweenHerLooksAbout()
        {
            game.NewGame();
            Actor mira = ZoneManager.I.getActor("merchant1");
            TileCoord last = mira.positionTC;
            int moves = 0;
            // 3 s of game time: on a busy machine one frame can run several updates
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 3)
            {
                game.Frames(1);
                if (mira.positionTC != last) { moves++; last = mira.positionTC; }
            }
            Assert.True(moves <= 4, "Mira moved " + moves + " times in 3 s");
        }

        /// <summary>One frame of the mouse's left button through the UI, as InputManager hands it on.</summary>
        static void LeftButton(bool pressed, float held, bool released)
        {
            ControlsManager cm = ControlsManager.I;
            if (pressed) cm.positionOnMousePressed = cm.mousePos();
            cm.commandPressed["lm"] = pressed; cm.commandHeld["lm"] = held; cm.commandReleased["lm"] = released;
            try { UIManager.I.handleInput(); }
            finally { cm.commandPressed["lm"] = false; cm.commandHeld["lm"] = 0; cm.commandReleased["lm"] = false; }
        }

        // Fault: a press on a new trigger's task field held past the row-drag time handed the
        // focus to the task grid, and the field, never typed in, went back to the text it was last
        // edited to: the previous trigger's task text, which the new trigger then saved.
        [Fact]
        public void AHeldPressOnANewTriggersTaskFieldKeepsItsOwnText()
        {
            game.NewGame();
            IM.changeMode(InputManager.gameMode.build);
            Window triggerWindow = GameFixture.Field<Window>(IM, "buildTriggerWindow");
            UIGrid tasks = GameFixture.Field<UIGrid>(IM, "buildTriggerTaskGrid");
            try
            {
                triggerWindow.visible = true;
                UIManager.I.bringWindowToFront(triggerWindow);
                IM.handleUIPartInput("addNewTrigger_lm", "addNewTrigger");
                IM.handleUIPartInput("addNewTriggerTask_lm", "addNewTriggerTask");
                game.Frames(1);
                UIPart data1 = ((UIGroup)tasks.uiParts[0]).uiPartsDict["data1"];
                Microsoft.Xna.Framework.Input.Mouse.SetPosition((int)((data1.lastScreenPos.X + 30) * Globals.screenScale), (int)((data1.lastScreenPos.Y + 5) * Globals.screenScale));
                game.Frames(1);

                // the first trigger's task: a click, "aaa" typed, Enter
                LeftButton(true, 0.01f, false);
                LeftButton(false, 0, true);
                Assert.True(ControlsManager.I.textInputMode);
                ControlsManager.I.textInput = "aaa";
                try { UIManager.I.handleInput(); } finally { ControlsManager.I.textInput = ""; }
                ControlsManager.I.commandReleased["enter"] = true;
                try { UIManager.I.handleInput(); } finally { ControlsManager.I.commandReleased["enter"] = false; }
                Assert.Equal("aaa", GameFixture.Field<Trigger>(IM, "currentTrigger").triggerTasks[0].data1);

                // a second trigger's empty task field, pressed and held
                IM.handleUIPartInput("addNewTrigger_lm", "addNewTrigger");
                IM.handleUIPartInput("addNewTriggerTask_lm", "addNewTriggerTask");
                Assert.Equal("", data1.text);
                LeftButton(true, 0.01f, false);
                LeftButton(false, 0.3f, false);
                LeftButton(false, 0, true);
                Assert.Equal("", data1.text);
                IM.saveTriggerChanges();
                Assert.Equal("", GameFixture.Field<Trigger>(IM, "currentTrigger").triggerTasks[0].data1);
            }
            finally
            {
                ControlsManager.I.textInputMode = false;
                triggerWindow.visible = false;
                IM.changeMode(InputManager.gameMode.travel);
            }
        }
    }
}
