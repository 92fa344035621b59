/*
 * Builds the right-aligned build-mode window used to edit the current zone. It holds zone controls
 * (name, size, shifting, undo, save, darkness, value editor), a hotkey help icon, brush size
 * controls, and a scrolling grid with a button for each terrain type. Several buttons share one
 * action name and differ only by an argument string, such as modifyZoneSize with minusX or plusY.
 * The window is registered with UIManager before its parts are attached, and it is left hidden at
 * the end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;

namespace Tactics {
    public sealed partial class InputManager {
        #region Build Zone Modify Window

        /// <summary>
        /// Reads ZoneManager.I.z.ID and Data.terrainTypes while building, so the current zone and
        /// terrain data must already be loaded. The final outline steps index the grid by
        /// buildModeID_lm and buildModeID_rm, so both must be terrain IDs present in the grid.
        /// </summary>
        void setup_buildTerrainSelectWindow() {
            // The window is 160 wide and 800 tall at the origin. Setting alignRight then places it
            // on the right edge, and draggableX stops it from being dragged horizontally.
            buildTerrain_selectWindow = new Window(
                    new Vector2   (0, 0),
                    new Vector2     (160, 800), Globals.UI_windowColor_build, Color.White, 1, false, false);
            buildTerrain_selectWindow.name        = "buildTerrain";
            buildTerrain_selectWindow.alignRight  = true;
            buildTerrain_selectWindow.draggableX  = false;
            UIManager.I.addWindow(buildTerrain_selectWindow);

            // The visible flag is set afterwards through uiPartsDict["openZoneFolder"], which
            // relies on the button being stored under that key.
            buildTerrain_selectWindow.addUIPart(new Button("ui_folderBtn",      null, new Vector2(0*3+0+140, 3), null,                                   "openZoneFolder", "openZoneFolder", -1,       null, false, "", "Open Zone Folder"));
            buildTerrain_selectWindow.uiPartsDict["openZoneFolder"].visible = true;
                // The field is seeded with the current zone's ID and reports entry through the
                // textInput_entered action.
                buildTerrain_selectWindow.addUIPart(new UITextInput("zoneNameInput", //  zone name input
                    new Vector2     (5, 2), new Vector2(50, 10), ZoneManager.I.z.ID,
                    FontStyle.smallStats, false, null, null, "textInput_entered", false, false, true, 0, 0, -1, -1, 1));

            // This "Size" label is stored under the key sizeX. The label for Y at 28 has empty
            // text and is distinguished only by its key sizeY.
            buildTerrain_selectWindow.addUIPart(new UIPart("", null, new Vector2(0*3+0+17, 3*3+3), "Size",                                         FontStyle.smallStats, Vector2.Zero, Color.White, null, "sizeX",                                    null, null, null, null, null)); // X
                // All four size buttons share the modifyZoneSize action, and the argument string
                // selects the axis and direction. Both axes use 18x18 buttons on the same row,
                // y=14.
                buildTerrain_selectWindow.addUIPart(new Button("ui_minusBtn",      null, new Vector2(0, 14), new Vector2(18, 18),             "modifyZoneSize", "minusX",     -1,       null, false, "", "DECREASE Zone X size by 1."));
                buildTerrain_selectWindow.addUIPart(new Button("ui_plusBtn",       null, new Vector2(34, 14), new Vector2(18, 18),             "modifyZoneSize", "plusX",      -1,       null, false, "", "INCREASE Zone X size by 1."));
            buildTerrain_selectWindow.addUIPart(new UIPart("", null, new Vector2(0*3+0+67, 3*3+3), "",                                            FontStyle.smallStats, Vector2.Zero, Color.White, null, "sizeY",                                    null, null, null, null, null)); // Y
                buildTerrain_selectWindow.addUIPart(new Button("ui_minusBtn",      null, new Vector2(50, 14), new Vector2(18,  18),            "modifyZoneSize", "minusY",     -1,       null, false, "", "DECREASE Zone Y size by 1."));
                buildTerrain_selectWindow.addUIPart(new Button("ui_plusBtn",       null, new Vector2(85, 14), new Vector2(18,  18),            "modifyZoneSize", "plusY",      -1,       null, false, "", "INCREASE Zone Y size by 1."));

                // The four arrows share moveZoneContents with a direction argument. Their tooltips
                // warn that the row or column on the trailing edge is lost.
                buildTerrain_selectWindow.addUIPart(new Button("ui_arrowBtn_up",    null, new Vector2(20, 35), new Vector2(18, 18),  "moveZoneContents", "up",    -1, null, false, "", "Move entire zone upward by 1 -- deletes N edge!"));
                buildTerrain_selectWindow.addUIPart(new Button("ui_arrowBtn_down",  null, new Vector2(20, 55), new Vector2(18, 18),  "moveZoneContents", "down",  -1, null, false, "", "Move entire zone down by 1 -- deletes S edge!"));
                buildTerrain_selectWindow.addUIPart(new Button("ui_arrowBtn_right", null, new Vector2(38, 45), new Vector2(18, 18), "moveZoneContents", "right", -1, null, false, "", "Move entire zone right by 1 -- deletes E edge!"));
                buildTerrain_selectWindow.addUIPart(new Button("ui_arrowBtn_left",  null, new Vector2(2, 45), new Vector2(18, 18), "moveZoneContents", "left",  -1, null, false, "", "Move entire zone left by 1 -- deletes W edge!"));

            buildTerrain_selectWindow.addUIPart(new Button("ui_undoBtn", null, new Vector2(60, 35), new Vector2(18, 18), "undoZoneChange", "", -1, null, false, "", "Undo last terrain change.  Also possible using Ctrl+Z"));
            // Its tooltip notes that this overwrites the zone itself and does not save game
            // progress.
            buildTerrain_selectWindow.addUIPart(new Button("ui_saveBtn", null, new Vector2(60, 55),   new Vector2(18, 18), "saveZone",       "", -1, null, false, "", "Saves the current Zone. NOTE: overwrites the ORIGINAL zone! To save your game, instead use the main menu."));
            buildTerrain_selectWindow.addUIPart(new Button("ui_lightBtn",        null, new Vector2(80, 35), new Vector2(18, 18), "toggleLight",    "", -1, null, false, "", "(L) Toggles darkness."));
            buildTerrain_selectWindow.addUIPart(new Button("ui_buildSettingsBtn",null, new Vector2(80, 55), new Vector2(18, 18), "zoneEditor",     "", -1, null, false, "", "Open zone value editing window."));

            // The help text is built as one string. <n=> starts a new line, <color=Name> changes
            // the colour, and <color=> returns to the default.
            string str = "";
            str += "<color=Gold>Ctrl+F5/F6/F7<color=> - game speed";
            str += "<n=><color=Gold>Shift<color=> - increase camera pan speed";
            str += "<n=><color=Gold>Ctrl+Mwheel<color=> - zoom";
            str += "<n=><color=Gold>Alt<color=> - toggle hidden item visuals on/off";
            str += "<n=>";
            str += "<n=><color=Gold>Mclick<color=> - remove items";
            str += "<n=><color=Gold>Mclick<color=> - edit Actor/TerrainType";
            str += "<n=><color=Gold>Mwheel<color=> - adjust tile height";
            str += "<n=><color=Gold>Ctrl+click<color=> - duplicate item or actor";
            str += "<n=><color=Gold>Ctrl+R<color=> - reload Mods folder";
            str += "<n=>";
            str += "<n=><color=SkyBlue>---MODES---";
            str += "<n=><color=Gold>P<color=> - place setPiece mode";
            str += "<n=><color=Gold>G<color=> - grab area mode (Hold Ctrl to duplicate)";
            str += "<n=><color=Gold>I<color=> - terrain eyedropper";
            str += "<n=><color=Gold>T<color=> - trigger edit mode";
            str += "<n=>";
            str += "<n=><color=SkyBlue>---TRIGGERS---";
            str += "<n=><color=Gold>Rclick<color=> - add 2ndary trigger area";
            str += "<n=><color=Gold>Mclick<color=> - remove 2ndary trigger area";
            str += "<n=>";
            str += "<n=><color=SkyBlue>---WHILE HOLDING ITEMS---";
            str += "<n=><color=Gold>R<color=> - rotate item";
            str += "<n=><color=Gold>F<color=> - flip item";
            str += "<n=><color=Gold>I<color=> - set item quantity=-2 (infinite)";
            str += "<n=><color=Gold>Hold Rclick<color=> - drop 1 item per tile";
            str += "<n=><color=Gold>Rclick item 2x<color=> - toggle buried";
            str += "<n=><color=Gold>Mwheel item<color=> - adjust item offsetY";
            str += "<n=><color=Gold>Shift+Mwheel item<color=> - adjust item offsetX";
            // This icon has empty action and argument strings, so it only serves to show the
            // hotkey tooltip. The tooltip title is passed just before str.
            buildTerrain_selectWindow.addUIPart(new Button("classIcon_unknown", null,    new Vector2(120, 4), new Vector2(16, 16), "",  "",   -1, null,  false, "<color=SkyBlue>Hotkeys --------------------", str, ""));


            buildTerrain_selectWindow.addUIPart(new UIPart("", null, new Vector2(0*3+0+103+9, 22),        "Brush Size",              FontStyle.smallStats, Vector2.Zero, Color.White, null, "", null, null, null, null, null));
            // Holds the brush size value, starting at "0", under the key brushSize. The minus and
            // plus buttons beside it both use modifyBrushSize, with minus1 and plus1 as arguments.
            buildTerrain_selectWindow.addUIPart(new UIPart("", null, new Vector2(128, 36), "0",                       FontStyle.smallStats, Vector2.Zero, Color.White, null, "brushSize", null, null, null, null, null));
            buildTerrain_selectWindow.addUIPart(new Button("ui_minusBtn",      null, new Vector2(110, 34),            new Vector2(18, 18), "modifyBrushSize", "minus1", -1, null, false));
            buildTerrain_selectWindow.addUIPart(new Button("ui_plusBtn",       null, new Vector2(134, 34),            new Vector2(18, 18), "modifyBrushSize", "plus1",  -1, null, false));

            #region BuildMode Grid

            // Only gridOffset.Y is used, as the grid's top position. Its X of 10 is ignored, and
            // the grid sits at x=2 instead.
            var gridOffset = new Vector2(10, 82);
            // Cells are tile-sized. The scrollable area is ten tiles wide and 700 high, and the
            // grid is stored under the key terrainGrid.
            buildTerrain_selectGrid = new UIGrid(new Vector2(2, gridOffset.Y), Game1.tileVector2, Vector2.One, 1, 9, true, new Vector2(Game1.tileSize*10, 700), "terrainGrid", null, null );
            buildTerrain_selectGrid.canScrollWithScrollWheel = true;
            buildTerrain_selectGrid.canDragCells             = true;
            buildTerrain_selectGrid.scrollAction = true;
            buildTerrain_selectWindow.addUIPart(buildTerrain_selectGrid);
            // terrainIndex goes up for every entry, including null ones, so each button's index is
            // its position in Data.terrainTypes.Values. For example, with values [A, null, B], A
            // gets index 0 and B gets index 2.
            var terrainIndex = 0;
            foreach (var obj in Data.terrainTypes.Values) {
                if (obj != null) {
                    // Each button draws the terrain's single-sprite source rect and uses
                    // assignBuild with obj.ID as its argument. obj.ToString(true) supplies the
                    // tooltip.
                    var b = new Button("terrain", TerrainType.getSourceRect(obj.buildSelectSprite, 0, 0, 0, TerrainType.SpriteType.single, false), Vector2.Zero, Game1.tileVector2, "assignBuild", obj.ID, terrainIndex, null, false, obj.ID, obj.ToString(true), "");
                    buildTerrain_selectGrid.addUIPart (b);
                    // The button is styled after being added to the grid. This works because the
                    // grid holds the same object.
                    b.texture = obj.texture;
                    b.text = obj.buildMarkerText;
                    // Presumably lets clicks and drags reach the grid (canDragCells) unless the
                    // button's own action fires; the exact effect of this flag is not shown here.
                    b.dontInterceptClickExceptOnAction = true;
                    // The build marker text is drawn in black, in the thickIcons font, 6 pixels in
                    // from the left of the tile.
                    b.textPosition = new Vector2(6, 0);
                    b.upColor_text = Color.Black;
                    b.playFX = false;
                    b.textColor = Color.Black;
                    b.font = "thickIcons";
                    // Rotation, flip and the pR/pG/pB values are copied from the terrain type so
                    // the preview matches how that terrain is drawn.
                    b.rotation = obj.rotation;
                    b.sprEffects = obj.flip;
                    b.pR = obj.pR;
                    b.pG = obj.pG;
                    b.pB = obj.pB;
                }
                terrainIndex++;
            }

            // The window stays hidden until build mode shows it.
            buildTerrain_selectWindow.visible = false;
            // The terrain chosen for the left mouse button is outlined in lime green and the one
            // for the right button in orange, each 1 pixel thick. Both IDs must exist as keys in
            // the grid when this runs.
            buildTerrain_selectGrid.uiPartsDict[buildModeID_lm].outlineColor     = Color.LimeGreen;
            buildTerrain_selectGrid.uiPartsDict[buildModeID_lm].outlineThickness = 1;
            buildTerrain_selectGrid.uiPartsDict[buildModeID_rm].outlineColor     = Color.Orange;
            buildTerrain_selectGrid.uiPartsDict[buildModeID_rm].outlineThickness = 1;
            #endregion
        }

        #endregion
    }
}
