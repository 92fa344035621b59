/*
 * Xunit tests that drive the shared running game through new-game and travel paths: character
 * creation from the main menu into the first town, walking out through the east gate, changing
 * zone with the leader knocked out, and working out a math text tag. Each test sends input through
 * InputManager, a task or held keys, then polls with game.Until until the zone ID, mode and
 * loading flag settle before asserting. Party actors are checked to be the same instances as the
 * zone's actors after each move.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tactics;
using Tactics.UI;
using Xunit;

namespace Tactics.Tests
{
    [Collection("game")]
    public class NewGameTravelTests
    {
        readonly GameFixture game;
        public NewGameTravelTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Float position and size are cast to int, so they truncate: position (10.7, 5.2) and size
        /// (40.9, 20) give Rectangle(10, 5, 40, 20).
        /// </summary>
        static Rectangle rect(Vector2 position, Vector2 size) => new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);

        [Fact]
        public void NewGameGoesThroughCharacterCreationIntoZTown1WithTheParty()
        {
            // Tests share one game, so this one may start in any mode; quitting first puts it on
            // the main menu before New Game is pressed.
            if (InputManager.I.currentMode != InputManager.gameMode.mainMenu)
                InputManager.I.handleUIPartInput("quitToMainMenu_lm", "quitToMainMenu");
            Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.mainMenu && !InputManager.I.loading));

            InputManager.I.handleUIPartInput("mainMenu_loadGame_lm", "mainMenu_newGame", -1, "newGame");
            Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.chargen));
            InputManager.I.handleUIPartInput("chargenDone_lm", "chargenDone");
            game.Frames(2);

            // The allies screen: its Done button lies on the screen and under none of the three editors.
            Window bg = GameFixture.Field<Window>(InputManager.I, "charGenBGWindow");
            UIPart done = bg.uiPartsDict["chargenDone"];
            // After the first Done the same button carries the second step's action, which is how
            // the allies screen is told apart from the first one.
            Assert.Equal("chargenDone2", ((Button)done).action);
            // Part positions are relative to their window, so the window's position is added to
            // get screen coordinates for the overlap checks.
            Rectangle doneRect = rect(bg.position + done.position, done.size);
            Assert.True(Game1.screenRectangle.Contains(doneRect));
            foreach (string editor in new[] { "charEdit2", "charEdit3", "charEdit4" })
            {
                Window w = GameFixture.Field<Window>(InputManager.I, editor);
                Assert.True(w.visible);
                Assert.False(rect(w.position, w.size).Intersects(doneRect), editor + " covers the Done button");
            }

            InputManager.I.handleUIPartInput("chargenDone2_lm", "chargenDone");
            Assert.True(game.Until(() => InputManager.I.currentMode == InputManager.gameMode.travel && !InputManager.I.loading));
            Assert.Equal("zTown1", ZoneManager.I.z.ID);
            Assert.Equal(4, Game1.currentGameState.partyActors.Count);
            foreach (Actor a in Game1.currentGameState.partyActors)
                Assert.Same(a, ZoneManager.I.getActor(a.ID, true));
            Assert.Equal(new TileCoord(6, 8), ZoneManager.I.getPlayer().positionTC);
        }

        [Fact]
        public void WalkingThroughTheEastGateTakesThePartyToZField1()
        {
            game.NewGame();
            // The party walks east along the road as while the Right key is held down.
            var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            keys.Add(Keys.Right);
            try
            {
                Assert.True(game.Until(() => ZoneManager.I.z.ID == "zField1", 900));
            }
            finally { keys.Remove(Keys.Right); }
            Assert.True(game.Until(() => !InputManager.I.loading && InputManager.I.currentMode == InputManager.gameMode.travel, 300));
            Assert.Equal(new TileCoord(1, 8), ZoneManager.I.getPlayer().positionTC);
            foreach (Actor a in Game1.currentGameState.partyActors)
                Assert.Same(a, ZoneManager.I.getActor(a.ID, true));
        }

        [Fact]
        public void AZoneChangeWithTheLeaderKnockedOutGoesOnWithAStandingMember()
        {
            game.NewGame();
            Actor leader = ZoneManager.I.getPlayer();
            leader.becomeIncapped();
            // The travel task runs even though the leader is incapacitated; the assertions below
            // check that control passed to a member who is still standing.
            Assert.True(Tasker.executeTask(new Task("travel_point,zField1,0")));
            Assert.True(game.Until(() => ZoneManager.I.z.ID == "zField1" && !InputManager.I.loading
                && Game1.currentGameMode != Game1.GameMode.Loading, 900));
            Assert.NotEqual(leader.ID, Game1.currentGameState.playerActorID);
            Assert.False(ZoneManager.I.getPlayer().incapacitated);
        }

        [Fact]
        public void AMathTextTagWithoutATargetTileGivesItsValue()
        {
            // The travel window's month text, <math=m:time_month>, is worked out with no actor and no tile.
            Assert.Equal(Game1.currentGameState.whatMonthIsIt(Game1.currentGameState.worldTime_days), new Formula("m:time_month").calculate(null, null, 0, true));
        }
    }
}
