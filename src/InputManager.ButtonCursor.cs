using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System.Collections;
using System.Security.Cryptography;
using Tactics.UI;

#if WINDOWS
#endif


namespace Tactics {
	public sealed partial class InputManager {

		private void handleInput_buttonCursor() {
			if(!Globals.enableButtonCursor)
				return;
			if( currentMode == InputManager.gameMode.combat)
				if ((ZoneManager.I.getCurrentActor() != null && ZoneManager.I.getCurrentActor().state.busyTimer > 0) )
				return;
			if(delay_preventInteraction > 0 )
				return;

			clearHighlightAll();

			//highlightAll
			if( currentMode != InputManager.gameMode.menu &&
			    currentMode != InputManager.gameMode.book &&
			    currentMode != InputManager.gameMode.combat
			){
				bool enable = false;
				if(ControlsManager.I.padInsteadOfKeyboard){
					if(ControlsManager.I.commandHeld["highlightAll"] > 0 )
						if( ControlsManager.I.commandHeld["cancel"] < 0 || ( !buttonCursorMode && !buttonCursor_itemMode && !selectingActionTile && !selectingMoveTile) )
							enable = true;
				}
				if(enable){
					Globals.highlightAllActors = true;
					Globals.highlightAllItems = true;
				}
			}
			if(Globals.tradeMode)
				buttonCursor_restrictToWindow = null; //It's really complicated to get this to be possible and it's probably better not to allow it.


			if(buttonCursor_disableUntilNextUseRelease){
				if( ControlsManager.I.commandHeld["use"] <= 0 || !( buttonCursorMode || buttonCursor_itemMode ) || ControlsManager.I.textInputMode )
					buttonCursor_disableUntilNextUseRelease = false;
			}
			else{
				if(buttonCursor_ignoreNextUseRelease){
					if( ControlsManager.I.commandReleased["use"] || ControlsManager.I.commandHeld["use"] <= 0 ){
						buttonCursor_ignoreNextUseRelease = false;
						return;
					}
				}

				if( currentMode == InputManager.gameMode.combat)
					if ((ZoneManager.I.getCurrentActor() == null || !ZoneManager.I.getCurrentActor().isControllable()) && !confirmWindow.visible)
						return;

				if(ControlsManager.I.textInputMode)
					return;
				if(!Globals.enableButtonCursor)
	                return;



				bool journalOpenWithNextPage = journalWindow.visible && journalWindow.uiPartsDict["nextBtn"].visible;
				bool shouldUseDialogWindowAsInventory = currentMode == InputManager.gameMode.dialog && (Globals.tradeMode || dialogUseItemModeButtonCursor) && !journalOpenWithNextPage;
				if(buttonCursorMode && buttonCursor_button != null && (buttonCursor_button.GetType() != typeof(UIActorContent) ||  ((UIActorContent)buttonCursor_button).stat != "inventory") )
					highlightAnItem(null,null ); //highlighting is made for the inventory window. If you have a button cursor on it, clear that highlight
				hideSmallTabWindows();
                bool heldItem = (heldActor != null || heldItems.numOfItem("", false, false) > 0 );
                bool should_triggerButtonCursorMode = (ControlsManager.I.commandPressed["left"] || ControlsManager.I.commandPressed["right"] || ControlsManager.I.commandPressed["up"] || ControlsManager.I.commandPressed["down"]);
                bool shouldNeutralizeZIndex = true;
                Vector2 oldButtonPos = buttonCursorAt;
                //Reordering

				bool fleetGrid_textInput = fleetWindow.visible && buttonCursor_button != null && buttonCursor_button.GetType() == typeof(UIActorContent) && ((UIActorContent)buttonCursor_button).stat == "portrait_crew";

				if(!fleetGrid_textInput){
					if(currentMode == InputManager.gameMode.travel || currentMode == InputManager.gameMode.combat)
						if( ControlsManager.I.commandPressed["abilSelect"] ){
							bool abilSelect_doAbils = true;
							if(shouldAbilSelectGoToAbils())
								abilSelect_doAbils = false;
							if( ZoneManager.I.getCurrentActor() != null && ZoneManager.I.getCurrentActor().controllable && ZoneManager.I.getCurrentActor().isAbleToAct() && !Data.actorTypes[ZoneManager.I.getCurrentActor().actorTypeID].iAmABoat || currentMode == InputManager.gameMode.combat ){
								examineMode = false;
								clearPreparedAction(true, true);
								if(abilSelect_doAbils)
									pointButtonCursorAt(quickslotWindow, abilities.uiParts[0].name);
								else
									pointButtonCursorAt(quickslotWindow, inventory.uiParts[2].name);


								refreshUIKeybindingInfo();
							}
						}
					}
				if( ControlsManager.I.commandPressed["left"] && ControlsManager.I.commandHeld["use"] > 0.2f || ControlsManager.I.commandPressed["reorderLeft"] ){
					if(!heldItem){
						if(currentMode == InputManager.gameMode.travel || currentMode == InputManager.gameMode.combat)
							if(abilities.uiParts.Contains(buttonCursor_button)){
								if( ControlsManager.I.commandHeld["use"] > 0.2f )
									buttonCursor_ignoreNextUseRelease = true;
								int abilIndex = abilities.uiParts.IndexOf(buttonCursor_button);
								if(abilIndex > 0 ){
									abilities.swapCellUIParts(abilIndex, abilIndex -1 , true);
                                    ControlsManager.I.preventMovingButtonCursorUntilMoveNeutral = true;
									pointButtonCursorAt(quickslotWindow, abilities.uiParts[abilIndex - 1].name);
									buttonCursorAt = quickslotWindow.position +  abilities.getPartPosition(buttonCursor_button.name);
									SoundManager.I.playSound("sfx_cloth2");
									if(buttonCursor_ignoreNextUseRelease)
										return;
								}
							}
					}
					else if( ControlsManager.I.commandPressed["reorderLeft"] && heldItems.numOfItem("", false, false) > 0 ){
						//Stack split
						if(heldItems.items[1] != null )
							if(heldItems.items[1].quantity > 1 && Data.itemTypes[heldItems.items[1].ID].stackable )
								if(heldItems.items[0] == null || heldItems.items[0].ID == heldItems.items[1].ID ){
									if(!heldItems.items[1].hasSpecialProperty(ItemType.specialProperty.stackCannotBeSplit) ){
										heldItems.items[1].quantity--;
										heldItems.addItem(new Item(heldItems.items[1].ID, 1), 0, true );
									}
								}
					}
				}
				if( ControlsManager.I.commandPressed["right"] && ControlsManager.I.commandHeld["use"] > 0.2f || ControlsManager.I.commandPressed["reorderRight"] ){
					if(!heldItem){
						if(currentMode == InputManager.gameMode.travel || currentMode == InputManager.gameMode.combat)
							if(abilities.uiParts.Contains(buttonCursor_button)){
								if( ControlsManager.I.commandHeld["use"] > 0.2f )
									buttonCursor_ignoreNextUseRelease = true;
								int abilIndex = abilities.uiParts.IndexOf(buttonCursor_button);
								if(abilIndex < abilities.uiParts.Count - 1 ){
									abilities.swapCellUIParts(abilIndex, abilIndex + 1 , true);
                                    ControlsManager.I.preventMovingButtonCursorUntilMoveNeutral = true;
									pointButtonCursorAt(quickslotWindow, abilities.uiParts[abilIndex + 1].name);
									buttonCursorAt = quickslotWindow.position +  abilities.getPartPosition(buttonCursor_button.name);
									SoundManager.I.playSound("sfx_cloth2");
									if(buttonCursor_ignoreNextUseRelease)
										return;
								}
							}
					}
					else if( heldItems.numOfItem("", false, false) > 0 && ControlsManager.I.commandPressed["reorderRight"]){
						//Stack split
						if(heldItems.items[0] != null )
							if(heldItems.items[0].quantity > 1 && Data.itemTypes[heldItems.items[0].ID].stackable )
								if(heldItems.items[1] == null || heldItems.items[0].ID == heldItems.items[1].ID ){
									if(!heldItems.items[0].hasSpecialProperty(ItemType.specialProperty.stackCannotBeSplit) ){
										heldItems.items[0].quantity--;
										heldItems.addItem(new Item(heldItems.items[0].ID, 1), 1, true );
									}
								}
					}
				}
				if(!heldItem){
					if(currentMode == InputManager.gameMode.travel){
		                if(ControlsManager.I.commandPressed["down"] && ControlsManager.I.commandHeld["use"] > 0.2f ){
							if(fleetGrid.uiParts.Contains(buttonCursor_button) ){
								if(fleetGrid.canOnlyStartDragWhenClickingInThisRect.Contains(new Point((int)buttonCursor_button.position.X, (int)buttonCursor_button.position.Y) ) ){
									buttonCursor_ignoreNextUseRelease = true;
									int fleetGridIndex = fleetGrid.uiParts.IndexOf(buttonCursor_button);
									int fleetGridIndex2 = fleetGridIndex / fleetGrid.UIPartsPerCell;
									if(fleetGridIndex2 < 9 ){
										handleUIPartInput_command("fleetGrid_drag", "", fleetGridIndex2, (fleetGridIndex2 + 1).ToString() );
                                        ControlsManager.I.preventMovingButtonCursorToOtherButtons_timer = 0.4f;
										pointButtonCursorAt(fleetWindow, fleetGrid.uiParts[fleetGridIndex + fleetGrid.UIPartsPerCell].name);

										SoundManager.I.playSound("sfx_cloth2");
										if(buttonCursor_ignoreNextUseRelease)
											return;
									}
								}
							}
						}
		                if(ControlsManager.I.commandPressed["up"] && ControlsManager.I.commandHeld["use"] > 0.2f ){
							if(fleetGrid.uiParts.Contains(buttonCursor_button) ){
								if(fleetGrid.canOnlyStartDragWhenClickingInThisRect.Contains(new Point((int)buttonCursor_button.position.X, (int)buttonCursor_button.position.Y) ) ){
									buttonCursor_ignoreNextUseRelease = true;
									int fleetGridIndex = fleetGrid.uiParts.IndexOf(buttonCursor_button);
									int fleetGridIndex2 = fleetGridIndex / fleetGrid.UIPartsPerCell;
									if(fleetGridIndex2 > 0 ){
										handleUIPartInput_command("fleetGrid_drag", "", fleetGridIndex2, (fleetGridIndex2 - 1).ToString() );
                                        ControlsManager.I.preventMovingButtonCursorToOtherButtons_timer = 0.4f;
										pointButtonCursorAt(fleetWindow, fleetGrid.uiParts[fleetGridIndex - fleetGrid.UIPartsPerCell].name);

										SoundManager.I.playSound("sfx_cloth2");
										if(buttonCursor_ignoreNextUseRelease)
											return;
									}
								}
							}
						}
					}
				}
				if(currentMode == InputManager.gameMode.travel || currentMode == InputManager.gameMode.combat)
					if(!buttonCursorMode)
						if(!heldItem)
		               if(playerCanAct) //We are allowed to Act
			            if(ZoneManager.I.getActor(Game1.currentGameState.playerActorID) != null)	//Player is alive (or at least non-null)
			             if(currentMode == InputManager.gameMode.travel ){
                            if (ControlsManager.I.commandPressed["reorderLeft"]) {
			                    handleUIPartInput("formation_drag", "", 1, (Game1.currentGameState.partyActors.Count - 1).ToString(), -1);
                            }
                            if (ControlsManager.I.commandPressed["reorderRight"]) {
			                    handleUIPartInput("formation_drag", "", 1, "2", -1  );
                            }
                        }
				if(!heldItem)
					if(currentMode == InputManager.gameMode.travel || currentMode == InputManager.gameMode.overseer || currentMode == InputManager.gameMode.combat)
			             if(ControlsManager.I.commandPressed["commandSelect"]){
							clearPreparedAction(true, true); // Because there's an issue where you stop examining and then switch to the commandlist and press Travel, and then Space still stops examining
							bool doAbils = true;
							pointButtonCursorAt(travelCommandsWindow, "openStashBtn");
						}
				if(heldItems.getAllItems(false, ItemType.specialProperty.none, ItemType.specialProperty.shipWeapon, true).Count > 0 )
					if( ControlsManager.I.commandPressed["itemContext"]){
						refresh_fleetWindow(FleetManager.I.getPlayerFleet(), null, false);
						pointButtonCursorAt(fleetWindow, "inventory_fleet_b0_0");
					}
				if( !buttonCursorMode )
					if( should_triggerButtonCursorMode ){
						if(Globals.enableButtonCursor && (Globals.prioritizeKeyboardControls || ControlsManager.I.lastInteractionWasPad)){
			                if(currentMode == InputManager.gameMode.travel || currentMode == InputManager.gameMode.combat || currentMode == InputManager.gameMode.overseer){
								if(classWindow.visible ){
									pointButtonCursorAt(classWindow, "changeClass");
									return;
								}
								if(journalWindow.visible ){
									pointButtonCursorAt(journalWindow, "helpBtn");
									return;
								}
				                if(heldActor != null && heldActor.isControllable() && fleetWindow.visible){
									pointButtonCursorAt(fleetWindow, "b0_c0");

									return;
								}
								else{
					                if(!buttonCursor_itemMode & heldItem )
										buttonCursor_itemMode = true;
									else{
										if(fleetWindow.visible ){
											pointButtonCursorAt(fleetWindow, "b0_c0");
											return;
										}
										else if(confirmWindow.visible && confirmWindow.uiPartsDict["confirmInput"].visible ){
											pointButtonCursorAt(confirmWindow, "confirmInput");
											return;
										}
									}
								}
							}
						}
			                if( currentMode != InputManager.gameMode.travel && currentMode != InputManager.gameMode.combat && currentMode != InputManager.gameMode.overseer && currentMode != InputManager.gameMode.dialog){
								buttonCursorMode = true;
								if(buttonCursor_button != null && buttonCursor_button.visible) //restore old spot if it's visible
									return;
							}
			                if( currentMode == InputManager.gameMode.chargen) {
								pointButtonCursorAt(charEdit1, "head_prev", false);
							}
							else if( currentMode == InputManager.gameMode.book || currentMode == InputManager.gameMode.menu || currentMode == InputManager.gameMode.mainMenu ){
								if(optionsWindow.visible )
									pointButtonCursorAt(optionsWindow, "showSettings");
								else if(saveMenuWindow.visible )
									pointButtonCursorAt(saveMenuWindow, "closeSaveMenu");
								else if(modsWindow.visible )
									pointButtonCursorAt(modsWindow, "closeModMenu");
								else if( currentMode == InputManager.gameMode.mainMenu){
									if( mainMenu.uiPartsDict["mainMenu_continue"].visible)
										pointButtonCursorAt(mainMenu, "mainMenu_continue");
									else
										pointButtonCursorAt(mainMenu, "mainMenu_newGame");
								}
								else if(escMenuWindow.visible )
									pointButtonCursorAt(escMenuWindow, "openSaveMenu");
							}
			                else if( currentMode == InputManager.gameMode.dialog ){
				                if(journalOpenWithNextPage)
						            if(journalWindow.uiPartsDict["grid_journal"].visible ){
										pointButtonCursorAt(journalWindow, ((UIGrid)journalWindow.uiPartsDict["grid_journal"]).uiParts[0] );
										return;
									}
							}
					}
				if(!(buttonCursor_itemMode || buttonCursorMode) )
					if(Globals.prioritizeKeyboardControls || ControlsManager.I.padInsteadOfKeyboard ){
                        if ((ControlsManager.I.commandPressed["use"] || ((shouldUseDialogWindowAsInventory || currentMode == InputManager.gameMode.overseer) && should_triggerButtonCursorMode ))) {
                            if(currentMode == InputManager.gameMode.travel)
                                if(ZoneManager.I.getCurrentActor() != null)
                                    if(tryTalking(ZoneManager.I.getCurrentActor().positionTC + ZoneManager.I.getCurrentActor().getFacingDirection(), 2, ZoneManager.I.getCurrentActor() ) )
                                        return;
                            if(!facingArrowWindow.visible)
                                if(ZoneManager.I.getCurrentActor() != null && ZoneManager.I.getCurrentActor().state.path.Count == 0 )
                                        if( currentMode == InputManager.gameMode.travel || currentMode == InputManager.gameMode.combat || currentMode == InputManager.gameMode.overseer || shouldUseDialogWindowAsInventory){
                                buttonCursor_itemMode = true;
                                closeClassWindow();
					            if(confirmWindow.visible)
							        pointButtonCursorAt(confirmWindow, "confirmSlider");
					            else if(currentMode == InputManager.gameMode.dialog)
                                    pointButtonCursorAtContainerUI(getNearestContainerUI(Game1.screenCenter), false);
						        else {
                                    if(currentMode == InputManager.gameMode.overseer){
	                                    Location loc = (Location)Game1.currentGameState.getLocation(Game1.currentGameState.getGlobalVar_string("prevLocation") );
	                                    if(loc == null)
	                                        buttonCursorAt_itemMode = new TileCoord(ZoneManager.I.z.sizeX/2, ZoneManager.I.z.sizeY/2);
	                                    else
		                                    buttonCursorAt_itemMode = new TileCoord( loc.xy );
		                            }
		                            else{
								        if(ZoneManager.I.getCurrentActor() != null)
									        buttonCursorAt_itemMode = (TileCoord)ZoneManager.I.getCurrentActor().positionTC;
								    }
								}
                                if(buttonCursor_itemMode )
                                    buttonCursorAt = Game1.camera.getScreenPositionAtTileCoord(buttonCursorAt_itemMode,false,false);
                                return;
                            }
                        }
						if(currentMode == InputManager.gameMode.travel)
							if(ControlsManager.I.commandPressed["sendToStash"])
								if(ZoneManager.I.getCurrentActor() != null  ){
									buttonCursor_itemMode = true;
									buttonCursorAt_itemMode =  (TileCoord)ZoneManager.I.getCurrentActor().positionTC;
									closeClassWindow();
								}
					}
				if(buttonCursorMode || buttonCursor_itemMode){
					if(currentMode == InputManager.gameMode.travel){
						if(ControlsManager.I.commandPressed["pointStash"] ){
							pointButtonCursorAt(sideStash, "stash");
							return;
						}
						if(ControlsManager.I.commandPressed["pointInv"] ){
							if(shouldUseDialogWindowAsInventory)
								pointButtonCursorAtContainerUI(containerUIs[getShopContainerIndex(false)], true, true );
							else
								foreach( Actor cAct in Game1.currentGameState.partyActors){
									if(!Data.actorTypes_array[cAct.actorTypeIDnum].canCarryItemsOrWeapons)
										continue;
									int inventoryIndex = getContainerUIIndex(cAct.inventory);
									if(inventoryIndex == -100)
										break;
									pointButtonCursorAtContainerUI(containerUIs[inventoryIndex ]);
									break;
								}
							return;
						}
						if(ControlsManager.I.commandPressed["pointPlayerInv"] ){
							if(Data.actorTypes_array[ZoneManager.I.getPlayer().actorTypeIDnum].canCarryItemsOrWeapons )
                                pointButtonCursorAt(quickslotWindow, inventory.uiParts[2].name);
							return;
						}
						if(ControlsManager.I.commandPressed["pointPlayer"] ){
							pointButtonCursorAt(ZoneManager.I.getPlayer().positionTC );
							return;
						}
					}
				}



				float delay = 0.08f;
				float delayAdd = 0.06f;

				if(buttonCursorMode)
					buttonCursor_itemMode = false;

				if( currentMode == InputManager.gameMode.combat){
					if(ZoneManager.I.getCurrentActor() == null)
						buttonCursor_itemMode = false;
				}
				if(buttonCursor_itemMode ){
					if(currentMode != InputManager.gameMode.overseer && currentMode != InputManager.gameMode.dialog)
						if( ZoneManager.I.getCurrentActor( ) != null )
			            if( !ZoneManager.I.getCurrentActor().isControllable() || ZoneManager.I.getCurrentActor().movement != Vector2.Zero || ZoneManager.I.getCurrentActor().state.busyTimer >= 0 || selectingActionTile || selectingMoveTile || ControlsManager.I.anyMouseInteractionThisUpdate ){
			                buttonCursor_itemMode = false;
			                return;
			            }
					buttonCursor_button = null;
					if(currentMode != InputManager.gameMode.overseer){
						showSmallTabWindows("");
						tryToDisplayStealthSenseHighlights();
					}
					buttonCursorAt = Game1.camera.getScreenPositionAtTileCoord(buttonCursorAt_itemMode, true, true);
					ContainerUI containerUIAt = getButtonCursorContainerUI();
					Vector2 button_arrowPoint_dir = Vector2.Zero;
					buttonCursor_restrictToWindow = null;
					buttonCursor_restrictToWindow_prev = null;
					Vector2 selectedContainer_topLeft = buttonCursorAt;
					if(ControlsManager.I.commandPressed["left"] || ControlsManager.I.commandHeld["left"] > delay + delayAdd ){
						highlightAnItem();
						ControlsManager.I.commandHeld["left"] -= delay;
						buttonCursorAt_itemMode.X--;
						button_arrowPoint_dir.X = -1;
						if(shouldUseDialogWindowAsInventory)
							if(containerUIAt != null)
							if(containerUIAt.listMode || selectedContainer_topLeft.X - 40 <= containerUIAt.position.X ){
								ContainerUI newContainerUI = getNearestContainerUI(buttonCursorAt, new Vector2(-1,0), containerUIAt );
								if(newContainerUI != null ){
									buttonCursorAt_itemMode.X++;
									pointButtonCursorAtContainerUI(newContainerUI, true, false);
								}
								else if(shouldUseDialogWindowAsInventory && containerUIAt.listMode ){
									buttonCursorAt_itemMode.X++;
									pointButtonCursorAtContainerUI(containerUIAt, true, false);
								}
							}
					}
					if(ControlsManager.I.commandPressed["right"] || ControlsManager.I.commandHeld["right"] > delay + delayAdd ){
						highlightAnItem();
						ControlsManager.I.commandHeld["right"] -= delay;
						buttonCursorAt_itemMode.X++;
						button_arrowPoint_dir.X = 1;
						if(shouldUseDialogWindowAsInventory)
							if(containerUIAt != null)
							if(containerUIAt.listMode){
								ContainerUI newContainerUI = getNearestContainerUI(buttonCursorAt, new Vector2(1,0), containerUIAt );
								if(newContainerUI != null ){
									buttonCursorAt_itemMode.X--;
									pointButtonCursorAtContainerUI(newContainerUI, true, false);
								}
								else if(shouldUseDialogWindowAsInventory && containerUIAt.listMode ){
									if(getContainerCrewActorPage_stashCargoVersion_UIIndex() >= 0)
										pointButtonCursorAt(containerUIs[ getContainerCrewActorPage_stashCargoVersion_UIIndex() ], "inventory1_0" );
									else
										buttonCursorAt_itemMode.X--;
								}
							}
					}
					if(ControlsManager.I.commandPressed["up"] || ControlsManager.I.commandHeld["up"] > delay + delayAdd ){
						highlightAnItem();
						ControlsManager.I.commandHeld["up"] -= delay;
						buttonCursorAt_itemMode.Y--;
						button_arrowPoint_dir.Y = -1;
					}
					if(ControlsManager.I.commandPressed["down"] || ControlsManager.I.commandHeld["down"] > delay + delayAdd ){
						highlightAnItem();
						ControlsManager.I.commandHeld["down"] -= delay;
						buttonCursorAt_itemMode.Y++;
						button_arrowPoint_dir.Y = 1;
						if(containerUIAt == null)
							if(shouldUseDialogWindowAsInventory)
							if(buttonCursorAt.Y + 32 > dialogWindowPC.position.Y ){
								pointButtonCursorAt(dialogWindowPC, dialogOptionButtons[0], true);
							}
					}
					if( !Game1.camera.isTCOnscreen(buttonCursorAt_itemMode, 1,3,2,4) )
							buttonCursorAt_itemMode -= button_arrowPoint_dir;
					buttonCursorAt = Game1.camera.getScreenPositionAtTileCoord(buttonCursorAt_itemMode, true, true);

					if(button_arrowPoint_dir != Vector2.Zero){
						Vector2 pos = buttonCursorAt;
						UIPart nearestBtn = UIManager.I.getNearestButton(ref pos, Vector2.Zero, true, true);
						if(nearestBtn != null){

			                bool shouldChangeModes = false;
							if(nearestBtn.canBePointedAtByButtonCursorFromItemMode )
								shouldChangeModes = true;
							if(shouldChangeModes){

								buttonCursor_itemMode = false;
								pointButtonCursorAt(UIManager.I.getWindowContainingUIPart(nearestBtn), nearestBtn);
							}
						}
					}





               		if(containerUIAt != null ){
						UIManager.I.bringWindowToFront(containerUIAt);
						containerUIAt.highlight = true;
					}


					if(containerUIAt == null )
			            if( buttonCursor_itemMode){
							buttonCursorAt = Game1.camera.getScreenPositionAtTileCoord(buttonCursorAt_itemMode, false, true);
							if(buttonCursorAt_itemMode.X > 0 && buttonCursorAt_itemMode.Y > 0 && buttonCursorAt_itemMode.X < ZoneManager.I.z.sizeX && buttonCursorAt_itemMode.Y < ZoneManager.I.z.sizeY  )
								if(ZoneManager.I.getTile(buttonCursorAt_itemMode).hasAnyItemsWithProperty(ItemType.specialProperty.itemsOnSameTileAreRaised) )
									buttonCursorAt.Y += -4 * Game1.camera.scale;
					}

					TileCoord positionTC = TileCoord.NegativeOne;
					if(ZoneManager.I.getCurrentActor() != null)
						positionTC = ZoneManager.I.getCurrentActor().positionTC;
					if(currentMode == InputManager.gameMode.overseer)
						positionTC = new TileCoord(ZoneManager.I.z.sizeX / 2, ZoneManager.I.z.sizeY / 2);
					if(containerUIAt == null )
			            if( buttonCursor_itemMode )
							if(buttonCursorAt_itemMode.X > 0 && buttonCursorAt_itemMode.Y > 0 && buttonCursorAt_itemMode.X < ZoneManager.I.z.sizeX && buttonCursorAt_itemMode.Y < ZoneManager.I.z.sizeY  ){
								bool tempExamineMode = examineMode;
								if(!mouse_itemDragAndDrop(positionTC, buttonCursorAt - new Vector2(0 , 4), false, "use"))
									mouse_actorDragAndDrop(positionTC,false, buttonCursorAt - new Vector2(0 , 4), "use");
								else{
									if(currentMode == InputManager.gameMode.combat)
										if(!tempExamineMode)
											combat_itemManip();
								}
							}


					Game1.setCursor("none", 5);
				}
				else {
					if(buttonCursorMode){
						if(buttonCursor_button != null ) {
			                UIGrid buttonCursor_button_ownerGrid = UIManager.I.getLowestUIGridContainingUIPartInWindow(buttonCursor_restrictToWindow, buttonCursor_button.name);
			                UIPart newButton = null; //The button we will be obtaining
			                Vector2 button_arrowPoint_dir = Vector2.Zero; //The button arrowpoint direction
							if(ControlsManager.I.preventMovingButtonCursorToOtherButtons_timer <= 0 && !ControlsManager.I.preventMovingButtonCursorUntilMoveNeutral ){
				                if(ControlsManager.I.commandPressed["left"] || ControlsManager.I.commandHeld["left"] > delay + delayAdd ){
									ControlsManager.I.commandHeld["left"] -= delay;
									button_arrowPoint_dir.X = -1;
					                newButton = buttonCursor_getButtonToPointAt(new Vector2(-1,0), true);
								}
				                if(ControlsManager.I.commandPressed["right"] || ControlsManager.I.commandHeld["right"] > delay + delayAdd ){
									ControlsManager.I.commandHeld["right"] -= delay;
									button_arrowPoint_dir.X = 1;
					                newButton = buttonCursor_getButtonToPointAt(new Vector2(1,0), true);
								}
				                if(ControlsManager.I.commandPressed["up"] || ControlsManager.I.commandHeld["up"] > delay + delayAdd ){
									button_arrowPoint_dir.Y = -1;
					                tryButtonCursorUpOrDownGridCrap(-1, buttonCursor_button_ownerGrid, ref newButton);
								}
				                if(ControlsManager.I.commandPressed["down"] || ControlsManager.I.commandHeld["down"] > delay + delayAdd ){
									button_arrowPoint_dir.Y = 1;
					                tryButtonCursorUpOrDownGridCrap(1, buttonCursor_button_ownerGrid, ref newButton);
								}
							}
			          		bool shouldChangeModes = (buttonCursor_button != null && buttonCursor_button.buttonCursor_changeToItemModeOnThisDirection != Vector2.Zero && button_arrowPoint_dir == buttonCursor_button.buttonCursor_changeToItemModeOnThisDirection );
			                if(shouldChangeModes){
								buttonCursorAt = buttonCursor_button.lastScreenPos + buttonCursor_button.buttonCursorOffset + buttonCursor_button.buttonCursorOffset_input;
								newButton = null;
							}
			                if(newButton != null ) {
			                    buttonCursor_button = newButton;
			                    //Update the restriction window (or leave it)
			                    if(buttonCursor_restrictToWindow != null )
			                        if(newButton.name != "") //Blank UIParts can appear on any window
			                            if( !UIManager.I.doesWindowContainUIPart(buttonCursor_restrictToWindow, newButton.name ) )
			                                buttonCursor_restrictToWindow = UIManager.I.getWindowContainingUIPart(newButton);
							}
							else if(button_arrowPoint_dir != Vector2.Zero){
								bool shouldGoToItemMode = false;
								if(heldItems.numOfItem("", false, false) > 0 )
									shouldGoToItemMode = true;
								else if (buttonCursor_button != null && buttonCursor_button.canButtonCursorToItemMode_anyDirection)
									shouldGoToItemMode = true;
								else if(shouldChangeModes)
									shouldGoToItemMode = true;
								if(buttonCursor_button != null && buttonCursor_button.buttonCursor_changeToItemModeOnThisDirection != Vector2.Zero && button_arrowPoint_dir != buttonCursor_button.buttonCursor_changeToItemModeOnThisDirection )
									shouldGoToItemMode = false;
								if(shouldGoToItemMode ){
									buttonCursorMode = false;
									buttonCursorAt_itemMode = Game1.camera.getTileCoordAtScreenPosition(buttonCursorAt) + button_arrowPoint_dir;
									buttonCursor_itemMode = true;
									buttonCursor_button = null;
									buttonCursor_button_prev = null;
									return;
								}
							}
			                ControlsManager.I.UIPartMouseHover = buttonCursor_button;
							if(ControlsManager.I.UIPartMouseDownLast == buttonCursor_button)
								if(ControlsManager.I.commandHeld["use"] > 0 || ControlsManager.I.commandReleased["use"] )
			                 		ControlsManager.I.UIPartMouseDown = buttonCursor_button;
							if( (ControlsManager.I.commandHeld["use"] <= 0 && !ControlsManager.I.commandPressed["use"]) || (ControlsManager.I.commandReleased["use"] && buttonCursor_button_onUsePressed == buttonCursor_button) || buttonCursor_button.GetType() != typeof(Tactics.UI.Button)){
									buttonCursor_button.handleInput(Vector2.Zero, "use");
							}
							if(ControlsManager.I.commandReleased["use"]) {//Normally handled in UI.handleInput, but this doesn't have one.
                                if (buttonCursor_button != null) {
                                    if (buttonCursor_button.GetType() == typeof(UITextInput)) {
					                    ControlsManager.I.textInputMode = true;
					                    ControlsManager.I.UIPartMouseDown = buttonCursor_button;
					                    ControlsManager.I.showGamepadOSKIfApplicable(buttonCursor_button, (uint)((UITextInput)buttonCursor_button).charLimit, ((UITextInput)buttonCursor_button).text);
					                    ((UITextInput)buttonCursor_button).prevText = ((UITextInput)buttonCursor_button).text;
					                    buttonCursorMode = false;
					                    return;
					                 }
				                 }
			                 }
			                if(ControlsManager.I.commandPressed["use"]) {//Normally handled in UI.handleInput, but this doesn't have one.
				                if (buttonCursor_button_prev == buttonCursor_button) {
									buttonCursor_button_onUsePressed = buttonCursor_button;
			                     	ControlsManager.I.UIPartMouseDown = buttonCursor_button;
								}
			                }
						}
					}
					if(ControlsManager.I.padInsteadOfKeyboard)
						if( currentMode == InputManager.gameMode.chargen) {
							if(ControlsManager.I.commandReleased["endTurn"])
								pointButtonCursorAt(charGenBGWindow, "chargenDone", false);
						}
						buttonCursor_button_prev = buttonCursor_button;
				}
			}
		}

	}
}
