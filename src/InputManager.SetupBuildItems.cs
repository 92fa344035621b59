/*
 * Builds the build-mode interface: a hidden item-selection window with a row of category buttons
 * above twelve stacked grids, a hidden quantity-picker window, and six procedural editor windows.
 * setup_buildItemSelectWindow reads Data.itemTypes and Data.actorPrefabs and turns each entry into
 * a button or portrait. Each one carries the action "assignItem" or "assignActor", with the
 * entry's key as its value, and goes into the grid for its category. setup_prodecuralEditors
 * creates the editors, primes some with data and registers them hidden. Every window built here is
 * added to UIManager.I, and the editor setup needs Data.terrainTypes to hold "c_dirt1" and
 * ZoneManager.I.z to be set.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using System.Windows.Forms;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// Single shared instance, created by the static property initializer when the type is
        /// first used; the two setup methods below fill its window, grid and editor fields.
        /// </summary>
        public static InputManager I { get; } = new InputManager();

        /// <summary>
        /// Named as squared lengths, so these thresholds match plain distances of about 7.07 for
        /// ground items and about 5.48 for items in containers.
        /// </summary>
        const float treatAsDragItemLengthSquared_ground = 50;
        const float treatAsDragItemLengthSquared_container = 30;


        /// <summary>
        /// setup_prodecuralEditors builds these editors and registers them with UIManager.I; the
        /// terrain, zone, reaction and palette editors get initial data there, while the actor and
        /// body editors are created without any.
        /// </summary>
        UI.ProceduralEditorUI zoneEditor;
        UI.ProceduralEditorUI terrainTypeEditor;
        UI.ProceduralEditorUI actorEditor;
        UI.ProceduralEditorUI eReactionEditor;
        UI.ProceduralEditorUI paletteEditor;
        UI.ProceduralEditorUI bodyEditor;

        /// <summary>
        /// setup_buildItemSelectWindow builds both windows and leaves them hidden; the quantity
        /// window's only part is the grid held in the field below.
        /// </summary>
        UI.Window
            buildItem_selectWindow,
            buildItem_quantitySelectWindow;
        /// <summary>
        /// Ten-column grid with cells twice the tile size, spanning the same 334 by 66 area as its
        /// window and left empty at setup.
        /// </summary>
        UI.UIGrid
            buildItem_quantitySelectWindow_selectGrid;

        /// <summary>
        /// Builds the category button row, one grid per category, and fills those grids from the
        /// item and actor data, then builds the quantity window. After each addUIPart the button is
        /// fetched again by name from uiPartsDict to set its hover outline, so the name strings
        /// passed to the constructor must match the key used in that lookup.
        /// </summary>
        private void setup_buildItemSelectWindow()
        {
            buildItem_selectWindow = new UI.Window(new Vector2(-1, 0), new Vector2(194, 900), new Color(255, 0, 255), Color.White, 1, false, false);
            buildItem_selectWindow.name = "buildItem";
            UI.UIManager.I.addWindow(buildItem_selectWindow); 
            
            // Category buttons sit 16 units apart, at x = 2, 18, 34 and so on up to 178, all at y
            // 3, giving twelve buttons across the 194-wide window.
            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_misc", default(Rectangle?), new Vector2(2, 3), Game1.tileVector2, "buildItem_misc", "buildItem_misc", -1, Color.White, false, "Misc", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_misc"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_landscape", default(Rectangle?), new Vector2(18, 3), Game1.tileVector2, "buildItem_land", "buildItem_land", -1, Color.White, false, "Landscape", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_land"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_plant", default(Rectangle?), new Vector2(34, 3), Game1.tileVector2, "buildItem_plant", "buildItem_plant", -1, Color.White, false, "Plants", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_plant"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_furn", default(Rectangle?), new Vector2(50, 3), Game1.tileVector2, "buildItem_furn", "buildItem_furn", -1, Color.White, false, "Furnishings", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_furn"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_build", default(Rectangle?), new Vector2(66, 3), Game1.tileVector2, "buildItem_build", "buildItem_build", -1, Color.White, false, "Buildings", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_build"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_mech", default(Rectangle?), new Vector2(82, 3), Game1.tileVector2, "buildItem_mech", "buildItem_mech", -1, Color.White, false, "Mechanisms", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_mech"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_weapons", default(Rectangle?), new Vector2(98, 3), Game1.tileVector2, "buildItem_weapon", "buildItem_weapon", -1, Color.White, false, "Weapons", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_weapon"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_armor", default(Rectangle?), new Vector2(114, 3), Game1.tileVector2, "buildItem_armor", "buildItem_armor", -1, Color.White, false, "Armor", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_armor"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_tools", default(Rectangle?), new Vector2(130, 3), Game1.tileVector2, "buildItem_tool", "buildItem_tool", -1, Color.White, false, "Tools", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_tool"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_overworld", default(Rectangle?), new Vector2(146, 3), Game1.tileVector2, "buildItem_overworld", "buildItem_overworld", -1, Color.White, false, "Overworld", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_overworld"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_hazard", default(Rectangle?), new Vector2(162, 3), Game1.tileVector2, "buildItem_hazard", "buildItem_hazard", -1, Color.White, false, "Hazards", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_hazard"]).hoverOutlineThicknessMod = 1;

            buildItem_selectWindow.addUIPart(new UI.Button("ui_itemsBtn_actor", default(Rectangle?), new Vector2(178, 3), Game1.tileVector2, "buildItem_actor", "buildItem_actor", -1, Color.White, false, "Actors", "", ""));
            ((UI.Button)buildItem_selectWindow.uiPartsDict["buildItem_actor"]).hoverOutlineThicknessMod = 1;

            // Shared layout for the eleven item grids: all sit at (6, 20) with 11 columns, a
            // height of 700 and a width of one tile more than the column count, so they are
            // stacked on the same spot.
            Vector2 gridPos = new Vector2(6, 20);
            int spawnGridColumns = 11;
            float spawnGridY = 700;
            UI.UIGrid gridItem = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridItem");
            UI.UIGrid gridWeapon = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridWeapon");
            UI.UIGrid gridArmor = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridArmor");
            UI.UIGrid gridFurn = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridFurn");
            UI.UIGrid gridBuild = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridBuild");
            UI.UIGrid gridLand = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridLand");
            UI.UIGrid gridPlant = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridPlant");
            UI.UIGrid gridMech = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridMech");
            UI.UIGrid gridOverworld = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridOverworld");
            UI.UIGrid gridHazard = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridHazard");
            UI.UIGrid gridTool = new UI.UIGrid(gridPos, Game1.tileVector2, Vector2.One, 1, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridTool");
            // Every item grid except gridItem starts hidden, so gridItem, which collects items of
            // unrouted categories, is the only one shown at first.
            gridWeapon.visible = false;
            gridArmor.visible = false;
            gridFurn.visible = false;
            gridBuild.visible = false;
            gridLand.visible = false;
            gridPlant.visible = false;
            gridMech.visible = false;
            gridOverworld.visible = false;
            gridHazard.visible = false;
            gridTool.visible = false;

            // The actor grid differs from the item grids: it starts at x 4, takes its own spacing
            // and count arguments, scrolls by mouse wheel with a scrollSpeed of 44, and starts
            // hidden like the others.
            UI.UIGrid gridActor = new UI.UIGrid(new Vector2(4, 0), Game1.tileVector2, new Vector2(1, 6), 2, spawnGridColumns, true, new Vector2((Game1.tileSize * (spawnGridColumns + 1)), spawnGridY), "gridActor",null, Color.White);
            gridActor.scrollSpeed = 44;
            gridActor.canScrollWithScrollWheel = true;
            gridActor.visible = false;


            buildItem_selectWindow.addUIPart(gridItem);
            buildItem_selectWindow.addUIPart(gridWeapon);
            buildItem_selectWindow.addUIPart(gridArmor);
            buildItem_selectWindow.addUIPart(gridFurn);
            buildItem_selectWindow.addUIPart(gridBuild);
            buildItem_selectWindow.addUIPart(gridLand);
            buildItem_selectWindow.addUIPart(gridPlant);
            buildItem_selectWindow.addUIPart(gridMech);
            buildItem_selectWindow.addUIPart(gridOverworld);
            buildItem_selectWindow.addUIPart(gridHazard);
            buildItem_selectWindow.addUIPart(gridTool);
            buildItem_selectWindow.addUIPart(gridActor);
            // Set after the grid is added to the window, so the actor grid ends at y 30 and keeps
            // x 4 from its constructor, while the item grids stay at y 20.
            gridActor.position.Y = 30;



            foreach (string key in Data.itemTypes.Keys)
            {
                ItemType i = Data.itemTypes[key];
                // A type is skipped when its sprite index is 0 and its texture is empty or the
                // "items" sheet; a type with its own texture is kept even at sprite 0.
                if (i.sprite == 0 && (i.texture == "" || i.texture == "items"))
                {
                    continue; //no sprite? let's just skip over it.
                }

                // A null or empty texture falls back to the "items" sheet.
                string valStr_btnTexture = "items";
                if (!string.IsNullOrEmpty(i.texture))
                    valStr_btnTexture = i.texture;

                // The button's action is "assignItem" with the item key as its value, and its
                // tooltip shows the key on the first line and the description below it.
                UI.Button addP = new UI.Button(valStr_btnTexture, (i.getSourceRect(false,false,1)), Vector2.Zero, Game1.tileVector2,
                    "assignItem", key, -1, default(Color?), false, i.name, key + "\n " + i.description, "");
                // A value of -1 means no placement rotation; any other value is copied onto the
                // button's rotation.
                if (i.setRotWhenPlaced != -1) addP.rotation = i.setRotWhenPlaced;
                addP.hoverAction = true;
                // The item's pR, pG and pB values are copied onto the button unchanged.
                addP.pR = i.pR;
                addP.pG = i.pG;
                addP.pB = i.pB;
                addP.hoverOutlineThicknessMod = 1;

                // Divider entries become inert labels: they can't be clicked and have no tooltip
                // text, and the interactive check at the end of the loop then gives them no
                // tooltip icons either.
                if (i.special.Contains(Tactics.ItemType.specialProperty.buildModeDivider))
                {
                    addP.interactive = false;
                    addP.tooltip = "";
                    addP.tooltipTitle = "";
                }
                // Roof items get a teal outline, colour (0, 0.4, 0.4), of thickness 1.
                if (i.special.Contains(Tactics.ItemType.specialProperty.roof))
                {
                    addP.outlineThickness = 1;
                    addP.outlineColor = new Color(0, 0.4f, 0.4f);
                }

                // Routes by category: armor and accessory share the armor grid, and tool and
                // consumable share the tool grid. The hide category builds a button that is never
                // added to any grid. Every other category falls through to gridItem.
                if (i.itemCategory == Tactics.ItemType.ItemCategory.weapon)        gridWeapon.addUIPart(addP);
                else if (i.itemCategory == Tactics.ItemType.ItemCategory.armor || i.itemCategory == Tactics.ItemType.ItemCategory.accessory)  gridArmor.addUIPart(addP);
                else if (i.itemCategory == Tactics.ItemType.ItemCategory.furnishing)  gridFurn.addUIPart(addP);
                else if (i.itemCategory == Tactics.ItemType.ItemCategory.building)    gridBuild.addUIPart(addP);
                else if (i.itemCategory == Tactics.ItemType.ItemCategory.natural)     gridLand.addUIPart(addP);
                else if (i.itemCategory == Tactics.ItemType.ItemCategory.plant)       gridPlant.addUIPart(addP);
                else if (i.itemCategory == Tactics.ItemType.ItemCategory.mech)        gridMech.addUIPart(addP);
                else if (i.itemCategory == Tactics.ItemType.ItemCategory.overworld)   gridOverworld.addUIPart(addP);
                else if (i.itemCategory == Tactics.ItemType.ItemCategory.hazard)      gridHazard.addUIPart(addP);
                else if (i.itemCategory == Tactics.ItemType.ItemCategory.tool || i.itemCategory == Tactics.ItemType.ItemCategory.consumable)        gridTool.addUIPart(addP);
                else if (i.itemCategory == Tactics.ItemType.ItemCategory.hide)
                {

                }
                else gridItem.addUIPart(addP);

                // Only interactive buttons get tooltip icons, which leaves out dividers.
                if(addP.interactive) addP.tooltipIcons = i.getAvIcons(false,false,false);
            }

            // Each prefab adds two parts in a row to the actor grid: a portrait and then a 16 by
            // 22 button, both carrying "assignActor" with the prefab key.
            foreach (string key in Data.actorPrefabs.Keys)
            {
                // Keys starting with "save_" are left out of the list and also miss the
                // recalculateBodyPart_fReqs call at the end of this loop.
                if (key.StartsWith("save_")) continue;


                gridActor.addUIPart(new UI.UIActorContent("assignActor", key, "prefabPortrait", new Vector2(0, 0), null, null, 10, 10, 2, 0), -1);
                // These lines reach the part just added through the last index of uiParts, so they
                // must run right after its addUIPart. They give the portrait a source width of 1,
                // zero size, a text offset of (-8, -12) and leave it out of masking.
                gridActor.uiParts[gridActor.uiParts.Count - 1].sourceRect.Width = 1;
                gridActor.uiParts[gridActor.uiParts.Count - 1].textPosition = new Vector2(-8, -12);
                gridActor.uiParts[gridActor.uiParts.Count - 1].size = Vector2.Zero;
                gridActor.uiParts[gridActor.uiParts.Count - 1].canBeMasked = false;
                // The button has no texture; its tooltip title is the prefab key and its text is
                // the prefab's description, and like the portrait it is left out of masking.
                gridActor.addUIPart(new UI.Button("", null,new Vector2(0,0), new Vector2(16, 22), "assignActor", key, -1, null, false, key,Data.actorPrefabs[key].getDescription(true), ""), -1);
                gridActor.uiParts[gridActor.uiParts.Count - 1].canBeMasked = false;
                ((UI.Button)gridActor.uiParts[gridActor.uiParts.Count - 1]).hoverOutlineThicknessMod = 1;
                // Runs on every prefab that gets listed, while the list is being built.
                Data.actorPrefabs[key].recalculateBodyPart_fReqs();
                
            }
            // Ten placeholder pairs with the key "dummy" follow the real prefabs, adding twenty
            // parts in the same portrait-then-button order; unlike the real pairs they keep their
            // default masking and hover outline.
            for (int i = 0; i < 10; i++)
            {
                //icon
                gridActor.addUIPart(new UI.UIActorContent("assignActor", "dummy", "prefabPortrait", new Vector2(0, 0), null, null, 10, 10, 2, 0), -1);
                gridActor.uiParts[gridActor.uiParts.Count - 1].sourceRect.Width = 1;
                gridActor.uiParts[gridActor.uiParts.Count - 1].textPosition = new Vector2(-8, -12);
                gridActor.uiParts[gridActor.uiParts.Count - 1].size = Vector2.Zero;
                //button
                gridActor.addUIPart(new UI.Button("", null, new Vector2(0, 0), new Vector2(16, 22), "assignActor", "dummy", -1, null, false, "dummy", "Dummy", ""), -1);

                
            }

            // The selection window starts hidden once all grids are filled.
            buildItem_selectWindow.visible = false;





            // The quantity picker is a 334 by 66 window (167 by 33 doubled) with a parchment
            // background and border at outline thickness 2. It is registered hidden right away,
            // with its grid still empty.
            buildItem_quantitySelectWindow = new UI.Window(Vector2.Zero, new Vector2(167 * 2, 33 * 2), Globals.UI_parchmentLight, false, false,false);
            buildItem_quantitySelectWindow.borderSetTexture = "ui_parchmentBorder";
            buildItem_quantitySelectWindow.outlineThickness = 2;
            buildItem_quantitySelectWindow_selectGrid = new UI.UIGrid(new Vector2(2f, 0), Game1.tileVector2 * 2, new Vector2(1,1), 1, 10, true, new Vector2(167 * 2, 33 * 2), "gridItemQuantitySelect");
            buildItem_quantitySelectWindow.addUIPart(buildItem_quantitySelectWindow_selectGrid);
            buildItem_quantitySelectWindow.visible = false;
            UI.UIManager.I.addWindow(buildItem_quantitySelectWindow);
        }

        /// <summary>
        /// Creates six editor windows at fixed positions, primes four of them with data, and
        /// registers all six hidden with UIManager.I.
        /// </summary>
        private void setup_prodecuralEditors()
        {
            //TERRAIN TYPE EDITOR
            terrainTypeEditor = new UI.ProceduralEditorUI("terrainTypeEditor", "terrainType");
            // The terrain editor opens on the "c_dirt1" entry, so Data.terrainTypes must contain
            // that key when this runs.
            terrainTypeEditor.setupEditor(Data.terrainTypes["c_dirt1"], "c_dirt1");
            terrainTypeEditor.visible = false;
            terrainTypeEditor.position = new Vector2(120, 20);
            terrainTypeEditor.bgColor = Globals.UI_windowColor_build;

            //ACTOR EDITOR
            actorEditor = new UI.ProceduralEditorUI("actorEditor", "actor");
            // The actor editor gets no setupEditor call here, only its position, build colour and
            // hidden state.
            actorEditor.visible = false;
            actorEditor.position = new Vector2(120, 20);
            actorEditor.bgColor = Globals.UI_windowColor_build;

            //ZONE EDITOR
            zoneEditor = new UI.ProceduralEditorUI("zoneEditor", "zone");
            // Reads ZoneManager.I.z and its ID, so the zone manager must already hold a zone when
            // this runs.
            zoneEditor.setupEditor(ZoneManager.I.z, ZoneManager.I.z.ID);
            zoneEditor.visible = false;
            zoneEditor.position = new Vector2(120, 20);
            zoneEditor.bgColor = Globals.UI_windowColor_build;

            //BODY EDITOR
            //this editor is not set up here.
            bodyEditor = new UI.ProceduralEditorUI("bodyEditor", "bodyStructure");
            // The body editor is hidden and positioned like the first three, but keeps its default
            // background colour.
            bodyEditor.visible = false;
            bodyEditor.position = new Vector2(120, 20);


            //EDITORS THAT ARE NOT STARTED AS VISIBLE
            eReactionEditor = new UI.ProceduralEditorUI("eReactionEditor_terrain", "eReaction_terrain");
            // The reaction editor is primed with a placeholder ElementReaction built from empty
            // strings, two 1s and a 0, under the "c_dirt1" key with a third argument of 0.
            ElementReaction eR_dummy = new ElementReaction("", "", 1, 1, "", 0);
            eReactionEditor.setupEditor(eR_dummy, "c_dirt1",0);
            // The reaction and palette editors use black backgrounds at (200, 40), offset from the
            // build-coloured editors at (120, 20).
            eReactionEditor.bgColor = Color.Black;
            eReactionEditor.visible = false;
            eReactionEditor.position = new Vector2(200, 40);

            paletteEditor = new UI.ProceduralEditorUI("paletteEditor", "palette");
            // The palette editor is primed with a newly constructed Palette and an empty key.
            Palette dummy_palette = new Palette();
            paletteEditor.setupEditor(dummy_palette, "", 0);
            paletteEditor.bgColor = Color.Black;
            paletteEditor.visible = false;
            paletteEditor.position = new Vector2(200, 40);

            // Registration order is terrain, actor, body and zone, then reaction and palette; all
            // six are hidden at this point.
            UI.UIManager.I.addWindow(terrainTypeEditor);
            UI.UIManager.I.addWindow(actorEditor);
            UI.UIManager.I.addWindow(bodyEditor);
            UI.UIManager.I.addWindow(zoneEditor);

            UI.UIManager.I.addWindow(eReactionEditor);
            UI.UIManager.I.addWindow(paletteEditor);
        }
    }
}
