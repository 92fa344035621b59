/*
 * Builds the class window for one actor in a single pass and registers it with UIManager. The left
 * panel holds the actor's portrait, HP and MP bars, stat readouts, upgrade pips and inventory
 * sack. The right panel holds a grid of class icons, lines linking locked classes to their
 * prerequisites, and three stacked row grids (abilities, supports, stats) switched by tab buttons.
 * Parts are added to classWindow or to nested groups under string keys and then fetched again
 * through uiPartsDict to adjust them, so each key must be added before it is read. The number of
 * selectable classes sets a vertical offset, byAmount, that both grows the window and pushes the
 * tabs and grids down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Tactics.UI;

namespace Tactics {
    public sealed partial class InputManager {
        #region UI
        // ------------- class window
        private void setup_classWindow(string actorID) {
        	// Stored first because the prerequisite pass and the stat rows further down read
        	// classWindow_actorID rather than the parameter.
        	classWindow_actorID = actorID;

            #region variables
            // Font names shared by several text parts below; word_icons is also used by the tab
            // buttons and the stat rows.
            string word_font = "DPComic";
            string word_icons = "thickIcons";
        	// Number of icons on the first row before the layout breaks to a new row. The icon
        	// loop sets it to zero once that row closes, so the break happens at most once.
        	int numPerRow = 6;
            // Starts at -22, so a window with few classes is 22 pixels shorter than its base
            // height of 374. The loop below adds 22 back for each further band of classes, and the
            // same offset shifts the tabs, grids and grid frame.
            Vector2 byAmount = new Vector2(0, -22);
            
            // Uses the same filter as the icon loop further down, so the height chosen here
            // follows the number of icon buttons actually created, dummy entries included.
            int numSelectableClasses = 0;  // how many classes are valid
            foreach (string cName in Data.actorClasses.Keys) {
            	if (Data.actorClasses[cName].selectableClass || cName.StartsWith("dummy"))
            		numSelectableClasses += 1;
            }
            // Each pass runs while the count exceeds 2 * 11 + 6 = 28, removes windowRow classes
            // and adds 22 pixels. With 40 classes: 40 > 28 gives 29 and byAmount (0,0); 29 > 28
            // gives 18 and (0,22). With 50: 39 at (0,0), then 28 at (0,22), then stop. With 28 or
            // fewer, byAmount stays at (0,-22).
            int windowRow = 11;
            while (numSelectableClasses > ((windowRow * 2) + numPerRow)) {
                numSelectableClasses -= windowRow;
                byAmount += new Vector2(0, 22);
            }

            // starting values for the class icons
            float spacing = 158f;
            // Slot position for the next icon. It advances 25 across and 23 down per row, and X
            // goes back to spacing on every new row.
            Vector2 startPos = new Vector2(spacing, 26);
        	float startPosY_incr = 23;
        	float startPosX_incr = 25;
        	
        	// Extra x given to the earliest icons so the short first row sits further right.
        	// firstRow_x is the working copy that the loop zeroes once that row closes.
        	float startPosX_firstRow = 100;
            float firstRow_x = startPosX_firstRow;
            #endregion

            // Height is 374 plus byAmount.Y, so it is 352 for up to 28 classes and grows in 22
            // pixel steps. The width is the expanded constant; toggle_classWindow_size is applied
            // at the very end.
            classWindow = new Window(new Vector2(50, 50), new Vector2(Globals.SIZE_X_CLASSWINDOW_EXPANDED, 374) + byAmount, Globals.color_medGrey, Color.White, 2, true, true);
            // Built hidden; the window is not shown by this method.
            classWindow.visible = false;
            classWindow.borderSetTexture = "ui_stoneBorder";
            classWindow.outlineThickness = 2;
            classWindow.backgroundTexture = "ui_stoneFill";
            classWindow.backgroundScale = 2;
            // The rectangle starts at x = -10, is 148 wide (about the width of the left panel) and
            // covers the full height plus 10. Parts that set canBeMasked to false, such as the
            // expand and fold tabs and the close button, are flagged as exempt from it.
            classWindow.mask = new Rectangle(-10,-10, 148, (int)(classWindow.size.Y) + 10);

            classWindow.setExtraHitbox(new Vector2(-9,-9), null);
            // The parchment strip and the expand tab both carry the expandClassWindow action, so
            // either one triggers it. Both opt out of button-cursor navigation and of playing
            // their effect.
            classWindow.addUIPart(new Button("ui_foldedParchment", null, new Vector2(136, -18), new Vector2(24, 428), "expandClassWindow", "foldedParchment"));
                ((Button)classWindow.uiPartsDict["foldedParchment"]).playFX = false;
                classWindow.uiPartsDict["foldedParchment"].canBeMasked = false;
                classWindow.uiPartsDict["foldedParchment"].canBePointedAtByButtonCursor = false;
            // The y position is derived from the window height, so the tab moves with the window
            // when byAmount makes it taller.
            classWindow.addUIPart(new Button("ui_expandWindowBtn", null, new Vector2(146, classWindow.size.Y/2 - 67), new Vector2(28, 114), "expandClassWindow", "expandWindow"));
                ((Button)classWindow.uiPartsDict["expandWindow"]).playFX = false;
                ((Button)classWindow.uiPartsDict["expandWindow"]).hoverColor = Color.Gold;
                classWindow.uiPartsDict["expandWindow"].canBePointedAtByButtonCursor = false;
                classWindow.uiPartsDict["expandWindow"].canBeMasked = false;
            // The fold tab sits far right at x = 426 with the foldClassWindow action. It starts
            // invisible, so in the state built here only the expand tab shows.
            classWindow.addUIPart(new Button("ui_foldWindowBtn", null, new Vector2(426, classWindow.size.Y/2 - 67), new Vector2(28, 114), "foldClassWindow", "foldWindow"));
                ((Button)classWindow.uiPartsDict["foldWindow"]).playFX = false;
                ((Button)classWindow.uiPartsDict["foldWindow"]).hoverColor = Color.Gold;
                classWindow.uiPartsDict["foldWindow"].canBeMasked = false;
                classWindow.uiPartsDict["foldWindow"].visible = false;
                classWindow.uiPartsDict["foldWindow"].canBePointedAtByButtonCursor = false;
            classWindow.setExtraHitbox(new Vector2(426, classWindow.size.Y/2 - 37), new Vector2(0, 54), 1);

            classWindow.addUIPart(new UIPart("classSelect", null, new Vector2(0, 0), null, "classReticle", null, "", ""));

            // tabs to pages
            // class abilities
            Vector2 elementSize = new Vector2(269,36);
            // Offset added to every right-panel part so it clears the left character column, whose
            // mask is 148 wide. It sits at 146 so the two panels meet.
            Vector2 shiftRightForIcon = new Vector2(146,0);
            
            // All three grids share the same position, size and viewport of 330 by 280, so they
            // overlap exactly. Only the ability grid starts visible; the tab buttons carry the
            // actions that switch between them.
            classAbilityGrid = new UIGrid(new Vector2(10, 155) + shiftRightForIcon + byAmount,
                                          new Vector2(360, 40),
                                          Vector2.One, 1, 1, false, new Vector2(330,280));
            // Each grid has scroll-wheel scrolling turned off.
            classAbilityGrid.canScrollWithScrollWheel = false;
            classWindow.addUIPart(classAbilityGrid);

            // class stats
            classStatsGrid = new UIGrid(new Vector2(10, 155) + shiftRightForIcon + byAmount,
                                        new Vector2(360, 40),
                                        Vector2.One, 1, 1, false, new Vector2(330,280));
            classStatsGrid.canScrollWithScrollWheel = false;
            // Hidden at start; the Upgrades tab buttons carry showClassStats.
            classStatsGrid.visible = false;
            classWindow.addUIPart(classStatsGrid);

            // class supports
            classSupportGrid = new UIGrid(new Vector2(10, 155) + shiftRightForIcon + byAmount,
                                          new Vector2(360, 40),
                                          Vector2.One, 1, 1, false, new Vector2(330,280));
            classSupportGrid.canScrollWithScrollWheel = false;
            // Hidden at start; the Passives tab buttons carry showClassSupports.
            classSupportGrid.visible = false;
            classWindow.addUIPart(classSupportGrid);
            
	        // buttons for next / prev character
	            // as well as edit character button
            classWindow.addUIPart(new Button("ui_charEditBtn", null, new Vector2(20, 59), null, "charEdit", "charEdit"));
            	((Button)classWindow.uiPartsDict["charEdit"]).upColor = Globals.color_darkGrey;
            	((Button)classWindow.uiPartsDict["charEdit"]).hoverColor = Color.Gold;
            	((Button)classWindow.uiPartsDict["charEdit"]).canBePointedAtByButtonCursor = true;
        	// The next and previous arrows sit at x 132 and -6, either side of the character
        	// header, with a red pressed colour.
        	classWindow.addUIPart(new Button("ui_classWindow_charBtn_next", null, new Vector2(132, 26), new Vector2(16, 26), "charNext", "charNext"));
        	classWindow.addUIPart(new Button("ui_classWindow_charBtn_prev", null, new Vector2(-6, 26), new Vector2(16, 26), "charPrev", "charPrev"));
            	((Button)classWindow.uiPartsDict["charNext"]).hoverColor = Color.Gold;
            	((Button)classWindow.uiPartsDict["charPrev"]).hoverColor = Color.Gold;
            	((Button)classWindow.uiPartsDict["charNext"]).downColor = Color.Red;
            	((Button)classWindow.uiPartsDict["charPrev"]).downColor = Color.Red;
        	
            // character stats stuff
        	UIGroup charStats = new UIGroup(new Vector2(6,0), new Vector2(140, 420), "charStats");
            // Shared nudge applied only to the HP and MP readouts and their bars. The attack,
            // evasion and move readouts use statusSlashDiagramOffset instead.
            const float charStatsX = -1;
            const float charStatsY = 6;
        	classWindow.addUIPart(charStats);
        	// Every part in this group binds to Game1.currentGameState.playerActorID, not to the
        	// actorID parameter. The stat rows at the bottom bind to classWindow_actorID instead.
        	charStats.addUIPart(new UIActorContent("HPBar", Game1.currentGameState.playerActorID, "HPBar",
    		                                      new Vector2(48 + charStatsX, 23 + charStatsY), Color.White,
    		                                      null, 10, 10, 2, 0));
			charStats.addUIPart(new UIActorContent("MPBar", Game1.currentGameState.playerActorID, "MPBar",
			                                      new Vector2(48 + charStatsX, 37 + charStatsY), Color.White,
			                                      null, 10, 10, 2, 0));
			// Both bars are made 2 pixels shorter after construction, reached through the group's
			// own uiPartsDict rather than classWindow's.
			charStats.uiPartsDict["HPBar"].size.Y -= 2;
			charStats.uiPartsDict["MPBar"].size.Y -= 2;
			
			// The bar frames go on classWindow rather than on the charStats group. They get
			// depthMod -80 and -90, giving the two frames different depths.
			classWindow.addUIPart(new UIPart("ui_barBorder", null, new Vector2(55 + charStatsX, 20 + charStatsY), null, "border1", Color.White));
			classWindow.uiPartsDict["border1"].depthMod = -80;
			classWindow.addUIPart(new UIPart("ui_barBorder", null, new Vector2(55 + charStatsX, 34 + charStatsY), null, "border2", Color.White));
			classWindow.uiPartsDict["border2"].depthMod = -90;
			
			charStats.addUIPart(new UIActorContent("TrueHPMax", Game1.currentGameState.playerActorID, "HiddenTrueHPMax",	// these are hidden though
			                                      new Vector2(100 + charStatsX, 18 + charStatsY), Color.Black));
			charStats.addUIPart(new UIActorContent("TrueMPMax", Game1.currentGameState.playerActorID, "HiddenTrueMPMax",
			                                      new Vector2(100 + charStatsX, 32 + charStatsY), Color.Black));
            charStats.addUIPart(new UIActorContent("MP", Game1.currentGameState.playerActorID, "MP",
        	                                      new Vector2(40 + charStatsX, 32 + charStatsY), Color.Black));
            charStats.addUIPart(new UIActorContent("MPMax", Game1.currentGameState.playerActorID, "MPMax",
        	                                      new Vector2(79 + charStatsX, 32 + charStatsY), Color.Black));
            charStats.addUIPart(new UIActorContent("HP", Game1.currentGameState.playerActorID, "HP",
        	                                      new Vector2(40 + charStatsX, 18 + charStatsY), Color.Black));
            charStats.addUIPart(new UIActorContent("HPMax", Game1.currentGameState.playerActorID, "HPMax",
        	                                      new Vector2(79 + charStatsX, 18 + charStatsY), Color.Black));
                
            // Added to each readout below, which puts PhysAtk, MagAtk, PhysEva and moveDistance on
            // one line at y 160, with x of -4, 32, 66 and 110.
            Vector2 statusSlashDiagramOffset = new Vector2(-2, 74);
            charStats.addUIPart(new UIActorContent("PhysAtk", Game1.currentGameState.playerActorID, "PhysAtk",
        	                                      new Vector2(-2, 86) + statusSlashDiagramOffset, Color.Black));
            
            charStats.addUIPart(new UIActorContent("MagAtk", Game1.currentGameState.playerActorID, "MagAtk",
        	                                      new Vector2(34, 86) + statusSlashDiagramOffset, Color.Black));
            
            charStats.addUIPart(new UIActorContent("PhysEva", Game1.currentGameState.playerActorID, "PhysEva",
        	                                      new Vector2(68, 86) + statusSlashDiagramOffset, Color.Black));
            
            charStats.addUIPart(new UIActorContent("moveDistance", Game1.currentGameState.playerActorID, "moveDistance",
        	                                      new Vector2(112, 86) + statusSlashDiagramOffset, Color.Black));
            // A 152 by 2 dark grey strip at y 180 separates the stat readouts from the upgrade
            // pips below it.
            classWindow.addUIPart(new UIPart("pixel", null,
            								 new Vector2(-4, 106 + statusSlashDiagramOffset.Y),
            								 new Vector2(152, 2), "",
            								 Globals.color_darkGrey));

            // Fifteen pips, each given its own index i as the last constructor argument. X grows
            // by 8 per step while Y toggles between 0 and 8, giving a two-row zigzag: i=0 at
            // (2,184), i=1 at (10,192), i=2 at (18,184), and so on to i=14 at (114,184).
            int accumulatedX = 0;
            int accumulatedY = 0;
            for (int i = 0; i < 15; i++) {
                charStats.addUIPart(new UIActorContent("upgrades", Game1.currentGameState.playerActorID, "upgrades",
            	                                      new Vector2(2 + accumulatedX, 110 + statusSlashDiagramOffset.Y + accumulatedY),
            	                                      Color.Black, null, 10, 10, 2, i));
                accumulatedX += 6 + 2;
                if (accumulatedY == 0) accumulatedY = 8;
                else accumulatedY = 0;
                
                // All fifteen parts share the name "upgrades", so the one just added is reached as
                // the last entry of the uiParts list rather than by key.
                charStats.uiParts[charStats.uiParts.Count - 1].canBePointedAtByButtonCursor = true;
            }
            
            // Moves the sack block up 58 pixels. The background lands at y 228, the sack image at
            // y 212 and the first item slot at y 234.
            float charSackY = -58;
            // The depthMod values give the background (-16) and the sack image (-30) different
            // depths.
            classWindow.addUIPart(new UIPart("pixel", null, new Vector2(14, 286 + charSackY), new Vector2(110, 110), "sackBG", Globals.color_friendlyInventoryBG));
            classWindow.uiPartsDict["sackBG"].depthMod = -16;
            classWindow.addUIPart(new UIPart("ui_sack_smaller", null, new Vector2(6, 270 + charSackY), new Vector2(130,138), "invSack"));
            classWindow.uiPartsDict["invSack"].canBeMasked = false;
            classWindow.uiPartsDict["invSack"].depthMod = -30;
            Vector2 offsetSack = new Vector2(16, 292 + charSackY);
            // The helper adds the inventory parts to charStats, passed by ref, starting at
            // offsetSack, and returns them. Each returned part then has
            // canButtonCursorToItemMode_anyDirection turned off.
            foreach (UIActorContent ac in setup_UIActorContent_inventory(ref charStats, "inventory_classWindow", Game1.currentGameState.playerActorID,
                                                                         offsetSack, 2, "", 9, true)) {
                ac.canButtonCursorToItemMode_anyDirection = false;
            }

            // Each tab exists twice with the same action. The unselected button sits at y 124 and
            // is 20 tall; the selected one sits 6 pixels higher, is 24 tall and carries the
            // tooltip. With shiftRightForIcon the three tabs land at x 156, 246 and 336.
            classWindow.addUIPart(new Button("ui_unselectedTab_actions", null, new Vector2(10, 124) + shiftRightForIcon + byAmount,
                                             "", word_icons, new Vector2(20,0),
                                             null, new Vector2(90,20),
                                             "showClassAbilities", "actionsBtn"));
            classWindow.addUIPart(new Button("ui_unselectedTab_passives", null, new Vector2(100, 124) + shiftRightForIcon + byAmount,
                                             "", word_icons, new Vector2(20,0),
                                             null, new Vector2(90,20),
                                             "showClassSupports", "passivesBtn"));
            classWindow.addUIPart(new Button("ui_unselectedTab_upgrades", null, new Vector2(190, 124) + shiftRightForIcon + byAmount,
                                             "", word_icons, new Vector2(17,0),
                                             null, new Vector2(90,20),
                                             "showClassStats", "statsBtn"));
                ((Button)classWindow.uiPartsDict["actionsBtn"]).upColor = new Color(0.7f, 0.7f, 0.7f, 0.7f);
                ((Button)classWindow.uiPartsDict["passivesBtn"]).upColor = new Color(0.7f, 0.7f, 0.7f, 0.7f);
                ((Button)classWindow.uiPartsDict["statsBtn"]).upColor = new Color(0.7f, 0.7f, 0.7f, 0.7f);
                ((Button)classWindow.uiPartsDict["actionsBtn"]).hoverColor = Color.White;
                ((Button)classWindow.uiPartsDict["passivesBtn"]).hoverColor = Color.White;
                ((Button)classWindow.uiPartsDict["statsBtn"]).hoverColor = Color.White;
                ((Button)classWindow.uiPartsDict["actionsBtn"]).actionFX = "pressStoneButton";
                ((Button)classWindow.uiPartsDict["statsBtn"]).actionFX = "pressStoneButton";
                ((Button)classWindow.uiPartsDict["passivesBtn"]).actionFX = "pressStoneButton";
            classWindow.addUIPart(new Button("ui_selectedTab_actions", null, new Vector2(10, 118) + shiftRightForIcon + byAmount,
                                             "", word_icons, new Vector2(20,4),
                                             null, new Vector2(90, 24),
                                             "showClassAbilities", "actionsBtn_selected",
                                             -1, null, false, "", "<font=boldGeneric>ABILITIES<font=><adjX=2> that can be used while the class is equipped."));
            classWindow.addUIPart(new Button("ui_selectedTab_passives", null, new Vector2(100, 118) + shiftRightForIcon + byAmount,
                                             "", word_icons, new Vector2(20,4),
                                             null, new Vector2(90, 24),
                                             "showClassSupports", "passivesBtn_selected",
                                             -1, null, false, "", "<font=boldGeneric>PASSIVES<font=><adjX=2> that can be equipped regardless of class."));
            classWindow.addUIPart(new Button("ui_selectedTab_upgrades", null, new Vector2(190, 118) + shiftRightForIcon + byAmount,
                                             "", word_icons, new Vector2(17,4),
                                             null, new Vector2(90, 24),
                                             "showClassStats", "statsBtn_selected",
                                             -1, null, false, "", "<font=boldGeneric>UPGRADES<font=><adjX=2> that apply regardless of class."));
            // Start state matches the visible grid: Abilities shows only its selected button,
            // while Passives and Upgrades show only their unselected ones.
            classWindow.uiPartsDict["actionsBtn_selected"].visible = true;
            classWindow.uiPartsDict["actionsBtn"].visible = false;
            classWindow.uiPartsDict["passivesBtn_selected"].visible = false;
            classWindow.uiPartsDict["statsBtn_selected"].visible = false;

            // The selected buttons get depthMod 50, a different depth from the unselected set they
            // overlap.
            classWindow.uiPartsDict["actionsBtn_selected"].depthMod = 50f;
            classWindow.uiPartsDict["passivesBtn_selected"].depthMod = 50f;
            classWindow.uiPartsDict["statsBtn_selected"].depthMod = 50f;
            
            // A pixel part with a transparent colour and the stone border texture draws only a
            // frame, 282 wide and 2 taller than the window, around the right panel.
            // bringUIPartToBack then moves it to the back of the part order.
            classWindow.addUIPart(new UIPart("pixel", null, new Vector2(8 + shiftRightForIcon.X + byAmount.X, -2), new Vector2(282, classWindow.size.Y+2), "classBorder"));
                classWindow.uiPartsDict["classBorder"].outlineThickness = 2;
                classWindow.uiPartsDict["classBorder"].borderSetTexture = "ui_stoneBorder";
                classWindow.uiPartsDict["classBorder"].color = Color.Transparent;
            classWindow.bringUIPartToBack("classBorder");

            // The same frame approach around the grid area, at (152,144) plus byAmount so it moves
            // with the grids when the window grows.
            classWindow.addUIPart(new UIPart("pixel", null, new Vector2(6, 144) + shiftRightForIcon + byAmount, new Vector2(276, 222), "gridBorder"));
                classWindow.uiPartsDict["gridBorder"].outlineThickness = 2;
                classWindow.uiPartsDict["gridBorder"].borderSetTexture = "ui_stoneBorder";
                classWindow.uiPartsDict["gridBorder"].color = Color.Transparent;
                
            // The close button is placed 24 pixels in from the right edge of the window's width
            // and is exempt from the mask.
            classWindow.addUIPart(new Button("ui_closeWindow_big", null, new Vector2(classWindow.size.X - 24, -2), null, "closeClassWindow", "closeClassWindow"));
                ((Button)classWindow.uiPartsDict["closeClassWindow"]).hoverColor = Color.Gold;
                classWindow.uiPartsDict["closeClassWindow"].canBeMasked = false;
            
            // The portrait, controllable marker and name are created with an empty actor ID
            // string, unlike the charStats parts, which take the player actor's ID.
            classWindow.addUIPart(new UIActorContent("portrait", "", "portrait_noHighlight",
                                                     new Vector2(12, 14), null, null, 10, 10, 2, 0));
            classWindow.addUIPart(new UIActorContent("controllable", "", "controllable",
                                                     new Vector2(2,2), null, null, 10, 10, 2, 0));
            classWindow.addUIPart(new UIActorContent("name", "", "name",
                                                     new Vector2(52,1), null, null, 10, 10, 2, 0));
            classWindow.uiPartsDict["name"].font = word_font;
            classWindow.uiPartsDict["name"].textColor = Globals.UI_textColor;
            classWindow.uiPartsDict["name"].textDropShadow = true;
            classWindow.uiPartsDict["name"].textDropShadowColor = Globals.color_darkGrey;
            // Three support slots 40 pixels apart at x 14, 54 and 94, sharing the "support"
            // content and told apart only by IDnum 0, 1 and 2. Each is marked interactive.
            classWindow.addUIPart(new UIActorContent("support1", "", "support",
                                                     new Vector2(14,123), null, null, 10, 10, 2, 0));
                ((UIActorContent)classWindow.uiPartsDict["support1"]).IDnum = 0;
                ((UIActorContent)classWindow.uiPartsDict["support1"]).interactive = true;
            classWindow.addUIPart(new UIActorContent("support2", "", "support",
                                                     new Vector2(54,123), null, null, 10, 10, 2, 0));
                ((UIActorContent)classWindow.uiPartsDict["support2"]).IDnum = 1;
                ((UIActorContent)classWindow.uiPartsDict["support2"]).interactive = true;
            classWindow.addUIPart(new UIActorContent("support3", "", "support",
                                                     new Vector2(94,123), null, null, 10, 10, 2, 0));
                ((UIActorContent)classWindow.uiPartsDict["support3"]).IDnum = 2;
                ((UIActorContent)classWindow.uiPartsDict["support3"]).interactive = true;
                        
            // Counts icons as they are created, including dummies. It drives both the first-row
            // offset test and the first-row break.
            int numIconsCreated = 0;
            foreach (string cName in Data.actorClasses.Keys) {
                if (Data.actorClasses[cName].selectableClass || cName.StartsWith("dummy")) {
                    numIconsCreated += 1;
                    // Each icon is keyed by its class name. The prerequisite pass below looks
                    // icons up by that key, and the xp strip and star parts add suffixes to it.
                    Button newClassIcon = new Button("classIcon_unknown", null, startPos,
                                                     new Vector2(16, 16),
                                                     "changeClassWindow", cName);
                    // Holding the icon repeats changeClassWindow every 0.06 seconds. hoverAction
                    // also fires it on hover without counting as an interaction, and drawAction
                    // attaches showClassLines.
                    newClassIcon.heldAction = true;
                    newClassIcon.heldActionInterval = 0.06f;
                    newClassIcon.heldActionPreventsReleaseAction = false;
                    newClassIcon.hoverOutlineThicknessMod = 1;
                    newClassIcon.interactive = false;
                    newClassIcon.hoverAction = true;
                    newClassIcon.hoverActionCountsAsInteraction = false;
                    newClassIcon.drawAction = true;
                    newClassIcon.drawActionID = "showClassLines";
                    newClassIcon.tooltipOffset_sizeMult.X = 0.03f;
                    newClassIcon.tooltipOffset_sizeMult.Y = 1.15f;
                    
                    // windowRow allows up to 11 icons here, but firstRow_x is 100 only until the
                    // first row closes, so only the first six actually shift. If the width check
                    // does not wrap first, icon 1 lands at (258,26) and icon 6 at (383,26).
                    if (numIconsCreated <= windowRow) {
                        newClassIcon.position.X += firstRow_x;
                    }
                    // Added before the dummy check, so a dummy still takes a slot and advances the
                    // layout; it is simply emptied, hidden and disabled.
                    classWindow.addUIPart(newClassIcon);
                    if (cName.StartsWith("dummy")) {
                        newClassIcon.texture = "";
                        newClassIcon.name = "";
                        newClassIcon.disabled = true;
                        newClassIcon.visible = false;
                        newClassIcon.hoverOutlineThicknessMod = 0;
                        newClassIcon.interactive = false;
                        newClassIcon.hoverAction = false;
                    }
                    // xp
                    classWindow.addUIPart(new UIPart("pixel", null,
                                                     newClassIcon.position
                                                     + new Vector2(newClassIcon.size.X, newClassIcon.size.Y),
                                                     new Vector2(1,0), cName+"_xp", Color.SkyBlue));
                    // +
                    classWindow.addUIPart(new UIPart("Star", null,
                                                     newClassIcon.position
                                                     + new Vector2(-2, -2),
                                                     null, cName+"_*", Color.White));
                    // The xp strip, a 1 by 0 sky-blue part at the icon's bottom-right corner, and
                    // the star at its top-left corner are keyed by class name plus "_xp" and "_*".
                    // The star starts hidden.
                    classWindow.uiPartsDict[cName+"_*"].visible = false;
                    
                    // Advance
                    startPos += new Vector2(startPosX_incr, 0);

                    // A new row starts in one of two ways. The width check wraps when the next
                    // slot would pass the window width. Otherwise, the first time six icons exist,
                    // the first row closes early and numPerRow and firstRow_x are zeroed, so that
                    // branch never fires again. Either way X returns to spacing and Y moves down
                    // 23.
                    if ((startPos.X + startPosX_incr) > classWindow.size.X) {
                        startPos.X = spacing;
                        startPos.Y += startPosY_incr;
                    } else if ((numPerRow > 0) && (numIconsCreated >= numPerRow)) {
                        numPerRow = 0;
                        firstRow_x = 0;
                        startPos.X = spacing;
                        startPos.Y += startPosY_incr;
                    }
                }
            }

            // A separate pass, run after all icons exist, because each line needs both endpoint
            // icons already in place. Dummy names without selectableClass get no lines.
            foreach (string cName in Data.actorClasses.Keys) {
                ActorClass ac = Data.actorClasses[cName];
                
                if (ac.selectableClass) {
                    string[] prereqs = ac.requiredStat.ToArray();  // *.ToArray() means new array: no modification of orig
                    int numPrereqs = ac.requiredStat.Count;
                    // The actor is looked up by classWindow_actorID on every selectable class.
                    // Lines are drawn only for classes that isClassUsable rejects for that actor.
                    Actor a = ZoneManager.I.getActor(classWindow_actorID, false, false, false, false);
        
                    if(!ac.isClassUsable(a)) {
                        // Each line starts at the centre of the locked class's icon, its position
                        // plus half its size.
                        Vector2 dummyPos = classWindow.uiPartsDict[cName].position
                                         + (classWindow.uiPartsDict[cName].size / 2);
                        for (int i = 0; i < numPrereqs; i++) {
                            string prereq = prereqs[i];
                            // Only prerequisites ending in "_XP_total" draw a line; other required
                            // stats are skipped here. Removing the last 9 characters leaves the
                            // class name, so "abc_XP_total" becomes "abc".
                            if (prereq.EndsWith("_XP_total")) {
                                string prereqName = prereq.Remove(prereq.Length - 9);  // "_XP_total".Length == 9;
                                
                                // The stripped name is used as a key in classWindow.uiPartsDict.
                                // The prerequisite class must therefore have an icon from the
                                // first pass, so it needs to be selectable or a dummy.
                                UIPart prereqPart = classWindow.uiPartsDict[prereqName];
                                Vector2 prereqPos = prereqPart.position + (prereqPart.size / 2);
                                Color lineColor = Globals.color_medGrey;
                                // Each line is keyed by the locked class name, an underscore, then
                                // the prerequisite name, so every locked/prerequisite pair gets
                                // its own key.
                                classWindow.addUIPart(new UILine(dummyPos, prereqPos, 2, lineColor, cName+"_"+prereqName), true);
                            }
                        }
                    }
                }
            }
            
            //  "Class" Title
            classWindow.addUIPart(new UIPart("", null, new Vector2(13, -2) + shiftRightForIcon,
                                             "Class", word_font,
                                             Vector2.Zero, Globals.UI_textColor, new Vector2(80, 12),
                                             "currentSelectedClass", Color.Transparent));
            // The XP and total XP labels sit on separate lines, 13 pixels apart, just right of the
            // stars label.
            classWindow.addUIPart(new UIPart("", null, new Vector2(46, 11) + shiftRightForIcon,
                                             "XP", word_font,
                                             Vector2.Zero, Globals.UI_textColor, null,
                                             "actorXP", Color.Transparent));
            classWindow.addUIPart(new UIPart("", null, new Vector2(46, 24) + shiftRightForIcon,
                                             "XP", word_font,
                                             Vector2.Zero, Globals.UI_textColor, null,
                                             "actorTotalXP", Color.Transparent));
            // 300f.ToString() produces "300", so the tooltip text reads that a Star is earned
            // every 300xp.
            classWindow.addUIPart(new UIPart("", null, new Vector2(13, 11) + shiftRightForIcon,
                                             "*", "thickIcons",
                                             Vector2.Zero, Globals.UI_textColor, null,
                                             "actorStars", Color.Transparent, "Stars *", "For increasing stats. You earn a Star * every " + 300f.ToString() + "xp."));
            classWindow.uiPartsDict["currentSelectedClass"].textDropShadow = true;
            classWindow.uiPartsDict["currentSelectedClass"].textDropShadowColor = Globals.color_darkGrey;
            classWindow.uiPartsDict["actorXP"].textDropShadow = true;
            classWindow.uiPartsDict["actorXP"].textDropShadowColor = Globals.color_darkGrey;
            classWindow.uiPartsDict["actorTotalXP"].textDropShadow = true;
            classWindow.uiPartsDict["actorTotalXP"].textDropShadowColor = Globals.color_darkGrey;
            
            // Starts with the text "88888*" in a grey-blue colour (100,100,117), placed at the
            // right end of the header.
            classWindow.addUIPart(new UIPart("", null, new Vector2(228, -2) + shiftRightForIcon,
                                             "88888*", "thickIconsRevise", Vector2.Zero, new Color(100,100,117), null,
                                             "actorTotalStars", Color.Transparent, "", "Total Stars * spent on stats."));
            
            classWindow.addUIPart(new UIPart("ui_dataShelfXP", null,
                                             new Vector2(157, 12), null,
                                             ""));
            
            // Class Icons
            classWindow.addUIPart(new UIPart("classIcon_none", null,
                                             new Vector2(4, 74), null,
                                             "primaryClassIcon"));
            // The slots at x 4 are plain parts, while the matching slots at x 126 below are
            // buttons.
            classWindow.addUIPart(new UIPart("classIcon_none", null,
                                             new Vector2(4, 96), null,
                                             "secondaryClassIcon"));
            // These two slots repeat their changeClass3 and changeClass4 actions every 0.072
            // seconds while held, and release still fires.
            classWindow.addUIPart(new Button("classIcon_none", null,
                                             new Vector2(126, 74), null,
                                             "changeClass3",
                                             "changeClass3"));
            classWindow.addUIPart(new Button("classIcon_none", null,
                                             new Vector2(126, 96), null,
                                             "changeClass4",
                                             "changeClass4"));
                ((Button)classWindow.uiPartsDict["changeClass3"]).hoverOutlineThicknessMod = 2;
                ((Button)classWindow.uiPartsDict["changeClass4"]).hoverOutlineThicknessMod = 2;
                ((Button)classWindow.uiPartsDict["changeClass3"]).heldAction = true;
                ((Button)classWindow.uiPartsDict["changeClass3"]).heldActionInterval = 0.072f;
                ((Button)classWindow.uiPartsDict["changeClass3"]).heldActionPreventsReleaseAction = false;
                ((Button)classWindow.uiPartsDict["changeClass4"]).heldAction = true;
                ((Button)classWindow.uiPartsDict["changeClass4"]).heldActionInterval = 0.072f;
                ((Button)classWindow.uiPartsDict["changeClass4"]).heldActionPreventsReleaseAction = false;
                
            // The class button's sourceRect is the full bounds of the ui_classNameBtn texture, and
            // its size is copied from that. This requires the texture to be in Game1.textures
            // already.
            Button classBtn = new Button(new Vector2(2, 72), "Change Class", "thickIcons",
            							 Color.White, "changeClass", "changeClass");
                classBtn.color = Color.White;
                classBtn.textColor = Color.Black;
                classBtn.upColor_text = Color.Black;
                classBtn.hoverColor_text = Color.DarkSlateGray;
                classBtn.downColor_text = Color.DarkGoldenrod;
                classBtn.textPosition = new Vector2(25, 2);
                classBtn.texture = "ui_classNameBtn";
                classBtn.sourceRect = Game1.textures["ui_classNameBtn"].Bounds;
                classBtn.size = new Vector2(classBtn.sourceRect.Width, classBtn.sourceRect.Height);
                classBtn.hoverOutlineThicknessMod = 2;
                classBtn.heldAction = true;
                classBtn.heldActionInterval = 0.072f;
                classBtn.heldActionPreventsReleaseAction = false;
            classWindow.addUIPart(classBtn);
                
            // Built like the class button, 22 pixels lower, with the changeSecondary action and
            // its own texture.
            Button secondaryBtn = new Button(new Vector2(2, 94), "Equip Skillset", "thickIcons",
            							     Color.White, "changeSecondary", "changeSecondary");
                secondaryBtn.color = Color.White;
                secondaryBtn.textColor = Color.Black;
                secondaryBtn.upColor_text = Color.Black;
                secondaryBtn.hoverColor_text = Color.DarkSlateGray;
                secondaryBtn.downColor_text = Color.DarkGoldenrod;
                secondaryBtn.textPosition = new Vector2(25, 2);
                secondaryBtn.texture = "ui_secondaryNameBtn";
                secondaryBtn.sourceRect = Game1.textures["ui_secondaryNameBtn"].Bounds;
                secondaryBtn.size = new Vector2(classBtn.sourceRect.Width, classBtn.sourceRect.Height);
                secondaryBtn.hoverOutlineThicknessMod = 2;
                secondaryBtn.heldAction = true;
                secondaryBtn.heldActionInterval = 0.072f;
                secondaryBtn.heldActionPreventsReleaseAction = false;
            classWindow.addUIPart(secondaryBtn);
            
            // They'll make a ring around whichever ability is selected in the window
            classWindow.addUIPart(new UIPart("chosenAbil_highlight", null, Vector2.Zero, new Vector2(36,36), "chosenAbility", Color.White));
            
            // shared properties for actions
            Color backgroundColor = new Color(0, 0, 0, 0.2f);
            // Shared styling for the 27 grid rows below. The translucent black background colour
            // is paired with a stone texture drawn at scale 2.
            Color borderColor = Globals.color_medGrey;
            int borderThickness = 2;
            Color Action_textColor = Color.Black;
            Color Action_textDropShadowColor = Globals.color_darkGrey;
            string Action_font = "DPComic";
            // Position of the rank-up button inside every row, shared by all three row kinds.
            Vector2 rankUpOffset = new Vector2(238, 10);
            string Action_backgroundTexture = "ui_stoneDarkFill";
            float Action_backgroundScale = 2;
            
            // enough to show all
            for (int i = 0; i < 9; i++) {
                // Nine ability rows keyed action_0 to action_8, each a 269 by 36 UIGroup. They are
                // added at Vector2.Zero; the grid's own layout handles their placement.
                UIGroup gridElement = new UIGroup(Vector2.Zero, elementSize, "action_"+i,
                                                  backgroundColor, borderColor, borderThickness, "pixel");
                gridElement.backgroundTexture = Action_backgroundTexture;
                gridElement.backgroundScale = Action_backgroundScale;
                classAbilityGrid.addUIPart(gridElement, -1);
                // The ActionUI starts with the "punch" action for actorID as a placeholder. Its
                // part is then resized to elementSize.X - 80 = 189 by 32.
                gridElement.addUIPart(new ActionUI("icon", "punch",
                                                   actorID, false));
                    gridElement.uiPartsDict["icon"].position = new Vector2(6, 2);
                    gridElement.uiPartsDict["icon"].size = new Vector2(elementSize.X - 80, 32);
                
                // The name and rank-cost texts start with placeholder strings; the rank cost sits
                // at x 182 and the rank-up button at x 238.
                gridElement.addUIPart(new UIPart("", null, new Vector2(44, 10), "Action Name", Action_font,
                                                 Vector2.Zero, Color.White, null,
                                                 "actionName"));
                    gridElement.uiPartsDict["actionName"].textPosition = new Vector2(0, 1);

                    gridElement.uiPartsDict["actionName"].textColor = Action_textColor;
                    gridElement.uiPartsDict["actionName"].textDropShadow = true;
                    gridElement.uiPartsDict["actionName"].textDropShadowColor = Action_textDropShadowColor;
                gridElement.addUIPart(new UIPart("", null, new Vector2(182, 10), "rankCostxp", word_font,
                                                 new Vector2(0, 1), Color.Black, null,
                                                 "rankCost"));
                    gridElement.uiPartsDict["rankCost"].textDropShadow = true;
                    gridElement.uiPartsDict["rankCost"].textDropShadowColor = Action_textDropShadowColor;
                Button rankUp = new Button("ui_rankUpBtn", null, rankUpOffset, new Vector2(16, 16), "rankUp", "rankUp");
                gridElement.addUIPart(rankUp);
            }
            for (int i = 0; i < 9; i++) {
                // Nine support rows keyed support_0 to support_8, with the same frame and
                // background as the ability rows.
                UIGroup gridElement = new UIGroup(Vector2.Zero, elementSize, "support_"+i,
                                                  backgroundColor, borderColor, borderThickness, "pixel");
                gridElement.backgroundTexture = Action_backgroundTexture;
                gridElement.backgroundScale = Action_backgroundScale;
                classSupportGrid.addUIPart(gridElement, -1);
                
                // The row icon is a button carrying equipSupport. When disabled it draws in 50%
                // grey and still shows its tooltip.
                gridElement.addUIPart(new Button("icon_default", null, new Vector2(15, 2),
                                                 new Vector2(32, 32), "equipSupport", "icon"));
                    ((Button)gridElement.uiPartsDict["icon"]).disabledColor
                        = new Color(0.5f, 0.5f, 0.5f, 1f);
                    ((Button)gridElement.uiPartsDict["icon"]).showTooltipsWhenDisabled = true;
                    ((Button)gridElement.uiPartsDict["icon"]).hoverOutlineThicknessMod = 2;
                // Reuses the actionName and rankCost keys from the ability rows, so both row kinds
                // expose the same part names.
                gridElement.addUIPart(new UIPart("", null, new Vector2(53, 10), "SupportName", Action_font,
                                                 Vector2.Zero, Color.White, null,
                                                 "actionName"));
                    gridElement.uiPartsDict["actionName"].textPosition = new Vector2(0, 1);

                    gridElement.uiPartsDict["actionName"].textColor = Action_textColor;
                    gridElement.uiPartsDict["actionName"].textDropShadow = true;
                    gridElement.uiPartsDict["actionName"].textDropShadowColor = Action_textDropShadowColor;
                gridElement.addUIPart(new UIPart("", null, new Vector2(182, 10), "rankCostxp", word_font,
                                                 new Vector2(0, 1), Color.Black, null,
                                                 "rankCost"));
                    gridElement.uiPartsDict["rankCost"].textDropShadow = true;
                    gridElement.uiPartsDict["rankCost"].textDropShadowColor = Action_textDropShadowColor;
                Button rankUp = new Button("ui_rankUpBtn", null, rankUpOffset, new Vector2(16, 16), "rankUp", "rankUp");
                gridElement.addUIPart(rankUp);
            }
            for (int i = 0; i < 9; i++) {
                // Nine stat rows keyed stat_0 to stat_8.
                UIGroup gridElement = new UIGroup(Vector2.Zero, elementSize, "stat_"+i,
                                                  backgroundColor, borderColor, borderThickness, "pixel");
                gridElement.backgroundTexture = Action_backgroundTexture;
                gridElement.backgroundScale = Action_backgroundScale;
                classStatsGrid.addUIPart(gridElement, -1);
                
                gridElement.addUIPart(new UIPart("", null, new Vector2(60, 12), "StatName", Action_font,
                                                 Vector2.Zero, Color.White, null,
                                                 "statName"));
                    gridElement.uiPartsDict["statName"].textPosition = new Vector2(0, 2);

                    gridElement.uiPartsDict["statName"].textColor = Action_textColor;
                    gridElement.uiPartsDict["statName"].textDropShadow = true;
                    gridElement.uiPartsDict["statName"].textDropShadowColor = Action_textDropShadowColor;
                // The stat value binds to classWindow_actorID with "HP" as its starting content,
                // and baseValue is set on it.
                gridElement.addUIPart(new UIActorContent("stat", classWindow_actorID, "HP",
                                                         new Vector2(10, 10), Color.Black));
                    ((UIActorContent)gridElement.uiPartsDict["stat"]).baseValue = true;
                // ranksBought starts at "0". Here the rank cost sits at x 192, not 182, and uses
                // word_icons instead of word_font.
                gridElement.addUIPart(new UIPart("", null, new Vector2(170, 10), "0", word_icons,
                                                 new Vector2(0, 1), Color.Black, null,
                                                 "ranksBought"));
                gridElement.addUIPart(new UIPart("", null, new Vector2(192, 10), "rankCostxp", word_icons,
                                                 new Vector2(0, 1), Color.Black, null,
                                                 "rankCost"));
                Button rankUp = new Button("ui_rankUpBtn", null, rankUpOffset, new Vector2(16, 16), "rankUp", "rankUp");
                gridElement.addUIPart(rankUp);
            }
            // Runs only after every part has been added, with true and false passed as they stand.
            toggle_classWindow_size(true, false);
            
            
            // Registered with UIManager only after it is fully built, and still hidden from its
            // construction.
            UIManager.I.addWindow(classWindow);
        }
        #endregion
    }
}
