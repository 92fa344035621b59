/*
 * Builds three windows for the input manager and registers each with UI.UIManager.I: a
 * right-aligned travel panel with date, food, speed, morale and money readouts plus six icon
 * buttons, a horizontally draggable turn order strip made of three parallel grids, and a
 * screen-scaled banner window holding the COMBAT and VICTORY images. Each setup method creates a
 * Window, adds parts in order, then adjusts some of them by looking them up by name in
 * uiPartsDict, so each lookup must come after its addUIPart call. The windows and a few parts are
 * kept in fields for other code to show, hide and update. Every window here starts hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Steamworks;

namespace Tactics {
    public sealed partial class InputManager {
        /// <summary>
        /// Lays out the travel panel; nearly every part is placed relative to the shared origin
        /// (bx, by), so shifting that origin moves the whole layout together.
        /// </summary>
        private void setup_travelInfoWindow() {
            // minX and maxX are both -24, which leaves the window no horizontal range, and
            // alignRight measures that offset from the right side.
            travelInfoWindow = new UI.Window(new Vector2(0, 20), new Vector2(72, 198), Color.Transparent, false, false, false);
            travelInfoWindow.minX = -24;
            travelInfoWindow.maxX = -24;
            travelInfoWindow.alignRight = true;
            travelInfoWindow.interactive = true;
            // The extra hitbox runs from y 182 to 208 (182 + 26), past the window's 198 height, so
            // the clickable area reaches below the window's own bounds.
            travelInfoWindow.setExtraHitbox(new Vector2(6, 182), new Vector2(28, 26), 0);
            travelInfoWindow.name = "travelInfo";
            // With this false, cursor navigation coming from other windows cannot land on this
            // panel.
            travelInfoWindow.canButtonCursorOntoFromOtherWindows = false;

            // Passed as the final assignText argument for the morale, month and day texts; the
            // clock hand, food and speed texts pass 0.1, 1 and 0.05 in that slot instead.
            float briefChangeIntervals = 0.25f;
            float bx = -50;
            float by = 0;

            // With bx = -50 the background starts at x = -54 and is 138 wide, far wider than the
            // 72-wide window, so most of the art extends beyond the window rectangle.
            UI.UIPart background = new UI.UIPart("ui_travelInfo", null, new Vector2(bx - 4, by - 2), new Vector2(138, 216), "");
            travelInfoWindow.addUIPart(background);
            // y = 160 + 34 = 194, the row shared with the food text (194) and the speed text
            // (193), so the three sit on one strip.
            UI.UIPart speedBackdrop = new UI.UIPart("ui_speedIndicator", null, new Vector2(bx + 90, by + 160 + 34), new Vector2(30, 18), "");
            speedBackdrop.name = "bg_speed";
            travelInfoWindow.addUIPart(speedBackdrop);

            Color theHoverOnColor = Color.Yellow;
            Color theDownColor = Color.Gold;

            // Uses the first entry of Data.days for the icon and tooltip, so Data.days must
            // already hold at least one day when this runs.
            UI.Button timeButton = new UI.Button(Data.days[0].icon_big, null, new Vector2(bx + 62, by + 10), new Vector2(50, 50), "wait", "dayIcon");
            timeButton.tooltip = "<icon=" + Data.days[0].icon_small + ">" + Data.days[0].name;
            timeButton.hoverColor = theHoverOnColor;
            timeButton.downColor = theDownColor;
            timeButton.disabledColor = Color.Gray;
            timeButton.action = "wait";
            // heldAction makes holding the button repeat the "wait" action, with an initial
            // interval of 0.3 and then 0.1 between repeats.
            timeButton.heldAction = true;
            timeButton.heldActionInitialInterval = 0.3f;
            timeButton.heldActionInterval = 0.1f;
            travelInfoWindow.addUIPart(timeButton);
            // These text colours are set after addUIPart; the button is the same object the window
            // holds, so the order does not matter.
            timeButton.textColor = Color.White;
            timeButton.upColor_text = Color.White;
            timeButton.hoverColor_text = Color.Black;
            timeButton.textPosition = new Vector2(40, 0);
            // Sits at x = bx + 54 = 4, 8 px left of the time button, with a 66x64 area that covers
            // the button so the clock hand draws over the day icon.
            UI.UIDynamicText clockHandText = new UI.UIDynamicText(new Vector2(bx + 54, by + 2), "day", "smallpix3x5", new Vector2(66, 64), false);
            clockHandText.assignText("<clockhand=>", 0, "", 1, 0.1f);
            travelInfoWindow.addUIPart(clockHandText);
            UI.UIPart dateBackdrop = new UI.UIPart("ui_bg_date", null, new Vector2(bx + 70, by + 52), new Vector2(34, 14), "");
            travelInfoWindow.addUIPart(dateBackdrop);

            // The month and day texts share y = 43 and use black text so they read against the
            // date backdrop added just above.
            UI.UIDynamicText monthText = new UI.UIDynamicText(new Vector2(bx + 74, by + 43), "month", "smallpix3x5", new Vector2(20, 24), false);
            monthText.textColor = Color.Black;
            monthText.upColor_text = Color.Black;
            monthText.assignText("<math=m:time_month>", 0, "", 1, briefChangeIntervals);
            travelInfoWindow.addUIPart(monthText);
            UI.UIDynamicText dayText = new UI.UIDynamicText(new Vector2(bx + 58, by + 43), "day", "smallpix3x5", new Vector2(60, 24), false);
            dayText.drawBGFillFontIfPossible = false;
            dayText.textColor = Color.Black;
            dayText.upColor_text = Color.Black;
            // The day count is right-adjusted inside its 60-wide box.
            dayText.assignText("<math=m:time_days><rightAdjusted=>", 0, "", 1, briefChangeIntervals);
            travelInfoWindow.addUIPart(dayText);

            UI.UIDynamicText foodDynamicText = new UI.UIDynamicText(new Vector2(bx + 56, by + 160 + 34), "food", "thickIcons", new Vector2(28, 12), false);
            foodDynamicText.color = Color.Black;
            foodDynamicText.textColor = Color.White;
            foodDynamicText.tooltipTitle = "Total Food: <math=cargoItem:food><icon=food>";
            // Days left divides the cargo food amount by the per-day figure; for example, 30 food
            // eaten at 6 per day shows 5.
            foodDynamicText.tooltip = "Eaten per day: <math=m:foodPerDay><n=>Days left: <math=cargoItem:food/m:foodPerDay>";
            foodDynamicText.assignText("<adjX=5><adjY=2><food=>", 0, "", 1, 1f);
            // Marks the readout as a stop for the button cursor, which lets pad users reach its
            // tooltip.
            foodDynamicText.canBePointedAtByButtonCursor = true;
            travelInfoWindow.addUIPart(foodDynamicText);

            UI.UIDynamicText speedIndicator = new UI.UIDynamicText(new Vector2(bx + 92, 159 + by + 34), "speed", "smallpix3x4", new Vector2(26, 16), false);
            speedIndicator.textColor = Color.Black;
            speedIndicator.upColor_text = Color.Black;
            // Made non-interactive so this readout does not take hover or clicks over the speed
            // backdrop.
            speedIndicator.interactive = false;
            speedIndicator.assignText("<adjX=10><adjY=-8><math=m:player_speed><center2Digit=>", 0, "", 1, 0.05f);
            travelInfoWindow.addUIPart(speedIndicator);

            UI.UIDynamicText moralePart = new UI.UIDynamicText(new Vector2(bx + 50, by - 2), "morale", "thickIcons", new Vector2(24, 24), false);
            moralePart.tooltip = "Morale: <math=m:player_crewMorale>%";
            moralePart.assignText("<adjX=7><adjY=4><crewmorale=>", 0, "", 1, briefChangeIntervals);
            moralePart.canBePointedAtByButtonCursor = true;
            moralePart.buttonCursorOffset_visual = new Vector2(0, 10);
            travelInfoWindow.addUIPart(moralePart);
            // The morale icon (x 0 to 24, y -2 to 22 in window terms) overlaps the time button's
            // top-left corner (x 12 up, y 10 up), so it is raised to stay drawn above it.
            travelInfoWindow.bringUIPartToFront(moralePart.name);

            // map button
            UI.Button mapButton = new UI.Button("ui_mapBtn", null, new Vector2(bx + 54, by + 68), new Vector2(32, 32), "toggleMap", "mapBtn");
            // The six square buttons form a two-column grid at x = bx + 54 and bx + 88, in rows at
            // y = 68, 102 and 136; every one gets the same hover, down and disabled colours and
            // the same text colours.
            travelInfoWindow.addUIPart(mapButton);
            ((UI.Button)travelInfoWindow.uiPartsDict["mapBtn"]).hoverColor = theHoverOnColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["mapBtn"]).downColor = theDownColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["mapBtn"]).disabledColor = Color.Gray;
            ((UI.Button)travelInfoWindow.uiPartsDict["mapBtn"]).hoverAction = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["mapBtn"]).animateOnlyOnHover = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["mapBtn"]).hoverTexture = "ui_mapBtn_hover";
            // textColor needs no cast, so it is reachable on the base part type.
            travelInfoWindow.uiPartsDict["mapBtn"].textColor = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["mapBtn"]).upColor_text = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["mapBtn"]).hoverColor_text = Color.Black;
            // The texture is drawn at 32x32 but only a 16-wide source rectangle is sampled, so it
            // shows one frame of a wider strip; setAnimation steps through it, and
            // animateOnlyOnHover limits that to hover.
            travelInfoWindow.uiPartsDict["mapBtn"].sourceRect.Width = 16;
            travelInfoWindow.uiPartsDict["mapBtn"].setAnimation(1, 0.14f);

            // escape menu button
            UI.Button escMenuButton = new UI.Button("ui_menuBtn", null, new Vector2(bx + 88, by + 68), new Vector2(32, 32), "openEscMenu", "menuBtn");
            travelInfoWindow.addUIPart(escMenuButton);
            ((UI.Button)travelInfoWindow.uiPartsDict["menuBtn"]).hoverColor = theHoverOnColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["menuBtn"]).downColor = theDownColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["menuBtn"]).disabledColor = Color.Gray;
            ((UI.Button)travelInfoWindow.uiPartsDict["menuBtn"]).hoverAction = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["menuBtn"]).animateOnlyOnHover = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["menuBtn"]).hoverTexture = "ui_menuBtn_hover";
            travelInfoWindow.uiPartsDict["menuBtn"].textColor = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["menuBtn"]).upColor_text = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["menuBtn"]).hoverColor_text = Color.Black;
            travelInfoWindow.uiPartsDict["menuBtn"].sourceRect.Width = 16;
            // Each button passes its own second setAnimation argument (0.14, 0.12, 0.04, 0.1,
            // 0.34, 0.34).
            travelInfoWindow.uiPartsDict["menuBtn"].setAnimation(1, 0.12f);

            // look mode button
            UI.Button lookButton = new UI.Button("ui_lookBtn", null, new Vector2(bx + 54, by + 68 + 34), new Vector2(32, 32), "examineMode", "lookBtn");
            travelInfoWindow.addUIPart(lookButton);
            ((UI.Button)travelInfoWindow.uiPartsDict["lookBtn"]).hoverColor = theHoverOnColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["lookBtn"]).downColor = theDownColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["lookBtn"]).disabledColor = Color.Gray;
            ((UI.Button)travelInfoWindow.uiPartsDict["lookBtn"]).hoverAction = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["lookBtn"]).animateOnlyOnHover = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["lookBtn"]).hoverTexture = "ui_lookBtn_hover";
            travelInfoWindow.uiPartsDict["lookBtn"].textColor = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["lookBtn"]).upColor_text = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["lookBtn"]).hoverColor_text = Color.Black;
            travelInfoWindow.uiPartsDict["lookBtn"].sourceRect.Width = 16;
            travelInfoWindow.uiPartsDict["lookBtn"].setAnimation(1, 0.04f);

            // toggle combat journal button
            UI.Button journalBtn = new UI.Button("ui_journalBtn", null, new Vector2(bx + 88, by + 68 + 34), new Vector2(32, 32), "toggleJournal", "journalBtn");
            travelInfoWindow.addUIPart(journalBtn);
            ((UI.Button)travelInfoWindow.uiPartsDict["journalBtn"]).hoverColor = theHoverOnColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["journalBtn"]).downColor = theDownColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["journalBtn"]).disabledColor = Color.Gray;
            ((UI.Button)travelInfoWindow.uiPartsDict["journalBtn"]).hoverAction = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["journalBtn"]).animateOnlyOnHover = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["journalBtn"]).hoverTexture = "ui_journalBtn_hover";
            travelInfoWindow.uiPartsDict["journalBtn"].textColor = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["journalBtn"]).upColor_text = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["journalBtn"]).hoverColor_text = Color.Black;
            // Only the journal, stash and fleet buttons assign pR, pG and pB in this setup.
            travelInfoWindow.uiPartsDict["journalBtn"].pR = "";
            travelInfoWindow.uiPartsDict["journalBtn"].pG = "";
            travelInfoWindow.uiPartsDict["journalBtn"].pB = "";
            travelInfoWindow.uiPartsDict["journalBtn"].sourceRect.Width = 16;
            travelInfoWindow.uiPartsDict["journalBtn"].setAnimation(1, 0.1f);
            // The alert is placed at the journal button's position, at 14x14, and is added after
            // it so it overlaps the button's corner; it is kept in a field so other code can show
            // or hide it.
            this.journalAlert = new UI.UIPart("ui_newJournalEntry", null, new Vector2(bx + 88, by + 68 + 34), new Vector2(14, 14), "journalAlert");
            travelInfoWindow.addUIPart(this.journalAlert);

            // open stash button
            UI.Button stashBtn = new UI.Button("ui_stashBtn", null, new Vector2(bx + 54, by + 102 + 34), new Vector2(32, 32), "stashContainerButton", "stashBtn");
            travelInfoWindow.addUIPart(stashBtn);
            ((UI.Button)travelInfoWindow.uiPartsDict["stashBtn"]).hoverColor = theHoverOnColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["stashBtn"]).downColor = theDownColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["stashBtn"]).disabledColor = Color.Gray;
            ((UI.Button)travelInfoWindow.uiPartsDict["stashBtn"]).hoverAction = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["stashBtn"]).animateOnlyOnHover = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["stashBtn"]).hoverTexture = "ui_stashBtn_hover";
            travelInfoWindow.uiPartsDict["stashBtn"].textColor = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["stashBtn"]).upColor_text = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["stashBtn"]).hoverColor_text = Color.Black;
            travelInfoWindow.uiPartsDict["stashBtn"].pR = "";
            travelInfoWindow.uiPartsDict["stashBtn"].pG = "";
            travelInfoWindow.uiPartsDict["stashBtn"].pB = "";
            travelInfoWindow.uiPartsDict["stashBtn"].sourceRect.Width = 16;
            travelInfoWindow.uiPartsDict["stashBtn"].setAnimation(1, 0.34f);

            // open/close fleet menu button
            UI.Button fleetWindowButton = new UI.Button("ui_fleetBtn", null, new Vector2(bx + 88, by + 102 + 34), new Vector2(32, 32), "toggleFleetWindow", "fleetBtn");
            travelInfoWindow.addUIPart(fleetWindowButton);
            ((UI.Button)travelInfoWindow.uiPartsDict["fleetBtn"]).hoverColor = theHoverOnColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["fleetBtn"]).downColor = theDownColor;
            ((UI.Button)travelInfoWindow.uiPartsDict["fleetBtn"]).disabledColor = Color.Gray;
            ((UI.Button)travelInfoWindow.uiPartsDict["fleetBtn"]).hoverAction = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["fleetBtn"]).animateOnlyOnHover = true;
            ((UI.Button)travelInfoWindow.uiPartsDict["fleetBtn"]).hoverTexture = "ui_fleetBtn_hover";
            travelInfoWindow.uiPartsDict["fleetBtn"].textColor = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["fleetBtn"]).upColor_text = Color.White;
            ((UI.Button)travelInfoWindow.uiPartsDict["fleetBtn"]).hoverColor_text = Color.Black;
            travelInfoWindow.uiPartsDict["fleetBtn"].pR = "";
            travelInfoWindow.uiPartsDict["fleetBtn"].pG = "";
            travelInfoWindow.uiPartsDict["fleetBtn"].pB = "";
            travelInfoWindow.uiPartsDict["fleetBtn"].sourceRect.Width = 16;
            travelInfoWindow.uiPartsDict["fleetBtn"].setAnimation(1, 0.34f);

            // Right column of the money row at x = bx + 114 = 64, y = 165, with "100" as its
            // initial text.
            this.gpIndicator = new UI.UIPart("", null, new Vector2(bx + 114, by + 131 + 34), "100", "smallpix3x5Wide", new Vector2(0, 0), Color.Black, new Vector2(32, 32), "gp", Color.White, "", "");
            this.gpIndicator.canBePointedAtByButtonCursor = true;
            travelInfoWindow.addUIPart(this.gpIndicator);
            // Taken right after addUIPart so later code can return the indicator to this position
            // after moving it.
            this.gpIndicatorOrigPos = this.gpIndicator.position;
            this.gpIndicator.tooltip = "Daily costs: $<math=min:0:m:pCrewNum - 2>";
            // The hitbox is 220x22 and shifted 60 left, far larger than the 32x32 part, so
            // hovering anywhere along that row shows the daily cost tooltip.
            this.gpIndicator.hitbox = new Vector2(220, 22);
            this.gpIndicator.hitboxOffset = new Vector2(-60, 6);

            // Stays hidden until other code shows it.
            travelInfoWindow.visible = false;

            // Unlike the other parts this one is placed at (34, -10) directly rather than relative
            // to (bx, by), so changing bx or by does not move it.
            travelInfoWindow.addUIPart(new UI.UIPart(new Vector2(34, -10), "", "thickIcons", Color.White, Color.Black, "pad_commandSelect"));
            // Registered last, so the manager receives the panel with every part already attached.
            UI.UIManager.I.addWindow(travelInfoWindow);
        }

        /// <summary>
        /// Builds the turn order strip: three grids stacked on the same columns (portraits, time
        /// labels, backgrounds), each filled with the same number of parts so index i refers to the
        /// same slot in all three.
        /// </summary>
        private void setup_turnOrderWindow() {
            this.turnOrderWindow = new UI.Window(new Vector2(-278, 10), new Vector2(945, 45), Color.Transparent, false, false, false);
            // This window is registered before its parts are added, the reverse of the travel
            // panel's order.
            UI.UIManager.I.addWindow(this.turnOrderWindow);
            this.turnOrderWindow.visible = false;
            // Dragging is horizontal only, with X held between -850 and -8, an 842 px range for a
            // strip 945 wide.
            this.turnOrderWindow.draggableX = true;
            this.turnOrderWindow.minX = -850;
            this.turnOrderWindow.maxX = -8;

            // Portrait cells are 38 wide with 2 px gaps, a 40 px pitch; the background grid uses
            // 40-wide cells with no gap so each background lines up under its portrait.
            int portraitSize = 38;
            int spacing = 2;
            this.turnOrder_selectGrid = new UI.UIGrid(new Vector2(this.turnOrder_select_Xpos, -6), new Vector2(portraitSize, portraitSize), new Vector2(spacing, 0), 1, 35, true, new Vector2(950, 45), "gridTurns");
            this.turnOrder_selectGrid.applyMask = false; 
            // The time row starts at y = 32, the bottom of the portrait row (-6 + 38).
            this.turnOrder_timeGrid = new UI.UIGrid(new Vector2(this.turnOrder_time_Xpos, 32), new Vector2(portraitSize, 8), new Vector2(spacing, 0), 1, 35, true, new Vector2(950, 10), "gridTimes");
            this.turnOrder_timeGrid.applyMask = false; 
            this.turnOrder_bgGrid = new UI.UIGrid(new Vector2(this.turnOrder_bg_Xpos, -2), new Vector2(portraitSize + spacing, 50), new Vector2(0, 0), 1, 35, true, new Vector2(960, 50), "gridBgs");
            this.turnOrder_bgGrid.applyMask = false; 

            // The background grid is added before the portrait and time grids, so it comes first
            // in the window's part list.
            this.turnOrderWindow.addUIPart(this.turnOrder_bgGrid);
            this.turnOrderWindow.addUIPart(this.turnOrder_selectGrid);
            this.turnOrderWindow.addUIPart(this.turnOrder_timeGrid);

            // The two pointer parts are created hidden at the origin; other code positions them
            // and makes them visible.
            this.turnOrderWindow.addUIPart(new UI.UIPart("ui_timePointer", null, Vector2.Zero, new Vector2(32, 32), "pointer"));
            this.turnOrderWindow.uiPartsDict["pointer"].visible = false;

            this.turnOrderWindow.addUIPart(new UI.UIPart("icon_default", null, Vector2.Zero, new Vector2(32, 32), "pointer_action"));
            this.turnOrderWindow.uiPartsDict["pointer_action"].visible = false;

            // Creates 23 slots; each pass appends one part to each of the three grids, keeping
            // their indexes in step.
            int numActors = 23;
            for (int i = 0; i < numActors; i++) {
                this.turnOrder_selectGrid.addUIPart(new UI.UIActorContent("portrait", "", "portrait", Vector2.Zero, null, null, 10, 10, 2f, 0f));
                // uiParts[i] is the part just added, because each grid is new and empty before
                // this loop; depthMod rises by 10 per slot, from 0 up to 220.
                this.turnOrder_selectGrid.uiParts[i].depthMod = i * 10;
                this.turnOrder_timeGrid.addUIPart(new UI.UIPart("", null, Vector2.Zero, "@@@@", "thickIcons", Vector2.Zero, Color.White, null, "", Color.Transparent, "", ""));
                this.turnOrder_bgGrid.addUIPart(new UI.UIPart("ui_turnOrderWhite", null, Vector2.Zero, new Vector2(64, 50), ""));
            }
        }
        /// <summary>
        /// Builds a non-interactive banner window whose two images are centred within its 200x200
        /// size, which scaleToScreenSize then scales to the screen.
        /// </summary>
        private void setup_startCombatAndVictoryWindow() {
            this.combatAndVictoryWindow = new UI.Window(Vector2.Zero, new Vector2(200, 200), Color.Transparent, false, false, false);
            this.combatAndVictoryWindow.scaleToScreenSize = true;
            this.combatAndVictoryWindow.visible = false;
            this.combatAndVictoryWindow.interactive = false;
            this.combatAndVictoryWindow.name = "combatAndVictoryWindow";

            this.combatAndVictoryWindow.addUIPart(new UI.UIPart("ui_COMBAT", null, Vector2.Zero, new Vector2(360, 90), "COMBAT"));
            // The 120x30 source region is drawn at 360x90, three times its size.
            this.combatAndVictoryWindow.uiPartsDict["COMBAT"].sourceRect = new Rectangle(0, 0, 120, 30);
            // Centring gives (200 - 360) / 2 = -80 and (200 - 90) / 2 = 55, so the image overhangs
            // the window sides; the next line lifts Y from 55 to 54.
            this.combatAndVictoryWindow.uiPartsDict["COMBAT"].position = this.combatAndVictoryWindow.size / 2 - this.combatAndVictoryWindow.uiPartsDict["COMBAT"].size / 2;
            this.combatAndVictoryWindow.uiPartsDict["COMBAT"].position.Y--;

            this.combatAndVictoryWindow.addUIPart(new UI.UIPart("ui_VICTORY", null, Vector2.Zero, new Vector2(160, 40), "VICTORY"));
            this.combatAndVictoryWindow.uiPartsDict["VICTORY"].pR = "pGold";
            // Centred at ((200 - 160) / 2, (200 - 40) / 2) = (20, 80), and hidden until other code
            // shows it.
            this.combatAndVictoryWindow.uiPartsDict["VICTORY"].position = this.combatAndVictoryWindow.size / 2 - this.combatAndVictoryWindow.uiPartsDict["VICTORY"].size / 2;
            this.combatAndVictoryWindow.uiPartsDict["VICTORY"].visible = false;

            // Registered after both images are placed, so the manager gets the finished window.
            UI.UIManager.I.addWindow(this.combatAndVictoryWindow);
        }
    }
}
