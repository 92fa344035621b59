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
            for (int i = 0; i < 180; i++)
            {
                game.Frames(1);
                if (mira.positionTC != last) { moves++; last = mira.positionTC; }
            }
            Assert.True(moves <= 4, "Mira moved " + moves + " times in 3 s");
        }
    }
}
