/*
 * Builds the per-frame overlay for the input state. It covers held items, actors or textures that
 * follow either the button cursor or the mouse, trigger areas being edited, build-mode hints, the
 * console backdrop, the combat speed-up icon, the target counter, action icons and path
 * highlights. It then draws minimap fleet markers and ends with the button-cursor sprite and its
 * key hints. Most elements are queued on Game1.drawQueueIgnoreDarkness with an explicit depth, so
 * their layering comes from those depths. The method reads shared input state (cursor fields,
 * heldItems, currentMode, selectedPath) and writes drawExamineGlassAt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tactics.UI;

namespace Tactics {
	public sealed partial class InputManager {
		/// <summary>
		/// Depth is passed to the held items and held actor. Black shadow copies of text
		/// consistently get a slightly larger depth than their white text, so a larger value sits
		/// further back.
		/// </summary>
		public void Draw(float depth = 0.00001f) {
			#region buttonCursor
            // The anchor starts at the logical cursor cell and gets the hovered UI part's visual
            // offset added, so drawing follows where that part actually appears.
            Vector2 buttonCursor_pos = buttonCursorAt;
			if( buttonCursor_button!=null) buttonCursor_pos += buttonCursor_button.buttonCursorOffset_visual;
			// Held items follow the button cursor only when a button-cursor mode is active and the
			// cursor is drawn; otherwise they follow the mouse.
			if( (buttonCursor_itemMode || buttonCursorMode) && drawButtonCursor ) {
				heldItems.DrawContents(buttonCursor_pos + new Vector2(1,1), Color.White, Game1.camera.scale, depth, 3, -new Vector2(2,2),true,false,true,0,false,-1, "", 0);
			}
			else {
				heldItems.DrawContents(ControlsManager.I.mousePos(), Color.White, Game1.camera.scale, depth, 3, -new Vector2(2,2),true,false,true,0,false,-1, "", 0);
			}
			
			// The side view is used while the fleet window is open or in build mode. On the button
			// cursor the actor is offset by (16,16) and nudged slightly in depth.
			if( heldActor!=null ) {
				bool drawSideView = fleetWindow.visible || currentMode==gameMode.build;
				if( (buttonCursor_itemMode || buttonCursorMode) && drawButtonCursor )
					heldActor.Draw(buttonCursor_pos + new Vector2(16,16), Color.White, Game1.camera.scale, depth + 0.00000006f, null, -360f, true, drawSideView, true);
				else
					heldActor.Draw(ControlsManager.I.mousePos(), Color.White, Game1.camera.scale, depth, null, -360f, true, drawSideView, true);
			}
			
			// The texture is shifted up-left by three quarters of its size. For example, a 32x32
			// texture is drawn at mouse minus (24,24). The name must be a key in Game1.textures.
			if( heldTexture!="" ) {
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(heldTexture, ControlsManager.I.mousePos() - new Vector2(Game1.textures[heldTexture].Width, Game1.textures[heldTexture].Height)*0.75f,
					Color.White, 1, 0.00001f, "", "", "", false));
			}
			#endregion
			
			#region draw trigger after buttonCursor, so it doesn't draw on top of buttonCursor
			if( currentTrigger!=null ) {
				// Each area is the pair topLeft[i]/btmRight[i] in tile coordinates, converted to
				// screen positions. btmRight needs at least as many entries as topLeft.
				for(int i=0;i<currentTrigger.topLeft.Count;i++) {
					// The area currently being assigned, while the trigger window is open, gets
					// Magenta and 4 instead of HotPink and 3.
					if( indexOfTriggerAreaBeingAssigned==i && buildTriggerWindow.visible )
						currentTrigger.Draw(Game1.camera.getTileCoordScreenPosition(currentTrigger.topLeft[i]), Game1.camera.getTileCoordScreenPosition(currentTrigger.btmRight[i]),4, Color.Magenta, 0.09f);
					else
						currentTrigger.Draw(Game1.camera.getTileCoordScreenPosition(currentTrigger.topLeft[i]), Game1.camera.getTileCoordScreenPosition(currentTrigger.btmRight[i]),3, Color.HotPink, 0.09f);
				}
			}
			#endregion
			
			#region build_mode_draw_height_number
			if( currentMode==gameMode.build ) {
				// A height of zero shows nothing. Otherwise the number is drawn white, with a
				// black copy one pixel up-left behind it.
				if( buildMode_height!=0 ) {
					Vector2 plusPos = new Vector2(16,0);
					Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDense", buildMode_height.ToString(), ControlsManager.I.mousePos() + plusPos, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, depth-0.00000006f, null) );
					Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsDense", buildMode_height.ToString(), ControlsManager.I.mousePos() + plusPos - Vector2.One, Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, depth, null) );
				}
				// In build mode, holding Ctrl while carrying items adds a "~" marker at (12,-8)
				// from the mouse, with its fill shifted 4 px left.
				if( ControlsManager.I.commandHeld["Ctrl"]>0f && heldItems.numOfItem("", false, false)>0 ) {
					Vector2 plusPos = new Vector2(12,-8);
					Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons2", "~", ControlsManager.I.mousePos() + plusPos, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.00001f-0.00000012f, null) );
					Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons2BGFill", "~", ControlsManager.I.mousePos() + plusPos - new Vector2(4,0), Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.00001f-0.00000006f, null) );
				}
			}
			#endregion
			
			#region console draw background
			if( currentMode==gameMode.console ) {
				// The backdrop is full-width, half-transparent black, and at least 200 px tall,
				// growing with the debug text height.
				int height = Math.Max(200, (int)Game1.get_debug_string_height());
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", new Rectangle(0, 0, Game1.screenRectangle.Width, height),
					null, new Color(0f,0f,0f,.5f), 0, Vector2.Zero, SpriteEffects.None,
				0.09f, "","","", false
				));
			}
			#endregion
			
			#region speedup icon
			if( currentMode==gameMode.combat ) {
				// The icon appears when speed-up is toggled or held, but only during a turn that
				// belongs to a non-controllable actor. An empty currentTurn means no turn, so
				// nothing is drawn.
				if( speedUpEnemyTurnToggle || ControlsManager.I.commandHeld["speedUp"]>0.0f ) {
					if( ZoneManager.I.currentTurn!="" && !ZoneManager.I.getActor(ZoneManager.I.currentTurn, false, false, false, false).isControllable() )
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_speedUp",
							new Vector2(10,64), Color.White, 2, 0.05f, "", "", "", false));
				}
			}
			#endregion
			
			#region selectedTargets highlight white
			// The counter shows how many targets remain. For example, targetsToSelect=3 with one
			// selected shows "2". It is hidden for single-target actions, in action mode, and once
			// enough targets are chosen.
			if( selectingActionTile && !(currentMode==gameMode.action) && targetsToSelect>1 && selectedTargets.Count<targetsToSelect ) {
				Vector2 pos = ControlsManager.I.mousePos();
				// With the button cursor enabled and the tile selector visible, the counter
				// anchors to the selected tile instead of the mouse.
				if( Globals.enableButtonCursor ) if(Game1.camera.tileSelectorVisible) pos = Game1.camera.getScreenPositionAtTileCoord(Game1.camera.tileSelectorPosition, false, false);
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIcons", (targetsToSelect-selectedTargets.Count).ToString(),
					pos + new Vector2(10, -10), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.00001f, null) );
				Game1.drawQueueIgnoreDarkness.Add(new drawOrderString("thickIconsBGFill", (targetsToSelect-selectedTargets.Count).ToString(),
					pos + new Vector2(8, -10), Color.Black, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.00001006f, null) );
			}
			
			// actionIconsToDraw and actionIconsToDraw_tc are parallel lists of action key and
			// tile. An icon is drawn only if its tile is currently highlighted white.
			for(int i=0;i<actionIconsToDraw.Count;i++) {
				if( Game1.camera.tileHighlightsWhite.Contains(actionIconsToDraw_tc[i]) ) {
					Action action = Data.actions[ actionIconsToDraw[i] ];
					if( Game1.textures.ContainsKey(action.icon) ) {
						Vector2 positionOffset = -Game1.tileCenter;
						float posDepth = 0;
						bool render = true;
						
						// x counts earlier entries on the same tile, so the n-th icon on a tile
						// gets slot n-1.
						int x = 0;
						for(int j=0;j<i;j++) {
							if( j!=i && actionIconsToDraw_tc[i]==actionIconsToDraw_tc[j] ) {
								x++;
							}
						}
						// Slot 0 sits at the tile centre. Slot 1 shifts up-left and slot 2
						// down-right by 0.75 of tileCenter, slot 3 up-right and slot 4 down-left.
						// A sixth or later icon on one tile is not drawn.
						if( x==0 ) {
						}
						else if( x==1 )
							positionOffset -= Game1.tileCenter*0.75f;
						else if( x==2 )
							positionOffset += Game1.tileCenter*0.75f;
						else if( x==3 )
							positionOffset += new Vector2(Game1.tileCenter.X,-Game1.tileCenter.Y)*0.75f;
						else if( x==4 )
							positionOffset += new Vector2(-Game1.tileCenter.X,Game1.tileCenter.Y)*0.75f;
						else
							render = false;
						// Each slot adds 0.00000006 to the depth, so overlapping icons keep a
						// fixed order.
						posDepth += 0.00000006f * x;
						
						if( render )
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(action.icon,
							Game1.camera.getScreenPositionAtTileCoord(actionIconsToDraw_tc[i]) + positionOffset, Color.White, 1, 0.05f + posDepth, action.icon_pR, action.icon_pG, action.icon_pB, false));
					}
				}
			}
			#endregion
			
			// Path highlights need a current actor. With no actor, the selected path is not drawn.
			Actor actor = ZoneManager.I.getCurrentActor();
			if( actor!=null ) {
				#region highlight all of selected path
				foreach(TileCoord t in selectedPath) {
					// On rolling-pin zones, path tiles above the pin are skipped.
					if( ZoneManager.I.z.rollingPinStyle ) if( Game1.camera.isWorldTCAboveRollingPin(t) ) continue;
					// For restricted-turning actors the path entries are cast to TileCoordAndRot,
					// so selectedPath must hold that type. A rotation that is a multiple of 90
					// uses the straight arrow rotated by rot. Other rotations use the diagonal
					// sprite rotated by rot-45; for example, 135 draws the diagonal sprite at 90.
					if( Data.actorTypes_array[actor.actorTypeIDnum].restrictedTurningInCombat ) { //draw an arrow
						if( ((TileCoordAndRot)t).rot%90==0 )
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_selectedPath_arrow",
								Game1.camera.getScreenPositionAtTileCoord(t), null, Color.White, ((TileCoordAndRot)t).rot, new Vector2(8,8), 2, SpriteEffects.None, 0.0499970f, ZoneManager.I.getCurrentActor().clothPalette, "","",false));
						else
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_selectedPath_arrow45",
								Game1.camera.getScreenPositionAtTileCoord(t), null, Color.White, ((TileCoordAndRot)t).rot-45, new Vector2(8,8), 2, SpriteEffects.None, 0.0499970f, ZoneManager.I.getCurrentActor().clothPalette, "","",false));
					}
					else {
						// Other actors get plain squares: green while manual pathing is held,
						// faint white otherwise.
						if( ControlsManager.I.commandHeld["manualPathing"]>0 )
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("square16x16",
								Game1.camera.getScreenPositionAtTileCoord(t), null, Color.Green*0.7f, 0, new Vector2(8,8), Game1.camera.scale, SpriteEffects.None, 0.049996942f, "","","", false));
						else
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("square16x16",
								Game1.camera.getScreenPositionAtTileCoord(t), null, Color.White*0.33f, 0, new Vector2(8,8), Game1.camera.scale, SpriteEffects.None, 0.049996942f, "","","", false));
					}
				}
				#endregion
			}
			
			// Minimap fleet markers are queued between the path highlights and the cursor sprite.
			DrawFleetsOnMinimap();
			
			#region buttonCursor
			// The cursor sprite needs the hide timer to have run out and drawButtonCursor set in
			// both this frame and the previous one.
			if( ControlsManager.I.hideButtonCursor_timer <= 0f )
			if( drawButtonCursor_prevFrame && drawButtonCursor ) {
				Color color = Color.White;
				// In combat the cursor turns gray once the actor has acted and item handling would
				// not be free.
				if( currentMode==gameMode.combat )
					if( ZoneManager.I.currentTurnActed && !currentActionIsItemManipulation && !canManipItemsWithoutUsingCombatAction(ZoneManager.I.getCurrentActor(), null) )
						color = Color.Gray;
				
				bool heldItem = heldItems.numOfItem("", false, false)>0;
				bool rightHeld = ControlsManager.I.commandHeld["use"]>0;
				bool sendToStash = ControlsManager.I.commandHeld["sendToStash"]>0 && !(currentMode==gameMode.combat);
				
				// A UIPointer forwards input to another part, and that part is used for the hover
				// tests below.
				UIPart uiPartUnderCursor = buttonCursor_button;
				if( buttonCursor_button!=null && buttonCursor_button.GetType()==typeof(UIPointer) )
					uiPartUnderCursor = ((UIPointer)buttonCursor_button).partToPassInputsTo;
				
				// The actor is looked up at the item-mode cursor cell. isItemMode needs both item
				// mode and an actor there.
				var actorUnderCursor = ZoneManager.I.getActorAt(buttonCursorAt_itemMode, true, "", true);
				
				bool isItemMode = buttonCursor_itemMode && actorUnderCursor!=null;
				// These test for an actor's inventory content, or a container shown as a grid
				// rather than a list.
				bool isWindowWithItemMode = (uiPartUnderCursor!=null && uiPartUnderCursor.GetType()==typeof(UIActorContent) && ((UIActorContent)uiPartUnderCursor).stat=="inventory");
				bool isWindowWithItems = (uiPartUnderCursor!=null && uiPartUnderCursor.GetType()==typeof(ContainerUI) && !((ContainerUI)uiPartUnderCursor).listMode );
				
				// Holding use with an empty hand shifts the cursor sprite 4 px right.
				if( rightHeld && !heldItem ) {
					buttonCursor_pos.X += 4;
				}
				
				float camScale = Game1.camera.scale;
				
				bool inStashOrCargo = false;
				// inStashOrCargo suppresses the send-to-stash cursor when the hovered container
				// already is the stash or the cargo.
				if( getButtonCursorContainerUI()!=null ) {
					if( getButtonCursorContainerUI().container==Game1.currentGameState.stashInventory || getButtonCursorContainerUI().container==Game1.currentGameState.cargoInventory )
						inStashOrCargo = true;
				}
				
				// Examine mode overrides all other cursor sprites. The glass is moved by one tile
				// over item windows, and the position is kept in drawExamineGlassAt.
				if( examineMode ) {
					drawExamineGlassAt = buttonCursorAt;
					if( isWindowWithItemMode || isWindowWithItems )
						drawExamineGlassAt += Game1.tileVector2;
					Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_magnify",
						drawExamineGlassAt, null, Color.White, 0f, new Vector2(25,25), 2, SpriteEffects.None,
						0.00001f, "", "","",false));
				}
				else if( buttonCursor_itemMode ) {
					// Items with the location property mark the tile as interactable. When there
					// are any, the cursor is outlined and shifted by the first item's offset
					// scaled by the camera.
					List<Item> items = ZoneManager.I.getTile(buttonCursorAt_itemMode).getAllItemsWithProperty(ItemType.specialProperty.location,true);
					bool drawOutline = items.Count>0;
					
					//using buttonCursorAt instead of buttonCursor_pos because we don't want the rightHeld adjustment
					if( !drawOutline ) {
						if( rightHeld && !heldItem )
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("square16x16", buttonCursorAt - new Vector2(24,24),
						Color.Black, Game1.camera.scale, 0.09f + 0.00000006f, "", "", "", false));
						else
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("square16x16", buttonCursorAt - new Vector2(24,24),
						color, Game1.camera.scale, 0.09f + 0.00000006f, "", "", "", false));
					}
					else
						buttonCursor_pos += items[0].offset * camScale;
					// The sprite priority is held item or actor, then send-to-stash, then item
					// outline, then the item-mode cursor when use is not held, then the plain
					// cursor.
					if( heldItem || heldActor!=null ) {
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("buttonCursor_itemMode_held",
							buttonCursor_pos - new Vector2(36,24), color, camScale, 0.0000088f, "", "", "", false));
					}
					else if( sendToStash && !inStashOrCargo ) {
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("buttonCursor_stash",
							buttonCursor_pos - new Vector2(48-Game1.slowBobAnim_mod*camScale,30), color, camScale, 0.00001f, "", "", "", false));
					}
					else if( drawOutline ) {
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("buttonCursor", buttonCursor_pos - new Vector2(54-Game1.slowBobAnim_mod*camScale,24),
						color, camScale, 0.00001f, "", "", "", false));
					}
					else if( !rightHeld ) {
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("buttonCursor_itemMode", buttonCursor_pos - new Vector2(48-Game1.slowBobAnim_mod*camScale,30),
						color, camScale, 0.00001f, "", "", "", false));
					}
					else {
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("buttonCursor", buttonCursor_pos - new Vector2(40,18),
						color, camScale, 0.00001f, "", "", "", false));
					}
					if( heldItem ) {
						// The shortcut hint appears only if any of the four point commands is
						// bound to a key string containing "Dpad".
						bool controlIsDpad = ControlsManager.I.getKeyStringOfCommand("pointInv",-1,true,false,99).Contains("Dpad") ||
							ControlsManager.I.getKeyStringOfCommand("pointStash",-1,true,false,99).Contains("Dpad") ||
							ControlsManager.I.getKeyStringOfCommand("pointPlayer",-1,true,false,99).Contains("Dpad") ||
							ControlsManager.I.getKeyStringOfCommand("pointPlayerInv",-1,true,false,99).Contains("Dpad");
						
						if( controlIsDpad ) {
							string text = "Item Shortcut";
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("dPad",
								buttonCursor_pos + new Vector2(28,-8), Color.White, 1, 0.00001f, "", "", "", false));
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(text, buttonCursor_pos + new Vector2(48,-8), Color.White,
								0.05f, "thickIcons"));
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(text, buttonCursor_pos + new Vector2(46f,-8f), Color.Black, 0.05000006f, "thickIconsBGFill"));
						}
					}
					if( isItemMode ) {
						// The stats hint names the key bound to classWindow. It appears only for
						// actors whose stats can be seen, which are not controllable and not
						// incapacitated.
						if( actorUnderCursor.canSeeStats() && !actorUnderCursor.isControllable() && !actorUnderCursor.incapacitated ) {
							string text = "("+ ControlsManager.I.getKeyStringOfCommand("classWindow", -1, true, true, 99, true) +") Stats";
							Vector2 textOffset = new Vector2(18, -54);
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(text, buttonCursorAt + textOffset, Color.White, 0.05f, "thickIcons"));
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(text, buttonCursorAt + textOffset + new Vector2(-2,0), Color.Black, 0.05000006f, "thickIconsBGFill"));
						}
					}
				}
				else {
					// Outside item mode the sprite uses fixed scale 2. A held item takes priority,
					// then stash sending over an inventory. Then use held past 0.2 over an ability
					// or fleet-grid part shows the held sprite.
					if( heldItem ) {
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("buttonCursor_itemMode_held",
							buttonCursor_pos - new Vector2(24,20), color, 2, 0.0000088f, "", "", "", false));
					}
					else if( isWindowWithItemMode && sendToStash && !inStashOrCargo ) {
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("buttonCursor_stash",
							buttonCursor_pos - new Vector2(28,10), color, 2, 0.0000088f, "", "", "", false));
					}
					else if( ControlsManager.I.commandHeld["use"]>0.2f && abilities.uiParts.Contains(buttonCursor_button) ) {
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("buttonCursor_itemMode_held",
							buttonCursor_pos - new Vector2(12,10), color, 2, 0.0000088f, "", "", "", false));
					}
					else if( ControlsManager.I.commandHeld["use"]>0.2f && fleetGrid.uiParts.Contains(buttonCursor_button) ) {
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("buttonCursor_itemMode_held",
							buttonCursor_pos - new Vector2(12,10), color, 2, 0.0000088f, "", "", "", false));
					}
					else {
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("buttonCursor", buttonCursor_pos - new Vector2(40-Game1.slowBobAnim_mod*2,4),
						color, 2, 0.00001f, "", "", "", false));
					}
				}
				
				if( isWindowWithItemMode ) { // draw a white square under the cursor if an actor's inventory is being hovered over
					// The highlight uses the content's fValue as its scale and sits just past the
					// part's last depth.
					Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("square16x16", buttonCursorAt,
							Color.White, ((UIActorContent)uiPartUnderCursor).fValue, uiPartUnderCursor.lastDepth + 0.00000006f, "", "", "", false));
				}
				// Grid containers get a scale-2 square at a depth slightly below the part's last
				// depth.
				if(isWindowWithItems) {
					Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("square16x16", buttonCursorAt,
							Color.White, 2, uiPartUnderCursor.lastDepth - 0.0000012f, "", "", "", false));
				}
				
				// show the split-stack hint while dragging a stack over a window with items
				if( heldItem && !Globals.tradeMode )
				if( isWindowWithItemMode || isWindowWithItems ) {
					// The item's IDnum indexes itemTypes_array. The split hint requires a
					// stackable stack of more than one, no restriction to the fleet window, and a
					// bound splitStack command.
					int itemUID = heldItems.getItem(true).IDnum;
					
					if( Data.itemTypes_array[itemUID].stackable && heldItems.getItem(true).quantity>1 && buttonCursor_restrictToWindow!=fleetWindow ) {
						if( ControlsManager.I.isCommmandBound("splitStack") ) {
							string text = ControlsManager.I.getKeyStringOfCommand("splitStack", -1, true, true, 99, true) +" Drop 1";
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(text, buttonCursorAt + new Vector2(32,-14), Color.White,
								0.05f, "thickIcons"));
							Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(text, buttonCursorAt + new Vector2(30,-14), Color.Black, 0.05000006f, "thickIconsBGFill"));
						}
					}
				}
			}
			#endregion
		}
		/// <summary>
		/// Draws nothing unless both the minimap window and its inner container are visible.
		/// Factions are picked by tracking globals before their fleets are drawn.
		/// </summary>
		private void DrawFleetsOnMinimap() {
			if( minimapWindow.visible && minimapContainer2.visible ) {
				Dictionary<string,Color> colorsToDraw = new Dictionary<string,Color>();
				// A faction qualifies if its permanent tracking flag is at least 1. It also
				// qualifies if its 30-day flag is at least 1 and was assigned no more than 24*30
				// world-time units ago. It is added once at most, because the else-if stops a
				// second add.
				foreach(var faction in Data.factions.Values)
					if( Game1.currentGameState.getGlobalVar("tracking_"+faction.ID)>=1f ) // always show tracked factions
						colorsToDraw.Add(faction.ID, faction.minimapColor);
					else if( Game1.currentGameState.getGlobalVar("tracking_30d_"+faction.ID)>=1f && Game1.currentGameState.getGlobalVarWorldTimeSinceAssigned("tracking_30d_"+faction.ID)<=24*30 )
						colorsToDraw.Add(faction.ID, faction.minimapColor); // ... or show factions that were tracked for the past 30 days
				// z counts fleets across all factions and gives each its own depth band. The
				// marker sits at 10+4z and the commander at 9+4z millionths below the window
				// depth; for example, z=1 gives 14 and 13.
				int z=0;
				foreach(string factionID in colorsToDraw.Keys) {
					foreach(var fleet in FleetManager.I.getFleets(factionID,true,true,false)) {
						// The flagship position is scaled into minimap space, and the (-4,-4)
						// offset puts the marker's top-left there. Adding 4*scale in the next line
						// lands center back on the flagship point.
						Vector2 pos = minimapWindow.position + minimapContainer2.position + (fleet.getFlagship(true).position + new Vector2(-4,-4)) * minimap_scale_overworld;
						Vector2 center = pos + new Vector2(4,4)*minimap_scale_overworld;
						Vector2 posCmdr = minimapWindow.position + minimapContainer2.position + (fleet.getFlagship(true).position + new Vector2(1,-6)) * minimap_scale_overworld;
						// The mouse counts as hovering when its squared distance from the centre
						// is below 40, which is within about 6.3 px.
						bool isInside = false; if( (ControlsManager.I.mousePos()-center).LengthSquared() < 40 ) isInside = true;
						Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_map_fleet",
							pos, colorsToDraw[factionID], minimap_scale_overworld, minimapWindow.lastDepth + -0.000001f*(10+z*4), "", "", "", false));
						// The commodore is drawn on hover or while nextTarget is held, but the
						// tooltip with faction icon and name appears only on hover.
						if( isInside || ControlsManager.I.commandHeld["nextTarget"]>0 ) {
							var cmdr = fleet.getCommodore(true);
							if( cmdr!=null ) {
								cmdr.Draw(posCmdr, Color.White, minimap_scale_overworld, minimapWindow.lastDepth + -0.000001f*(9+z*4), null, 90, false, true, false);
								string text = "";
								if( isInside ) {
									// Merchant fleets use the small variant of the faction icon.
									if( fleet.merchant ) text += "<icon=factionIcon_"+Data.factions[factionID].ID+"_small> ";
									else text += "<icon=factionIcon_"+Data.factions[factionID].ID+"> ";
									text += cmdr.name;
									UIManager.doTooltip(Vector2.Zero,"",text,"","",1,-1,"",1,-1,-1,false,false);
								}
							}
						}
						// z advances per fleet drawn, so later fleets get deeper bands than
						// earlier ones.
						z++;
					}
				}
			}
		}
	}
}
