/*
 * Tests for the game's build mode, run against one running game that the "game" collection shares
 * between test classes. Most tests start a new game, switch into build mode and then drive
 * InputManager directly: UI buttons go through handleUIPartInput, and private methods and fields
 * are reached by reflection so no real input is needed. Mouse clicks are faked by setting a
 * ControlsManager command flag just around one call of the private mouse handler. Each test
 * returns the game to travel mode in its finally block and deletes any files it wrote, so the next
 * test starts from an ordinary game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tactics;
using Tactics.UI;
using Xunit;

namespace Tactics.Tests
{
    /// <summary>
    /// xUnit gives every class in the "game" collection the same GameFixture and runs them one
    /// after another, so the game's singletons are never used by two tests at once.
    /// </summary>
    [Collection("game")]
    public class BuildModeTests
    {
        readonly GameFixture game;
        public BuildModeTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Every step goes through the one InputManager singleton, so mode, brush, held items and
        /// click mode carry over from one test to the next unless a finally block resets them.
        /// </summary>
        static InputManager im => InputManager.I;

        /// <summary>What holding the left button over the tile under the mouse does in build mode (handleMouseInput_build).</summary>
        static void paintUnderMouse()
        {
            // Calls the brush directly on the tile currently under the mouse with the left
            // button's build ID, so the paint happens without a frame passing.
            typeof(InputManager).GetMethod("build_brushTerrain", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(im, new object[] { im.tcMouse, GameFixture.Field<string>(im, "buildModeID_lm") });
        }

        /// <summary>A new game in build mode (the buildMode key in debug mode), the camera on the hero, the mouse over the middle of the screen.</summary>
        void enterBuildMode()
        {
            game.NewGame();
            // Build mode is entered as the debug-mode buildMode key would enter it, so debug mode
            // is switched on first.
            Globals.debugMode = true;
            im.changeMode(InputManager.gameMode.build);
            // the camera still scrolling from the zone's entry would move the tiles under the mouse
            Mouse.SetPosition(Game1.screenRectangle.Width / 2, Game1.screenRectangle.Height / 2);
            // Two frames let the game pick up the new mouse position before the camera is waited
            // on.
            game.Frames(2);
            // Build mode is only checked once the camera has stopped moving, so tile screen
            // positions taken afterwards stay put.
            game.Until(() => Vector2.Distance(Game1.camera.position, Game1.camera.targetPosition) < 0.01f);
            Assert.Equal(InputManager.gameMode.build, im.currentMode);
        }

        /// <summary>
        /// The mouse at a screen position and a button pressed (or let go) there, as build mode's
        /// mouse handling (handleMouseInput_build) takes it.
        /// </summary>
        void mouseInBuildMode(Vector2 screenPos, string button, bool released = false)
        {
            // Positions are given in unscaled screen units, and the mouse works in window pixels,
            // so they are multiplied by Globals.screenScale. The frame after it updates the tile
            // under the mouse.
            Mouse.SetPosition((int)(screenPos.X * Globals.screenScale), (int)(screenPos.Y * Globals.screenScale));
            game.Frames(1);
            ControlsManager.CommandTable<bool> state = released ? ControlsManager.I.commandReleased : ControlsManager.I.commandPressed;
            // The flag is cleared in finally so that a failing handler doesn't leave the button
            // held down for later frames or tests.
            state[button] = true;
            try
            {
                typeof(InputManager).GetMethod("handleMouseInput_build", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(im, new object[] { 0f, ZoneManager.I.getPlayer() });
            }
            finally { state[button] = false; }
        }

        [Fact]
        public void TheStampKeyPicksUpTheSetPieceAndALeftClickPlacesIt()
        {
            enterBuildMode();
            try
            {
                // MonoGame's Keyboard keeps the pressed keys in a private static list, and adding
                // a key there makes the next frame see it as held.
                var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                // The key goes down for one frame and is let go on the next, which is one press of
                // the stamp key.
                keys.Add(Keys.OemPipe);
                game.Frames(1);
                keys.Remove(Keys.OemPipe);
                game.Frames(1);
                Assert.Equal("stamp", im.lastClickMode);

                // north of the hero (6,8), away from the party behind him, whose sprites can
                // overlap a tile beside them, and from the build windows at the screen's sides
                TileCoord tc = new TileCoord(5, 5);
                // Grass is checked first so the stone after the click can only come from the
                // stamp.
                Assert.Equal("c_grass1", ZoneManager.I.z.tiles[tc.X, tc.Y].terrainTypeID);
                mouseInBuildMode(Game1.camera.getTileCoordScreenPosition(tc), "lm");
                Assert.Equal("c_stone1", ZoneManager.I.z.tiles[tc.X, tc.Y].terrainTypeID);
                // Three tiles of the set piece are checked: stone at (5,5) and at (7,7), and a
                // wood plank on (6,6) between them.
                Assert.Equal("c_stone1", ZoneManager.I.z.tiles[tc.X + 2, tc.Y + 2].terrainTypeID);
                Assert.Contains(ZoneManager.I.z.tiles[tc.X + 1, tc.Y + 1].items, i => i.ID == "woodPlank");
            }
            finally
            {
                // out of stamp mode, as Esc leaves it
                im.lastClickMode = "";
                // The grabZone special zone is cleared along with stamp mode, so no other test
                // finds a set piece still picked up.
                ZoneManager.I.clearSpecialZone("grabZone");
                im.changeMode(InputManager.gameMode.travel);
            }
        }

        [Fact]
        public void AMiddleClickOnATileOpensItsTerrainTypeWhichCanBeDuplicatedAndDeleted()
        {
            enterBuildMode();
            try
            {
                // In build mode a middle click on a tile opens the terrain type editor for that
                // tile's terrain.
                mouseInBuildMode(Game1.camera.getTileCoordScreenPosition(new TileCoord(5, 6)), "mm");
                ProceduralEditorUI editor = GameFixture.Field<ProceduralEditorUI>(im, "terrainTypeEditor");
                Assert.True(editor.visible);
                Assert.Equal("c_grass1", editor.IDToEdit);

                // the zone still has grass tiles, so grass is not deleted
                im.handleUIPartInput("deleteEditedType_lm", "deleteEditedType", -1, "terrainType");
                Assert.True(Data.terrainTypes.ContainsKey("c_grass1"));

                // The duplicate gets the original ID with "_copy" appended and becomes the type
                // being edited.
                im.handleUIPartInput("duplicateEditedType_lm", "duplicateEditedType", -1, "terrainType");
                Assert.Equal("c_grass1_copy", editor.IDToEdit);
                TerrainType copy = Data.terrainTypes["c_grass1_copy"];
                // The copy must be reachable both by its string ID and by its IDnum index in the
                // array, with the same object in both places.
                Assert.Same(copy, Data.terrainTypes_array[copy.IDnum]);
                Assert.True(im.buildTerrain_selectGrid.uiPartsDict.ContainsKey("c_grass1_copy"));

                // Unlike grass, no tile uses the copy, so this delete goes through and also takes
                // the copy out of the terrain select grid.
                im.handleUIPartInput("deleteEditedType_lm", "deleteEditedType", -1, "terrainType");
                Assert.False(Data.terrainTypes.ContainsKey("c_grass1_copy"));
                Assert.False(im.buildTerrain_selectGrid.uiPartsDict.ContainsKey("c_grass1_copy"));
            }
            finally
            {
                im.changeMode(InputManager.gameMode.travel);
            }
        }

        [Fact]
        public void ClickingTheMiddleOfATriggersOutlineSelectsIt()
        {
            enterBuildMode();
            try
            {
                GameFixture.Field<Window>(im, "buildTriggerWindow").visible = true;
                im.handleUIPartInput("addNewTrigger_lm", "addNewTrigger");
                Trigger t = GameFixture.Field<Trigger>(im, "currentTrigger");
                // nothing chosen in the trigger window, as after the zone is reloaded
                typeof(InputManager).GetMethod("assignTriggerToWindow", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(im, new object[] { null });

                int n = Game1.drawQueueIgnoreDarkness.Count;
                // The trigger's outline is drawn to the unlit draw queue, which gives four lines
                // on the screen positions of its first rectangle.
                t.Draw(Game1.camera.getTileCoordScreenPosition(t.topLeft[0]), Game1.camera.getTileCoordScreenPosition(t.btmRight[0]), 1, Color.DarkMagenta, 0);
                // The four line positions are averaged to find the middle. For example, (0,0),
                // (64,0), (64,32) and (0,32) add up to (128,64), which divided by 4 gives (32,16).
                Vector2 middle = Game1.drawQueueIgnoreDarkness.Skip(n).Aggregate(Vector2.Zero, (sum, line) => sum + line.position) / 4;
                // The four queued lines are removed again so this test draws nothing.
                Game1.drawQueueIgnoreDarkness.RemoveRange(n, 4);

                // Selection happens when the left button is let go, so the click is a release.
                mouseInBuildMode(middle, "lm", true);
                Assert.Same(t, GameFixture.Field<Trigger>(im, "currentTrigger"));
            }
            finally
            {
                im.changeMode(InputManager.gameMode.travel);
            }
        }

        [Fact]
        public void APaintedTileAPlacedItemAndANewTriggerSurviveSavingAndReloadingTheZone()
        {
            enterBuildMode();
            string originalID = ZoneManager.I.z.ID;
            // The zone is saved under a name of its own, so the editor save writes new files
            // beside the zone data of the test's output folder and overwrites no zone.
            string tempID = "zBuildTest" + Guid.NewGuid().ToString("N").Substring(0, 6);
            string savePath = "Content/Data/ZoneData/" + tempID;
            try
            {
                Assert.True(im.buildTerrain_selectWindow.visible);
                // Entering a name in the zone name box renames the current zone, and the later
                // save writes under that name.
                im.handleUIPartInput("textInput_entered", "zoneNameInput", -1, tempID);
                Assert.Equal(tempID, ZoneManager.I.z.ID);

                // terrain and brush size from the terrain select window, painted under the mouse
                im.handleUIPartInput("assignBuild_lm", "c_water1");
                // Brush size 1 covers the tile to the right as well, so two tiles are painted and
                // checked.
                im.handleUIPartInput("modifyBrushSize_lm", "plus1");
                TileCoord tc = new TileCoord(im.tcMouse);
                // The neighbour must not already be water, or its check after painting would prove
                // nothing.
                Assert.NotEqual("c_water1", ZoneManager.I.z.tiles[tc.X + 1, tc.Y].terrainTypeID);
                paintUnderMouse();
                Assert.Equal("c_water1", ZoneManager.I.z.tiles[tc.X, tc.Y].terrainTypeID);
                Assert.Equal("c_water1", ZoneManager.I.z.tiles[tc.X + 1, tc.Y].terrainTypeID);

                // an item from the item select window, dropped as a build-mode click drops the held item
                im.handleUIPartInput("assignItem_lm", "potion");
                Assert.Equal(1, im.heldItems.numOfItem());
                TileCoord itemTC = new TileCoord(tc.X - 2, tc.Y - 2);
                // Potions already on the tile are counted, so the reloaded zone must have exactly
                // one more.
                int potions = ZoneManager.I.z.tiles[itemTC.X, itemTC.Y].items.Count(i => i.ID == "potion");
                ZoneManager.I.addItem(im.heldItems.removeItem(), itemTC);

                // a new trigger from the trigger window (T), with a task and a name
                Window triggerWindow = GameFixture.Field<Window>(im, "buildTriggerWindow");
                triggerWindow.visible = true;
                int triggers = ZoneManager.I.z.triggers.Count;
                im.handleUIPartInput("addNewTrigger_lm", "addNewTrigger");
                im.handleUIPartInput("addNewTriggerTask_lm", "addNewTriggerTask");
                Trigger added = GameFixture.Field<Trigger>(im, "currentTrigger");
                // The new task is the first row of the task grid. Its fields are filled in as
                // text, the way a player would type them.
                UIGroup row = (UIGroup)GameFixture.Field<UIGrid>(im, "buildTriggerTaskGrid").uiParts[0];
                row.uiPartsDict["effectID"].text = "setGlobalVar";
                row.uiPartsDict["data1"].text = "buildTest,1";
                triggerWindow.uiPartsDict["aliasID"].text = "buildTestTrigger";
                im.handleUIPartInput("textInput_entered", "aliasID", -1, "buildTestTrigger");
                game.Frames(2);
                Assert.Equal(triggers + 1, ZoneManager.I.z.triggers.Count);
                Assert.Equal("buildTestTrigger", added.aliasID);

                im.handleUIPartInput("saveZone_lm", "saveZone");
                Assert.True(File.Exists(savePath + ".txt"));

                // The saved file is read back as a special zone apart from the current one. It is
                // cleared at once, but its zone object is still used for the checks.
                ZoneManager.SpecialZone reloaded = ZoneManager.I.loadSpecialZone(tempID);
                ZoneManager.I.clearSpecialZone(tempID);
                Zone z = reloaded.zone;
                Assert.Equal("c_water1", z.tiles[tc.X, tc.Y].terrainTypeID);
                Assert.Equal("c_water1", z.tiles[tc.X + 1, tc.Y].terrainTypeID);
                Assert.Equal(potions + 1, z.tiles[itemTC.X, itemTC.Y].items.Count(i => i.ID == "potion"));
                Trigger t = z.getTrigger("buildTestTrigger");
                Assert.NotNull(t);
                // The numeric ID and the first rectangle's corner must both come back unchanged.
                Assert.Equal(added.numID, t.numID);
                Assert.Equal(added.topLeft[0], t.topLeft[0]);
                Assert.Equal("setGlobalVar", t.triggerTasks[0].effectID);
                Assert.Equal("buildTest,1", t.triggerTasks[0].data1);
            }
            finally
            {
                im.changeMode(InputManager.gameMode.travel);
                // The zone is renamed back only if the rename to the temporary ID took place.
                if (ZoneManager.I.z.ID == tempID) ZoneManager.I.z.rename(originalID);
                // Saving also writes a picture file and backup copies, so all four possible files
                // are deleted.
                foreach (string f in new[] { savePath + ".txt", savePath + ".png",
                    "Content/Data/ZoneData/Backup/" + tempID + ".txt", "Content/Data/ZoneData/Backup/" + tempID + ".png" })
                    if (File.Exists(f)) File.Delete(f);
            }
        }

        [Fact]
        public void TriggerTextReadsBackAsTheSameTrigger()
        {
            TriggerEffect effect = new TriggerEffect("travel", "zField1", "b", 0.5f, 3, 4, true, false, 1.25f, "@gv_x>=2");
            effect.taskString = "debug_drawStrings,a,b,@0.5";
            effect.XYRefersToThisZone = true;
            // The trigger sets nearly every field to a value other than its default, plus a second
            // rectangle and two elements, so the round trip covers them.
            Trigger t = new Trigger(new TileCoord(1, 2), new TileCoord(3, 4), effect, true);
            t.topLeft.Add(new TileCoord(10, 11));
            t.btmRight.Add(new TileCoord(12, 13));
            t.numID = 7;
            t.aliasID = "gate";
            t.onlyExecuteOnce = true;
            t.triggerOnPlayerActorOnly = true;
            t.disableOnZoneEntry = true;
            t.reqFormula = new Formula("@gv_open==1");
            t.triggeredByElement.Add(Element.use);
            t.triggeredByElement.Add(Element.pressureMove);
            t.triggerTasks.Add(new TriggerTask("setGlobalVar", "open,1", "", 2f, true, false, true, false, ""));

            // The trigger's text must parse as exactly one block, keyed "Trigger".
            var block = DataManager.parseBlocks(t.ToString()).Single();
            Assert.Equal("Trigger", block.Key);
            Trigger read = new Trigger(block.Value);

            // The equal text shows that the parsed trigger writes itself out the same way. The
            // checks after it test single fields directly, including an empty fReq.
            Assert.Equal(t.ToString(), read.ToString());
            Assert.Equal(new TileCoord(12, 13), read.btmRight[1]);
            Assert.Equal(new[] { Element.use, Element.pressureMove }, read.triggeredByElement);
            Assert.Equal(0.5f, read.triggerEffects[0].fValue);
            Assert.Equal("@gv_x>=2", read.triggerEffects[0].fReq);
            Assert.Equal("", read.triggerTasks[0].fReq);
        }

        [Fact]
        public void UndoPutsBackThePaintedTileAndTheBrushStaysWithinItsRangeAndLeavesTilesAloneWhileAnItemIsHeld()
        {
            enterBuildMode();
            try
            {
                // Twelve steps each way run past both ends, which shows the brush size stays
                // between 0 and 9.
                for (int i = 0; i < 12; i++) im.handleUIPartInput("modifyBrushSize_lm", "plus1");
                Assert.Equal(9, im.build_brushSize);
                for (int i = 0; i < 12; i++) im.handleUIPartInput("modifyBrushSize_lm", "minus1");
                Assert.Equal(0, im.build_brushSize);

                TileCoord tc = new TileCoord(im.tcMouse);
                string before = ZoneManager.I.z.tiles[tc.X, tc.Y].terrainTypeID;
                // The paint is always a terrain other than the tile's current one, so undo has a
                // real change to reverse.
                string paint = before == "c_sand1" ? "c_stone1" : "c_sand1";
                im.handleUIPartInput("assignBuild_lm", paint);
                paintUnderMouse();
                Assert.Equal(paint, ZoneManager.I.z.tiles[tc.X, tc.Y].terrainTypeID);
                im.handleUIPartInput("undoZoneChange_lm", "");
                Assert.Equal(before, ZoneManager.I.z.tiles[tc.X, tc.Y].terrainTypeID);
                game.Frames(1);

                // While an item is held the brush changes nothing, the tile's height included
                // (it was raised with no undo entry).
                int height = ZoneManager.I.z.tiles[tc.X, tc.Y].height;
                // The brush height is set 3 above the tile, so a brush stroke that went through
                // would raise the tile.
                typeof(InputManager).GetField("buildMode_height", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(im, height + 3);
                im.handleUIPartInput("assignItem_lm", "potion");
                paintUnderMouse();
                Assert.Equal(height, ZoneManager.I.z.tiles[tc.X, tc.Y].height);
                Assert.Equal(before, ZoneManager.I.z.tiles[tc.X, tc.Y].terrainTypeID);
            }
            finally
            {
                // The held potion, the brush height and the mode are all put back, since the
                // shared InputManager keeps them for the next test.
                im.heldItems.removeItem();
                typeof(InputManager).GetField("buildMode_height", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(im, 0);
                im.changeMode(InputManager.gameMode.travel);
            }
        }
    }
}
