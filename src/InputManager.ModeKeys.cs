/*
 * Turns the command states read from ControlsManager.I (pressed, released and held amounts) into
 * game actions, with one handler for each of the combat, build, dialog, overseer and cutscene
 * modes, plus save shortcuts and class-window opening. Most handlers return at once while text
 * input mode is on, so typing never fires shortcuts. Combat input pans the camera through
 * keyboard_cameraControls, moves the tile selector, and passes use presses to
 * handleTileSelection_executeButton. That method adds or removes targets and then either runs the
 * prepared action or asks whether to finish early. The handlers share InputManager fields such as
 * heldItems, heldActor, lastClickMode, buttonCursor flags and window visibility, so changing one
 * mode's rules can change what another mode sees.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tactics.UI;
using Tactics.Dialog;

namespace Tactics
{
    public sealed partial class InputManager
    {

        #region input methods

        /// <summary>
        /// Runs each frame in combat. Highlighting is checked for every turn. Turn-specific
        /// controls run only while the current actor can act, and the enemy speed-up logic runs at
        /// the end whatever the turn state.
        /// </summary>
        private void handleKeyboardInput_combat(float elapsedTime)
        {
            if (ControlsManager.I.textInputMode) { return; }
            // Both highlight flags are cleared every frame, so all-item and all-actor highlighting
            // stays on only while the highlightAll command is held.
            Globals.highlightAllItems = false; Globals.highlightAllActors = false;

            if (ControlsManager.I.commandHeld["highlightAll"] > 0f)
            {
                // On keyboard, highlighting is always allowed. On a pad the same button is shared
                // with other controls, so it is allowed only when cancel's held value is negative,
                // or when no cursor mode, tile selection or undoable movement is active.
                bool canDo = (!ControlsManager.I.padInsteadOfKeyboard);
                if (!canDo) if (ControlsManager.I.commandHeld["highlightAll"] > 0f) if (ControlsManager.I.commandHeld["cancel"] < 0f || (!this.buttonCursorMode && !this.buttonCursor_itemMode && !this.selectingActionTile && !this.selectingMoveTile && !this.canUndoMovement())) canDo = true;
                if (canDo)
                {
                    Globals.highlightAllActors = true; Globals.highlightAllItems = true;
                    // Only actors whose stats can be seen get a marker: hostile actors get the
                    // enemy effect and other non-controllable actors get the ally effect.
                    // Controllable actors get none.
                    foreach (Actor actor in ZoneManager.I.z.actors.Values) if (actor.canSeeStats()) { if (actor.isHostile()) Camera.addFXtoQueue("actor_enemy", actor.position, actor.ID, "White"); else if (!actor.isControllable()) Camera.addFXtoQueue("actor_ally", actor.position, actor.ID, "White"); }
                    // The red highlight lists are emptied before refilling, so they show only the
                    // actions still pending on act timers and nothing from earlier frames.
                    Game1.camera.tileHighlightsLightRed.Clear(); Game1.camera.tileHighlightsRedArrowBG.Clear();
                    foreach (ActTimer timer in ZoneManager.I.z.actTimers) if (timer.actionToBeExecuted != null) highlightActionBeingCast(timer.IDnum, ref Game1.camera.tileHighlightsLightRed, ref Game1.camera.tileHighlightsRedArrowBG);
                }
            }

            // An empty currentTurn means no actor owns the turn, and getActor would have nothing
            // to return, so all turn input below is skipped.
            if (ZoneManager.I.currentTurn != "" && this.canActor(ZoneManager.I.currentTurn, false, false, false))
            {
                Actor actor = ZoneManager.I.getActor(ZoneManager.I.currentTurn);

                keyboard_cameraControls(elapsedTime, Globals.cameraSpeed_combat, Globals.cameraSpeed_combat);

                if (ControlsManager.I.commandReleased["classWindow"])
                {
                    if (!this.classWindow.visible && actor.isControllable())
                    {
                        // A true result means a window or the button cursor was just set up, and
                        // the rest of this frame's combat input is skipped so the same press does
                        // nothing else.
                        if (handleClassWindowButtonPress()) return;
                    }
                    else if (this.classWindow.visible) this.classWindow.visible = false;
                }
                if (ControlsManager.I.commandReleased["fleetWindow"])
                {
                    if (!this.fleetWindow.visible) this.refresh_fleetWindow(FleetManager.I.getPlayerFleet()); else close_fleetWindow();
                }
                // The inventory shortcut is ignored when the last input came from a pad.
                if (ControlsManager.I.commandReleased["inventory"] && !ControlsManager.I.lastInteractionWasPad) this.openContainerUI(actor.inventory, ZoneManager.I.currentTurn, null, null, true, true, false, true, true, false, true, true, false);

                // In item mode the button cursor drives selection, so the keyboard tile selector
                // is left alone.
                if (!buttonCursor_itemMode) keyboard_tileSelection(actor.positionTC);
                // Directional keys turn the actor only when no tile selector or button cursor is
                // using them.
                if (!Game1.camera.tileSelectorVisible && !this.buttonCursorMode && !buttonCursor_itemMode)
                {
                    // Unrestricted actor types snap straight to one of four facings: right 0, down
                    // 90, left 180 and up 270.
                    if (!Data.actorTypes_array[actor.actorTypeIDnum].restrictedTurningInCombat)
                    {
                        if (ControlsManager.I.commandPressed["right"] || ControlsManager.I.commandPressed["rightArrow"]) actor.facingRot = 0f;
                        else if (ControlsManager.I.commandPressed["left"] || ControlsManager.I.commandPressed["leftArrow"]) actor.facingRot = 180f;
                        else if (ControlsManager.I.commandPressed["up"] || ControlsManager.I.commandPressed["upArrow"]) actor.facingRot = 270f;
                        else if (ControlsManager.I.commandPressed["down"] || ControlsManager.I.commandPressed["downArrow"]) actor.facingRot = 90f;
                    }
                    else
                    {
                        // Restricted types build a direction from the pressed keys, so up plus
                        // right gives a diagonal, and can turn at most turnPerMove degrees from
                        // the facing they held.
                        Vector2 movementDir = Vector2.Zero;
                        if (ControlsManager.I.commandPressed["right"] || ControlsManager.I.commandPressed["rightArrow"]) movementDir.X = 1f; else if (ControlsManager.I.commandPressed["left"] || ControlsManager.I.commandPressed["leftArrow"]) movementDir.X = -1f;
                        if (ControlsManager.I.commandPressed["up"] || ControlsManager.I.commandPressed["upArrow"]) movementDir.Y = -1f; else if (ControlsManager.I.commandPressed["down"] || ControlsManager.I.commandPressed["downArrow"]) movementDir.Y = 1f;
                        if (movementDir != Vector2.Zero)
                        {
                            // The reference facing is the one recorded after this turn's movement,
                            // or the one saved before moving if the actor has not moved yet.
                            // Repeated presses therefore never turn further than turnPerMove from
                            // that reference.
                            float facingRot = this.facingRotAfterMoving;
                            if (!ZoneManager.I.currentTurnMoved) facingRot = actor.state.facingRotBeforeMoving;
                            float turnPerMove = actor.movementAoE.turnPerMove;

                            // The pressed direction is snapped to a 45-degree step before it is
                            // compared with the facing.
                            float destRot = Data.getNearestRot(Data.Vector2ToAngle(movementDir), 45f, -360f);
                            if (destRot != facingRot)
                            {
                                // When the target differs, the code compares one step of
                                // turnPerMove in each direction and keeps the step closer to the
                                // target. If the target is 90 degrees away and turnPerMove is 45,
                                // the actor turns 45 degrees toward it.
                                float posDist = Math.Abs(Data.AngleDifference(facingRot + turnPerMove, destRot));
                                float negDist = Math.Abs(Data.AngleDifference(facingRot - turnPerMove, destRot));
                                // When both steps are equally far, as for a direction straight
                                // behind, destRot keeps the raw direction. It is then more than
                                // turnPerMove away, so the branch below resets the facing.
                                if (posDist < negDist) destRot = facingRot + turnPerMove; else if (posDist > negDist) destRot = facingRot - turnPerMove;
                            }

                            // A target within reach is applied and the facing arrows are shown.
                            // Anything beyond reach restores the reference facing and hides the
                            // arrows.
                            if ((Math.Abs(Data.AngleDifference(facingRot, destRot))) <= turnPerMove)
                            {
                                actor.facingRot = destRot;
                                if (destRot != facingRot) { showFacingArrows(true); this.manualToggle_showFacingArrows = true; }
                            }
                            else
                            {
                                actor.facingRot = facingRot; this.facingArrowWindow.visible = false; this.manualToggle_showFacingArrows = false;
                            }
                        }
                    }
                }
                if (!buttonCursor_itemMode) handleTileSelection_executeButton();

                this.keyboard_actionShortcuts(actor);
                this.keyboard_partyMemberShortcuts(actor);

                // The end-turn and use shortcuts work only when nothing is held, so releasing a
                // held actor or item never also ends the turn.
                if (heldActor == null && heldItems.numOfItem("") <= 0)
                {
                    if (ControlsManager.I.commandPressed["endTurn"]) //keyboard shortcut to end the actor's turn
                    {
                        // While an action's target tiles are being chosen, endTurn cancels that
                        // selection instead of ending the turn.
                        if (this.selectingActionTile) clearPreparedAction(true, true, false); //when we can select an action's tile highlights and one is selected, use this key to cancel the selection
                        else
                        {
                            if (this.facingArrowWindow.visible) //if the facing arrows are up, the command to end the actor's turn is set to the facing rotation that we have chosen with the mouse
                            {
                                // With the facing arrows up, the turn ends with the facing chosen
                                // so far. This is skipped while a confirm window is open.
                                if (!this.confirmWindow.visible) handleUIPartInput("endTurn_lm", "", actor.facingRot); //we want to make sure any possible confirmWindow closes properly.
                            }
                            else
                            {
                                // Otherwise any prepared action is cleared first. On a pad the
                                // button cursor moves to the end button, and on keyboard the
                                // facing arrows open so a direction can be picked before ending.
                                this.clearPreparedAction(true, true, false);
                                if (ControlsManager.I.padInsteadOfKeyboard && (buttonCursor_button == null || buttonCursor_button.name != "endButton")) pointButtonCursorAt(this.combatCommandsWindow, "endButton"); //when this key is pressed, we show the facing arrows or prepare the end turn button in case we chose a movement for the actor that is still being animated. In other words, in the middle of animating, we want the only option to be choosing a facing direction using the mouse or pressing the key to end our turn. Otherwise clicking around might cause unintentional behavior.
                                else { this.manualToggle_showFacingArrows = true; showFacingArrows(true); }
                            }
                        }
                    }
                    else if (!this.selectingActionTile && !this.selectingMoveTile) if (ControlsManager.I.commandPressed["use"]) if (this.facingArrowWindow.visible) if (this.buttonCursor_button == null) if (!this.selectingActionTile && !this.selectingMoveTile) if (!this.confirmWindow.visible) handleUIPartInput("endTurn_lm", "", actor.facingRot);
                }

                // For boat actors choosing a move tile, the weapon action's tiles are previewed
                // from the hovered tile. The actor's tile coordinate is set there temporarily and
                // position is put back after the preview.
                if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat && selectingMoveTile)
                {
                    if (actor != null && this.tcMouse != (TileCoord)null)
                    {
                        string curAction = actor.getWeaponAction();
                        Vector2 prevPos = actor.position;
                        actor.positionTC = tcMouse;
                        // The preview uses the mouse tile when it lies in the green movement
                        // highlights, otherwise the tile selector's position when that one does.
                        if (Game1.camera.doTileHighlightsGreenContainTC(tcMouse)) hoverAction_showTiles(curAction, ZoneManager.I.currentTurn, tcMouse);
                        else if (Game1.camera.doTileHighlightsGreenContainTC(Game1.camera.tileSelectorPosition)) hoverAction_showTiles(curAction, ZoneManager.I.currentTurn, Game1.camera.tileSelectorPosition);
                        else if (!this.selectingMoveTile) hoverAction_showTiles(curAction, ZoneManager.I.currentTurn, null);
                        actor.position = prevPos;
                    }
                    UIManager.I.tooltip.alpha = -1f;
                }

                if (ControlsManager.I.commandPressed["wait"])
                {
                    // Wait ends the turn with the current facing if the arrows are up. Otherwise
                    // it goes through the end button, which starts the facing choice.
                    if (this.facingArrowWindow.visible) handleUIPartInput("endTurn_lm", "", actor.facingRot); else handleUIPartInput("endButton_lm", "", actor.facingRot);
                }
            }

            // The AI speed-up modifier is reset every frame and set again only while speed-up is
            // actually held during a non-controllable actor's turn.
            Globals.AIMaxTimePerTurnSpeedupMod2 = 0f;
            // Either holding speed-up past 0.5 or the persistent toggle forces timeSpeedMod to 1
            // during enemy turns. Only the held button also sets the AI time modifier.
            if (ControlsManager.I.commandHeld["speedUp"] > 0.5f || speedUpEnemyTurnToggle) if (ZoneManager.I.currentTurn != "" && !ZoneManager.I.getActor(ZoneManager.I.currentTurn).isControllable())
                {
                    Game1.timeSpeedMod = 1f;
                    if (ControlsManager.I.commandHeld["speedUp"] > 0.5f) Globals.AIMaxTimePerTurnSpeedupMod2 = 1f;
                }
            if (ControlsManager.I.commandPressed["speedUpToggle"]) speedUpEnemyTurnToggle = !speedUpEnemyTurnToggle;
        }

        //facilitate backend of targeting/actionTile highlights, when actionTile highlights are showing
        private void handleTileSelection_executeButton(string actorID = "")
        {
            // With no ID given, the current actor is used. If no actor resolves, nothing happens.
            if (actorID == "" && ZoneManager.I.getCurrentActor() != null) actorID = ZoneManager.I.getCurrentActor().ID;
            if (ZoneManager.I.getActor(actorID) == null) return;
            // A use press while the tile selector is visible either confirms a move or toggles a
            // target, depending on which selection mode is active.
            if (Game1.camera.tileSelectorVisible && ControlsManager.I.commandPressed["use"])
            {
                if (this.selectingMoveTile)
                {
                    this.executeSelectedMovement(actorID, Game1.camera.tileSelectorPosition);
                }
                else
                {
                    // Pressing use on a tile that is already selected removes it. Pressing it on a
                    // new tile adds it, so the same button both picks and unpicks targets.
                    if (this.selectedTargets.Contains(Game1.camera.tileSelectorPosition)) modifySelectedTargets(Game1.camera.tileSelectorPosition, actorID, this.actionToCast, false);
                    else modifySelectedTargets(Game1.camera.tileSelectorPosition, actorID, this.actionToCast, true);

                    // While use is still held on a pad, the button cursor ignores it until
                    // release. Otherwise the same press could also activate a button.
                    if (ControlsManager.I.padInsteadOfKeyboard && ControlsManager.I.commandHeld["use"] > 0f) this.buttonCursor_disableUntilNextUseRelease = true;

                    // The action runs as soon as the selected count reaches targetsToSelect. For
                    // an action needing three targets, the first two presses lead to the
                    // confirmation prompt and the third press executes.
                    if (this.selectedTargets.Count >= this.targetsToSelect)
                    {
                        this.executeSelectedAction(actorID, this.selectedTargets);
                    }
                    else this.askAboutSelectingMoreTargets();
                }
            }
        }

        /// <summary>
        /// Offers to run the action with fewer targets than it allows, unless the action is flagged
        /// doNotShowConfirmOption.
        /// </summary>
        private void askAboutSelectingMoreTargets()
        {
            if (Data.actions.ContainsKey(this.actionToCast)) if (Data.actions[this.actionToCast].special.Contains(Action.specialProperty.doNotShowConfirmOption)) return;
            if (this.currentMode != gameMode.action)
            {
                // The confirm button is placed relative to the quickslot window: 72 pixels in from
                // its right edge and 50 pixels above it, sized 100 by 44. Confirming calls
                // executeSelectedAction and cancelling calls clearPreparedAction. It is not
                // offered in action mode or after pad input.
                if (!ControlsManager.I.lastInteractionWasPad) askForConfirmation("", "", "executeSelectedAction", -1, "", false, false, "clearPreparedAction", "", false, quickslotWindow.position + new Vector2(quickslotWindow.size.X - 72, -50), new Vector2(100, 44), true, false, 900); //create a button that allows the actionRange tile selection to complete early, if needed
            }
        }

        /// <summary>
        /// Runs each frame in build mode. It handles camera panning, undo, item rotation and
        /// flipping, editor windows, brush size, resource reload, actor inspection and deletion,
        /// and the click tool modes.
        /// </summary>
        private void handleKeyboardInput_build(float elapsedTime, Actor playerActor)
        {
            if (ControlsManager.I.textInputMode) return;

            // Build mode uses its own slow and fast camera speeds. The fast speed is the one used
            // while Shift is held.
            this.keyboard_cameraControls(elapsedTime, this.build_CamSpeed_slow, this.build_CamSpeed_fast);

            if (ControlsManager.I.commandReleased["buildMode"])
            {
                // The build key switches from travel into build. Leaving build is refused while an
                // actor is held, so a picked-up actor can't be carried out of the editor.
                if (this.currentMode == gameMode.travel) this.changeMode(gameMode.build);
                else if (this.heldActor == null)
                {
                    this.changeMode(gameMode.travel);
                }
            }

            // Undo fires once on Ctrl plus a press, and again every frame once undo has been held
            // past 0.65, which allows rapid repeated undos.
            if ((ControlsManager.I.commandHeld["Ctrl"] > 0f && ControlsManager.I.commandPressed["undo"]) || (ControlsManager.I.commandHeld["Ctrl"] > 0f && ControlsManager.I.commandHeld["undo"] > 0.65f))
            {
                this.undoZoneTerrainChange();
            }

            if (ControlsManager.I.commandPressed["Alt"])
            {
                // drawWires takes the inverse of the old buried-items flag before that flag flips,
                // so after each press both flags hold the same new value.
                Game1.camera.drawWires = !Game1.camera.drawBuriedItems;
                Game1.camera.drawBuriedItems = !Game1.camera.drawBuriedItems;
            }

            if (ControlsManager.I.commandReleased["rotate"]) //rotate the item(s) we're holding
            {
                // Each held item turns by 45 or 90 degrees in the direction of its sign. Negative
                // rotation marks a flipped item, so it keeps turning negatively.
                foreach (Item item in heldItems.getAllItems(false, ItemType.specialProperty.none, ItemType.specialProperty.none, true))
                {
                    if (item.hasSpecialProperty(ItemType.specialProperty.cannotBeRotated)) continue; //we don't execute any code if the item has this property.
                    if (item.hasSpecialProperty(ItemType.specialProperty.canRot45deg))
                    {
                        if (item.rot < 0) item.rot -= 45; else item.rot += 45;
                    }
                    else
                    {
                        if (item.rot < 0) item.rot -= 90; else item.rot += 90;
                    }
                    // C# remainder keeps the sign, so 270 plus 90 stays 360, while the next turn
                    // to 450 wraps to 90. Likewise -450 wraps to -90.
                    if (Math.Abs(item.rot) > 360) item.rot %= 360;
                }
                if (heldActor != null)
                {
                    // A held actor always turns positively, by 45 if its type has a 45-degree
                    // stance and otherwise by 90.
                    if (Data.actorTypes_array[heldActor.actorTypeIDnum].include45DegStance) heldActor.facingRot += 45; else heldActor.facingRot += 90;
                }
                // A carried grab zone is flipped along with the items, and rotating and flipping
                // pass opposite flag pairs to flipZone.
                if (this.carryingGrabSpecialZone)
                {
                    ZoneManager.SpecialZone specialZone = ZoneManager.I.getSpecialZone("grabZone");
                    specialZone.zone.flipZone(false, true);
                }
            }
            if (ControlsManager.I.commandReleased["fillTool"]) //flip the tile we are holding 
            {
                if (heldItems.numOfItem("") > 0)
                {
                    foreach (Item item in heldItems.getAllItems(false, ItemType.specialProperty.none, ItemType.specialProperty.none, true))
                    {
                        if (item.hasSpecialProperty(ItemType.specialProperty.cannotBeRotated)) continue; //we don't execute any code if the item has this property.
                        // Zero can't change sign, so it becomes 360 first. A flip then turns 0
                        // into -360, 90 into -90 and -90 back into 90.
                        if (item.rot == 0) item.rot = 360;
                        item.rot *= -1;
                    }
                }
                if (this.carryingGrabSpecialZone)
                {
                    ZoneManager.SpecialZone specialZone = ZoneManager.I.getSpecialZone("grabZone");
                    specialZone.zone.flipZone(true, false);
                }
            }
            if (ControlsManager.I.commandReleased["triggerWindow"]) //open/close the trigger window
            {
                this.buildTriggerWindow.visible = !this.buildTriggerWindow.visible;
                if (this.buildTriggerWindow.visible)
                {
                    UIManager.I.bringWindowToFront(this.buildTriggerWindow);
                    this.actorEditor.visible = false;
                    this.terrainTypeEditor.visible = false;
                }
            }
            if (ControlsManager.I.commandReleased["toggleLight"])
            {
                handleUIPartInput("toggleLight_lm", "");
            }

            // Brush size is kept between 0 and 9, and the window's label is updated on each
            // change.
            if (ControlsManager.I.commandReleased["x2m"]) //increase brush size
            {
                this.build_brushSize++;
                this.build_brushSize = Math.Min(9, this.build_brushSize);
                this.buildTerrain_selectWindow.uiPartsDict["brushSize"].text = this.build_brushSize.ToString();
            }
            else if (ControlsManager.I.commandReleased["x1m"]) //decrease brush size
            {
                this.build_brushSize--;
                this.build_brushSize = Math.Max(0, this.build_brushSize);
                this.buildTerrain_selectWindow.uiPartsDict["brushSize"].text = this.build_brushSize.ToString();
            }

            // Ctrl plus R reloads core data, then mod data, then the last loaded data, and marks
            // textures for refresh when the window next gains focus.
            if (ControlsManager.I.commandHeld["Ctrl"] > 0.01f && ControlsManager.I.commandPressed["R"]) //reload the resources
            {
                Globals.refreshTexOnWindowFocus = true;
                DataManager.refreshCoreData(true, true, true, true, true, true, true, true, true);
                DataManager.refreshModData();
                DataManager.loadLastData();
            }

            if (ControlsManager.I.commandReleased["classWindow"]) //check the stats for the actor we are mousing over
            {
                if (!this.classWindow.visible)
                {
                    // Shows the stats of the actor under the mouse. The return ends this frame's
                    // build input so the same release does nothing else.
                    if (!String.IsNullOrEmpty(ZoneManager.I.getActorIDAt(this.tcMouse, true)))
                    {
                        reassign_classWindow(ZoneManager.I.getActorIDAt(this.tcMouse, true), ZoneManager.I.getActorAt(this.tcMouse, true).actorClass, false);
                        if (!hideCharstats) this.classWindow.visible = true;
                        return;
                    }
                }
                else if (this.classWindow.visible) this.classWindow.visible = false;
            }
            // Releasing use over an actor opens the character editor for that actor and ends this
            // frame's build input.
            if (ControlsManager.I.commandReleased["use"])
            {
                if (!String.IsNullOrEmpty(ZoneManager.I.getActorIDAt(this.tcMouse, true)))
                {
                    this.reassignCharEdit(this.charEditWindow, ZoneManager.I.getActorIDAt(this.tcMouse, true), false);
                    return;
                }
            }
            if (ControlsManager.I.commandReleased["delete"]) //delete the item(s) we are holding, but only during a key release event instead of hold
            {
                heldItems.getAllItems(true, ItemType.specialProperty.none, ItemType.specialProperty.none, true);
                // The player's own actor is never deleted. Any other held actor is removed from
                // its fleet (the whole fleet if it is the flagship), the party, the zone's actor
                // table and the fleet manager, and its tile highlights are cleared.
                if (heldActor != null && heldActor.ID != Game1.currentGameState.playerActorID)
                {
                    if (FleetManager.I.getFleet(heldActor) != null) if (FleetManager.I.getFleet(heldActor).getFlagship(true) == heldActor) FleetManager.I.removeFleet(FleetManager.I.getFleet(heldActor));
                    Game1.currentGameState.removeFromParty(heldActor.ID);
                    ZoneManager.I.z.actors.Remove(heldActor.ID);
                    FleetManager.I.removeActor(heldActor.ID);
                    Game1.camera.clearTileHighlightsOfID(heldActor.ID);
                    heldActor = null;
                    // lastClickMode records the deletion.
                    this.lastClickMode = "deleteActor";
                }
            }
            // Tool modes can only be switched with empty hands. Each key toggles between its own
            // mode and the empty mode, and choosing one mode replaces any other.
            if (heldItems.numOfItem("") <= 0 && heldActor == null)
            {
                if (ControlsManager.I.commandPressed["eyedropper"]) //pick what will be selected for left/right click dragging
                {
                    if (this.lastClickMode != "eyedropper") this.lastClickMode = "eyedropper";
                    else this.lastClickMode = "";
                }
                if (ControlsManager.I.commandPressed["fillTool"] && !this.carryingGrabSpecialZone) //fill the tiles around the area the mouse last clicked
                {
                    if (this.lastClickMode != "fill") this.lastClickMode = "fill";
                    else this.lastClickMode = "";
                }
                if (ControlsManager.I.commandPressed["grabMode"]) //lets the player left and right click drag a selection box. The box can then be "picked up" into the holding system.
                {
                    if (this.lastClickMode != "grab") this.lastClickMode = "grab";
                    else this.lastClickMode = "";
                }
                if (ControlsManager.I.commandPressed["stamp"]) //create a preset PlaceTile that we can place with right-click drags, so we can do stuff like quickly generate lots of clouds
                {
                    if (this.lastClickMode != "stamp") this.lastClickMode = "stamp";
                    else this.lastClickMode = "";
                    // When the stored set-piece ID is not a key of Data.setPieces, the first key
                    // the dictionary enumerates is used instead.
                    if (!Data.setPieces.ContainsKey(this.build_specialZone_setPieceID))
                    {
                        foreach (string setPieceID in Data.setPieces.Keys)
                        {
                            this.build_specialZone_setPieceID = setPieceID;
                            break;
                        }
                    }
                    // The old grab zone is cleared before the set piece's zone is loaded and
                    // renamed grabZone, so the stamp follows the same carried-zone path as a
                    // grabbed selection.
                    ZoneManager.I.clearSpecialZone("grabZone");
                    ZoneManager.SpecialZone specialZone = ZoneManager.I.loadSpecialZone(Data.setPieces[this.build_specialZone_setPieceID].zoneName, true);
                    specialZone.zone.ID = "grabZone";
                }
            }
            else if (heldItems.numOfItem("") > 0)
            {
                if (ControlsManager.I.commandPressed["eyedropper"]) //cycle through items with different numbers of quantity, such as 11,10,9..-1,1,2,3...
                {
                    // Cycles the first held item's quantity: a positive value becomes -2, -2
                    // becomes -11, each later press goes -12, -13 and so on to -19, and the next
                    // press returns it to 1. Values from -10 to -3, and -1, are left as they are.
                    if (heldItems.getItem(0).quantity > 0) heldItems.getItem(0).quantity = -2;
                    else if (heldItems.getItem(0).quantity == -2) heldItems.getItem(0).quantity = -11;
                    else if (heldItems.getItem(0).quantity < -18) heldItems.getItem(0).quantity = 1;
                    else if (heldItems.getItem(0).quantity < -10) heldItems.getItem(0).quantity--;
                }
            }
        }

        /// <summary>
        /// Runs each frame while dialog is open. It advances or backs up lines, takes the escape
        /// option on cancel, and moves the button cursor onto option buttons.
        /// </summary>
        private void handleKeyboardInput_dialog(float elapsedTime)
        {
            // Trade mode and the stash, cargo or crew containers count as special cases where held
            // items are expected. Outside them, holding items blocks all dialog keys.
            bool specialCase = Globals.tradeMode || isStashCargoOrActorPageContainerOpen();
            if (!specialCase) if (heldItems.numOfItem("") > 0) return;
            if (ControlsManager.I.textInputMode) return;
            // The body runs only on frames with keyboard or pad input, so mouse-only frames leave
            // the dialog alone.
            if (ControlsManager.I.anyKeyboardInteractionThisUpdate || ControlsManager.I.anyPadInteractionThisUpdate)
            {
                if (!Globals.tradeMode) //if we're using the dialog window to trade with an NPC, we wish to prevent the player from inadvertedly closing the dialog window by pressing enter, esc, or backspace
                {
                    if (this.buttonCursor_button == null)
                    {
                        // Enter and use advance the dialog, and backspace and delete step back,
                        // but only when no button cursor holds focus.
                        if (ControlsManager.I.commandPressed["enter"] || ControlsManager.I.commandPressed["use"]) this.advanceDialog(false);
                        else if (ControlsManager.I.commandPressed["backspace"] || ControlsManager.I.commandPressed["delete"]) backtrackDialog();
                    }
                }
                if (specialCase) //allow the user to suppress taking items out of the stashCargo actorPage's inventory picker window when the clicking things around in there using the mouse
                {
                    tryToUseInvViewButtonToOpenStashCargoCrew();
                }

                if (!this.confirmWindow.visible)
                {
                    if (ControlsManager.I.commandReleased["esc"] || ControlsManager.I.commandReleased["cancel"])
                    {
                        bool escOptionFound = false;
                        // Escape options are considered only on the node's last statement. Before
                        // that, cancel just advances the dialog.
                        if (!(this.currentDialogLine < Data.dialogNodes[this.currentDialogNode].statements.Count-1))
                        {
                            // Options are searched from last to first, so the last qualifying one
                            // wins. An option qualifies if it has no next node or is flagged as an
                            // escape option.
                            for (int i = Data.dialogNodes[this.currentDialogNode].dialogOptions.Count - 1; i >= 0; i--)
                            {
                                DialogOption option = Data.dialogNodes[this.currentDialogNode].dialogOptions[i];
                                if (option.nextNodeID == "" || option.escOption)
                                {
                                    // An option whose requirement scores below 1 for the player
                                    // and the current speaker is skipped.
                                    if (option.fReq != null) if (option.fReq.calculate(ZoneManager.I.getActor(this.playerTalker), ZoneManager.I.getActor(this.currentActorTalkingTo, true)) < 1f) continue;
                                    this.pointButtonCursorAt();
                                    // The option's special effects run before the node change,
                                    // then the player goes idle and the dialog moves to the
                                    // option's next node.
                                    foreach (string escString in option.specialEffect) DialogNode.executeSpecialDialogEffect(escString, this.currentActorTalkingTo, this.currentDialogNode);
                                    if (ZoneManager.I.getPlayer() != null) ZoneManager.I.getPlayer().animateIdle();
                                    this.changeToDialogNode(option.nextNodeID);
                                    escOptionFound = true;
                                    break;
                                }
                            }
                        }
                        // The confirm window is closed and the escape press is marked handled, so
                        // later input code in the same frame does not act on it again.
                        if (!escOptionFound) this.advanceDialog(false);
                        this.confirmWindow.visible = false;
                        this.escPressAlreadyHandled = true;
                    }
                    // On a pad with containers open, endTurn on the last statement puts the cursor
                    // on the first option, provided the node has options.
                    if (ControlsManager.I.commandReleased["endTurn"]) if (this.dialogWindowPC.visible) if (ControlsManager.I.lastInteractionWasPad) if (this.anyContainerUIsOpen()) if (!(this.currentDialogLine < Data.dialogNodes[this.currentDialogNode].statements.Count - 1)) if (Data.dialogNodes[this.currentDialogNode].dialogOptions.Count > 0)
                                    {
                                        this.buttonCursor_disableUntilNextUseRelease = true;
                                        this.buttonCursorMode = true;
                                        this.pointButtonCursorAt(this.dialogWindowPC, this.dialogOptionButtons[0]);
                                    }
                    // Any directional release enables the button cursor. If it is not already
                    // active, the first option button gets focus, unless trading, item-use cursor
                    // mode or a journal with a visible next button takes priority.
                    if (ControlsManager.I.commandReleased["left"] || ControlsManager.I.commandReleased["right"] || ControlsManager.I.commandReleased["up"] || ControlsManager.I.commandReleased["down"])
                    {
                        Globals.enableButtonCursor = true;
                        if (!this.buttonCursorMode) if (this.dialogWindowPC.visible) if (!Globals.tradeMode && !dialogUseItemModeButtonCursor) if (!(this.journalWindow.visible && this.journalWindow.uiPartsDict["nextBtn"].visible)) if (this.dialogOptionButtons[0].visible)
                                        {
                                            this.buttonCursor_disableUntilNextUseRelease = true;
                                            this.buttonCursorMode = true;
                                            this.pointButtonCursorAt(this.dialogWindowPC, this.dialogOptionButtons[0]);
                                        }
                    }
                }
            }
        }

        /// <summary>
        /// In overseer mode, all highlighting shows while highlightAll is held, and build mode can
        /// only be entered when debug mode is on.
        /// </summary>
        private void handleKeyboardInput_overseer(float elapsedTime)
        {
            if (ControlsManager.I.textInputMode) return;
            clearHighlightAll();
            if (ControlsManager.I.commandHeld["highlightAll"] > 0f)
            {
                Globals.highlightAllActors = true;
                Globals.highlightAllItems = true;
            }

            if (ControlsManager.I.commandReleased["buildMode"])
            {
                if (Globals.debugMode) this.changeMode(gameMode.build);
            }
        }

        /// <summary>
        /// Holding use past 0.5 during a cutscene sets timeSpeedMod to 3, but not while a dialog is
        /// open.
        /// </summary>
        private void handleKeyboardInput_cutsceneMode()
        {
            if (!(this.currentMode == gameMode.dialog))
            {
                if (ZoneManager.I.cutsceneMode)
                {
                    if (ControlsManager.I.commandHeld["use"] > 0.5f)
                    {
                        Game1.timeSpeedMod = 3;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the save-menu and quicksave shortcuts.
        /// </summary>
        private void handleSaveInput()
        {
            if (ControlsManager.I.commandHeld["Ctrl"] > 0f && ControlsManager.I.commandPressed["saveWindow"])
            {
                // && binds tighter than ||, so the menu opens either when the player can act and
                // is standing still, or when in overseer mode.
                if (this.playerCanAct && ZoneManager.I.getPlayer().movement == Vector2.Zero || this.currentMode == gameMode.overseer)
                {
                    // saveMenuShortcutUsed is set before the menu opens, so the save menu knows it
                    // came from the shortcut.
                    this.changeMode(gameMode.menu);
                    this.saveMenuShortcutUsed = true;
                    handleUIPartInput("openSaveMenu_lm", "");
                }
            }
            else if (ControlsManager.I.commandPressed["quicksave"])
            {
                if (this.canSave())
                {
                    DataManager.quicksave();
                    // The "Quicksaved!" popup appears at the player actor when there is one.
                    // Otherwise it appears at the screen-centre tile when the mouse is off screen
                    // or the pad was used last, and at the mouse tile in the remaining case.
                    if (Game1.currentGameState.playerActorID != "") UIManager.I.addDamageNumber(new DamageNumber("Quicksaved!", ZoneManager.I.getActor(Game1.currentGameState.playerActorID).position));
                    else if (!Game1.screenRectangle.Contains((int)ControlsManager.I.mousePos().X, (int)ControlsManager.I.mousePos().Y) || ControlsManager.I.lastInteractionWasPad) UIManager.I.addDamageNumber(new DamageNumber("Quicksaved!", Game1.camera.getTileVector2AtScreenPosition(Game1.screenCenter)));
                    else UIManager.I.addDamageNumber(new DamageNumber("Quicksaved!", this.tcMouse.ToVector2()));
                }
            }
        }

        /// <summary>
        /// Opens the right window for the class-window key. It returns true when a window was
        /// opened and focused, and false when nothing opened or the class window was closed.
        /// </summary>
        private bool handleClassWindowButtonPress()
        {
            string actorID = this.highlightActorID;
            Actor actor = ZoneManager.I.getActor(actorID);
            // With pad control, the actor under the item-mode button cursor replaces the
            // highlighted actor when the highlight is empty or names an actor.
            if (ControlsManager.I.padInsteadOfKeyboard) if (string.IsNullOrEmpty(actorID) || actor != null)
                {
                    actorID = ZoneManager.I.getActorIDAt(this.buttonCursorAt_itemMode, true);
                    actor = ZoneManager.I.getActor(actorID);
                }
            if (actor != null)
            {
                // Actors whose stats are hidden or who are incapacitated open nothing.
                if (!actor.canSeeStats()) return false;
                if (actor.incapacitated) return false;
            }
            if (!String.IsNullOrEmpty(actorID) && actor != null)
            {
                // The new actor's window opens only if it differs from the one shown or the class
                // window is hidden. Pressing again for the shown actor falls through to the branch
                // below, which closes the window.
                if (actorID != this.classWindow_actorID || !this.classWindow.visible)
                {
                    if (actor.isControllable())
                    {
                        // Controllable actors show their sheet, or their fleet window when they
                        // are boats.
                        if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat) this.refresh_fleetWindow(FleetManager.I.getFleet(actor)); //if it's a ship node, bring up the Fleet Window instead of the classWindow
                        else
                        {
                            reassign_classWindow(actorID, actor.actorClass, true);
                        }
                        openClassWindowFromButtonPress_misc();
                        return true;
                    }
                    else
                    {
                        // Non-controllable actors are highlighted instead, and their stats open in
                        // the target stats window with the button cursor on it.
                        highlightAnActor(actorID);
                        reassign_targetStatsWindow(actorID);
                        this.pointButtonCursorAt(targetStatsWindow);
                        this.closeAutoInventories(true);
                        return true;
                    }
                }
            }
            // With no suitable actor under focus, the player's own sheet opens if the player can
            // act or the zone is a boat zone.
            Actor player = ZoneManager.I.getPlayer(false);
            if (!this.classWindow.visible && (this.canActor(player.ID, true, false, false) || ZoneManager.I.z.boatZone))
            {
                // When the player's actor is a boat, the sheet shown is the one returned by
                // getPlayer(true).
                if (Data.actorTypes_array[player.actorTypeIDnum].iAmABoat) //if our living node in our party is a boat (meaning we are currently paired with a boat instead of an avatar), we assume the player is pointing to one of their party member avatars in / near that boat and we want to show one of *their* character sheets, and we want their stats in the window for that.
                    reassign_classWindow(ZoneManager.I.getPlayer(true).ID, ZoneManager.I.getPlayer(true).actorClass, false);
                else
                {
                    reassign_classWindow(player.ID, player.actorClass, true);
                }
                openClassWindowFromButtonPress_misc();
                return true;
            }
            else
            {
                // Reached when the window was already open or the player can't act. The class
                // window and any confirm window are closed.
                if (this.classWindow.visible) { this.classWindow.visible = false; this.confirmWindow.visible = false; }
                return false;
            }
        }
        /// <summary>
        /// Does pad-specific setup after the class window has opened.
        /// </summary>
        private void openClassWindowFromButtonPress_misc()
        {
            if (!this.classWindow.visible) return;
            if (ControlsManager.I.padInsteadOfKeyboard)
            {
                // Focuses the change-class button, closes automatic inventories and leaves examine
                // mode.
                this.pointButtonCursorAt(this.classWindow, "changeClass");
                this.closeAutoInventories(true);
                this.examineMode = false;
            }
        }

        /// <summary>
        /// Pans the camera target with the arrow keys, or also with the move keys in build mode,
        /// then clamps it to a square around an anchor. It returns whether the camera moved this
        /// frame.
        /// </summary>
        private bool keyboard_cameraControls(float elapsedTime, float camSpeed, float shiftCamSpeed)
        {
            bool moved = false;
            // The base speed is scaled by 2 divided by the zoom scale, so a speed of 10 at scale 2
            // stays 10 and at scale 4 becomes 5. The Shift speed is used without scaling.
            camSpeed = camSpeed * 2f / Game1.camera.scale;
            // A zero unshifted speed returns before any clamping.
            if (ControlsManager.I.commandHeld["Shift"] > 0f) camSpeed = shiftCamSpeed; else if (camSpeed == 0f) return false; //false
            // Outside combat and travel, the anchor is the camera's own position with a reach of
            // 99999, so panning is effectively unbounded.
            Vector2 cameraMaxPos = Game1.camera.position;
            float cameraReach = 99999f;
            if (this.currentMode == gameMode.combat)
            {
                if (this.facingArrowWindow.visible) this.showFacingArrows(true);
                cameraReach = 10f;
                // In combat the camera stays within 10 units of the current actor's position plus
                // one, but only while that actor is controllable and not busy. Otherwise the
                // method returns without moving or clamping.
                if (ZoneManager.I.currentTurn != "" && ZoneManager.I.z.actors.ContainsKey(ZoneManager.I.currentTurn) && (ZoneManager.I.z.actors[ZoneManager.I.currentTurn].controllable && ZoneManager.I.z.actors[ZoneManager.I.currentTurn].state.busyTimer <= 0f)) cameraMaxPos = ZoneManager.I.z.actors[ZoneManager.I.currentTurn].position + Vector2.One;
                else return false;
            }
            if (this.currentMode == gameMode.travel)
            {
                // In travel the reach is 5 around the player, and nothing moves while the player
                // can't act.
                cameraReach = 5f;
                if (this.playerCanAct && ZoneManager.I.getPlayer() != null)
                {
                    cameraMaxPos = ZoneManager.I.getPlayer().position + Vector2.One;
                }
                else return false;
            }
            // The party scan for the c_realmsense ability runs once per panning run. The cached
            // flag is reset on any frame without movement, so the next pan rescans the party.
            if (!this.checkedFor_additionalCameraRangePassive) //refresh whether we have this passive or not
            {
                this.using_additionalCameraRangePassive = false;
                foreach (Actor actor in Game1.currentGameState.partyActors) if (actor.supportAbilities.Contains("c_realmsense")) this.using_additionalCameraRangePassive = true;
                this.checkedFor_additionalCameraRangePassive = true;
            }
            // That ability widens the reach by 40, so in combat the limit becomes 50.
            if (this.using_additionalCameraRangePassive) cameraReach += 40f;
            int right = 0;
            int down = 0;

            // Horizontal and vertical keys are checked separately, so diagonal panning works.
            // Right wins over left and down wins over up.
            if (ControlsManager.I.commandHeld["rightArrow"] > 0f || this.currentMode == gameMode.build && ControlsManager.I.commandHeld["right"] > 0f)
            {
                right = 1;
                Game1.camera.targetPosition += new Vector2(camSpeed, 0f) * elapsedTime;
                moved = true; //true
            }
            else if (ControlsManager.I.commandHeld["leftArrow"] > 0f || this.currentMode == gameMode.build && ControlsManager.I.commandHeld["left"] > 0f)
            {
                right = -1;
                Game1.camera.targetPosition += new Vector2(-camSpeed, 0f) * elapsedTime;
                moved = true; //true
            }
            if (ControlsManager.I.commandHeld["downArrow"] > 0f || this.currentMode == gameMode.build && ControlsManager.I.commandHeld["down"] > 0f)
            {
                down = 1;
                Game1.camera.targetPosition += new Vector2(0f, camSpeed) * elapsedTime;
                moved = true; //true
            }
            else if (ControlsManager.I.commandHeld["upArrow"] > 0f || this.currentMode == gameMode.build && ControlsManager.I.commandHeld["up"] > 0f)
            {
                down = -1;
                Game1.camera.targetPosition += new Vector2(0f, -camSpeed) * elapsedTime;
                moved = true; //true
            }

            if (moved)
            {
                if (this.currentMode == gameMode.travel || this.currentMode == gameMode.action)
                {
                    this.lastPlayerMovementInput = Vector2.Zero;
                    if (this.playerCanAct || this.currentMode == gameMode.action)
                    {
                        // Panning in travel or action mode turns every party actor toward the pan
                        // direction, built from the same -1, 0 or 1 values.
                        foreach (Actor actor in Game1.currentGameState.partyActors) actor.facingRot = actor.getDirectionToFace(new Vector2((float)right, (float)down));
                    }
                    // A prepared action is prepared again so its tile highlights follow the new
                    // facing.
                    if (this.currentMode != gameMode.action) if (this.selectingActionTile) prepareToCastAction(Game1.currentGameState.playerActorID, this.actionToCast, this.itemToUse, this.itemSlotToUse);
                }
                // Manual panning stops the camera from tracking an actor.
                Game1.camera.pointCameraAtActorToTrack = false; //point the camera somewhere.
            }
            else this.checkedFor_additionalCameraRangePassive = false;
            // Each axis is clamped to the anchor plus or minus the reach. With reach 10 and an
            // anchor at x 20, x stays between 10 and 30.
            Game1.camera.targetPosition.X = Math.Min(Game1.camera.targetPosition.X, cameraMaxPos.X + cameraReach);
            Game1.camera.targetPosition.X = Math.Max(Game1.camera.targetPosition.X, cameraMaxPos.X - cameraReach);
            Game1.camera.targetPosition.Y = Math.Min(Game1.camera.targetPosition.Y, cameraMaxPos.Y + cameraReach);
            Game1.camera.targetPosition.Y = Math.Max(Game1.camera.targetPosition.Y, cameraMaxPos.Y - cameraReach);
            return moved;
        }

        #endregion
    }
}
