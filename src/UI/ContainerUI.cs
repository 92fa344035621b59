using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace Tactics.UI
{
    /// <summary>
    /// A UI element that displays the contents of a container, such as an inventory, loot sack, crate, etc. Also handles the UI behavior of examining items in them, such as inserting and removing items, dragging items to different items in the container, showing examine windows for items, etc.
    /// </summary>
    public class ContainerUI : Window
    {
        /// <summary>
        /// The container this UI should reference.
        /// </summary>
        public Container container;
        /// <summary>
        /// The actor ID of the portrait to display if this is an inventory UI.
        /// </summary>
        public string actorID = "";
        private int itemsPerRow = 3; // 3 for sack or inventory
        private UIActorContent portrait = null;
        /// <summary>
        /// If we are encircling a specific TileCoord, it is stored here.
        /// </summary>
        public TileCoord tcToEncircle;
        private List<string> slotKeys; // for inventory, show control keys
        private int slotHover = -1; // index of what we're hovering over
        private Vector2 itemSpacing = Vector2.One;
        private Vector2 itemSpacing_unscaled_mod = Vector2.Zero;
        /// <summary>
        /// The extra position modifier for the items, scrollbar, etc.
        /// </summary>
        public Vector2 itemsPosition = Vector2.Zero;
        /// <summary>
        /// If this UI refers to an actor's inventory, this is true.
        /// </summary>
        public bool actorInventory = false;
        /// <summary>
        /// If this UI is currently being used to use items in an actor's inventory, such as healing with an herb, this is true.
        /// </summary>
        public bool canUseItemActions = false; // use item action mode
        /// <summary>
        /// If true, the items are listed in a list instead of a grid. Shop windows use this mode.
        /// </summary>
        public bool listMode = false;
        private bool drawBgIcons = false; // draw bg icons on empty inventory slots
        private bool drawSack = true; // draw sack background or wood background for containers

        /// <summary>
        /// If true, this is the window part of ActorPage that shows squad stashes on one row and enables scrolltable extra actors on the bottom rows. Cargo area.
        /// </summary>
        public bool actorPageContainer = false;
        private float scaleContents = 2f;

        /// <summary>
        /// Create a new UI element for an inventory or container.
        /// </summary>
        /// <param name="IDnum">The window's ID number, typically KeyValues.windows.BLANK to colocate it with the character sheet or other windows.</param>
        /// <param name="name">The name of the container window. Typically blank.</param>
        /// <param name="addButtonsAndPortrait">If false, close windows and portraits are disabled, such as the shop's general container window being merged with the shopkeep window.</param>
        public ContainerUI(int IDnum, string name = "", bool addButtonsAndPortrait = true)
        {
            this.name = name;
            visible = false;
            draggableX = true;
            draggableY = true;
            pR = "pInventory";
            minX = 1;
            minY = 1;
            textColor = Color.Black;
            color = Color.White;
            slotKeys = new List<string>();
            bgColor = new Color(0f, 0f, 0f, 0.5f);
            outlineColor = Color.White;
            outlineThickness = 1;
            itemSpacing = Game1.tileVector2;

            itemSpacing_unscaled_mod = Vector2.One;

            // Actor that owns this inventory
            if (addButtonsAndPortrait)
            {
                portrait = new UIActorContent("portrait", "", "smallPortrait", new Vector2(3, 4));
                addUIPart(portrait);
                addUIPart(new Button("ui_closeWindow_big", null, new Vector2(96, -6), new Vector2(24, 24), "closeContainer", "closeWindow", IDnum));
                (uiPartsDict["closeWindow"] as Button).playFX = false;
                (uiPartsDict["closeWindow"] as Button).hoverColor = Color.Gold;
                (uiPartsDict["closeWindow"] as Button).canBePointedAtByButtonCursor = false;
                uiPartsDict["closeWindow"].visible = false;

                addUIPart(new Button("ui_lootAll", null, new Vector2(100, 4), null, "lootAll", "lootAll", -1, null, false, "Loot All"));
                (uiPartsDict["lootAll"] as Button).playFX = false;
                (uiPartsDict["lootAll"] as Button).hoverColor = Color.Gold;
                (uiPartsDict["lootAll"] as Button).canBePointedAtByButtonCursor = false;
                addUIPart(new Button("ui_listMode", null, new Vector2(80, 4), null, "listMode", "listMode", -1, null, false, "List Mode"));
                (uiPartsDict["listMode"] as Button).playFX = false;
                (uiPartsDict["listMode"] as Button).hoverColor = Color.Gold;
                uiPartsDict["listMode"].canBePointedAtByButtonCursor = true;
                uiPartsDict["listMode"].canBePointedAtByButtonCursorFromItemMode = true;
                addUIPart(new Button("ui_invSort", null, new Vector2(80, 4), null, "organize", "organize", -1, null, false, "Organize"));
                (uiPartsDict["organize"] as Button).playFX = false;
                (uiPartsDict["organize"] as Button).hoverColor = Color.Gold;
                uiPartsDict["organize"].canBePointedAtByButtonCursor = true;
                uiPartsDict["organize"].canBePointedAtByButtonCursorFromItemMode = true;
                addUIPart(new Button("ui_invOpenNew", null, new Vector2(8, 30), null, "invOpenNew", "invOpenNew", -1, null, false, "Open in New Window"));
                (uiPartsDict["invOpenNew"] as Button).playFX = false;
                (uiPartsDict["invOpenNew"] as Button).hoverColor = Color.Gold;
                (uiPartsDict["invOpenNew"] as Button).canBePointedAtByButtonCursor = false;
                uiPartsDict["invOpenNew"].visible = false;

                addUIPart(new Button("ui_cargoBtn_tab_selected", null, new Vector2(106, -26), new Vector2(52,24), "container_cargoBtn", "cargoBtn", -1));
                (uiPartsDict["cargoBtn"] as Button).playFX = true;
                (uiPartsDict["cargoBtn"] as Button).hoverColor = Color.Gold;
                (uiPartsDict["cargoBtn"] as Button).canBePointedAtByButtonCursor = false;
                uiPartsDict["cargoBtn"].canBePointedAtByButtonCursorFromItemMode = false;
                uiPartsDict["cargoBtn"].buttonCursor_changeToItemModeOnThisDirection = new Vector2(0, 1);
                uiPartsDict["cargoBtn"].tooltip = "Cargo";
                uiPartsDict["cargoBtn"].visible = false;
                addUIPart(new Button("ui_stashBtn_tab_selected", null, new Vector2(162, -26), new Vector2(52, 24), "container_stashBtn", "stashBtn", -1));
                (uiPartsDict["stashBtn"] as Button).playFX = true;
                (uiPartsDict["stashBtn"] as Button).hoverColor = Color.Gold;
                (uiPartsDict["stashBtn"] as Button).canBePointedAtByButtonCursor = true;
                uiPartsDict["stashBtn"].canBePointedAtByButtonCursorFromItemMode = false;
                uiPartsDict["stashBtn"].tooltip = "Stash";
                uiPartsDict["stashBtn"].visible = false;
                addUIPart(new Button("ui_crewItemBtn_tab_selected", null, new Vector2(218, -26), new Vector2(52, 24), "container_crewItemBtn", "crewItemBtn", -1));
                (uiPartsDict["crewItemBtn"] as Button).playFX = true;
                (uiPartsDict["crewItemBtn"] as Button).hoverColor = Color.Gold;
                (uiPartsDict["crewItemBtn"] as Button).canBePointedAtByButtonCursor = true;
                uiPartsDict["crewItemBtn"].canBePointedAtByButtonCursorFromItemMode = false;
                uiPartsDict["crewItemBtn"].tooltip = "Party";
                uiPartsDict["crewItemBtn"].visible = false;

                float listXpos = 284f;
                float listXpos2 = 354f;
                if (!Globals.CONTAINER_LIST_DRAW_VALUE_FIRST)
                {
                    listXpos += 52f;
                    listXpos2 -= 52f + 36f;
                }

                addUIPart(new UIPart("ui_list_valueIcon", null, new Vector2(listXpos, 7), null, "labelValue"));
                addUIPart(new UIPart("ui_list_quantityIcon", null, new Vector2(listXpos2, 11), null, "labelQuantity"));
                uiPartsDict["labelValue"].visible = false;
                uiPartsDict["labelQuantity"].visible = false;
                addUIPart(new UIActorContent("playerCargo", "", "playerCargo", new Vector2(10, -20))); // player cargo icon
                uiPartsDict["playerCargo"].visible = false;

                addUIPart(new UIPart(new Vector2(240, -38), "", "thickIcons", null, null, "swapHotkey"));
            }

            // The scrollbar over the item area
            addUIPart(new UISlider("scrollbar", new Vector2(100, 8), false, 100, 0, 0, 100, "", ""));
            (uiPartsDict["scrollbar"] as UISlider).texture_sliderBar = "ui_sliderBar_cargo_vert_y301";
            (uiPartsDict["scrollbar"] as UISlider).texture_sliderHandle = "ui_sliderHandle_cargo_vert";
            (uiPartsDict["scrollbar"] as UISlider).texture_sliderHandle_hover = "ui_sliderHandle_cargo_vert_hover";
            (uiPartsDict["scrollbar"] as UISlider).texture_sliderHandle_held = "ui_sliderHandle_cargo_vert_held";
            (uiPartsDict["scrollbar"] as UISlider).extraBarPastHandle = 22f;
            uiPartsDict["scrollbar"].visible = false;
            uiPartsDict["scrollbar"].canBePointedAtByButtonCursor = false;
        }

        /// <summary>
        /// Set what container this UI element should reference.
        /// </summary>
        /// <param name="c">The container to assign to this element.</param>
        /// <param name="actorID">The actor ID of this container's owner, if applicable.</param>
        /// <param name="screenPos">If you wish to set the display position, typically such as aligning it to the screen position where a looted chest is.</param>
        /// <param name="tc">If used, draws an encircle icon around the tile coord position and draws a line to this window's position. If displayed over an already assigned window, does not change the position but displays the circle icon.</param>
        /// <param name="actorInventory">If true, this is an actor's inventory, which displays specific elements such as the portrait, 1/2 keyboard shortcut icons, grid mode turned off, etc.</param>
        /// <param name="encircleActor">If true, draws an encircle icon around the actor's <paramref name="actorID"/>. If displayed over an already assigned window, does not change the position but displays the circle icon.</param>
        /// <param name="useExactScreenPos">If true, does not adjust the position of the window to the nearest screen location and allows it to overlap over the screen edge. If false, will try to force window to remain on the screen.</param>
        /// <param name="doNotAdjustMe">If true, does not align the window to be within the screen area. Typically used by persistent windows that would not normally move, such as cargo, stash, or crew windows.</param>
        /// <param name="stashCargoCrewButtons">If true, draws the navigation buttons at the top (cargo, stash, crew).</param>
        /// <param name="showCloseWindowButton">If true, allows players to close the window. Some windows do not allow this.</param>
        public void assignContainer(Container c, string actorID, Vector2? screenPos = null, TileCoord tc = null, bool actorInventory = false, bool encircleActor = false, bool useExactScreenPos = false, bool doNotAdjustMe = false, bool stashCargoCrewButtons = false, bool showCloseWindowButton = true)
        {
            visible = true;
            actorPageContainer = false;
            container = c;
            tcToEncircle = null;
            actorIDToEncircle = "";
            if (c == null) return;
            if (!stashCargoCrewButtons && !Globals.tradeMode) listMode = false;

            slotKeys.Clear();

            if (!string.IsNullOrEmpty(actorID)) this.actorID = actorID;
            if (portrait != null) portrait.value = actorID;

            if (uiPartsDict.ContainsKey("scrollbar")) uiPartsDict["scrollbar"].visible = false;
            if (uiPartsDict.ContainsKey("actorGrid")) uiPartsDict["actorGrid"].visible = false;

            uiPartsDict["labelValue"].visible = false;
            uiPartsDict["labelQuantity"].visible = false;
            uiPartsDict["invOpenNew"].visible = false;
            // size the container
            if (actorInventory) setup_as_actor();
            else setup_as_item(c.items.Length, c.style);

            if (tc != null)
            {
                tcToEncircle = tc;
                // The window is centred horizontally over the tile and lifted so its bottom edge
                // sits 30 pixels above the tile's screen point. For example, a 200x150 window over
                // a tile at (500, 400) is placed at (400, 220).
                if (!useExactScreenPos) position = Game1.camera.getTileCoordScreenPosition(tc) - new Vector2(this.size.X / 2f, this.size.Y + 30);
            }
            else if (encircleActor && !string.IsNullOrEmpty(actorID))
            {
                actorIDToEncircle = actorID;
                position = Game1.camera.getActorScreenPosition(ZoneManager.I.getActor(actorID), 1);

                if (!useExactScreenPos)
                {
                    if (position.X < Game1.screenRectangle.Width / 2 + 20) position -= new Vector2(size.X + 50, size.Y / 2f);
                    else position += new Vector2(50F, -size.Y / 2);
                }
            }

            if (screenPos != null)
            {
                position = screenPos.Value - new Vector2(size.X / 2, size.Y + 50);
                // With an exact screen position, the centred placement from the line above is
                // replaced, so the window's top-left corner lands on the given point.
                if (useExactScreenPos) position = screenPos.Value; // align left edge with where they queued up the command for this window
            }
            if (!doNotAdjustMe)
            {
                // Overlap adjustment runs only when the window is tied to an actor and no explicit
                // position was given, so a caller's chosen position is never shifted.
                if (actorID != "" && screenPos == null) UIManager.I.adjustForOverlap(this);
                if (!useExactScreenPos) alignWindow();
            }

            float yAdjust = -3f; 
            if (uiPartsDict.ContainsKey("lootAll"))
            {
                uiPartsDict["closeWindow"].position.X = size.X + yAdjust - 17f;
                uiPartsDict["closeWindow"].position.Y = -4f;
                if (drawSack)
                {
                    uiPartsDict["closeWindow"].position.X += 2f;
                    uiPartsDict["closeWindow"].position.Y += -1f;
                }
                uiPartsDict["lootAll"].position.X = size.X + yAdjust - 34f;

                uiPartsDict["listMode"].position.X = 4f;
                uiPartsDict["organize"].position.X = 18f;

                (uiPartsDict["closeWindow"] as Button).value = name;
                (uiPartsDict["lootAll"] as Button).name = name;
                (uiPartsDict["listMode"] as Button).name = name;
                (uiPartsDict["organize"] as Button).name = name;
                uiPartsDict["lootAll"].visible = true;
            }
            // hide the loot button in trade mode
            bool _tradeMode = Globals.tradeMode;
            if (container.shopContainer) _tradeMode = true; // hide close and loot button for shopkeep
            uiPartsDict["closeWindow"].visible = showCloseWindowButton;
            if (uiPartsDict.ContainsKey("lootAll"))
            {
                uiPartsDict["lootAll"].visible = !_tradeMode;
                // The loot-all button is hidden for large containers (50 or more slots), for
                // tabbed stash, cargo or party views, and for windows that cannot be closed,
                // whatever the trade mode.
                if (c.items.Length >= 50 | stashCargoCrewButtons | !showCloseWindowButton) uiPartsDict["lootAll"].visible = false;
            }

            // Index 1 of the extra hitboxes belongs to the tab strip. It is zeroed here so that a
            // previous tabbed layout does not leave a clickable strip above a plain container.
            if (extraCollisionSize.Count > 1) extraCollisionSize[1] = new Vector2(0, 0); // clear expandable container tooltip/ lightning / cloned pc item switching to item mode option

            // stash / player inventory tab buttons
            uiPartsDict["stashBtn"].visible = false;
            uiPartsDict["cargoBtn"].visible = false;
            uiPartsDict["crewItemBtn"].visible = false;
            uiPartsDict["swapHotkey"].visible = false;
            uiPartsDict["playerCargo"].visible = false;
            uiPartsDict["listMode"].canBePointedAtByButtonCursor = false;
            if (stashCargoCrewButtons)
            {
                uiPartsDict["stashBtn"].visible = true;
                uiPartsDict["cargoBtn"].visible = false;
                uiPartsDict["crewItemBtn"].visible = true;
                uiPartsDict["swapHotkey"].visible = true;
                uiPartsDict["listMode"].canBePointedAtByButtonCursor = true;
                uiPartsDict["playerCargo"].visible = false;

                (uiPartsDict["stashBtn"] as Button).value = name;
                (uiPartsDict["cargoBtn"] as Button).value = name;
                (uiPartsDict["crewItemBtn"] as Button).value = name;
                // The tabs are right-aligned against the window edge with a 20 pixel margin: party
                // is rightmost, stash is to its left, and cargo is left of stash. With a 400 wide
                // window and 52 wide tabs, party is at 328, stash at 276 and cargo at 224.
                uiPartsDict["stashBtn"].position.X = size.X - uiPartsDict["stashBtn"].size.X - uiPartsDict["crewItemBtn"].size.X - 20;
                uiPartsDict["cargoBtn"].position.X = size.X - uiPartsDict["cargoBtn"].size.X - uiPartsDict["crewItemBtn"].size.X - uiPartsDict["stashBtn"].size.X - 20;
                uiPartsDict["crewItemBtn"].position.X = size.X - uiPartsDict["crewItemBtn"].size.X - 20;

                // This hitbox spans the three tab widths above the window (y from -26 to 0), so
                // clicks on the tabs count as hits on this window.
                setExtraHitbox(new Vector2(this.size.X - uiPartsDict["cargoBtn"].size.X - uiPartsDict["stashBtn"].size.X - uiPartsDict["crewItemBtn"].size.X - 20, -26), new Vector2(uiPartsDict["cargoBtn"].size.X * 3, 26), 1);

                if (!uiPartsDict.ContainsKey("gp"))
                {
                    // The gold display is created once and reused on later assignments, because
                    // the key check above skips it after the first time; it re-reads the money
                    // every 0.1 s.
                    addUIPart(new UIDynamicText(new Vector2(38, 4), "", "thickIconsRevise", Globals.UI_stoneLighter, "", "gp"));
                    (uiPartsDict["gp"] as UIDynamicText).assignText("<icon=ui_gp><dropShadow_math=m:money=71,71,89>", 250, "", 1, 0.1f);
                    uiPartsDict["gp"].canBePointedAtByButtonCursor = false;
                    uiPartsDict["gp"].size = new Vector2(250, 32);
                    uiPartsDict["gp"].textDropShadow = true;
                    uiPartsDict["gp"].textDropShadowColor = Globals.UI_stoneDark;
                    uiPartsDict["gp"].textDropShadowOffset = new Vector2(1, 1);
                    uiPartsDict["gp"].interactive = false;
                }
                uiPartsDict["gp"].visible = true;
                // Gold is shown only for the shared stash and cargo views, not when the window
                // belongs to an actor.
                if (actorID != "") uiPartsDict["gp"].visible = false;

                uiPartsDict["stashBtn"].texture = "ui_stashBtn_tab_unselected";
                uiPartsDict["cargoBtn"].texture = "ui_cargoBtn_tab_unselected";
                uiPartsDict["crewItemBtn"].texture = "ui_crewItemBtn_tab_unselected";
                uiPartsDict["crewItemBtn"].text = "";

                // Only the tab matching the shown container gets the selected texture and label.
                // For any other container, both tabs stay unselected.
                if (container == Game1.currentGameState.stashInventory)
                {
                    uiPartsDict["stashBtn"].texture = "ui_stashBtn_tab_selected";
                    uiPartsDict["stashBtn"].textPosition = new Vector2(-141, 4);
                    uiPartsDict["stashBtn"].text = "STASH";
                    uiPartsDict["stashBtn"].font = "thickIcons2";
                    (uiPartsDict["stashBtn"] as Button).upColor_text = Color.Black;
                    (uiPartsDict["stashBtn"] as Button).hoverColor_text = Color.Black;
                    (uiPartsDict["stashBtn"] as Button).hoverColor = Color.White;
                    (uiPartsDict["cargoBtn"] as Button).hoverColor = Color.Gold;
                    uiPartsDict["cargoBtn"].text = "";
                    bringUIPartToFront("stashBtn");
                    uiPartsDict["playerCargo"].textColor = Color.Gray;
                    // The negative depth modifier keeps the cargo icon behind the window, so
                    // tooltips drawn over it are not covered.
                    uiPartsDict["playerCargo"].depthMod = -2000; // send it to back of window so tooltips render nicely
                    uiPartsDict["playerCargo"].position.Y = -26;
                }
                if (container == Game1.currentGameState.cargoInventory)
                {
                    uiPartsDict["cargoBtn"].texture = "ui_cargoBtn_tab_selected";
                    uiPartsDict["cargoBtn"].textPosition = new Vector2(-91, 4);
                    uiPartsDict["cargoBtn"].text = "CARGO";
                    uiPartsDict["cargoBtn"].font = "thickIcons2";
                    (uiPartsDict["cargoBtn"] as Button).upColor_text = Color.White;
                    (uiPartsDict["cargoBtn"] as Button).hoverColor_text = Color.White;
                    (uiPartsDict["cargoBtn"] as Button).hoverColor = Color.White;
                    (uiPartsDict["stashBtn"] as Button).hoverColor = Color.Gold;
                    uiPartsDict["stashBtn"].text = "";
                    bringUIPartToFront("cargoBtn");
                    uiPartsDict["playerCargo"].textColor = Color.White;
                    uiPartsDict["playerCargo"].depthMod = 0;
                    uiPartsDict["playerCargo"].position.Y = -20;
                }
            }


            // list mode button
            uiPartsDict["organize"].visible = c.items.Length > 50; //hide for shared inventories
            uiPartsDict["listMode"].visible = c.items.Length > 50;
            // Sack-drawn containers always stay in grid mode, so list mode is forced off here even
            // if the caller had set it.
            if (drawSack) {
                uiPartsDict["organize"].visible = false;
                uiPartsDict["listMode"].visible = false;
                listMode = false;
            }
            // Keybinding hints are refreshed last, after every button's visibility has been
            // decided.
            InputManager.I.refreshUIKeybindingInfo();
        }


        /// <summary>
        /// When displaying an ActorPage, this assigns the container to display as a list or grid of many actor's inventories. Sets the window up to display in a special manner that allows actor switching, scrolling, etc.
        /// </summary>
        /// <param name="actors">The list of actors we can display.</param>
        /// <param name="enableCargoStashButtons">If true, draws the cargo, stash, crew buttons at the top.</param>
        public void assignContainer_asActorPage(List<Actor> actors, bool enableCargoStashButtons)
        {
            visible = true;
            actorPageContainer = true;
            container = null;
            tcToEncircle = null;
            actorIDToEncircle = "";

            // The actor page reuses the list-mode choice last remembered for the stash.
            listMode = InputManager.I.stash_listModeLast;


            // The width fits at least 11 cells plus 16 pixels of padding. The height is always 9
            // rows, because Min(9, 9) is 9.
            size.X = (itemSpacing.X + Game1.tileSize) * System.Math.Max(11, itemsPerRow) + 16f;
            size.Y = (itemSpacing.Y + 1 + Game1.tileSize) * System.Math.Min(9, 9);
            size = size + new Vector2(0f, -2f);
            uiPartsDict["labelValue"].visible = false;
            uiPartsDict["labelQuantity"].visible = false;


            // clean up sides
            size = size + new Vector2(4, 4);



            itemsPosition = Globals.POSITION_CONTAINERUI_ITEMS_GRID_OFFSET;
            size = size + itemsPosition;
            // Room for half the scrollbar width plus 6 pixels is always reserved, even when the
            // scrollbar is later left hidden.
            size.X += uiPartsDict["scrollbar"].size.X / 2 + 6;
            float yAdjust = -3f;
            uiPartsDict["closeWindow"].position.X = size.X + yAdjust - 17f;
            uiPartsDict["closeWindow"].position.Y = -4;

            slotKeys.Clear();

            portrait.value = "";
            if (uiPartsDict.ContainsKey("scrollbar")) uiPartsDict["scrollbar"].visible = false;
            if (uiPartsDict.ContainsKey("actorGrid")) uiPartsDict["actorGrid"].visible = false;


            uiPartsDict["labelValue"].visible = false;
            uiPartsDict["labelQuantity"].visible = false;

            // "cargoBtn" visibility here still holds its value from the previous assignment,
            // because it is reset only further down.
            if (uiPartsDict["cargoBtn"].visible) uiPartsDict["invOpenNew"].visible = true;
            if (uiPartsDict.ContainsKey("gp")) uiPartsDict["gp"].visible = false;
            borderSetTexture = "ui_cargoBorder";
            bgColor = Globals.UI_parchmentInk;
            uiPartsDict["lootAll"].visible = false;

            // The tab-strip hitbox is cleared first, then set again below, depending on which tabs
            // end up visible.
            setExtraHitbox(null,new Vector2(0,0), 1); // clear expandable container tooltip/ lightning / cloned pc item switching to item mode option

            // stash / player inventory tab buttons
            uiPartsDict["stashBtn"].visible = true;
            uiPartsDict["cargoBtn"].visible = false;
            uiPartsDict["crewItemBtn"].visible = true;
            if (!enableCargoStashButtons)
            {
                uiPartsDict["stashBtn"].visible = false;
                uiPartsDict["cargoBtn"].visible = false;
                uiPartsDict["crewItemBtn"].visible = false;
            }
            uiPartsDict["playerCargo"].visible = true;

            (uiPartsDict["stashBtn"] as Button).value = name;
            (uiPartsDict["cargoBtn"] as Button).value = name;
            (uiPartsDict["crewItemBtn"] as Button).value = name;
            uiPartsDict["stashBtn"].position.X = size.X - uiPartsDict["stashBtn"].size.X - uiPartsDict["crewItemBtn"].size.X - 20;
            uiPartsDict["cargoBtn"].position.X = size.X - uiPartsDict["cargoBtn"].size.X - uiPartsDict["crewItemBtn"].size.X - uiPartsDict["stashBtn"].size.X - 20;
            uiPartsDict["crewItemBtn"].position.X = size.X - uiPartsDict["crewItemBtn"].size.X - 20;
            // The hitbox starts at the leftmost visible tab and is three tab widths wide. When no
            // tabs are visible, it collapses to zero.
            if (uiPartsDict["cargoBtn"].visible) setExtraHitbox(new Vector2(this.size.X - uiPartsDict["cargoBtn"].size.X - uiPartsDict["stashBtn"].size.X - uiPartsDict["crewItemBtn"].size.X - 20, -26), new Vector2(uiPartsDict["cargoBtn"].size.X * 3, 26), 1);
            else if (uiPartsDict["stashBtn"].visible) setExtraHitbox(new Vector2(this.size.X - uiPartsDict["stashBtn"].size.X - uiPartsDict["crewItemBtn"].size.X - 20, -26), new Vector2(uiPartsDict["stashBtn"].size.X * 3, 26), 1);
            else setExtraHitbox(new Vector2(0,0), new Vector2(0, 0), 1);

            uiPartsDict["stashBtn"].texture = "ui_stashBtn_tab_unselected";
            uiPartsDict["cargoBtn"].texture = "ui_cargoBtn_tab_unselected";
            uiPartsDict["crewItemBtn"].texture = "ui_crewItemBtn_tab_selected";

            (uiPartsDict["stashBtn"] as Button).hoverColor = Color.Gold;
            uiPartsDict["stashBtn"].text = "";
            (uiPartsDict["cargoBtn"] as Button).hoverColor = Color.Gold;
            uiPartsDict["cargoBtn"].text = "";
            uiPartsDict["crewItemBtn"].textPosition = new Vector2(-191, 4);
            uiPartsDict["crewItemBtn"].text = "PARTY";
            uiPartsDict["crewItemBtn"].font = "thickIcons2";
            (uiPartsDict["crewItemBtn"] as Button).upColor_text = Color.Black;
            (uiPartsDict["crewItemBtn"] as Button).hoverColor_text = Color.Black;
            (uiPartsDict["crewItemBtn"] as Button).hoverColor = Color.White;
            bringUIPartToFront("crewItemBtn");
            uiPartsDict["playerCargo"].textColor = Color.Gray;
            uiPartsDict["playerCargo"].depthMod = -2000;
            uiPartsDict["playerCargo"].position.Y = -26;
            // The actor grid is built after size and tab positions are final, because the grid's
            // width and the scrollbar placement read size.
            setup_actorPage(actors);

            // list mode button
            uiPartsDict["listMode"].visible = false;
            uiPartsDict["organize"].visible = false;
        }


        /// <summary>
        /// Sets up the window for displaying in a window drawn by another menu or a window, such as action queues or loot minigame containers. Does not draw additional UI elements, backgrounds, or text elements.
        /// </summary>
        /// <param name="c">The container to attach to this element.</param>
        /// <param name="actorID">The actor ID if this is an actor's inventory, otherwise it is an empty string.</param>
        /// <param name="itemSpacing_unscaled_mod">The element is magnified, then an additional spacing modification is added to this too.</param>
        /// <param name="scaleContents">The multiplier of how much magnification should occur on the container items, added to the Game1.tileSize value.</param>
        /// <param name="itemsPerRow">Overrides how many items should appear per row.</param>
        /// <param name="maxRows">Overrides how many item rows should be allowed to appear. A scrollbar is not used.</param>
        /// <param name="enableOrganizeButton">If true, shows the organize button for the container.</param>
        /// <param name="assignedToWindow">The owner of this element to which user input would be sent.</param>
        public void assignContainer_as_windowPart(Container c, string actorID, Vector2 itemSpacing_unscaled_mod, float scaleContents, int itemsPerRow = -1, int maxRows = -1, bool enableOrganizeButton = false, Window assignedToWindow = null)
        {
            visible = true;
            actorPageContainer = false;
            container = c;
            tcToEncircle = null;
            actorIDToEncircle = "";
            // A null container still leaves the window visible with its old layout; only the
            // references are cleared.
            if (c == null) return;


            slotKeys.Clear();
            setup_as_windowPart(c.items.Length, itemSpacing_unscaled_mod, scaleContents, itemsPerRow, assignedToWindow);

            // The height is capped to maxRows rows, but only when that is fewer than the rows the
            // layout already produced. There is no scrollbar in this mode, so slots past the cap
            // are simply not shown.
            if (maxRows != -1) if (maxRows < size.Y / (itemSpacing.Y + Game1.tileSize)) { size.Y = (itemSpacing.Y + Game1.tileSize) * maxRows; }

            // list mode button
            if (uiPartsDict.ContainsKey("organize"))
            {
                uiPartsDict["organize"].visible = enableOrganizeButton; // display if explicitly told to
                bringUIPartToFront("organize");
            }

        }

        /// <summary>
        /// This lays the window out as an actor's 3-wide inventory. The sack, palette, background
        /// and border depend on whether the actor is controllable or incapacitated.
        /// </summary>
        private void setup_as_actor()
        {
            anim_scaleOffset = 0.05f;
            drawSack = true;
            highlight = false;
            outlineThickness = 0;
            borderSetTexture = "";
            drawBgIcons = true;
            pR = "pInventory";
            itemsPerRow = 3;

            Actor actorHere = ZoneManager.I.getActor(actorID);
            if (actorHere != null)
            {
                // The actor's cloth palette recolours the sack unless it is the "pB" palette, in
                // which case the default inventory palette stays.
                if (actorHere.clothPalette != "pB") pR = actorHere.clothPalette;
                if (!Data.actorTypes_array[actorHere.actorTypeIDnum].humanoid) itemsPerRow = 3;
            }
            (uiPartsDict["lootAll"] as Button).value = actorID;
            actorInventory = true;
            if (actorHere!=null)
            {
                if (actorHere.isControllable())
                {
                    bgColor = Globals.color_friendlyInventoryBG;
                    // Only controllable actors get the two item hotkey labels. Draw prints them
                    // across the first slots, left to right.
                    slotKeys.Add(ControlsManager.I.getKeyStringOfCommand("item1", -1, true, true, 2, false));
                    slotKeys.Add(ControlsManager.I.getKeyStringOfCommand("item2", -1, true, true, 2, false));
                }
                else
                {
                    if (ZoneManager.I.getActor(actorID).incapacitated)
                       { drawSack = false; outlineThickness = 2; borderSetTexture = "ui_skullBorder"; }
                    if (!Data.actorTypes_array[ZoneManager.I.getActor(actorID).actorTypeIDnum].humanoid) drawBgIcons = false;
                    bgColor = Globals.color_enemyInventoryBG;
                }
            }


            // Each slot takes two item spacings, so with 3 per row the window is 6 spacings square
            // before the items offset is added.
            size = itemSpacing * 2 * (float)itemsPerRow;
            itemsPosition = Globals.POSITION_CONTAINERUI_ITEMS_GRID_OFFSET;
            size = size + itemsPosition;
            if (uiPartsDict.ContainsKey("gp")) uiPartsDict["gp"].visible = false;
            setExtraHitbox(new Vector2(-15, -12), new Vector2(164, 176), 0); // left edge nice for luggage despite being messy
            // For windows under 4 per row, the base hitbox is shrunk by 32 in each direction, so
            // small actor windows overlap nearby dialogs less.
            if (itemsPerRow < 4) setExtraHitbox(null,extraCollisionSize[0] - new Vector2(32, 32), 0); // allow smaller actor 3x3 window to overlap over other dialog boxes better
            setup_buttonCursorPointers(true, itemsPosition, 2, itemsPerRow, Vector2.Zero, false, 0, 84);
        }

        /// <summary>
        /// Layout for a plain container. Items per row come from the slot count, and the size is
        /// clamped to at most 12 columns and 7 rows (9 in list or stash/cargo layouts).
        /// </summary>
        private void setup_as_item(int numSlots, string containerStyle)
        {
            highlight = false;
            // For a square slot count, the root gives the columns. Otherwise the count is divided
            // by 7 with integer division. For example, 84 slots gives 12 columns and 7 rows, 16
            // slots gives 4x4, and 10 slots gives 10/7 = 1 column.
            float iPerRow = (float)System.Math.Sqrt(numSlots);
            if (iPerRow % 1 != 0) iPerRow = numSlots / 7;
            // Six slots is special-cased as 2 per row, which gives 3 rows.
            if (numSlots == 6) itemsPerRow = 2;
            else itemsPerRow = (int)System.Math.Min(12, iPerRow);
            if (listMode) itemsPerRow = 1;

            actorID = "";
            actorIDToEncircle = "";
            // At least 1 per row, so the division below cannot be by zero. A container of 0 slots
            // gets 1 column and 0 rows.
            itemsPerRow = System.Math.Max(itemsPerRow, 1);
            int numRows = (int)(numSlots / itemsPerRow);
            anim_scaleOffset = 0.05f;
            borderSetTexture = "";
            outlineThickness = 0;
            drawSack = false;
            pR = "pInventory";
            if (uiPartsDict.ContainsKey("lootAll")) (uiPartsDict["lootAll"] as Button).value = "";
            // A named style always wins: it becomes the border texture, and the sack is not drawn.
            if (containerStyle != "")
            {
                outlineThickness = 2;
                borderSetTexture = containerStyle;
            }
            else
            {
                switch (numSlots)
                {
                    // Only unstyled 9, 16 and 25 slot containers are drawn as square sacks, with
                    // rows equal to columns. Every other unstyled size gets a wooden border.
                    case 9: { drawSack = true; listMode = false; itemsPerRow = (int)System.Math.Min(12, iPerRow); numRows = itemsPerRow; break; }
                    case 16: { drawSack = true; listMode = false; itemsPerRow = (int)System.Math.Min(12, iPerRow); numRows = itemsPerRow; break; }
                    case 25: { drawSack = true; listMode = false; itemsPerRow = (int)System.Math.Min(12, iPerRow); numRows = itemsPerRow; break; }
                    default: { outlineThickness = 2; borderSetTexture = "ui_woodBorder"; break; }
                }
            }
            // The shared cargo and stash containers use the wide list-sized layout even in grid
            // mode, so switching tabs or modes keeps the window the same size.
            bool cargoStashOn = Game1.currentGameState.cargoInventory == container | Game1.currentGameState.stashInventory == container;
            drawBgIcons = false;
            actorInventory = false;
            bgColor = Globals.color_itemInventoryBG;
            if (container.bgColor != "")
                bgColor = Data.getColor(container.bgColor);
            // For example, 84 slots at 12 per row give 12 cells wide and 7 rows tall. Extra rows
            // are reached through the scrollbar.
            size.X = (itemSpacing.X + Game1.tileSize) * System.Math.Min(12, itemsPerRow);
            size.Y = (itemSpacing.Y + Game1.tileSize) * System.Math.Min(7, numRows);
            if (listMode | cargoStashOn) {
                size.X = (itemSpacing.X + Game1.tileSize) * System.Math.Max(11, itemsPerRow) + 16f;
                size.Y = (itemSpacing.Y + 1 + Game1.tileSize) * System.Math.Min(9, numRows);
                size = size + new Vector2(0f, -2f);
                uiPartsDict["labelValue"].visible = true;
                uiPartsDict["labelQuantity"].visible = true;
            }

            // clean up sides
            if (!listMode & cargoStashOn) size = size + new Vector2(-3f, 18f);
            size = size + new Vector2(4, 4);
            itemsPosition = Globals.POSITION_CONTAINERUI_ITEMS_GRID_OFFSET;
            size = size + itemsPosition;
            // When re-laid out while encircling a tile, the window is re-centred above that tile
            // using the new size.
            if (tcToEncircle != null) position = Game1.camera.getTileCoordScreenPosition(tcToEncircle) - new Vector2(this.size.X / 2f, this.size.Y + 50);
            if (drawSack)
            {
                // The sack art overhangs the window, so its hitbox extends 15 pixels left, 12 up,
                // and past the far edges.
                setExtraHitbox(new Vector2(-15, -12), size + new Vector2(25, 17), 0);
            }
            else
            {
                setExtraHitbox(new Vector2(-4, -4), size + new Vector2(8, 8), 0);
            }
            uiPartsDict["scrollbar"].visible = false;
            // A scrollbar is needed past 84 slots (12x7 visible) and always in list mode, where
            // only 9 rows show.
            bool showScrollbar = numSlots > 84 | listMode;
            // Cargo and stash reserve scrollbar width even without a scrollbar, so the width
            // matches between tabs.
            if (showScrollbar | cargoStashOn) size.X += uiPartsDict["scrollbar"].size.X / 2 + 6;
            if (showScrollbar) {
                setup_scrollbar(numRows, numSlots);
            }
            int maxItems = 84;
            // In list mode, only the first 9 slots get cursor pointers, matching the 9 visible
            // rows.
            if (listMode) maxItems = 9;

            setup_buttonCursorPointers(true, itemsPosition, 2, itemsPerRow, Vector2.One, false, 0, maxItems);
        }

        /// <summary>
        /// Layout for an element drawn inside another window. There is no background or border, and
        /// the size uses the given per-row count with no clamping.
        /// </summary>
        private void setup_as_windowPart(int numSlots, Vector2 itemSpacing_unscaled_mod, float scaleContents = 1f, int itemsPerRowOverride = -1, Window assignedToWindow = null)
        {
            highlight = false;
            if (numSlots == 6) itemsPerRow = 2;
            else itemsPerRow = (int)System.Math.Sqrt(numSlots);
            // The caller's per-row override replaces the square-root guess. Without it, a
            // non-square count truncates, for example 10 slots give 3 per row.
            if (itemsPerRowOverride != -1) itemsPerRow = itemsPerRowOverride;
            this.itemSpacing_unscaled_mod = itemSpacing_unscaled_mod;
            this.scaleContents = scaleContents;

            anim_scaleOffset = 0;
            borderSetTexture = "";
            outlineThickness = 0;
            drawSack = false;
            bgColor = Color.Transparent;
            size.X = (itemSpacing.X + Game1.tileSize) * itemsPerRow;
            size.Y = (itemSpacing.Y + Game1.tileSize) * (numSlots / itemsPerRow);
            itemsPosition = Vector2.Zero;
            setup_buttonCursorPointers(true, itemsPosition, 2, itemsPerRow, Vector2.Zero, false, 0, maxItems: 84, assignAsWindowPart: assignedToWindow);
        }

        /// <summary>
        /// The scroll range is the row count minus the 7 visible rows, so 20 rows scroll from 0 to
        /// 13.
        /// </summary>
        private void setup_scrollbar(int numRows, int numSlots)
        {
            // Outside the actor page, the slider drives this window's own item offset rather than
            // a grid.
            if (!actorPageContainer) (uiPartsDict["scrollbar"] as UISlider).scrollThisGrid = null;
            uiPartsDict["scrollbar"].visible = true;
            uiPartsDict["scrollbar"].position.X = size.X - uiPartsDict["scrollbar"].size.X + 2;
            uiPartsDict["scrollbar"].position.Y = 22;
            uiPartsDict["scrollbar"].size.Y = size.Y - 28;
            (uiPartsDict["scrollbar"] as UISlider).num = 0;
            // Base hitbox index 0 grows 16 pixels wider to cover the scrollbar.
            if (extraCollisionSize.Count >= 1) extraCollisionSize[0] += new Vector2(16, 0);
            (uiPartsDict["scrollbar"] as UISlider).max = numRows - 7;

            // break rows into chunks for sales inventory of pirates to allow faster scrolling over menus
            if (!listMode)
            {
                // Mostly empty grids of more than 10 rows get a shorter scroll range, so each
                // slider step covers more rows. The fewer the items relative to slots, the shorter
                // the range.
                if (numRows > 10)
                {
                    int numItemHere = container.numOfItem("", false, true);
                    // For example, 20 rows with fewer than numSlots/18 items gives a max of 20/8 -
                    // 7 = -5. The result is negative when the rows are few.
                    if (numItemHere < numSlots / 18) (uiPartsDict["scrollbar"] as UISlider).max = (numRows / 8) - 7; //9 items min yields 1 item per row, so only allow 3x3 scroll areas
                    else if (numItemHere < numSlots / 7) (uiPartsDict["scrollbar"] as UISlider).max = (numRows / 4) - 7; //8 items min yields 2x2, so allow 2x2 per rows as area
                    else if (numItemHere < numSlots / 4) (uiPartsDict["scrollbar"] as UISlider).max = (numRows / 2) - 7; //5 items min yields 2x3, so allow 4 rows for this area
                }
            }
            else (uiPartsDict["scrollbar"] as UISlider).max -= 1;
        }
        #region playerInventory


        /// <summary>
        /// Builds a portrait and inventory cell for each actor that can carry items, in a 3-column
        /// grid. Actors that cannot carry items are skipped and leave no gap.
        /// </summary>
        private void setup_actorPage(List<Actor> actors)
        {
            anim_scaleOffset = 0.05f;
            // Pointers are cleared here but not rebuilt for the actor page. The grid's own
            // inventory parts handle cursor targets.
            clearButtonCursorPointers();

            UIGrid actorGrid;
            if (!uiPartsDict.ContainsKey("actorGrid"))
            {
                addUIPart(actorGrid = new UIGrid(new Vector2(8, 8), new Vector2(100, 100), new Vector2(26, 6), 10, 3, true, new Vector2(size.X, 318), "actorGrid"));
            }
            else actorGrid = uiPartsDict["actorGrid"] as UIGrid;
            // The grid object is kept between calls, but its cells are cleared and its scroll is
            // reset to the top before refilling.
            actorGrid.clearUIParts();
            actorGrid.scrollSpeed = 106;
            actorGrid.canScrollWithButtonCursor = true; // mouse over grid to scroll
            actorGrid.scrollTo(0);
            uiPartsDict["actorGrid"].visible = true;
            bringUIPartToFront("actorGrid");
            int i = 0;
            foreach (Actor a in actors)
            {
                if (!Data.actorTypes_array[a.actorTypeIDnum].canCarryItemsOrWeapons) continue;
                i++;

                // Part names use the running count of added actors, not the list index, so skipped
                // actors do not leave holes in the numbering.
                actorGrid.addUIPart(new UIActorContent("smallPortrait" + i.ToString(), a.ID, "smallPortrait", new Vector2(0,0)), -1);
                (actorGrid.uiPartsDict["smallPortrait" + i.ToString()] as UIActorContent).bValue1 = true; // not selectable through arrow nav
                (actorGrid.uiPartsDict["smallPortrait" + i.ToString()] as UIActorContent).canBePointedAtByButtonCursor = false;

                InputManager.I.setup_UIActorContent_inventory(ref actorGrid, "inventory" + i.ToString(), a.ID,
    new Vector2(18, 0), 2, "ui_containerOnParchmentGrid", 9, true, 1f);
            }

            uiPartsDict["scrollbar"].visible = false;
            // With 3 actors per row, 7 actors need 3 rows. The scrollbar appears only beyond 3
            // rows, and then the slider drives the grid directly.
            int numRows = (int)System.Math.Ceiling((double)i / 3f);
            if (numRows > 3)
            {
                uiPartsDict["scrollbar"].visible = true;
                uiPartsDict["scrollbar"].position.X = size.X - uiPartsDict["scrollbar"].size.X + 2;
                uiPartsDict["scrollbar"].position.Y = 22;
                uiPartsDict["scrollbar"].size.Y = size.Y - 28;
                (uiPartsDict["scrollbar"] as UISlider).scrollThisGrid = (uiPartsDict["actorGrid"] as UIGrid);
                (uiPartsDict["scrollbar"] as UISlider).num = 0;
                (uiPartsDict["scrollbar"] as UISlider).min = 0;
                (uiPartsDict["scrollbar"] as UISlider).max = numRows - 3;
            }
        }
        #endregion
        private void clearButtonCursorPointers()
        {
            // Removing a part shifts the later parts down by one, so the index steps back to avoid
            // skipping the next part.
            for (int q = 0; q < uiParts.Count; q++)
            {
                if (uiParts[q].GetType() == typeof(UIPointer))
                {
                    removeUIPart(uiParts[q]);
                    q--;
                }
            }
        }


        /// <summary>
        /// Places one cursor target per slot, left to right, wrapping every itemsPerRow slots.
        /// Slots before startAtItemNum get none, and placement stops after maxItems targets.
        /// </summary>
        private void setup_buttonCursorPointers(bool clearExistingPointersFirst, Vector2 pos, float scale, int itemsPerRow, Vector2 spacing, bool centerAroundDrawPt = false, int slotOffsetOnFirstRow = 0, int maxItems = -1, int startAtItemNum = 0, Window assignAsWindowPart = null)
        {
            if (clearExistingPointersFirst) clearButtonCursorPointers();

            int numItemsHere = 0;
            if (centerAroundDrawPt)
            {
                foreach (Item q in container.items) if (q != null) numItemsHere++;
                // When centring, the block's extent comes from the occupied slots only. For
                // example, 5 items at 3 per row and scale 2 give a width of 2 tiles x 2 plus
                // spacing, and a height of 1 row.
                float totalWidth = ((System.Math.Min(numItemsHere, itemsPerRow) - 1) * Game1.tileVector2.X * scale) + spacing.X;
                float totalHeight = ((numItemsHere - 1) / itemsPerRow) * Game1.tileVector2.Y * scale + spacing.Y;
                pos.X -= totalWidth / 2f;
                pos.Y -= totalHeight / 2f;
            }
            Vector2 posHere = pos;
            // A first-row offset pushes the first target right by that many cells. Later rows
            // start at the left edge.
            posHere.X += (Game1.tileVector2.X * scale + spacing.X) * slotOffsetOnFirstRow; // start with offset to edge
            int i = 0;
            int in_row = 0;

            foreach (Item it in container.items)
            {
                if (i < startAtItemNum) { i++; continue; }
                UIPointer ui = new UIPointer(this, posHere, Game1.tileVector2 * scale, assignAsWindowPart);
                ui.canBePointedAtByButtonCursor = true;
                ui.canBePointedAtByButtonCursorFromItemMode = true;
                ui.buttonCursorOffset_visual = new Vector2(16, 10);
                ui.buttonCursorOffset_input = new Vector2(16, 10);
                ui.canButtonCursorToItemMode_anyDirection = true;
                if (Globals.tradeMode) ui.canButtonCursorToItemMode_anyDirection = false; // disable for easier navigation
                ui.name = name + "_" + i.ToString();
                addUIPart(ui);
                // Pressing up from the first slot scrolls the window instead of leaving it.
                if (i == 0) ui.buttonCursor_actionOnThisDirection[new Vector2(0, -1)] = "scrollMyWindowUp";
                in_row++;
                i++;
                posHere.X += Game1.tileVector2.X * scale + spacing.X;
                // A row is full when the placed count plus the offset reaches itemsPerRow. The
                // offset then drops to 0 for every later row.
                if (in_row + slotOffsetOnFirstRow >= itemsPerRow)
                { in_row -= itemsPerRow; slotOffsetOnFirstRow = 0; posHere.X = pos.X; posHere.Y += Game1.tileVector2.Y * scale + spacing.Y;  }

                // The last placed target turns "down" into a scroll action, so navigation can page
                // past the visible pointers.
                if (maxItems != -1 && i >= maxItems)
                {
                    ui.buttonCursor_actionOnThisDirection[new Vector2(0, 1)] = "scrollMyWindowDown";
                    break;
                }
            }
        }

        /// <summary>
        /// Encircles this window's actor, or stops encircling if it is the given actor.
        /// </summary>
        /// <param name="dontEncircleThisActor">The actor ID that should not be encircled.</param>
        public void beginEncirclingActor(string dontEncircleThisActor)
        {
            // Encircling is skipped for the excluded actor, and that actor stays the window's
            // actor.
            if (actorID != dontEncircleThisActor) actorIDToEncircle = actorID;
            else stopEncirclingActor();
        }

        public void stopEncirclingActor()
        { if (actorIDToEncircle != "") actorID = actorIDToEncircle; actorIDToEncircle = ""; }

        public void setListMode(bool listMode)
        {
            // The flag is set to the opposite value and then toggled, so the window ends in the
            // requested mode. If the sack is drawn, the flag is left alone, as the toggle returns
            // early and sacks stay in grid mode.
            if (!drawSack) this.listMode = !listMode;
            toggleListMode();
        }

        public void toggleListMode()
        {
            if (drawSack) return;
            listMode = !listMode;
            // The whole layout is rebuilt with the new mode. Tabs stay on for windows that showed
            // them or hold more than 50 slots, and the close button keeps its visibility.
            assignContainer(container, actorID, null, null, !string.IsNullOrEmpty(actorID), !string.IsNullOrEmpty(actorIDToEncircle), false, false, uiPartsDict["cargoBtn"].visible || container.items.Length > 50, uiPartsDict["closeWindow"].visible);
            SoundManager.I.playSound("sfx_cloth1");
            // list mode bool remember
            if (container == Game1.currentGameState.stashInventory)
            {
                InputManager.I.stash_listModeLast = listMode;
            }
            else if (container == Game1.currentGameState.cargoInventory)
            {
                InputManager.I.cargo_listModeLast = listMode;
            }

            // list mode button
            if (listMode)
            {
                (uiPartsDict["listMode"] as Button).tooltipTitle = "Grid Mode";
                uiPartsDict["listMode"].texture = "ui_gridMode";
                uiPartsDict["labelValue"].visible = true;
                uiPartsDict["labelQuantity"].visible = true;
            }
            else
            {
                (uiPartsDict["listMode"] as Button).tooltipTitle = "List Mode";
                uiPartsDict["listMode"].texture = "ui_listMode";
                uiPartsDict["labelValue"].visible = false;
                uiPartsDict["labelQuantity"].visible = false;
            }
        }

        public void organizeContents()
        {
            // Sorting goes through a temporary container with the same slot count and volume.
            // Items are moved out, sorted, and moved back into the original container, so outside
            // references to it stay valid.
            Container temporary = new Container("", container.items.Length, container.maxVolume, false, false, false);
            temporary.dumpContainerIntoMe(container);
            temporary.sortItems();
            container.dumpContainerIntoMe(temporary);
        }

        public override void Draw(Vector2 parentPosition, float depth)
        {
            // The pop-in scale decays toward 0 from either side over time and never overshoots
            // past 0.
            if (anim_scaleOffset > 0) anim_scaleOffset = System.Math.Max(0, anim_scaleOffset - (Game1.elapsedTime * anim_scaleOffset_speed));
            if (anim_scaleOffset < 0) anim_scaleOffset = System.Math.Min(0, anim_scaleOffset + (Game1.elapsedTime * anim_scaleOffset_speed));
            // The offset is half the extra size, so the window grows around its centre.
            Vector2 expandoff = -(size * anim_scaleOffset) / 2;

            bool inventoryMode = actorInventory && actorID == Game1.currentGameState.playerActorID;
            bool temp = drawBgIcons;
            Actor currentlyViewed = ZoneManager.I.getActor(actorID);
            if (currentlyViewed != null)
            {
                // Background slot icons are dropped for actor types that cannot use items, without
                // changing the stored setting.
                if (!Data.actorTypes_array[currentlyViewed.actorTypeIDnum].canUseItemsOrWeapons) temp = false;
            }

            bool tradeActive = Globals.tradeMode;
            if (container != null) if (container.shopContainer) tradeActive = true; // hide close and loot button for shopkeep
            if (tradeActive) inventoryMode = false;
            int numOfItemsPerRow = itemsPerRow;
            if (listMode) numOfItemsPerRow = 1;
            if (container != null)
            {
                Vector2 itemSpacingHere = itemSpacing * scaleContents + itemSpacing_unscaled_mod;
                // Visible rows are the height divided by one scaled row. Contents are drawn from
                // scrollbarOffset up to endItemNum only.
                int maxRows = (int)(size.Y / itemSpacingHere.Y);
                int scrollbarOffset = 0; int endItemNum = -1;
                if (uiPartsDict["scrollbar"].visible)
                    scrollbarOffset = (int)(uiPartsDict["scrollbar"] as UISlider).num * numOfItemsPerRow;
                endItemNum = scrollbarOffset + maxRows * numOfItemsPerRow;
                if (listMode)
                    if (slotHover >= scrollbarOffset & slotHover < endItemNum)
                    {
                        Color hoverColor = Globals.UI_parchmentDark * 0.08f;
                        // The hover strip is drawn only when the hovered slot is on screen, at its
                        // row relative to the scroll offset.
                        Vector2 pos1 = position + parentPosition + itemsPosition + new Vector2(0, (slotHover - scrollbarOffset) * itemSpacingHere.Y);
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", new Rectangle((int)pos1.X, (int)pos1.Y, (int)size.X, (int)(Game1.tileSize * scaleContents)), null, hoverColor, 0, Vector2.Zero, 0, depth - 0.00000006f));
                    }
                // List rows are spaced one extra scaled pixel apart, which matches the +1 in the
                // list-mode height formula.
                if (listMode) itemSpacingHere += new Vector2(0, scaleContents);
                container.DrawContents(position + parentPosition + itemsPosition + Game1.tileVector2, Color.White, scaleContents, depth - 0.000001f, numOfItemsPerRow, itemSpacing_unscaled_mod, false, temp, true, 0, true, endItemNum, "", scrollbarOffset, listMode);

                if (inventoryMode)
                {
                    {
                        Vector2 pos2 = position + itemsPosition + new Vector2(0, -4);
                        float posStart = position.X + itemsPosition.X - 2;
                        pos2.X = posStart;
                        int i = 0;
                        // Hotkey labels are placed two tiles plus one pixel apart and wrap every
                        // row. With 3 per row, the labels sit over the first two slots.
                        foreach (string k in slotKeys)
                        {
                            drawText(k, pos2, "thickIcons", parentPosition, depth - 0.000003f);
                            i++;
                            pos2.X += Game1.tileSize * 2 + 1;
                            if (i % numOfItemsPerRow == 0)
                            {
                                pos2.X = posStart;
                                pos2.Y += Game1.tileSize * 2 + 1;
                            }
                        }
                    }
                }
            }
            if (drawSack)
            {
                string texture = "ui_sack";
                // Sack art is chosen by column count. Anything other than 4 or 5 uses the 3x3
                // sack.
                if (itemsPerRow == 4)
                    texture = "ui_sack4x4";
                if (itemsPerRow == 5)
                    texture = "ui_sack5x5";

                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture
                        (texture,
                        position + parentPosition - new Vector2(14, 11) + expandoff, Color.White, 2 + anim_scaleOffset*2, depth - 0.00000012f, pR));
            }
            // CIRCLE ICON NAVIGATION MODE
            if (tcToEncircle != null)
            {

                Vector2 lineStartGlobal = new Vector2(position.X + parentPosition.X, position.Y + parentPosition.Y + size.Y);
                Vector2 lineEndGlobal = new Vector2(position.X + parentPosition.X + outlineThickness + size.X, position.Y + parentPosition.Y + size.Y);

                Vector2 posCenterEncircle = -new Vector2(10, -3) * Game1.camera.scale;
                posCenterEncircle += Game1.camera.getTileCoordScreenPosition(tcToEncircle);
                // The circle and leader lines are not drawn when this window belongs to the
                // player's actor.
                if (actorID != Game1.currentGameState.playerActorID)
                {
                    Color _col = Color.White;
                    Game1.addToDrawQueue(new drawOrderTexture("act_Circle", posCenterEncircle, _col, Game1.camera.scale, Game1.camera.getDepthAtScreenPosition(posCenterEncircle)));
                    Vector2 pos1 = posCenterEncircle + new Vector2(2 * Game1.camera.scale, 2);
                    Vector2 pos2 = posCenterEncircle + new Vector2(18 * Game1.camera.scale, 2);
                    Color color = outlineColor * 0.3f;
                    // Two faint lines run from the bottom corners of the window to the left and
                    // right of the circled tile.
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(lineStartGlobal, pos1, 1, color, 0.09f, -1));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(lineEndGlobal, pos2, 1, color, 0.09f, -1));
                }
            }

            var oldSize = size;
            // Size is scaled only for the base drawing and then restored, so the animation never
            // alters the stored layout.
            size *= (1 + anim_scaleOffset);
            base.Draw(parentPosition + expandoff, depth);
            size = oldSize;
            // The highlight is cleared every frame. Input must set it again each frame to keep it.
            highlight = false;
        }

        public override void Draw(Vector2 parentPosition, float depth, Rectangle mask)
        {
            // The mask is ignored; drawing is the same as without it.
            Draw(parentPosition, depth);
        }

        public override bool handleInput(Vector2 parentPosition)
        {
            return handleInput(parentPosition, ControlsManager.I.mousePos(), "lm");
        }

        public override bool handleInput(Vector2 parentPosition, string inputKey)
        {
            // Non-mouse input is hit-tested at the button cursor position instead of the mouse
            // position.
            if(inputKey != "lm") return handleInput(parentPosition, InputManager.I.buttonCursorAt, inputKey); // gamepad support
            else return handleInput(parentPosition, ControlsManager.I.mousePos(), inputKey);
        }
        public bool handleInput(Vector2 parentPosition, Vector2 mousePos, string inputKey)
        {
            if (visible)
            {
                bool tradeActive = Globals.tradeMode;
                if (container != null) if (container.shopContainer) tradeActive = true; // hide close and loot button for shopkeep

                Vector2 itemSpacingHere = itemSpacing * scaleContents + itemSpacing_unscaled_mod;
                // In list mode, each cell is 180 pixels wider, so the whole row width maps to
                // column 0.
                if (listMode) itemSpacingHere.X += 180f;
                Vector2 posStart = mousePos - this.position - parentPosition - itemsPosition;
                // This is the point where the press began, so a drag only acts on the slot it
                // started and ended on.
                Vector2 posEnd = ControlsManager.I.positionOnMousePressed - this.position - parentPosition - itemsPosition; // dragging
                slotHover = -1;

                string targetClickMode = "rm";
                if (inputKey != "lm")
                {
                    // Without a mouse there is no drag, so the start and end are the same point
                    // and the alternate action becomes a stack split.
                    posEnd = posStart;
                    targetClickMode = "splitStack";
                }
                if (uiPartsDict.ContainsKey("stashBtn"))
                    if (uiPartsDict["stashBtn"].visible && InputManager.I.heldItems.numOfItem("", false, false) > 0 && posStart.Y >= 0)
                    {
                        if (container != Game1.currentGameState.cargoInventory)
                        {
                            if (InputManager.I.heldItems.getItem(true).hasSpecialProperty(ItemType.specialProperty.cargo))
                            {
                                // preserve the button cursor state in case we opened this window over the stash window, we don't want to lose our position
                                TileCoord toSaveTC = InputManager.I.buttonCursorAt_itemMode;
                                Vector2 toSaveActor = InputManager.I.buttonCursorAt;
                                InputManager.I.handleUIPartInput("openCargo", "", -1, name, -1);
                                if (InputManager.I.buttonCursor_itemMode)
                                {
                                    InputManager.I.buttonCursorAt_itemMode = toSaveTC;
                                    InputManager.I.buttonCursorAt = toSaveActor;
                                }
                                return true;
                            }
                        }
                        if (container == Game1.currentGameState.cargoInventory)
                        {
                            if (!InputManager.I.heldItems.getItem(true).hasSpecialProperty(ItemType.specialProperty.cargo))
                            {
                                // preserve the button cursor state in case we opened this window over the stash window, we don't want to lose our position
                                TileCoord toSaveTC = InputManager.I.buttonCursorAt_itemMode;
                                Vector2 toSaveActor = InputManager.I.buttonCursorAt;
                                InputManager.I.handleUIPartInput("openStash", "", -1, name, -1);
                                if (InputManager.I.buttonCursor_itemMode)
                                {
                                    InputManager.I.buttonCursorAt_itemMode = toSaveTC;
                                    InputManager.I.buttonCursorAt = toSaveActor;
                                }
                                return true;
                            }
                        }
                    }
                if (container != null)
                    if (posStart.X >= 0 && posStart.Y >= 0)
                    {
                        // Slot indices come from cell sizes, so any change to spacing here must
                        // match the spacing used in Draw.
                        int x = (int)(posStart.X / itemSpacingHere.X);
                        int y = (int)(posStart.Y / itemSpacingHere.Y);
                        int scrollbarOffset = 0;
                        if (uiPartsDict["scrollbar"].visible)
                        {
                            scrollbarOffset = (int)(uiPartsDict["scrollbar"] as UISlider).num;
                            // Pointer positions over the scrollbar column are passed to the base
                            // window, so the slider can be dragged.
                            if (posStart.X > size.X - uiPartsDict["scrollbar"].size.X - 4)
                                return base.handleInput(parentPosition);
                        }
                        // The scroll value counts rows, so it shifts the row and not the slot
                        // index directly.
                        y += scrollbarOffset;
                        // Points right of the last column are not slots. In list mode, the widened
                        // cell keeps x at 0.
                        if (x < itemsPerRow)
                        {
                            int newSlot = x + (y * itemsPerRow);
                            int endSlot = -1;
                            if (posEnd.X >= 0 && posEnd.Y >= 0)
                            {
                                x = (int)(posEnd.X / itemSpacingHere.X);
                                y = (int)(posEnd.Y / itemSpacingHere.Y) + scrollbarOffset;
                                // The release slot must equal the press slot for a held button to
                                // act, which stops a drag from firing on a different slot.
                                endSlot = x + (y * itemsPerRow);
                            }
                            // Slot indices past the container length, such as padding cells in the
                            // last row, are ignored.
                            if (newSlot < container.items.Length)
                            {
                                // implement mouse release if this container gets an item added to it
                                if ((ControlsManager.I.commandHeld[inputKey] > 0 && endSlot == newSlot) || ControlsManager.I.commandReleased[inputKey] || (ControlsManager.I.commandHeld[targetClickMode] > 0 && endSlot == newSlot) || ControlsManager.I.commandReleased[targetClickMode])
                                {
                                    // Whether the slot held an item is read before the
                                    // interaction, because the interaction can empty or fill the
                                    // slot.
                                    bool consumed = false;
                                    if (container.items[newSlot] != null) consumed = true;
                                    InputManager.I.interactWithContainer(ref container, actorID, newSlot, actorInventory, true, inputKey);
                                    // Clicking an empty slot, for example dropping a held item
                                    // into it, does not consume input, so the base window still
                                    // sees it.
                                    if (consumed) return true;
                                }
                                else if (container.items[newSlot] != null)
                                {

                                    InputManager.I.highlightAnItem(container.items[newSlot]);
                                    InputManager.I.tryExamine(container.items[newSlot], inputKey);

                                    if (tradeActive)
                                    {
                                        // In trade, items with a sell price show a pointing hand;
                                        // other items show an open hand unless examining took
                                        // over.
                                        if (container.items[newSlot].getSellPrice(1) > 0)
                                        { Game1.setCursor("handPoint", 2); }
                                        else
                                        {
                                            if (!InputManager.I.tryExamine(container.items[newSlot], inputKey))
                                                Game1.setCursor("handOpen", 2);
                                        }
                                    }
                                    else
                                    {
                                        if (!InputManager.I.tryExamine(container.items[newSlot], inputKey))
                                            Game1.setCursor("handOpen", 2);
                                    }


                                    if (UIManager.tryTooltip(true, false, true))
                                        UIManager.doTooltip(Vector2.Zero, container.items[newSlot].getNameString(true), container.items[newSlot].getDescription(container.buyContainer),
                                            container.items[newSlot].getIconsString(true), container.items[newSlot].getTopRightTooltipString());
                                }
                                else // highlight non item stuff
                                {
                                    // Empty slots record the hover only in list mode, where Draw
                                    // shades the row.
                                    if (listMode) slotHover = newSlot;
                                    InputManager.I.highlightAnItem(null);
                                }
                            }
                        }
                        if (ControlsManager.I.scrollWheelChange != 0)
                        {
                            if (uiPartsDict["scrollbar"].visible)
                            {
                                (uiPartsDict["scrollbar"] as UISlider).num += -System.Math.Sign(ControlsManager.I.scrollWheelChange);
                                return true;
                            }
                        }
                    }
                return base.handleInput(parentPosition);
            }
            return false;
        }
    }
}
