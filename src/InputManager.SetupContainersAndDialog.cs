/*
 * Builds the fixed set of UI windows that InputManager shows and hides during play. These are the
 * action evaluation panel with its name bar, hotkey tooltip and confirm/cancel buttons, a pool of
 * 20 container windows, 20 small HP/MP tab windows, and the NPC and player dialog windows with 90
 * preallocated dialog option texts. Most windows are created hidden, and all but the
 * confirm/cancel window are passed to UI.UIManager.I.addWindow here. Parts are given string names
 * and read back through uiPartsDict, so any code that looks a part up by name depends on the names
 * assigned here. The two inventory helpers lay out numbered slots in rows of three and return
 * them.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Tactics {
    public sealed partial class InputManager {
        void setup_actEvaluateWindow() {
            // note: window anchored left/top by default

            actEvaluateWindow = new UI.Window(Vector2.Zero, new Vector2(180, 50), Globals.UI_windowColor_actionWindow, Color.White, 2, false, false);
            actEvaluateWindow.alignBottom = true;
            actEvaluateWindow.alignCenterX = true;
            // Setting minY and maxY to the same value pins the window's Y bound to -150.
            actEvaluateWindow.maxY = -150;
            actEvaluateWindow.minY = -150;

            // The name bar and tooltip window below copy actEvaluateWindow.position, so the window
            // must be aligned before they are built.
            actEvaluateWindow.alignWindow();

            actEvaluateWindow.interactive = false;
            actEvaluateWindow.borderSetTexture = "ui_NESBorder";

            // The name bar sits 10 px right of and 18 px above the evaluate window. At 160 px wide
            // against 180, it leaves a 10 px margin on each side.
            actionNameWindow = new UI.Window(actEvaluateWindow.position + new Vector2(10, -18), new Vector2(160, 17), Globals.UI_windowColor_actionWindow, false, false, false);
            actionNameWindow.outlineColor = Color.White;
            actionNameWindow.outlineThickness = 2;
            actionNameWindow.interactive = false;      // its visibility is dependent on the visibility of its associated window
            actionNameWindow.visible = false;
            actionNameWindow.borderSetTexture = "ui_NESBorder";
            
            UI.UIManager.I.addWindow(actionNameWindow);
            UI.UIManager.I.addWindow(actEvaluateWindow);

            // Placeholder label text, drawn at x=20 inside the name bar.
            actionNameUIPart = new UI.UIPart("", null, new Vector2(20, 1), "Spell name goes here...", "generic", Vector2.Zero);
            actionNameWindow.addUIPart(actionNameUIPart);

            // MP and time each use a text part named "MP"/"Time" placed just right of its icon
            // ("MPIcon" at x=0, "TimeIcon" at x=130). Their text starts empty.
            actionNameWindow.addUIPart(new UI.UIPart("", null, new Vector2(17, 1), "", "thickIcons", Vector2.Zero, textColor: Color.Black, name: "MP"));
            actionNameWindow.addUIPart(new UI.UIPart("MP", null, new Vector2(0, 1), name: "MPIcon"));

            actionNameWindow.addUIPart(new UI.UIPart("", null, new Vector2(145, 1), "", "thickIcons", Vector2.Zero, textColor: Color.Black, name: "Time"));
            actionNameWindow.addUIPart(new UI.UIPart("time", null, new Vector2(130, 1), name: "TimeIcon"));
            
            // A disabled, hidden ActionUI placed at (10,9), the same spot as the 32x32
            // "attackIcon" part added next.
            UI.ActionUI iconPart = new UI.ActionUI("attackIcon_action", "", "");
            iconPart.disabled = true;
            iconPart.position = new Vector2(10, 9);
            iconPart.visible = false;
            actEvaluateWindow.addUIPart(iconPart);

            actEvaluateWindow.addUIPart(new UI.UIPart("icon_default", null, new Vector2(10, 9), new Vector2(32, 32), "attackIcon"));
            // Fifteen numbered rows, 10 px apart starting at y=7. Row i sits at y = 7 + 10*(i-1),
            // so row 1 is at 7 and row 15 at 147. Each row has columns magnitude (x=50), duration
            // (x=105) and chanceToHit (x=140), named with the row number, e.g. "magnitude3".
            float yPos = 7;
            for (int i = 1; i <= 15; i++) {
                actEvaluateWindow.addUIPart(new UI.UIDynamicText(new Vector2(50, yPos), "magnitude" + i.ToString(), "thickIcons"));
                // The part is read back by the name it was given so its text colour can be set.
                // Only the magnitude column also gets textDepthMod 100.
                actEvaluateWindow.uiPartsDict["magnitude" + i.ToString()].textColor = Color.Black;
                (actEvaluateWindow.uiPartsDict["magnitude" + i.ToString()] as UI.UIDynamicText).textDepthMod = 100;

                actEvaluateWindow.addUIPart(new UI.UIDynamicText(new Vector2(105, yPos), "duration" + i.ToString(), "thickIcons"));
                actEvaluateWindow.uiPartsDict["duration" + i.ToString()].textColor = Color.Black;
                actEvaluateWindow.addUIPart(new UI.UIPart("", null, new Vector2(140, yPos), "", "thickIcons", Vector2.Zero, textColor: Color.Black, name: "chanceToHit" + i.ToString()));
                yPos += 10;
            }
            actEvaluateWindow.visible = false;


            // Transparent, non-interactive window using the same offset and size as the name bar.
            // Its only parts are the two hotkey labels.
            actEvaluateTooltipWindow = new UI.Window(actEvaluateWindow.position + new Vector2(10, -18), new Vector2(160, 17), Color.Transparent, false, false, false);
            actEvaluateTooltipWindow.interactive = false;
            // Both labels start at x = actEvaluateWindow.size.X (180), which puts them past the
            // evaluate panel's width. Prev Target is 16 px below Next Target.
            actEvaluateTooltipWindow.addUIPart(new UI.UIPart("", null, new Vector2(actEvaluateWindow.size.X, 0), "Next Target", "thickIconsRevise", Vector2.Zero, textColor: Color.White, name: "nextTargetHotkey"));
            actEvaluateTooltipWindow.addUIPart(new UI.UIPart("", null, new Vector2(actEvaluateWindow.size.X, 16), "Prev Target", "thickIconsRevise", Vector2.Zero, textColor: Color.White, name: "prevTargetHotkey"));
            actEvaluateTooltipWindow.uiPartsDict["nextTargetHotkey"].textDropShadow = true;
            actEvaluateTooltipWindow.uiPartsDict["nextTargetHotkey"].textDropShadowColor = Color.Black;
            actEvaluateTooltipWindow.uiPartsDict["nextTargetHotkey"].textDropShadowOffset = new Vector2(1, 1);
            actEvaluateTooltipWindow.uiPartsDict["prevTargetHotkey"].textDropShadow = true;
            actEvaluateTooltipWindow.uiPartsDict["prevTargetHotkey"].textDropShadowColor = Color.Black;
            actEvaluateTooltipWindow.uiPartsDict["prevTargetHotkey"].textDropShadowOffset = new Vector2(1, 1);
            // Both hotkey labels start hidden.
            actEvaluateTooltipWindow.uiPartsDict["nextTargetHotkey"].visible = false;
            actEvaluateTooltipWindow.uiPartsDict["prevTargetHotkey"].visible = false;
            UI.UIManager.I.addWindow(actEvaluateTooltipWindow);

            // Both X and Y bounds are pinned (X to -20, Y to -56) and the window is aligned to
            // bottom and centre. The cancel button is at x=0 and the confirm button at x=260, each
            // 40x40.
            actConfirmCancelWindow = new UI.Window(new Vector2(-20, 0), new Vector2(280, 40), Color.Transparent, false, false, false);

            actConfirmCancelWindow.maxY = -56;
            actConfirmCancelWindow.minY = -56;

            actConfirmCancelWindow.maxX = -20;
            actConfirmCancelWindow.minX = -20;

            actConfirmCancelWindow.alignBottom = true;
            actConfirmCancelWindow.alignCenterX = true;
            // The buttons report "cancelAction" and "confirmAction". Their tooltips name the Esc
            // and Spacebar/Enter keys.
            actConfirmCancelWindow.addUIPart(new UI.Button("ui_cancelButton", null, Vector2.Zero, new Vector2(40, 40), "cancelAction", "cancelAction", -1, tooltipTitle: "Cancel (Esc)"));
            actConfirmCancelWindow.addUIPart(new UI.Button("ui_confirmButton", null, new Vector2(260, 0), new Vector2(40, 40), "confirmAction", "confirmAction", -1, tooltipTitle: "Confirm (Spacebar/Enter)"));
            actConfirmCancelWindow.visible = false;
        }

        void setup_containerUI() {
            // Each call starts a new list, replacing any earlier pool referenced by containerUIs.
            containerUIs = new List<UI.ContainerUI>();
            // A fixed pool of 20 container windows, indexed 0 to 19. Each is kept at least 100
            // pixels in from the right and bottom edges of the screen size at setup time. Each
            // has its own name, which its close, loot and tab buttons and bringWindowToFront use.
            for (int i = 0; i < 20; i++) {
                containerUIs.Add(new UI.ContainerUI(i, "containerUI" + i));
                UI.UIManager.I.addWindow(containerUIs[i]);
                containerUIs[i].maxX = Game1.screenRectangle.Width - 100;
                containerUIs[i].maxY = Game1.screenRectangle.Height - 100;
            }
        }

        /// <summary>
        /// Function used to set up the various dropdowns, which show a person's inventory, key items, or spells. Returns a list of UIActorContent
        /// items that make up the dropdowns.
        /// </summary>
        /// <returns></returns>
        public List<UI.UIActorContent> setup_UIActorContent_inventory(ref UI.UIGroup g, string name, string actorID, Vector2 pos, float scale, string bgTex, int numSlots = 9, bool wrapSlotsInRowsOf3 = true, float spacingMod = 1f) {
            // Slots are named name_0 to name_(numSlots-1), and the slot index is also passed as
            // the last constructor argument. numSlots of 0 returns an empty list and adds nothing
            // to g.
            List<UI.UIActorContent> returner = new List<UI.UIActorContent>();
            Vector2 origPos = pos;
            for (int i = 0; i < numSlots; i++) {
                string invSlotName = name + "_" + i.ToString();
                UI.UIActorContent inventorySlot = new UI.UIActorContent(invSlotName, actorID, "inventory", pos, Color.Black, new Vector2(2, 2), 1, 1, scale, (float)i);
                returner.Add(inventorySlot);
                g.addUIPart(inventorySlot);

                (g.uiPartsDict[invSlotName] as UI.UIActorContent).fValue = scale;
                (g.uiPartsDict[invSlotName] as UI.UIActorContent).bValue1 = true;
                (g.uiPartsDict[invSlotName] as UI.UIActorContent).value2 = bgTex;
                (g.uiPartsDict[invSlotName] as UI.UIActorContent).depthMod = 10;

                // Each slot moves X by (16 + spacingMod) * scale. With scale 2 and spacingMod 1
                // that is 34 px. With wrapping on, after slots 2, 5 and 8, X returns to the start
                // and Y grows by the same step, so 9 slots form a 3x3 grid.
                pos.X += (16 + spacingMod) * scale;
                if (wrapSlotsInRowsOf3) {
                    if ((i + 1) % 3 == 0) {
                        pos.X = origPos.X;
                        pos.Y += (16 + spacingMod) * scale;
                    }
                }
            }
            return returner;
        }
        /// <summary>
        /// Lays out slots the same way as the UIGroup overload, with two differences. The
        /// constructor always receives 2f in the position where the other overload passes scale,
        /// while fValue and the spacing still use scale. In trade mode, each slot also gets
        /// canButtonCursorToItemMode_anyDirection set to false.
        /// </summary>
        public List<UI.UIActorContent> setup_UIActorContent_inventory(ref UI.UIGrid g, string name, string actorID, Vector2 pos, float scale, string bgTex, int numSlots = 9, bool wrapSlotsInRowsOf3 = true, float spacingMod = 1f) {
            List<UI.UIActorContent> returner = new List<UI.UIActorContent>();
            Vector2 origPos = pos;
            for (int i = 0; i < numSlots; i++) {
                string invSlotName = name + "_" + i.ToString();
                UI.UIActorContent inventorySlot = new UI.UIActorContent(invSlotName, actorID, "inventory", pos, Color.Black, new Vector2(2, 2), 1, 1, 2f, (float)i);
                returner.Add(inventorySlot);
                g.addUIPart(inventorySlot);

                (g.uiPartsDict[invSlotName] as UI.UIActorContent).fValue = scale;
                (g.uiPartsDict[invSlotName] as UI.UIActorContent).bValue1 = true;
                (g.uiPartsDict[invSlotName] as UI.UIActorContent).value2 = bgTex;
                (g.uiPartsDict[invSlotName] as UI.UIActorContent).depthMod = 10;

                pos.X += (16 + spacingMod) * scale;
                if (wrapSlotsInRowsOf3) {
                    if ((i + 1) % 3 == 0) {
                        pos.X = origPos.X;
                        pos.Y += (16 + spacingMod) * scale;
                    }
                }

                // Only when Globals.tradeMode is set at setup time; slots built outside trade mode
                // keep their default.
                if (Globals.tradeMode) g.uiPartsDict[invSlotName].canButtonCursorToItemMode_anyDirection = false;
            }
            return returner;
        }

        /// <summary>
        /// Twenty small 32x12 tab windows, created hidden and non-interactive, each holding bars
        /// for an actor whose ID starts empty.
        /// </summary>
        void setup_smallTabWindows() {

            smallTabWindows = new List<UI.Window>();

            Vector2 windowSize = new Vector2(32, 12);
            for (int i = 0; i < 20; i++) {
                smallTabWindows.Add(new UI.Window(Vector2.Zero, windowSize, Color.Transparent, false, false, false));
                smallTabWindows[i].interactive = false;

                // Set up actor content:
                smallTabWindows[i].addUIPart(new UI.UIActorContent("HPBar", "", "HPBarNums", new Vector2(0, 0), Color.White, null, 10, 10, 2, 0.0f));
                // HPBar fills the top half: 32x6 at y=0.
                smallTabWindows[i].uiPartsDict["HPBar"].size.X = windowSize.X;
                smallTabWindows[i].uiPartsDict["HPBar"].size.Y = windowSize.Y * 0.5f;

                // MPBar fills the bottom half: 32x6 at y=6.
                smallTabWindows[i].addUIPart(new UI.UIActorContent("MPBar", "", "MPBarNums", new Vector2(0, windowSize.Y * 0.5f), Color.White, null, 10, 10, 2, 0.0f));
                smallTabWindows[i].uiPartsDict["MPBar"].size.X = windowSize.X;
                smallTabWindows[i].uiPartsDict["MPBar"].size.Y = windowSize.Y * 0.5f;

                // CrewBar takes the same rectangle as MPBar and starts hidden.
                smallTabWindows[i].addUIPart(new UI.UIActorContent("CrewBar", "", "CrewBarNums", new Vector2(0, windowSize.Y * 0.5f), Color.White, null, 10, 10, 2, 0.0f));
                smallTabWindows[i].uiPartsDict["CrewBar"].size.X = windowSize.X;
                smallTabWindows[i].uiPartsDict["CrewBar"].size.Y = windowSize.Y * 0.5f;
                smallTabWindows[i].uiPartsDict["CrewBar"].visible = false;

                smallTabWindows[i].outlineColor = Color.White;
                smallTabWindows[i].outlineThickness = 2;
                // drawLinesToActorID is turned off for every tab window.
                smallTabWindows[i].drawLinesToActorID = false;

                smallTabWindows[i].visible = false;

                UI.UIManager.I.addWindow(smallTabWindows[i]);
            }
            
        }

        void setup_dialogWindows() {
            // The offset is added into the x positions below. With it, NPCname sits at x=104
            // (56+12+36) and the dialog text at x=90 (42+12+36).
            float mainControlOffsetX = 12; // buttons, pictures, etc placed to the right of the box frame with this offset

            //
            // NCP Window:

            // Window:
            dialogWindowNPC = new UI.Window(new Vector2(6, 6), new Vector2(Game1.screenRectangle.Width - 2*6, 200), Globals.UI_windowColor, Color.White, 2);// we are going to want to grab dialog strings from the dialog manager

            dialogWindowNPC.name = "dialogWindowNPC";
            dialogWindowNPC.visible = false;
            dialogWindowNPC.bringToFrontOnClick = false;
            dialogWindowNPC.borderSetTexture = "ui_stoneBorder";
            dialogWindowNPC.backgroundTexture = "ui_stoneFill";
            dialogWindowNPC.backgroundScale = 2;

            dialogWindowNPC.addUIPart(new UI.UIDynamicText(new Vector2(56 + mainControlOffsetX + 36, 6), "NPCname", "bigDPComic", new Vector2(dialogWindowNPC.size.X, 18), false));
            (dialogWindowNPC.uiPartsDict["NPCname"] as UI.UIDynamicText).upColor_text = Globals.UI_stoneDarker;

            // The text area size is the window size minus (6 - 12, 36). That works out to the
            // window width plus 6 and a height of 164, and the final true argument is passed only
            // to this text.
            dialogWindowNPC.addUIPart(new UI.UIDynamicText(new Vector2(42 + mainControlOffsetX + 36, 36), "dialog", "bigDPComic", dialogWindowNPC.size - new Vector2(6 - mainControlOffsetX, 36), true));
            (dialogWindowNPC.uiPartsDict["dialog"] as UI.UIDynamicText).upColor_text = Globals.UI_textColor;

            // The continue arrow takes a 13x13 source rectangle of its texture and draws it at
            // 26x26.
            dialogWindowNPC.addUIPart(new UI.UIPart("ui_downArrow_anim", new Rectangle(0,0,13,13), Vector2.Zero, new Vector2(26, 26), "clickContinue"));
            dialogWindowNPC.uiPartsDict["clickContinue"].setAnimation(1.1f, 1, true, false);

            // The big portrait sits at (6,6). The portraitIcon part takes a DIALOG_ICON_SIZE
            // square of its texture and draws it at 72x72, 18 px from the top. Its texture name
            // starts empty.
            dialogWindowNPC.addUIPart(new UI.UIActorContent("portrait", "", "portraitBig", new Vector2(6, 6)));
            dialogWindowNPC.addUIPart(new UI.UIPart("", new Rectangle(0, 0, Globals.DIALOG_ICON_SIZE, Globals.DIALOG_ICON_SIZE), new Vector2(6, 18), new Vector2(72, 72), "portraitIcon"));

            // The NPC window is centred horizontally only and keeps its top offset.
            dialogWindowNPC.alignCenterX = true;


            //
            // Player dialog window:
            //
            // Window:
            dialogWindowPC = new UI.Window(new Vector2(8, 14), new Vector2(Game1.screenRectangle.Width - 2*6, 200), Globals.UI_windowColor, Color.White, 2);// we are going to want to grab dialog strings from the dialog manager

            dialogWindowPC.name = "dialogWindowPC";
            dialogWindowPC.borderSetTexture = "ui_stoneBorder";
            dialogWindowPC.backgroundTexture = "ui_stoneFill";
            dialogWindowPC.backgroundScale = 2;
            dialogWindowPC.visible = false;
            dialogWindowPC.bringToFrontOnClick = false;
            dialogWindowPC.canBePointedAtByButtonCursorFromItemMode = false;
            dialogWindowPC.canButtonCursorOntoFromOtherWindows = false;

                dialogWindowPC.minY = -6;
                dialogWindowPC.maxY = -6;

            dialogWindowPC.alignBottom = true;
            dialogWindowPC.alignCenterX = true;

            // Need to add this actor content before we add the dynamic text (so it appears below the dialog text)
            string actorID = "";
            // With no current game state the portrait is given an empty actor ID.
            if (Game1.currentGameState != null) actorID = Game1.currentGameState.playerActorID;
            dialogWindowPC.addUIPart(new UI.UIActorContent("portrait", actorID, "largeFacePortrait", new Vector2(12, 6)));
            dialogWindowPC.uiPartsDict["portrait"].canBePointedAtByButtonCursor = false;

            // The "gp" part shows placeholder text "$100" at (width-104, 162), with its text 32 px
            // right of the icon and a 2 px drop shadow.
            dialogWindowPC.addUIPart(new UI.UIPart("ui_gp", null, new Vector2(dialogWindowPC.size.X - 104, 162), "$100", "thickIconsRevise2", textPosition: new Vector2(32, 0), textColor: Color.Black, size: new Vector2(32, 32), name: "gp", color: Color.White));
            dialogWindowPC.uiPartsDict["gp"].canBePointedAtByButtonCursor = false;
            dialogWindowPC.uiPartsDict["gp"].textDropShadow = true;
            dialogWindowPC.uiPartsDict["gp"].textDropShadowColor = Globals.UI_stoneDark;
            dialogWindowPC.uiPartsDict["gp"].textDropShadowOffset = new Vector2(2, 2);

            // Records the same starting position of the gp indicator in a field.
            gpIndicatorPCDialogOrigPos = new Vector2(dialogWindowPC.size.X - 104, 162);

            // This invisible button is kept at the back, so is the fallback when you have a bunch of buttons in the way. lol.
            dialogWindowPC.addUIPart(new UI.Button("", null, new Vector2(0, 0), new Vector2(2000,200), "noDialogOption", "noDialogOption", 0, color: Color.Transparent));
            (dialogWindowPC.uiPartsDict["noDialogOption"] as UI.Button).interactive = false;
            (dialogWindowPC.uiPartsDict["noDialogOption"] as UI.Button).visible = false;
            // The fallback button is also created hidden, non-interactive and transparent, and is
            // 2000x200 in size.
            dialogWindowPC.bringUIPartToBack("noDialogOption");
            dialogWindowPC.uiPartsDict["noDialogOption"].canBePointedAtByButtonCursor = false;
            
            // The "dialog text" will be broken up by dialogOption
            dialogOptionButtons = new List<UI.UIDynamicText>();
            // Ninety option texts are preallocated, all at (62,6), hidden and named dialogOption_0
            // to dialogOption_89. Each is built with the "chooseDialogOption" action and its own
            // index i.
            for (int i = 0; i < 90; i++) {
                dialogOptionButtons.Add(new UI.UIDynamicText(new Vector2(62, 6), "", "bigDPComic", Globals.UI_textColor, "chooseDialogOption", "", i, true, Globals.UI_stoneDarker, Globals.UI_stoneDark));
                dialogOptionButtons[i].visible = false;
                dialogOptionButtons[i].name = "dialogOption_" + i.ToString();
                dialogOptionButtons[i].upColor = Microsoft.Xna.Framework.Color.White;
                dialogOptionButtons[i].upColor_text = Globals.UI_textColor;
                dialogOptionButtons[i].hoverColor = Globals.UI_stoneDarker;
                dialogOptionButtons[i].downColor = Globals.UI_stoneDark;
                dialogOptionButtons[i].canBePointedAtByButtonCursor = true;
                // The button cursor is drawn 8 px below each option's position.
                dialogOptionButtons[i].buttonCursorOffset = new Vector2(0, 8);
                dialogWindowPC.addUIPart(dialogOptionButtons[i]);
            }

            // Both dialog windows are registered only after all their parts have been added.
            UI.UIManager.I.addWindow(dialogWindowNPC);
            UI.UIManager.I.addWindow(dialogWindowPC);
        }
    }
}
