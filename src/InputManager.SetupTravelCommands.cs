/*
 * Builds two HUD windows: a strip of travel command buttons aligned to the right and bottom, and a
 * single help gem button. Each button is added with addUIPart and then fetched back from
 * uiPartsDict by the string passed as the constructor's last argument to set colours, hover
 * textures and animation, so those keys and lookups must match. sidePadding works as a running x
 * cursor, advanced by padding after each column, and its final value becomes the strip's width.
 * The help gem window reads quickslotWindow's position and size, so quickslotWindow must be set up
 * first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        #region SETUP METHODS

        /// <summary>
        /// Creates the travel strip, registers it with UIManager.I, then lays out its icons and
        /// buttons left to right. After the stash button, the columns sit at x 38, 72 and 106.
        /// </summary>
        private void setup_travelCommandsWindow()
        {
            // The initial size of 206 by 32 does not last, because size.X is replaced by the final
            // cursor value at the end of the method.
            travelCommandsWindow = new Window(new Vector2(592, 204), new Vector2(206, 32), Color.Transparent, Color.White, 0);
            travelCommandsWindow.name = "travelCommands";
            UIManager.I.addWindow(travelCommandsWindow);
            travelCommandsWindow.visible = true;
            travelCommandsWindow.bringToFrontOnClick = false;
            travelCommandsWindow.alignRight = true;
            travelCommandsWindow.alignBottom = true;
            // The min and max values for both axes are set to the same -4, as are position.X and
            // defaultResizePosX, so every x setting here agrees on an offset of -4 from the
            // aligned edge.
            travelCommandsWindow.minX = -4;
            travelCommandsWindow.maxX = -4;
            travelCommandsWindow.minY = -4;
            travelCommandsWindow.maxY = -4;
            travelCommandsWindow.position.X = -4;
            travelCommandsWindow.defaultResizePosX = -4;
            travelCommandsWindow.outlineThickness = 2;
            travelCommandsWindow.borderSetTexture = "ui_playerBorder";
            travelCommandsWindow.bgColor = Color.Black;

            // These locals are shared by all the buttons below. A hover scale multiplier of 1 and
            // an empty hoverpR are applied to each button that sets them.
            float scaleMult = 1.0f;
            string hoverpR = "";

            float topPadding = 0;
            float padding = 34;
            float sidePadding = 4;

            Color hoverColor;

            hoverColor = Color.White;

            // The x of sidePadding - 36 is 4 - 36 = -32, which places the commandSelect icon left
            // of the window's own origin.
            travelCommandsWindow.addUIPart(new UIPart(new Vector2(sidePadding - 36, topPadding), "", "thickIcons", Color.White, Color.Black, "commandSelect"));
            // At x 4 + 34 = 38 and y 0 - 14 = -14, the pad_inventory icon sits above the strip,
            // over the second column.
            travelCommandsWindow.addUIPart(new UIPart(new Vector2(sidePadding+ padding, topPadding-14), "", "thickIcons", Color.White, Color.Black, "pad_inventory"));

            // The stash button opens the first column at x 4. It sets downColor but no hoverColor,
            // unlike the other buttons.
            travelCommandsWindow.addUIPart(new Button("ui_stashBtn", null, new Vector2(sidePadding, topPadding), new Vector2(32, 32), "stashContainerButton", "openStashBtn"));
            (travelCommandsWindow.uiPartsDict["openStashBtn"] as Button).downColor = hoverColor;
            (travelCommandsWindow.uiPartsDict["openStashBtn"] as Button).disabledColor = Color.Gray;
            (travelCommandsWindow.uiPartsDict["openStashBtn"] as Button).hoverScaleMult = scaleMult;
            (travelCommandsWindow.uiPartsDict["openStashBtn"] as Button).hoverTexture = "ui_stashBtn_hover";
            (travelCommandsWindow.uiPartsDict["openStashBtn"] as Button).animateOnlyOnHover = true;
            travelCommandsWindow.uiPartsDict["openStashBtn"].visible = true;
            travelCommandsWindow.uiPartsDict["openStashBtn"].tooltip = "";
            travelCommandsWindow.uiPartsDict["openStashBtn"].pR = "";
            travelCommandsWindow.uiPartsDict["openStashBtn"].pG = "";
            travelCommandsWindow.uiPartsDict["openStashBtn"].pB = "";
            // The source rectangle is 16 wide while the button is drawn 32 wide. The same 16-wide
            // source is used for every button in this strip.
            travelCommandsWindow.uiPartsDict["openStashBtn"].sourceRect.Width = 16;
            travelCommandsWindow.uiPartsDict["openStashBtn"].setAnimation(1, 0.15f);
            // Moves the cursor from 4 to 38 for the next column.
            sidePadding += padding;

            // This 200 by 32 black pixel part starts at x 38 and spans every column after the
            // stash button.
            travelCommandsWindow.addUIPart(new UIPart("pixel", null, new Vector2(sidePadding, 0), new Vector2(200, 32), "", Color.Black, "", "", "", ""));

            travelCommandsWindow.addUIPart(new Button("ui_mapBtn", null, new Vector2(sidePadding, topPadding), new Vector2(32, 32), "toggleMap", "mapBtn"));
            (travelCommandsWindow.uiPartsDict["mapBtn"] as Button).hoverColor = hoverColor;
            (travelCommandsWindow.uiPartsDict["mapBtn"] as Button).downColor = Color.Red;
            (travelCommandsWindow.uiPartsDict["mapBtn"] as Button).disabledColor = Color.Gray;
            (travelCommandsWindow.uiPartsDict["mapBtn"] as Button).hoverpR = hoverpR;
            (travelCommandsWindow.uiPartsDict["mapBtn"] as Button).hoverScaleMult = scaleMult;
            (travelCommandsWindow.uiPartsDict["mapBtn"] as Button).animateOnlyOnHover = true;
            (travelCommandsWindow.uiPartsDict["mapBtn"] as Button).hoverTexture = "ui_mapBtn_hover";
            travelCommandsWindow.uiPartsDict["mapBtn"].pR = "";
            travelCommandsWindow.uiPartsDict["mapBtn"].pG = "";
            travelCommandsWindow.uiPartsDict["mapBtn"].pB = "";
            travelCommandsWindow.uiPartsDict["mapBtn"].sourceRect.Width = 16;
            travelCommandsWindow.uiPartsDict["mapBtn"].setAnimation(1, 0.15f);
            // Moves the cursor from 38 to 72. This column then holds two buttons stacked one above
            // the other.
            sidePadding += padding;

            // The look button is only 18 tall, covering y 0 to 18 in the shared column. The cursor
            // is not advanced after it, so the journal button below reuses x 72.
            travelCommandsWindow.addUIPart(new Button("nes_lookIcon", null, new Vector2(sidePadding, topPadding), new Vector2(32, 18), "examineMode", "lookBtn"));
            (travelCommandsWindow.uiPartsDict["lookBtn"] as Button).hoverColor = hoverColor;
            (travelCommandsWindow.uiPartsDict["lookBtn"] as Button).downColor = Color.Red;
            (travelCommandsWindow.uiPartsDict["lookBtn"] as Button).disabledColor = Color.Gray;
            (travelCommandsWindow.uiPartsDict["lookBtn"] as Button).hoverpR = hoverpR;
            (travelCommandsWindow.uiPartsDict["lookBtn"] as Button).hoverScaleMult = scaleMult;
            (travelCommandsWindow.uiPartsDict["lookBtn"] as Button).hoverAction = true;
            (travelCommandsWindow.uiPartsDict["lookBtn"] as Button).animateOnlyOnHover = true;
            (travelCommandsWindow.uiPartsDict["lookBtn"] as Button).hoverTexture = "nes_lookIcon_hover";
            travelCommandsWindow.uiPartsDict["lookBtn"].pR = "";
            travelCommandsWindow.uiPartsDict["lookBtn"].pG = "";
            travelCommandsWindow.uiPartsDict["lookBtn"].pB = "";
            travelCommandsWindow.uiPartsDict["lookBtn"].sourceRect.Width = 16;
            // The look button's animation gets 0.08f here, where the journal button gets 0.10f and
            // the other buttons get 0.15f.
            travelCommandsWindow.uiPartsDict["lookBtn"].setAnimation(1, 0.08f);

            // The journal button starts at y 12 and is 20 tall, so it covers y 12 to 32 and
            // overlaps the look button's last 6 pixels.
            travelCommandsWindow.addUIPart(new Button("nes_journalIcon", null, new Vector2(sidePadding, topPadding+12), new Vector2(32, 20), "toggleJournal", "journalBtn"));
            (travelCommandsWindow.uiPartsDict["journalBtn"] as Button).hoverColor = hoverColor;
            (travelCommandsWindow.uiPartsDict["journalBtn"] as Button).downColor = Color.Red;
            (travelCommandsWindow.uiPartsDict["journalBtn"] as Button).disabledColor = Color.Gray;
            (travelCommandsWindow.uiPartsDict["journalBtn"] as Button).hoverpR = hoverpR;
            (travelCommandsWindow.uiPartsDict["journalBtn"] as Button).hoverScaleMult = scaleMult;
            (travelCommandsWindow.uiPartsDict["journalBtn"] as Button).hoverAction = true;
            (travelCommandsWindow.uiPartsDict["journalBtn"] as Button).animateOnlyOnHover = true;
            (travelCommandsWindow.uiPartsDict["journalBtn"] as Button).hoverTexture = "nes_journalIcon_hover";

            travelCommandsWindow.uiPartsDict["journalBtn"].visible = true;

            travelCommandsWindow.uiPartsDict["journalBtn"].pR = "";
            travelCommandsWindow.uiPartsDict["journalBtn"].pG = "";
            travelCommandsWindow.uiPartsDict["journalBtn"].pB = "";
            travelCommandsWindow.uiPartsDict["journalBtn"].sourceRect.Width = 16;
            travelCommandsWindow.uiPartsDict["journalBtn"].setAnimation(1, 0.10f);
            // Moves the cursor from 72 to 106 for the menu column.
            sidePadding += padding;

            // The menu button is the only one here with heldAction set. Holding it waits 0.3
            // before the first repeat and then repeats every 0.1.
            travelCommandsWindow.addUIPart(new Button("ui_menuBtn", null, new Vector2(sidePadding, topPadding), new Vector2(32, 32), "openEscMenu", "menuBtn"));
            (travelCommandsWindow.uiPartsDict["menuBtn"] as Button).hoverColor = hoverColor;
            (travelCommandsWindow.uiPartsDict["menuBtn"] as Button).downColor = Color.Red;
            (travelCommandsWindow.uiPartsDict["menuBtn"] as Button).disabledColor = Color.Gray;
            (travelCommandsWindow.uiPartsDict["menuBtn"] as Button).heldAction = true;
            (travelCommandsWindow.uiPartsDict["menuBtn"] as Button).heldActionInitialInterval = 0.3f;
            (travelCommandsWindow.uiPartsDict["menuBtn"] as Button).heldActionInterval = 0.1f;
            (travelCommandsWindow.uiPartsDict["menuBtn"] as Button).hoverpR = hoverpR;
            (travelCommandsWindow.uiPartsDict["menuBtn"] as Button).hoverScaleMult = scaleMult;
            (travelCommandsWindow.uiPartsDict["menuBtn"] as Button).animateOnlyOnHover = true;
            (travelCommandsWindow.uiPartsDict["menuBtn"] as Button).hoverTexture = "ui_menuBtn_hover";
            travelCommandsWindow.uiPartsDict["menuBtn"].pR = "";
            travelCommandsWindow.uiPartsDict["menuBtn"].pG = "";
            travelCommandsWindow.uiPartsDict["menuBtn"].pB = "";
            travelCommandsWindow.uiPartsDict["menuBtn"].sourceRect.Width = 16;
            travelCommandsWindow.uiPartsDict["menuBtn"].setAnimation(1, 0.15f);
            // This last step leaves the cursor at 140, which is 4 + 4 × 34, the right edge of the
            // menu column plus one gap.
            sidePadding += padding;

            // Tooltips are set for the map, journal and menu buttons only. The stash tooltip stays
            // empty and the look button gets none.
            travelCommandsWindow.uiPartsDict["mapBtn"].tooltip = "Map";
            travelCommandsWindow.uiPartsDict["journalBtn"].tooltip = "Journal";
            travelCommandsWindow.uiPartsDict["menuBtn"].tooltip = "Menu";
            // The strip's width becomes 140, replacing the 206 given to the constructor.
            travelCommandsWindow.size.X = sidePadding;
        }
        /// <summary>
        /// Creates the hidden help gem window to the right of the quickslot window and registers it
        /// with UIManager.I.
        /// </summary>
        private void setup_helpGemWindow()
        {
            helpGemWindow = new Window(new Vector2(16, 16), new Vector2(16, 16), Color.Transparent, Color.White, 0);
            // Uses the quickslot window's right edge, so quickslotWindow must already exist with
            // its final position and size.
            helpGemWindow.position.X = quickslotWindow.position.X + quickslotWindow.size.X;
            helpGemWindow.alignBottom = true;
            helpGemWindow.visible = false;

            helpGemWindow.addUIPart(new Button("ui_helpGem", null, Vector2.Zero, new Vector2(16, 16), "helpGem", "helpGem"));
            // The dull texture is chosen only while ticsUntilHelpGemIsUsable is above zero at
            // setup time. Otherwise the button keeps ui_helpGem from its constructor.
            if (Game1.currentGameState.ticsUntilHelpGemIsUsable > 0)
                helpGemWindow.uiPartsDict["helpGem"].texture = "ui_helpGem_dull";
            helpGemWindow.uiPartsDict["helpGem"].color = Color.White;
            (helpGemWindow.uiPartsDict["helpGem"] as Button).hoverColor = Color.Gold;
            (helpGemWindow.uiPartsDict["helpGem"] as Button).disabledColor = Color.White;
            helpGemWindow.name = "helpGem";
            UIManager.I.addWindow(helpGemWindow);
        }

        #endregion
    }
}
