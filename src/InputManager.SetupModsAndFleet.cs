/*
 * Builds three hidden UI windows: a mod list with toolbar icons, a side stash panel, and a fleet
 * roster. Each setup method creates a Window, registers it with UIManager.I, and fills it with
 * named parts. Later code finds those parts through uiPartsDict by the same name strings and
 * reacts to their action strings, so the names and actions set here are the contract with the rest
 * of InputManager. The fleet window is the largest: it pre-builds a fixed set of boat rows and
 * crew slots, all with empty or placeholder actor IDs, for later code to fill and show.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Tactics.UI;

namespace Tactics
{
	public sealed partial class InputManager
	{
		/// <summary>
		/// Creates modsWindow at the origin, 590×480. It has a title graphic, a close button, four
		/// 32×32 toolbar icons, a scrolling grid for the mod list and a vertical slider tied to
		/// that grid, and it starts hidden.
		/// </summary>
		void setup_modsWindow ()
		{
			modsWindow = new Tactics.UI.Window ();
			float xSize = 590;
			float ySize = 480;
			// xSize and ySize feed the close button position, the grid height and the slider
			// layout below, so changing the window size here also moves those parts.
			modsWindow = new Tactics.UI.Window (Vector2.Zero, new Vector2 (xSize, ySize), Globals.UI_windowColor_saveMenu, false, false, true);
			modsWindow.outlineColor = Color.White;
			modsWindow.outlineThickness = 2;
			modsWindow.borderSetTexture = "ui_pipeBorder";
			// The window is registered with the UI manager before its parts are added. Each part
			// is then looked up through uiPartsDict by the name passed to its constructor.
			Tactics.UI.UIManager.I.addWindow (modsWindow);
			// The title graphic sits at x=260 with a 70×24 size, which puts it roughly in the
			// middle of the 590-wide window.
			modsWindow.addUIPart (new UI.UIPart ("ui_mods",  
			                                     null, 
			                                     new Vector2 (260, 8), 
			                                     new Vector2 (70, 24),
			                                     "", 
			                                     Color.White));
			//close button
			modsWindow.addUIPart (new Tactics.UI.Button (
									"ui_closeWindow_med", 
									null, 
									new Vector2 (xSize - 15 - 3 - 3, 3), //location 
									null, 
									"closeModMenu", 
									"closeModMenu", 
									-1));
			((UI.Button)modsWindow.uiPartsDict ["closeModMenu"]).hoverColor = Color.Gold;
			//open folder button
			modsWindow.addUIPart (new Tactics.UI.Button (
									"nes_loadIcon",
									null,
									new Vector2 (3, 3),
									new Vector2 (32, 32), 
									"openModsFolder", 
									"openModsFolder",
									-1,
									null,
									false,
									"",
									"Local Folder"));
			#region button settings
			((UI.Button)modsWindow.uiPartsDict ["openModsFolder"]).canBePointedAtByButtonCursor = false;
			((UI.Button)modsWindow.uiPartsDict ["openModsFolder"]).downColor = Color.Red;
			((UI.Button)modsWindow.uiPartsDict ["openModsFolder"]).hoverColor = Color.Gold;
			((UI.Button)modsWindow.uiPartsDict ["openModsFolder"]).upColor = Color.White;
			((UI.Button)modsWindow.uiPartsDict ["openModsFolder"]).sourceRect.Width = 16;
			((UI.Button)modsWindow.uiPartsDict ["openModsFolder"]).animateOnlyOnHover = true;
			((UI.Button)modsWindow.uiPartsDict ["openModsFolder"]).setAnimation(1, 0.2f, true, false);
			((UI.Button)modsWindow.uiPartsDict ["openModsFolder"]).color = Color.White;
			#endregion
			//steam button
			modsWindow.addUIPart (new Tactics.UI.Button (
									"nes_steamIcon",
									null,
									new Vector2 (3 + 39, 3),
									new Vector2 (32, 32), 
									"mainMenu_mods_browse", 
									"openWorkshop",
									-1,
									null,
									false,
									"",
									"Browse Workshop"));
			#region button settings
			((UI.Button)modsWindow.uiPartsDict ["openWorkshop"]).canBePointedAtByButtonCursor = false;
			((UI.Button)modsWindow.uiPartsDict ["openWorkshop"]).downColor = Color.Red;
			((UI.Button)modsWindow.uiPartsDict ["openWorkshop"]).hoverColor = Color.Gold;
			((UI.Button)modsWindow.uiPartsDict ["openWorkshop"]).upColor = Color.White;
			((UI.Button)modsWindow.uiPartsDict ["openWorkshop"]).sourceRect.Width = 16;
			((UI.Button)modsWindow.uiPartsDict ["openWorkshop"]).animateOnlyOnHover = true;
			((UI.Button)modsWindow.uiPartsDict ["openWorkshop"]).setAnimation(1, 0.2f, true, false);
			((UI.Button)modsWindow.uiPartsDict ["openWorkshop"]).color = Color.White;
			#endregion
			//help button
			modsWindow.addUIPart (new Tactics.UI.Button (
									"nes_askIcon",
									null,
									new Vector2 (3 + 39 * 2, 3),
									new Vector2 (32, 32), 
									"mainMenu_mods_help", 
									"openHelp",
									-1,
									null,
									false,
									"",
									"Guide"));
			#region button settings
			((UI.Button)modsWindow.uiPartsDict ["openHelp"]).canBePointedAtByButtonCursor = false;
			((UI.Button)modsWindow.uiPartsDict ["openHelp"]).downColor = Color.Red;
			((UI.Button)modsWindow.uiPartsDict ["openHelp"]).hoverColor = Color.Gold;
			((UI.Button)modsWindow.uiPartsDict ["openHelp"]).upColor = Color.White;
			((UI.Button)modsWindow.uiPartsDict ["openHelp"]).sourceRect.Width = 16;
			((UI.Button)modsWindow.uiPartsDict ["openHelp"]).animateOnlyOnHover = true;
			((UI.Button)modsWindow.uiPartsDict ["openHelp"]).setAnimation(1, 0.3f, true, false);
			((UI.Button)modsWindow.uiPartsDict ["openHelp"]).color = Color.White;
			#endregion	
			//restart game button
			modsWindow.addUIPart (new Tactics.UI.Button (
									"nes_restartIcon",
									null,
									new Vector2 (3 + 39 * 3, 3),
									new Vector2 (32, 32), 
									"restartGame", 
									"restartGame",
									-1,
									null,
									false,
									"",
									"Restart Game"));
			#region button settings
			((UI.Button)modsWindow.uiPartsDict ["restartGame"]).canBePointedAtByButtonCursor = true;
			((UI.Button)modsWindow.uiPartsDict ["restartGame"]).downColor = Color.Red;
			((UI.Button)modsWindow.uiPartsDict ["restartGame"]).hoverColor = Color.Gold;
			((UI.Button)modsWindow.uiPartsDict ["restartGame"]).upColor = Color.White;
			((UI.Button)modsWindow.uiPartsDict ["restartGame"]).disabledColor = Color.DarkGray * 0.5f;
			((UI.Button)modsWindow.uiPartsDict ["restartGame"]).sourceRect.Width = 16;
			((UI.Button)modsWindow.uiPartsDict ["restartGame"]).animateOnlyOnHover = true;
			((UI.Button)modsWindow.uiPartsDict ["restartGame"]).setAnimation(1, 0.2f, true, false);
			((UI.Button)modsWindow.uiPartsDict ["restartGame"]).color = Color.White;
			((UI.Button)modsWindow.uiPartsDict ["restartGame"]).disabled = true;
			#endregion	
			//grid
			
			modsGrid = new Tactics.UI.UIGrid (new Vector2 (26, 26 + 9 + 3 + 3 + 4), //pos
			                                  new Vector2 (538, 56), //cell size
			                                  new Vector2(0,4), //cell padding
			                                  1, //columns
			                                  1, //rows
			                                  false, //scroll horizontal
			                                  new Vector2 (538, ySize - 60), //window size 
			                                  "modsSelect"); 
			// Each scroll step moves 60 pixels, just over one 56-pixel cell plus its 4-pixel
			// vertical padding.
			modsGrid.scrollSpeed = 60;
			modsGrid.scrollAction = true;
			modsGrid.canScrollWithButtonCursor = true;
			// Cells can be dragged to reorder them. The "modsSelect_drag" action then reports each
			// drag to the input handlers.
			modsGrid.canDragCells = true;
			modsGrid.drawDragHighlightTargetRectangle = false;
			modsGrid.dragAction = "modsSelect_drag";
			// The grid sits at y = 26+9+3+3+4 = 45 with a viewport of 538 × (480−60) = 538×420.
			// Its single 538-wide column matches the viewport width, so it scrolls only
			// vertically.
			modsWindow.addUIPart (modsGrid);
			// The whole mod window stays hidden until another part of the code sets visible to
			// true.
			modsWindow.visible = false;
			//slider
			UI.UISlider s;
			// The slider sits at x = 590−22 = 568, just right of the grid's 26+538 = 564 right
			// edge. It starts at y=30 and is 480−58 = 422 long, about as tall as the grid
			// viewport. Moving it fires "sliderAdjusted".
			s = new Tactics.UI.UISlider ("modsScrollbar", 
			                             new Vector2(modsWindow.size.X - 22, 30), //loc within parent
			                             false,
			                             modsWindow.size.Y - 58, //length
			                             0,
			                             0,
			                             0,
			                             "smallStats", //font for text name
			                             "sliderAdjusted"); //action on slide
			// Linking the slider to modsGrid lets one control the other's scroll offset. Without
			// this link the slider would move but the list would not.
			s.scrollThisGrid = modsGrid;
			// These four textures replace the slider's default look with the vertical bar and
			// handle art, including separate held and hover handle states.
			s.texture_sliderBar = "ui_sliderBarBig_vert"; //override standard behavior here
			s.texture_sliderHandle = "ui_sliderHandle_vert";
			s.texture_sliderHandle_held = "ui_sliderHandle_vert_held";
			s.texture_sliderHandle_hover = "ui_sliderHandle_vert_hover";		
			// The button cursor skips the slider. Scrolling by cursor is already enabled on the
			// grid itself through canScrollWithButtonCursor.
			s.canBePointedAtByButtonCursor = false;
			modsWindow.addUIPart (s);
		}
		
		/// <summary>
		/// Creates sideStash, a 214×472 wood-bordered inventory panel that can be dragged only
		/// along X and starts off-screen and hidden. It shows a gold readout, a 6×14 grid of the
		/// game's stash inventory, and an Organize button.
		/// </summary>
		void setup_sideStash ()
		{
			// The panel is draggable horizontally but not vertically, so it keeps its Y of 20
			// while sliding along X.
			sideStash = new UI.Window (new Vector2 (0, 20), 
			              			   new Vector2 (214, 472), 
			              			   Globals.color_itemInventoryBG, 
			               			   true, //draggableX
			               			   false, //draggableY
			               			   false);
			sideStash.name = "sideStash";
			sideStash.borderSetTexture = "ui_woodBorder";
			sideStash.outlineThickness = 2;
			// Dragging along X is clamped between minX=2 and maxX = 2+214 = 216. The panel can
			// slide out by about its own width and no further.
			sideStash.minX = 2;
			sideStash.maxX = 2 + (int)sideStash.size.X;
			
			Tactics.UI.UIManager.I.addWindow (sideStash);
			// Placing X at the screen width puts the panel's left edge at the right edge of the
			// screen, so it starts fully off-screen to the right even before it is made visible.
			sideStash.position.X = Game1.screenRectangle.Width;
			sideStash.visible = false;
			
			//gp display
			sideStash.addUIPart (new UI.UIPart ("ui_gp",  
			                                 null, 
			                                 new Vector2 (38, 4), //location 
			                                 "$100", //text
			                                 "thickIconsRevise",
											 new Vector2(17,-1),
			                                 Globals.UI_stoneLighter, 
			                                 new Vector2 (16, 16), //icon size
			                                 "gp",
			                                 Color.White,
											 "",
			                                 "",
			                                 "",
			                                 ""));
			// The gold readout is display only, so the button cursor skips it. Its "$100" text is
			// just the starting string that later updates overwrite.
			sideStash.uiPartsDict["gp"].canBePointedAtByButtonCursor=false;
			sideStash.uiPartsDict["gp"].textDropShadow = true;
			sideStash.uiPartsDict["gp"].textDropShadowColor = Globals.UI_stoneDark;
			// A one-pixel dark drop shadow down and to the right keeps the light stone-colored
			// text readable on the inventory background.
			sideStash.uiPartsDict["gp"].textDropShadowOffset = new Vector2(1,1);

			//inv
			UI.ContainerUI newContainerUIpart = new UI.ContainerUI (0,
																	"stash",
			                                                        false); //small
			// Binds the container part to Game1.currentGameState.stashInventory as it is at this
			// call, with 1-pixel padding and zoom 2. At 6 columns by 14 rows it lays out 84 slots
			// inside sideStash.
			newContainerUIpart.assignContainer_as_windowPart (Game1.currentGameState.stashInventory, 
			                                                  "", 
			                                                  new Vector2 (1, 1), //pad
			                                                  2, //zoom
			                                                  6, //columns
			                                                  14, //rows
			                                                  true,
																sideStash);
			sideStash.addUIPart (newContainerUIpart);
			// The position is set after addUIPart, so the grid's final offset inside the window is
			// (8,20), below the 20-pixel header row that holds the gold text and the sort button.
			newContainerUIpart.position = new Vector2 (8, 20);
				// The Organize button at (8,4) shares the header row with the gold text at x=38.
				// Pressing it fires "organize_sideStash".
				Tactics.UI.Button org = new UI.Button ("ui_invSort",
				                                 null,
				                                 new Vector2 (6 + 2, 4 + 0),
				                                 null,
				                                 "organize_sideStash",
				                                 "organize_sideStash",
				                                 -1,
				                                 null,
				                                 false,
				                                 "Organize");
				org.playFX = false;
				org.hoverColor = Color.Gold;
				org.canBePointedAtByButtonCursor = true;
				// The button stays reachable by the button cursor even while the cursor is in item
				// mode over the inventory slots, so sorting works without leaving the grid.
				org.canBePointedAtByButtonCursorFromItemMode = true;
				sideStash.addUIPart (org);	
				// Sending the button to the back of the part order affects how it stacks against
				// the container and header parts. Its own coordinates do not change.
				sideStash.bringUIPartToBack (org.name);
		}	
		
		/// <summary>
		/// Creates fleetWindow, a 540×500 parchment window at (130,60) that can be dragged on both
		/// axes and starts hidden. It holds a close button, a landing-party text line and
		/// fleetGrid. The grid is filled with nine pre-built boat rows, each with nine crew slots
		/// plus per-crew HP, MP and XP bars and a star marker, followed by row buttons and a
		/// boat-stats group.
		/// </summary>
		void setup_fleetWindow ()
		{
			fleetWindow = new UI.Window (
                                   new Vector2 (130, 60),
                                   new Vector2 (540,500), 
                                   Globals.UI_windowColor, 
                                   false, //draggable X
                                   false, //draggableY
                                   false); 
			// Dragging is switched on for both axes after construction, overriding the false
			// values passed to the constructor.
			fleetWindow.draggableX = true;
			fleetWindow.draggableY = true;
			fleetWindow.borderSetTexture = "ui_parchmentBorder";
			fleetWindow.outlineThickness = 2;
			fleetWindow.backgroundTexture = "ui_parchmentFill"; //texture
			// The parchment fill texture is drawn at scale 2 to match the two-times pixel scale
			// used elsewhere in these windows.
			fleetWindow.backgroundScale = 2;
			fleetWindow.name = "fleetWindow";
			//close button
			fleetWindow.addUIPart (new Tactics.UI.Button (
									"ui_closeWindow_med", 
									null, 
									new Vector2 (fleetWindow.size.X - 18, 0), //location 
									null, 
									"toggleFleetWindow", 
									"closeX", 
									-1));
			((UI.Button)fleetWindow.uiPartsDict["closeX"]).hoverColor = Color.Gold;
			((UI.Button)fleetWindow.uiPartsDict["closeX"]).value = fleetWindow.name;
			// The close button fires "toggleFleetWindow" with value set to the window name, so the
			// handler knows which window to toggle. It ignores the button cursor while an actor is
			// held, so a held crew member can't be dropped onto it.
			fleetWindow.uiPartsDict["closeX"].blockButtonCursorWhileHoldingActor = true;
			Tactics.UI.UIManager.I.addWindow (fleetWindow);
			fleetWindow.visible = false;
			
			Vector2 gridPos;
			// The grid starts 16 pixels down, leaving the top strip for the close button and the
			// landing-party text.
			gridPos = new Vector2 (0, 16 + 0);
			
			// Nine rows are built up front. The code adds no more rows anywhere later, so nine is
			// the most boats this window can show.
			int maxCapActorsShown = 9; 
			int maxCrewCapacityPerShip = 9;
			// The dynamic text part is created empty at (196,0) and named "landingPartyInfo" so
			// the assignText call below can find it in uiPartsDict.
			fleetWindow.addUIPart (new UIDynamicText (new Vector2 (196, 0), 
			                                          "", //text
			                                          "thickIconsRevise", //font
			                                          Globals.UI_parchmentDarkest, //color
			                                          "",
			                                          "landingPartyInfo"));
			((UIDynamicText)fleetWindow.uiPartsDict["landingPartyInfo"]).
						assignText ("Landing Party: <math=m:landingPartySize>/" 
							+ "<adjX=1><math=" + (5) + "+g:partySizeMod>" //5 is base value
							+ "               <textIfFinal=Right click to add/remove=1-m:gamepad><keybind=abilSelect> to add/remove"
								, 
				            900f, "", 1, 0.1f, "");
			// 8 + 9*5 = 53 columns. This value goes to the grid as its column count, while each
			// cell is 550 wide.
			int totalGridWidth = 8 + maxCrewCapacityPerShip * 5; //8 in front for boat stats, then 5 crewslots per row
			// The grid scrolls horizontally over a 550×500 viewport, with 550×56 cells and 2
			// pixels of vertical padding. Nine rows at 58 pixels each come to 522, which is more
			// than the 500-pixel viewport.
			fleetGrid = new Tactics.UI.UIGrid (gridPos, //pos
			                                   new Vector2 (550, 56), //cell size
			                                   new Vector2(0,2), //cell padding
			                                   totalGridWidth, //columns
			                                   1, //rows
			                                   true, //scroll horizontal
			                                   new Vector2 (550, 500), //window size 
			                                   ""); //empty, don't use highlight will break it
			fleetGrid.canDragCells = true;
			// Dragging only fires the "fleetGrid_drag" action and does not reorder cells itself,
			// so any change to boat order has to be done by that handler.
			fleetGrid.dragActionOnlyInsteadOfActuallyReordering = true;
			fleetGrid.dragAction = "fleetGrid_drag";
			fleetGrid.drawDraggedCellsWithinGridBoundariesOnly = true;
			// A scroll speed of 0 means the wheel or cursor doesn't scroll this grid. The layout
			// depends on the fixed row positions.
			fleetGrid.scrollSpeed = 0;
			// Drags start only from a 40×500 strip at the left edge, which matches the boat
			// portrait column. Clicks on crew slots, buttons or stats don't begin a row drag.
			fleetGrid.canOnlyStartDragWhenClickingInThisRect = new Rectangle(2, 2, 40, 500);
			fleetWindow.addUIPart (fleetGrid);
			
				
			#region stat bg
			// Shifts every boat-stats element 4 pixels right of the positions given below.
			Vector2 cellOffset = new Vector2 (4, 0);
			// Each iteration r builds one boat row. All part names carry r, so "b3" is the fourth
			// boat's portrait and "b3_c2" its third crew slot. Event handlers can parse these
			// names to recover the row and slot.
			for (int r = 0; r < maxCapActorsShown; r++)
			{
				//boat bg 
				fleetGrid.addUIPart (new Tactics.UI.UIActorContent
				    ("b" + r.ToString (),//name
					"", //actorID	
					"portrait_noHighlight", //text
					new Vector2 (8 - 2 + 0, 2 + 8 + 0), //position
					null, //color
					null,//scale
					10, //max number of chars
					10, //max number of lines
					2,
					0));
				((UIActorContent)fleetGrid.uiPartsDict ["b" + r.ToString ()]).IDnum = -45;
				// The boat portrait can be pointed at, but not while holding an actor or an item.
				// This keeps a drop from landing on the boat slot itself.
				fleetGrid.uiPartsDict ["b" + r.ToString ()].canBePointedAtByButtonCursor = true;
				fleetGrid.uiPartsDict ["b" + r.ToString ()].blockButtonCursorWhileHoldingActor = true;
				fleetGrid.uiPartsDict ["b" + r.ToString ()].blockButtonCursorWhileHoldingItem = true;
				fleetGrid.addUIPart (new Tactics.UI.UIPart ("pixel", null, 
				                                     new Vector2 (196, 4), 
				                                     new Vector2 (32 + 8, 32 + 16 + 4), 
				                                     "minCrewBG" + r.ToString (),
				                                     Globals.UI_parchmentLight2)); 
				// A 40×52 light background at (196,4) sits behind the first crew slot. The
				// depthMod of −30 draws it below the crew portraits, whose depthMod is +20.
				fleetGrid.uiPartsDict ["minCrewBG" + r.ToString ()].depthMod = -30;
				// Crew slots are spaced 34 pixels apart (24 portrait + 10 gap) starting at x=200.
				// Slot c=8 lands at 200+34*8 = 472, so all nine fit before the row buttons at
				// x≈510.
				for (int c = 0; c < maxCrewCapacityPerShip; c++)
				{
					//crew portraits
					UIPart n = new Tactics.UI.UIActorContent ("b" + r.ToString () + "_c" + c.ToString (),//name
						"", //actorID	
						"portrait_crew", //text
						new Vector2 (200 + ( (24 + 10) * c), 8), //position
						null, //color
						null, //scale
						10, //max number of chars
						10, //max number of lines
						2,
						0); //text size in pixels - 4 is default font size scale, so increase or dec by 2 to step and be pixel perfect
					((UIActorContent)n).IDnum = c;
					// The crew portrait's IDnum is its slot index c, so a click handler can tell
					// which slot in the row was hit.
					n.depthMod = 20;
					fleetGrid.addUIPart (n, -1);
					// Vertical cursor moves from a crew slot are favored over horizontal ones, and
					// the slot ignores the cursor while an item is held.
					n.buttonCursor_prioritizeOneDirectionMovementY = true; 
					n.blockButtonCursorWhileHoldingItem = true; 
					UIPart hpbar;
					// The HP bar sits 4 pixels right of its portrait at y=49, just below the 32+16
					// portrait block. For c=2 its x is 204+68 = 272.
					hpbar = new Tactics.UI.UIActorContent ("b" + r.ToString () + "_c" + c.ToString () + "_HP",//name
						"", //actorID	
						"HPBarNums", //text
						new Vector2 (200 + 4 + ((24 + 10 ) * c), 32 + 16 + 1 ), //position
						null, //color
						null, //scale
						10, //max number of chars
						10, //max number of lines
						2,
						0); //text size 
					// The bar is 28×4 and starts hidden. The MP bar below uses the same size 4
					// pixels lower at y=53, so the two stack without overlapping.
					hpbar.size = new Vector2 (28, 4);//pixels wide and tall
					// Depth order among the bars is HP 202, MP 201, XP 200, all above the
					// portrait's 20.
					hpbar.depthMod = 202;
					hpbar.outlineThickness = 1;
					hpbar.visible = false;
					fleetGrid.addUIPart (hpbar, -1);
					UIPart mpbar;
					mpbar = new Tactics.UI.UIActorContent ("b" + r.ToString () + "_c" + c.ToString () + "_MP",//name
						"", //actorID	
						"MPBarNums", //text
						new Vector2 (200 + 4 + ((24 + 10 ) * c), 32 + 16 + 5 ), //position
						null, //color
						null, //scale
						10, //max number of chars
						10, //max number of lines
						2,
						0); //text size 
					mpbar.size = new Vector2 (28, 4);//pixels wide and tall
					mpbar.depthMod = 201;
					mpbar.outlineThickness = 1;
					mpbar.visible = false;
					fleetGrid.addUIPart (mpbar, -1);
					UIPart xbar;
					// The XP bar is a thin vertical strip 2 wide and 40 tall at x = 230+34c, just
					// right of its portrait, and it starts hidden.
					xbar = new Tactics.UI.UIActorContent ("b" + r.ToString () + "_c" + c.ToString () + "_XP",//name
						"", //actorID	
						"XPBar", //text
						new Vector2 (200 + 30 + ((24 + 10 ) * c), 4 + 4 + 1 ), //position
						null, //color
						null, //scale
						10, //max number of chars
						10, //max number of lines
						2,
						0); //text size 
					xbar.size = new Vector2 (2, 32 + 8);//pixels wide and tall
					xbar.depthMod = 200;
					xbar.outlineThickness = 0;
					xbar.visible = false;
					fleetGrid.addUIPart (xbar, -1);
					// The star marker at x = 226+34c, y=44 uses the "_*" suffix. It is hidden here
					// and shown elsewhere through this name.
					fleetGrid.addUIPart (new Tactics.UI.UIPart ("Star",  //star indicates it's a commander portrait
						                                 null, 
						                                 new Vector2 (200 + 26 + ((24 + 10 ) * c), 4 + 16 + 24), 
						                                 null,
						                                 "b" + r.ToString () + "_c" + c.ToString () + "_*",
						                                 Color.White,
							                             "",
							                             "",
							                             "",
							                             ""));
					fleetGrid.uiPartsDict["b" + r.ToString () + "_c" + c.ToString () + "_*"].visible = false; //hide initially
				}
				//name edit button
				Tactics.UI.Button charEditButton = 
					new Tactics.UI.Button ("ui_nameEditBtn", //texture
				                                         null,
				                                         new Vector2 (8+4+32, 4+2),
				                                         null,
				                                         "charEdit", //action
				                                         "charEdit" + r.ToString ());
				charEditButton.upColor = Globals.UI_parchmentLighter;
				charEditButton.hoverColor = Globals.UI_parchmentInk;
				charEditButton.canBePointedAtByButtonCursor = false;
				fleetGrid.addUIPart (charEditButton, -1);
				
				//trash button ----------------------------------------------
				Tactics.UI.Button newButtonTrash = 
					new Tactics.UI.Button ("fleetW_trashBtn", //texture
				                                         null,//sourcerect 
				                                         new Vector2 (512, 8+2+8),
				                                         new Vector2 (20,20), //size
				                                         "trashBoat", //action
				                                         "trashBoat" + r.ToString ());
				newButtonTrash.hoverTexture = "fleetW_trashBtn_hover";
				fleetGrid.addUIPart (newButtonTrash, -1);
				// Both overlapping buttons ignore the cursor while an actor or item is held, so a
				// drag can't trigger a trash or sell by accident.
				newButtonTrash.blockButtonCursorWhileHoldingActor = true;
				newButtonTrash.blockButtonCursorWhileHoldingItem = true;
				//sell button ----------------------------------------------
				UI.Button newButtonSell = 
					new Tactics.UI.Button ("fleetW_sellBtn", //texture
				                                         null,//sourcerect 
				                                         new Vector2 (512, 8+2+8),
				                                         new Vector2 (20,20), //size
				                                         "sellBoat", //action
				                                         "sellBoat" + r.ToString ());
				newButtonSell.hoverTexture = "fleetW_sellBtn_hover";
				fleetGrid.addUIPart (newButtonSell, -1);
				newButtonSell.blockButtonCursorWhileHoldingActor = true;
				newButtonSell.blockButtonCursorWhileHoldingItem = true;
				//BUTTONS FOR CREW MODE -----------------------
				//next
				UI.Button newButtonCrewNext = 
					new Tactics.UI.Button ("fleetW_nextCrewBtn", //texture
				                                         null,//sourcerect 
				                                         new Vector2 (512+14, 8+2+8),
				                                         new Vector2 (10,20), //size
				                                         "nextCrewBoat", //action
				                                         "nextCrewBoat" + r.ToString ());
				newButtonCrewNext.hoverTexture = "fleetW_nextCrewBtn_hover";
				fleetGrid.addUIPart (newButtonCrewNext, -1);
				//prev
				UI.Button newButtonCrewPrev = 
					new Tactics.UI.Button ("fleetW_prevCrewBtn", //texture
				                                         null,//sourcerect 
				                                         new Vector2 (512-2, 8+2+8),
				                                         new Vector2 (10,20), //size
				                                         "prevCrewBoat", //action
				                                         "prevCrewBoat" + r.ToString ());
				newButtonCrewPrev.hoverTexture = "fleetW_prevCrewBtn_hover";
				fleetGrid.addUIPart (newButtonCrewPrev, -1);
				
				//boat stats -------------------------------------------------
				UIGroup newBoatStats = new Tactics.UI.UIGroup 
					(Vector2.Zero, 
					 new Vector2 (574, 32 + 16 + 8), 
					 "boatStats" + r.ToString (),
					 null, //border color
					 null, //background color
					 0, //border thickness
					 "" ); //border tex
				// The group is added to the grid like any other part, and its children below are
				// addressed through newBoatStats.uiPartsDict with plain names such as "HP". Those
				// names repeat in every row but stay unique within each group.
				fleetGrid.addUIPart (newBoatStats, -1);
				//name
				newBoatStats.addUIPart (new Tactics.UI.UIActorContent ("name",//name
					Game1.currentGameState.playerActorID, //actorID	
					"name", //text
					cellOffset + new Vector2 (48, 4), //position
					Color.White, //color
					null, //scale
					10, //max number of chars
					10, //max number of lines
					2,
					0));
				// The boat name is drawn in the DPComic font with a dark parchment drop shadow,
				// overriding the white color passed to the constructor.
				newBoatStats.uiPartsDict["name"].textColor = Globals.UI_textColor;
				newBoatStats.uiPartsDict["name"].font = "DPComic";
				newBoatStats.uiPartsDict["name"].textDropShadow = true;
				newBoatStats.uiPartsDict["name"].textDropShadowColor = Globals.UI_parchmentDark;
				//hp bar
				newBoatStats.addUIPart (new Tactics.UI.UIActorContent ("HPBar",//name
					Game1.currentGameState.playerActorID, //actorID	
					"HPBar", //text
					cellOffset + new Vector2 (48, 16 + 8), //position
					Color.White, //color
					null, //scale
					10, //max number of chars
					10, //max number of lines
					2,
					0));
				//misc
				newBoatStats.addUIPart (new Tactics.UI.UIActorContent ("TrueHPMax",//name
					Game1.currentGameState.playerActorID, //actorID	
					"HiddenTrueHPMax", //text
					cellOffset + new Vector2 (100, 16 + 4), //position
					Color.Black, //color
					null, //scale
					10, //max number of chars
					10, //max number of lines
					2,
					0));
				//hp/hpMax
				newBoatStats.addUIPart (new Tactics.UI.UIActorContent ("HP",//name
					Game1.currentGameState.playerActorID, //actorID	
					"HP", //text
					cellOffset + new Vector2 (48 - 8, 16 + 4), //position
					Color.Black, //color
					null, //scale
					10, //max number of chars
					10, //max number of lines
					2,
					0));
				// HP is at x = 4+40 = 44 and HPMax at 4+48−8+24+15 = 83, both at y=20, with the HP
				// bar at (52,24) between them.
				newBoatStats.addUIPart (new Tactics.UI.UIActorContent ("HPMax",//name
					Game1.currentGameState.playerActorID, //actorID	
					"HPMax", //text
					cellOffset + new Vector2 (48 - 8 + 24 + 15, 16 + 4), //position
					Color.Black, //color
					null, //scale
					10, //max number of chars
					10, //max number of lines
					2,
					0));
				//move speed var1
				newBoatStats.addUIPart (new Tactics.UI.UIActorContent ("moveDistance",//name
					Game1.currentGameState.playerActorID, //actorID	
					"moveDistance", //text
					cellOffset + new Vector2 (8 + 30, 16 + 22), //position
					Color.Black, //color
					null, //scale
					10, //max number of chars
					10, //max number of lines
					2,
					0));
				((UIActorContent)newBoatStats.uiPartsDict["moveDistance"]).bValue1=true;
				//movespeed var2
				newBoatStats.addUIPart (new Tactics.UI.UIActorContent ("downwind",//name
					Game1.currentGameState.playerActorID, //actorID	
					"downwind", //text
					cellOffset + new Vector2 (8 + 30+32, 16 + 22), //position
					Color.Black, //color
					null, //scale
					10, //max number of chars
					10, //max number of lines
					2,
					0));
				//movespeed var3
				newBoatStats.addUIPart (new Tactics.UI.UIActorContent ("upwind",//name
					Game1.currentGameState.playerActorID, //actorID	
					"upwind", //text
					cellOffset + new Vector2 (8 + 30+32+33, 16 + 22), //position
					Color.Black, //color
					null, //scale
					10, //max number of chars
					10, //max number of lines
					2,
					0));
				
				//boat cargo
				newBoatStats.addUIPart (new Tactics.UI.UIActorContent ("cargo", //number textbox
				                                    Game1.currentGameState.playerActorID, //actorID
				                                    "cargo", //text
				                                    cellOffset + new Vector2 (140, 3), 
				                                    Color.Black,
				                                    null, //scale
				                                    10, //max number of chars
				                                    10, //max number of lines
				                                    2,
				                                    0)); 
				
				//boat inv
				List<UIActorContent> newContainerUIpArt_actorContentsList = setup_UIActorContent_inventory (ref newBoatStats, //parent
				                                                                                       "inventory_fleet_b" + r.ToString(),
				                                                                                       Game1.currentGameState.playerActorID, //actorID	
				                                                                                       cellOffset + new Vector2(134, 16 + 4), //i padding
				                                                                                       1f, 
				                                                                                       "invSlotIcon_cannon",
				                                                                                       6, //columns
				                                                                                       true, 
				                                                                                       1f); //size mod- makes slots and icons smaller
				// Each returned slot blocks cursor entry into item mode from every direction and
				// ignores the cursor while an actor is held. Without this, moving the cursor
				// through the fleet grid could drop into these slots.
				foreach (UIActorContent act in newContainerUIpArt_actorContentsList)
				{
					act.canButtonCursorToItemMode_anyDirection = false;
					act.blockButtonCursorWhileHoldingActor = true; 
				}
			}
			#endregion
		}
		
		
	}
}
