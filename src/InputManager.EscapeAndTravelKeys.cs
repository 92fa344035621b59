/*
 * Handles the escape/cancel command and the per-call travel-mode keyboard and gamepad input for
 * the input manager. handleEscPress walks a fixed priority list of open windows and modes, undoes
 * the first one that applies, records that in escPressAlreadyHandled and returns, so closing a
 * window does not also open the escape menu. handleKeyboardInput_travel reads held and pressed
 * commands from ControlsManager.I and fills playerActorMoveInputsBuffer with directions not yet
 * applied to the actor's movement, which decides facing, sprinting and movement. Its use and get
 * commands go through tryGetting, tryUsingAtTileCoord and tryTalking, and canUndoMovement gates
 * the combat undo inside the escape chain.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using static Tactics.InputManager;
using static Tactics.UI.UIManager;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class InputManager
    {
        private void handleEscPress()
        {
            // Both the escape and the cancel command run this chain on release; they only differ
            // at the very end, where just escape can open the escape menu.
            if (ControlsManager.I.commandReleased["esc"]||ControlsManager.I.commandReleased["cancel"])
            {
                // Small tab windows are hidden on every release of either command, even when a
                // later branch closes nothing else.
                hideSmallTabWindows();

                // Branches below are checked top to bottom and nearly all set
                // escPressAlreadyHandled and return, so their order is the priority of what a
                // single release closes.
                if (!escPressAlreadyHandled)
                {
                    //close confirm window
                    if (confirmWindow.visible)
                    {
                        if (canCloseConfirmWindow)
                        {
                            // The stored confirmation action, name, ID and value are sent through
                            // handleUIPartInput before the window is hidden. When
                            // canCloseConfirmWindow is false, the confirm window stays open and
                            // the chain falls through to the checks below.
                            I.handleUIPartInput(actionToUseOnConfirmationWindowClosed, nameToUseOnConfirmation, IDToUseOnConfirmation, valueToUseOnConfirmation, -1f);
                            confirmWindow.visible = false;
                            escPressAlreadyHandled = true;
                            return;
                        }
                    }

                    //cancel typing text
                    if (ControlsManager.I.textInputMode)
                    {
                        ControlsManager.I.textInputMode = false;
                        escPressAlreadyHandled = true;
                        return;
                    }

                    //if examine is on: turn it off 
                    if (examineMode)
                    {
                        // Clearing returnToExamineModeAfterClosingJournal too keeps a later
                        // journal close from switching examine mode back on.
                        examineMode = false; returnToExamineModeAfterClosingJournal = false;
                        if (buttonCursor_itemMode) buttonCursor_itemMode = false;
                        highlightAnActor(""); highlightAnItem(null, null);
                        escPressAlreadyHandled = true;
                        return;
                    }

                    //close mods window
                    if (modsWindow.visible)
                    {
                        // The mods window is closed through its UI command instead of only hiding
                        // it, so the menu's own close handling runs.
                        handleUIPartInput_command("closeModMenu_lm", "", -1f, "", -1f);
                        escPressAlreadyHandled = true;
                        return;
                    }

                    //close palette windows
                    if (paletteEditor.visible || eReactionEditor.visible)
                    {
                        eReactionEditor.visible = false;
                        paletteEditor.visible = false;

                        escPressAlreadyHandled = true;
                        return;
                    }

                    //close building windows
                    if (terrainTypeEditor.visible || actorEditor.visible || zoneEditor.visible)
                    {
                        actorEditor.visible = false;
                        terrainTypeEditor.visible = false;
                        zoneEditor.visible = false;

                        escPressAlreadyHandled = true;
                        return;
                    }

                    //close class window
                    if (classWindow.visible) if (selectingNewClass || selectingNewSecondary || selectingNewClass3 ||selectingNewClass4)
                    {
                        // This branch applies only while the class window is choosing a new class
                        // in any of its four slots; otherwise a plain class window is hidden
                        // further down, and only outside the start mode.
                        handleUIPartInput_command("changeClassWindow_lm", "",-1f, "", -1f);
                        escPressAlreadyHandled = true;
                        return;
                    }

                    //close save menu
                    if (saveMenuWindow.visible)
                    {
                        handleUIPartInput("closeSaveMenu_lm", "",-1f, "", -1f);
                        escPressAlreadyHandled = true;
                        return;
                    }

                    //close options menu
                    if (optionsWindow.visible)
                    {
                        handleUIPartInput("closeOptions_lm", "", -1f, "", -1f);
                        escPressAlreadyHandled = true;
                        return;
                    }

                    // The windows and container UIs in this block are only closed by escape when
                    // the game is past the start mode.
                    if (currentMode != gameMode.start)
                    {

                        //close character edit window
                        if (charEditWindow.visible)
                        {
                            charEditWindow.visible = false;
                            escPressAlreadyHandled = true;
                            return;
                        }

                        //close build trigger window
                        if (buildTriggerWindow.visible)
                        {
                            buildTriggerWindow.visible = false;
                            escPressAlreadyHandled = true;
                            return;
                        }

                        //close journal window
                        if (journalWindow.visible)
                        {
                            // The journal is closed through its UI command, and
                            // escPressAlreadyHandled is set before the examine toggle so the
                            // toggle's effects do not leave the press unhandled.
                            handleUIPartInput("closeWindow_journal_lm", "", -1f, "", -1f);
                            escPressAlreadyHandled = true;

                            // When the journal was reached from examine mode, closing it switches
                            // examine mode back on through the same toggle command.
                            if (returnToExamineModeAfterClosingJournal)
                                handleUIPartInput("examineMode_toggle", "", -1f, "", -1f);

                            return;
                        }

                        //close class window
                        if (classWindow.visible)
                        {
                            classWindow.visible = false;
                            escPressAlreadyHandled = true;
                            return;
                        }
                        
                        //close container ui's
                        if (!inventory_autoMode)
                        {
                            // In item cursor mode only the container UI under the button cursor is
                            // closed, leaving other open containers in place.
                            if (buttonCursor_itemMode)
                                if (getButtonCursorContainerUI() != null)
                                {
                                    // The container UI lookup runs twice; the second call supplies
                                    // the container to close.
                                    closeContainerUI(getButtonCursorContainerUI().container);
                                    escPressAlreadyHandled = true;
                                    return;
                                }

                            // Outside trade mode, clearAllContainerUIs(true) closes every
                            // container UI, and its result decides whether this counts as handled;
                            // a false result lets the chain continue.
                            if (!Globals.tradeMode && clearAllContainerUIs(true))
                            {
                                escPressAlreadyHandled = true;
                                hideSmallTabWindows();
                                // After containers close, pointButtonCursorAt is called again when
                                // the button cursor is active, so it has a target that still
                                // exists.
                                if (buttonCursorMode)
                                    pointButtonCursorAt();
                                return;
                            }
                        }
                    }

                    //close fleet window
                    if (fleetWindow.visible)
                    {
                        close_fleetWindow();
                        escPressAlreadyHandled = true;
                        return;
                    }

                    //close character stats window
                    if (charManageWindow.visible)
                    {
                        // The stats window is only closed when no actor containers are open; with
                        // containers open the press falls through to later checks.
                        if (!(numberOfActorContainersOpen() > 0))
                        {
                            hide_targetStatsWindow(true);
                            escPressAlreadyHandled = true;
                            return;
                        }           
                    }

                    //go back in character creation
                    if (currentMode == gameMode.chargen)
                    {
                        // In character creation, escape steps back through chargenBack_lm instead
                        // of opening any menu.
                        handleUIPartInput("chargenBack_lm", "", -1f, "", -1f);
                        escPressAlreadyHandled = true;
                        return;
                    }

                    //handle build mode stuff
                    if (currentMode == gameMode.build)
                    {
                        //close specific build modes
                        if (lastClickMode == "stamp")
                        {
                            // Leaving stamp mode also removes the "grabZone" special zone, if one
                            // exists, and clears the stored set piece ID, so no stamp preview
                            // remains.
                            lastClickMode = "";
                            ZoneManager.SpecialZone grabZone = ZoneManager.I.getSpecialZone("grabZone");
                            if (grabZone != null) ZoneManager.I.specialZones.Remove(grabZone);
                            build_specialZone_setPieceID = "";
                            escPressAlreadyHandled = true;
                            return;
                        }
                        else if (lastClickMode == "eyedropper" || lastClickMode == "fill" || lastClickMode == "grab")
                        {
                            lastClickMode = "";
                            // Eyedropper, fill and grab modes leave red tile highlights on the
                            // camera; both highlight lists are cleared when the mode ends.
                            Game1.camera.tileHighlightsRed.Clear();
                            Game1.camera.tileHighlightsRedArrowBG.Clear();
                            escPressAlreadyHandled = true;
                            return;
                        }
                        
                        //close minimap
                        if (minimapWindow.visible)
                        {
                            I.closeMinimap();
                            escPressAlreadyHandled = true;
                            return;
                        }
                        
                        //close buildItem_quantitySelectWindow
                        if (buildItem_quantitySelectWindow.visible)
                        {
                            // Passing an empty string to reassign_buildItem_quantitySelectWindow
                            // is the path this chain uses to close that window.
                            reassign_buildItem_quantitySelectWindow("");
                            escPressAlreadyHandled = true;
                            return;
                        }

                        //leave build mode
                        if (heldActor == null)
                            changeMode(gameMode.travel);
                        // Build mode is only left when no actor is held; with an actor held the
                        // press is still marked handled, so build mode stays on and the escape
                        // menu does not open.
                        escPressAlreadyHandled = true;
                        return;
                    }

                    //clear console input
                    if (currentMode == gameMode.console && currentMode != gameMode.start)
                    {
                        // In console mode escape empties the typed console text and does nothing
                        // else.
                        consoleString = "";
                        escPressAlreadyHandled = true;
                        return;
                    }

                    if (currentMode == gameMode.combat)
                    {
                        // In combat the order is: cancel a prepared action that is picking tiles,
                        // then hide manually shown facing arrows, then undo the last move. If none
                        // applies, the chain goes on.
                        if (selectingActionTile)
                        {
                            // The three flags passed to clearPreparedAction are the same ones the
                            // travel handler uses when the player loses the ability to act.
                            clearPreparedAction(true, true, false);
                            escPressAlreadyHandled = true;
                            return;
                        }
                        else if (manualToggle_showFacingArrows && facingArrowWindow.visible)
                        {
                            facingArrowWindow.visible = false;
                            manualToggle_showFacingArrows = false;
                            escPressAlreadyHandled = true;
                            return;
                        }
                        else if (canUndoMovement())
                        {
                            // Undo is applied to the actor whose turn it is, which canUndoMovement
                            // has already checked is controllable and has just moved.
                            undoMovement(ZoneManager.I.currentTurn);
                            escPressAlreadyHandled = true;
                            return;
                        }
                    }

                    // Every dialog path ends at the return below, so escape in dialog never
                    // reaches the held-item checks or the escape menu.
                    if (currentMode == gameMode.dialog)
                    {
                        if (Globals.tradeMode)
                        {
                            // While trading, held items are returned first; this path returns
                            // without setting escPressAlreadyHandled.
                            if (heldItems.numOfItem() > 0)
                            {
                                // Returning the held items is the only effect here; the container
                                // UIs are rebuilt on a later release once nothing is held.
                                returnHeldItem(null);
                                return;
                            }
                            else
                            {
                                //close ui
                                clearAllContainerUIs(false);
                                //open the trader's inventory
                                openContainerUI(ZoneManager.I.getActor(currentActorTalkingTo).inventory, currentActorTalkingTo, null, null, true, true, false, true, true, true, false, true, false);
                                // With nothing held, every container UI is closed and then
                                // reopened: the trader's inventory first, keyed by the trader's
                                // ID, then the stash with an empty key.
                                escPressAlreadyHandled = true;
                                //open stash
                                openContainerUI(Game1.currentGameState.stashInventory, "", null, null, false, true, false, true, true, false,false, true, false);
                                return;
                            }
                        }

                        //exit dialog
                        else if (currentDialogLine >= Data.dialogNodes[currentDialogNode].statements.Count - 1)
                        {
                            // Options are scanned from the last one down. The loop condition stays
                            // true while counting down, so the i < 0 check is what ends the loop
                            // when no option qualifies.
                            for (int i = Data.dialogNodes[currentDialogNode].dialogOptions.Count - 1; i < Data.dialogNodes[currentDialogNode].dialogOptions.Count; i--)
                            {
                                if (i < 0) break;

                                Dialog.DialogOption escOption = Data.dialogNodes[currentDialogNode].dialogOptions[i];
                                // Options with an empty nextNodeID, or options flagged escOption,
                                // are the only candidates for escape.
                                if (escOption.nextNodeID != "" && !escOption.escOption) continue;

                                // The option is taken when it has no requirement or its
                                // requirement works out to at least 1 for the player talker and
                                // the actor being talked to. The first such option from the end
                                // wins.
                                if (escOption.fReq == null || escOption.fReq.calculate(ZoneManager.I.getActor(playerTalker), ZoneManager.I.getActor(currentActorTalkingTo, true), 0, false) >= 1)
                                {
                                    // Before moving on, the chosen option's special effects run in
                                    // list order with the talking actor and current node, and the
                                    // player is set back to its idle animation.
                                    pointButtonCursorAt();
                                    foreach (string effect in escOption.specialEffect)
                                        Dialog.DialogNode.executeSpecialDialogEffect(effect, currentActorTalkingTo, currentDialogNode);
                                    if (ZoneManager.I.getPlayer() != null)
                                        ZoneManager.I.getPlayer().animateIdle();
                                    // The dialog moves to the chosen option's nextNodeID, which
                                    // may be empty for options that lead nowhere.
                                    changeToDialogNode(escOption.nextNodeID);
                                    escPressAlreadyHandled = true;
                                    break;
                                }
                            }
                        }

                        return;
                    }

                    // While an item or an actor is held, escape is swallowed so it cannot open the
                    // escape menu or turn off the cursor.
                    if (heldItems.numOfItem() > 0 || heldActor != null)
                    {
                        escPressAlreadyHandled = true;
                        return;
                    }
                    
                    //turn off buttonCursor_itemMode (if it's on)
                    if (buttonCursor_itemMode)
                    {
                        // Leaving item cursor mode clears the highlighted item, any highlight-all
                        // state and the highlighted actor together.
                        buttonCursor_itemMode = false;
                        highlightAnItem(null, null);
                        clearHighlightAll();
                        highlightAnActor("");
                        escPressAlreadyHandled = true;
                        return;
                    }

                    //turn off buttonCursor
                    if (buttonCursorMode)
                        if (currentMode == gameMode.travel || currentMode == gameMode.combat || currentMode == gameMode.overseer)
                        {
                            // The button cursor is only turned off by escape in travel, combat and
                            // overseer modes.
                            buttonCursorMode = false;
                            escPressAlreadyHandled = true;
                            highlightAnItem(null, null);
                            return;
                        }

                    //close auto-inventory if nothing above
                    if (pinAutoInventoryOpen)
                    {
                        // Pinned auto-inventories are closed only after every other window and
                        // mode above has been ruled out.
                        closeAutoInventories(true);
                        escPressAlreadyHandled = true;
                        return;
                    }
                    
                    if (minimapWindow.visible)
                    {
                        // This catches the minimap outside build mode; in build mode it was
                        // already handled earlier.
                        I.closeMinimap();
                        escPressAlreadyHandled = true;
                        return;
                    }

                    //open esc menu
                    if (ControlsManager.I.commandReleased["esc"])
                    {
                        // Escape toggles the menu: outside the menu it opens the escape menu,
                        // inside it returns to previousMode. Start mode and character creation
                        // never open it.
                        if (currentMode != gameMode.start && currentMode!=gameMode.chargen)
                        {
                            if (currentMode != gameMode.menu)
                                handleUIPartInput("openEscMenu_lm", "", -1f, "", -1f);
                            else changeMode(previousMode);
                            escPressAlreadyHandled = true;
                        }
                    }
                    else if (ControlsManager.I.commandReleased["cancel"])
                    {
                        // Cancel can only leave the menu, never open it, and this path does not
                        // set escPressAlreadyHandled.
                        if (currentMode == gameMode.menu)
                            changeMode(previousMode);
                    }
                }

                // When the release changed nothing, the last recorded movement input is cleared.
                if (!escPressAlreadyHandled)
                    lastPlayerMovementInput = Vector2.Zero;

            }

        }

        /// <summary>
        /// Reads one frame of travel input for playerActor, with elapsedTime passed to camera and
        /// movement code. Nothing here runs while text input mode is on.
        /// </summary>
        private void handleKeyboardInput_travel(float elapsedTime, Actor playerActor)
        {
            if (!ControlsManager.I.textInputMode)
            {
                // Highlight-all is cleared on each call and only set again while its command is
                // held, so releasing the command removes the highlights on the next call.
                clearHighlightAll();
                if (ControlsManager.I.commandHeld["highlightAll"] > 0)
                {
                    Globals.highlightAllActors = true; Globals.highlightAllItems = true;
                }

                bool usingRunSpeed = false;

                {
                    // playerCanAct starts true on each call and is only switched off further down
                    // when the turn state or the actor's movement forbids acting.
                    playerCanAct = true;

                    // A class window press stops all further input this call when
                    // handleClassWindowButtonPress returns true.
                    if (ControlsManager.I.commandReleased["classWindow"] && !hideCharstats)
                        if (handleClassWindowButtonPress()) return;

                    if (ControlsManager.I.commandReleased["fleetWindow"])
                    {
                        if (!fleetWindow.visible)
                            refresh_fleetWindow(FleetManager.I.getPlayerFleet());
                        else close_fleetWindow();
                    }

                    // Camera handling needs the actor to be idle, no cutscene, no interaction
                    // delay and no interaction pause.
                    if (playerActor.state.busyTimer <= 0)
                    {
                        if (!ZoneManager.I.cutsceneMode && delay_preventInteraction <= 0 && !interaction_paused)
                        {
                            //camera controls
                            if (!keyboard_cameraControls(elapsedTime, Globals.cameraSpeed_combat, Globals.cameraSpeed_combat))
                                if (!using_additionalCameraRangePassive || !playerCanAct || ZoneManager.I.NPCTurn_nonCombat || playerActor.movement != Vector2.Zero || playerActor.movementInputs!=Vector2.Zero)
                                    Game1.camera.pointCameraAt(playerActor.ID, true);
                        }
                    }

                    //show inventory
                    if (ControlsManager.I.commandReleased["inventory"] && !hideCharstats)
                    {
                        // The last movement input is cleared before the party inventories open.
                        lastPlayerMovementInput = Vector2.Zero;
                        togglePartyInventories(true);
                    }

                    //save game
                    handleSaveInput();

                    if (ControlsManager.I.commandPressed["wait"])
                    {
                        // A fresh wait press sends wait_lm at once. After the command has been
                        // held past 0.5, a 0.1 timer named wait_lm is started only when none
                        // exists, so timers do not stack.
                        handleUIPartInput("wait_lm");
                    }
                    else if (ControlsManager.I.commandHeld["wait"] > .5f)
                    {
                        if (!UIManager.I.doesTimerExist("wait_lm"))
                            UIManager.I.timer(.1f, "wait_lm");
                    }
                    else
                    {
                        // Everything from here to the end runs only while wait is neither pressed
                        // nor held past 0.5. In either button cursor mode only the action and
                        // party shortcuts run, and movement is skipped.
                        if (buttonCursorMode || buttonCursor_itemMode)
                        {
                            keyboard_actionShortcuts(playerActor);
                            keyboard_partyMemberShortcuts(playerActor);
                            return;
                        }

                        if (Globals.enableButtonCursor)
                        {
                            // With the tile selector shown and the actor standing still,
                            // directions move the selector around the actor's tile instead of
                            // moving the actor.
                            if (Game1.camera.tileSelectorVisible && playerActor.movement == Vector2.Zero)
                            {
                                keyboard_tileSelection(playerActor.positionTC);
                                handleTileSelection_executeButton("");
                                keyboard_actionShortcuts(playerActor);
                                keyboard_partyMemberShortcuts(playerActor);
                                return;
                            }
                        }

                        if (ControlsManager.I.commandReleased["buildMode"] && Globals.debugMode)
                        {
                            changeMode(gameMode.build);
                        }

                        // In debug mode, holding mm or pad_LB, or being in build mode, sets the
                        // actor's temporary speed to the run speed and treats any tap as movement
                        // below.
                        if (Globals.debugMode)
                            if (ControlsManager.I.commandHeld["mm"] > 0 || ControlsManager.I.commandHeld["pad_LB"]>0 || currentMode==gameMode.build)
                        {
                            usingRunSpeed = true;
                            playerActor.tempMovementSpeed = playerActor_runSpeed;
                        }

                        // While an actor is held, the player actor neither turns nor moves.
                        if (heldActor != null) return;

                        float initialPlayerRot = playerActor.facingRot;
                        float newPlayerRot = initialPlayerRot;

                        // While loading, the movement buffer is dropped so no direction carries
                        // over.
                        if (loading) playerActorMoveInputsBuffer = Vector2.Zero;

                        //keep holding direction to keep sprinting
                        if (playerActor.state.busyTimer <= 0 && playerActorMoveInputsBuffer != Vector2.Zero)
                            if (Math.Sign(playerActor.movementInputs.X) != Math.Sign(playerActorMoveInputsBuffer.X) || Math.Sign(playerActor.movementInputs.Y) != Math.Sign(playerActorMoveInputsBuffer.Y))
                            playerActor.movementInputs = playerActorMoveInputsBuffer;

                        // Once the actor has stopped, nothing stays buffered.
                        if (playerActor.movement == Vector2.Zero)
                        {
                            playerActorMoveInputsBuffer = Vector2.Zero;
                        }

                        // An axis is cleared from the buffer once the actor's movement has the
                        // same sign on it, so the buffer only keeps directions not yet applied.
                        // Example: buffer X of 1 and movement X of 0.3 give equal signs, so buffer
                        // X becomes 0.
                        if (Math.Sign(playerActor.movement.X) == Math.Sign(playerActorMoveInputsBuffer.X)) playerActorMoveInputsBuffer.X = 0;
                        if (Math.Sign(playerActor.movement.Y) == Math.Sign(playerActorMoveInputsBuffer.Y)) playerActorMoveInputsBuffer.Y = 0;

                        // Each direction takes the larger held value of its keyboard command and
                        // its d-pad command.
                        float right = Math.Max(ControlsManager.I.commandHeld["right"], ControlsManager.I.commandHeld["pad_Dright"]);
                        float left = Math.Max(ControlsManager.I.commandHeld["left"], ControlsManager.I.commandHeld["pad_Dleft"]);
                        float up = Math.Max(ControlsManager.I.commandHeld["up"], ControlsManager.I.commandHeld["pad_Dup"]);
                        float down = Math.Max(ControlsManager.I.commandHeld["down"], ControlsManager.I.commandHeld["pad_Ddown"]);


                        // Pressing the direction the actor already faces raises its value to 1.01,
                        // so it passes the greater-than-.01 checks below and moves at once.
                        // Example: facing 180 and pressing right leaves right small, so the actor
                        // only turns to 0; pressing right again while facing 0 sets right to 1.01
                        // and buffers X = 1.
                        if (ControlsManager.I.commandPressed["right"] && playerActor.facingRot==0) right = 1.01f;
                        if (ControlsManager.I.commandPressed["left"] && playerActor.facingRot==180) left = 1.01f;
                        if (ControlsManager.I.commandPressed["up"] && playerActor.facingRot==-90) up = 1.01f;
                        if (ControlsManager.I.commandPressed["down"] && playerActor.facingRot==90) down = 1.01f;


                        // In platformer mode, up on the ground jumps with velocity (0, -10) plus
                        // 2.5 sideways toward a held right or left. In the air, right or left set
                        // the horizontal velocity directly, and with neither held it drops to 0.
                        if (Globals.platformerMode)
                        {
                            if (playerActor.isOnGround())
                            {
                                if (up > 0)
                                {
                                    playerActor.pform_veloc = new Vector2(0, -10);
                                    if (right > 0)
                                        playerActor.pform_veloc.X = 2.5f;
                                    else if (left > 0)
                                        playerActor.pform_veloc.X = -2.5f;
                                    else playerActor.pform_veloc.X = 0;
                                }
                            }
                            else
                            {
                                if (right > 0)
                                    playerActor.pform_veloc.X = 2.5f;
                                else if (left > 0)
                                    playerActor.pform_veloc.X = -2.5f;
                                else playerActor.pform_veloc.X = 0;
                            }
                        }

                        // Right wins over left, and down wins over up. A direction only turns the
                        // actor when it is standing still, not running, and the value is at most
                        // .01; otherwise the direction is buffered as movement.
                        if (right > 0)
                        {
                            if (playerActor.movement != Vector2.Zero || usingRunSpeed || right>.01f)
                            {
                                playerActorMoveInputsBuffer.X = 1;
                            }
                            else newPlayerRot = 0;
                        }

                        else if (left > 0)
                        {
                            if (playerActor.movement != Vector2.Zero || usingRunSpeed || left > .01f)
                            {
                                playerActorMoveInputsBuffer.X = -1;
                            }
                            else newPlayerRot = 180;
                        }

                        if (down > 0)
                        {
                            if (playerActor.movement != Vector2.Zero || usingRunSpeed || down > .01f)
                            {
                                playerActorMoveInputsBuffer.Y = 1;
                            }
                            else newPlayerRot = 90;
                        }
                        else if (up > 0)
                        {
                            if (playerActor.movement != Vector2.Zero || usingRunSpeed || up > .01f)
                            {
                                playerActorMoveInputsBuffer.Y = -1;
                            }
                            else newPlayerRot = -90;
                        }


                    // In platformer mode, holding up in the air only keeps an upward buffer on a
                    // tile holding an item with the climbAnim property.
                    if (Globals.platformerMode)
                        if (up>0)
                            if (!playerActor.isOnGround())
                            {
                                if(!ZoneManager.I.getTile(playerActor.positionTC).hasAnyItemsWithProperty(ItemType.specialProperty.climbAnim, null, true))
                                    playerActorMoveInputsBuffer.Y = 0;
                            }

                        // lastPlayerMovementInput keeps the most recent nonzero buffer and is
                        // cleared while use is held.
                        if (playerActorMoveInputsBuffer != Vector2.Zero)
                            lastPlayerMovementInput = playerActorMoveInputsBuffer;

                        if (ControlsManager.I.commandHeld["use"] > 0)
                            lastPlayerMovementInput = Vector2.Zero;

                        // Outside realtime mode, acting requires a PC non-combat turn or no NPC
                        // non-combat turn, with the actor not busy and not moving. Otherwise
                        // playerCanAct becomes false and any prepared action is cleared.
                        bool runBySteam = Game1.currentGameState.isItRealtimeMode();
                        if (!runBySteam)
                            if (!((ZoneManager.I.PCTurn_nonCombat || !ZoneManager.I.NPCTurn_nonCombat) && !(playerActor.state.busyTimer > 0)) || playerActor.movement != Vector2.Zero)
                        {
                            playerCanAct = false;
                            clearPreparedAction(true, true, false);
                        }

                        //actions
                        keyboard_actionShortcuts(playerActor);

                        if (playerCanAct)
                        {
                            if (playerActor.mountedOn == "")
                            {
                                // An unmounted actor first takes a turn-only facing, then a
                                // straight one-axis buffer overrides it. A diagonal buffer leaves
                                // the facing as it was.
                                if (!(newPlayerRot == playerActor.facingRot)) playerActor.facingRot = newPlayerRot;

                                //face the direction of a straight movement input
                                if (playerActorMoveInputsBuffer.X != 0 && playerActorMoveInputsBuffer.Y == 0
                                    || playerActorMoveInputsBuffer.X == 0 && playerActorMoveInputsBuffer.Y != 0)
                                {
                                    playerActor.facingRot = playerActor.getDirectionToFace(playerActorMoveInputsBuffer);
                                }
                            }

                            if (playerActor.movement == Vector2.Zero)
                            {
                                // The right stick turns a standing actor. Its Y is negated before
                                // getDirectionToFace is called.
                                Vector2 rightStickDirection = new Vector2(ControlsManager.I.rightThumbstickX, -ControlsManager.I.rightThumbstickY);
                                if (rightStickDirection != Vector2.Zero)
                                {
                                    playerActor.facingRot = playerActor.getDirectionToFace(rightStickDirection);
                                }
                            }

                            if(Game1.camera.tileSelectorVisible)
                                if(ControlsManager.I.commandPressed["use"])
                                if (selectingActionTile)
                                {
                                    // Pressing use on the tile selector toggles that tile in
                                    // selectedTargets. The extra false argument is passed only
                                    // when the tile is already selected.
                                    if (selectedTargets.Contains(Game1.camera.tileSelectorPosition))
                                    {
                                        modifySelectedTargets(Game1.camera.tileSelectorPosition, playerActor.ID, actionToCast, false);
                                    }
                                    else modifySelectedTargets(Game1.camera.tileSelectorPosition, playerActor.ID, actionToCast);

                                    // On a gamepad with use still held, the button cursor stays
                                    // off until use is released, so the same press cannot select
                                    // again.
                                    if (ControlsManager.I.padInsteadOfKeyboard)
                                        if (ControlsManager.I.commandHeld["use"] > 0)
                                            buttonCursor_disableUntilNextUseRelease = true;


                                    // The action runs once selectedTargets reaches
                                    // targetsToSelect; below that, the player is asked about
                                    // picking more tiles.
                                    if (selectedTargets.Count >= targetsToSelect)
                                        executeSelectedAction(playerActor.ID, selectedTargets);
                                    else
                                        askAboutSelectingMoreTargets();

                                    return;
                                }

                            // A rider's inputs are handed to its mount only when the mount exists,
                            // is not hostile and can move that way. The rider then takes the
                            // mount's facing and its own inputs and movement are zeroed.
                            if (playerActor.mountedOn != "")
                               if(playerActor.movementInputs != Vector2.Zero)
                                    if (ZoneManager.I.getActor(playerActor.mountedOn) != null && !ZoneManager.I.getActor(playerActor.mountedOn).isHostile() && ZoneManager.I.getActor(playerActor.mountedOn).canMove(playerActor.movementInputs))
                                    {
                                        playerActor.facingRot = ZoneManager.I.getActor(playerActor.mountedOn).facingRot;
                                        ZoneManager.I.getActor(playerActor.mountedOn).movementInputs = playerActor.movementInputs;
                                        playerActor.movementInputs = Vector2.Zero;
                                        playerActor.movement = Vector2.Zero;
                                    }

                            // When the facing changed while the actor has no movement inputs and
                            // an action tile is being picked, the action is prepared again with
                            // the same action, item and slot.
                            if (initialPlayerRot != playerActor.facingRot && playerActor.movementInputs == Vector2.Zero)
                            {
                                if(selectingActionTile)
                                    prepareToCastAction(playerActor.ID, actionToCast,itemToUse,itemSlotToUse);
                            }

                            handlePlayerMovements(playerActor, elapsedTime);

                        }

                        if (playerCanAct && (ControlsManager.I.commandPressed["use"] || ControlsManager.I.commandPressed["pad_LT"]))
                        {
                            lastPlayerMovementInput = Vector2.Zero;
                            // The used tile is found by adding the facing vector to the actor's
                            // centre, position plus (0.5, 0.5). The 45-degree flag comes from the
                            // actor's type.
                            TileCoord useCoord = new TileCoord( playerActor.position + new Vector2(.5f, .5f) + playerActor.getFacingDirection_Vector2(0, 1, Data.actorTypes_array[playerActor.actorTypeIDnum].include45DegStance));

                            // The use chain only runs when keyboard controls are not prioritized
                            // and no gamepad is in use. It tries picking up, then using, then
                            // talking within a range of 2.
                            if (!Globals.prioritizeKeyboardControls)
                                if (!ControlsManager.I.padInsteadOfKeyboard)
                                {
                                    Camera.addFXtoQueue("tileSelector_select", useCoord,"White");
                                    if (!tryGetting(useCoord, playerActor))
                                        if (!tryUsingAtTileCoord(useCoord, playerActor, true))
                                            tryTalking(useCoord, 2, playerActor);
                                }
                        }
                        else if (playerCanAct && ControlsManager.I.commandPressed["get"])
                            {
                                // Get tries the actor's own tile first, then the tile in front of
                                // it with diagonals off, and stops at the first success.
                                TileCoord useCoord = playerActor.positionTC;
                                List<TileCoord> tried = new List<TileCoord>();
                                tried.Add(useCoord);
                                tried.Add(new TileCoord(playerActor.position + new Vector2(.5f, .5f) + playerActor.getFacingDirection_Vector2(0, 1, false)));
                                foreach (TileCoord t in tried)
                                {
                                    if (tryGetting(t, playerActor))
                                        break;
                                }
                            }

                        // Party member shortcuts are read on every call that reaches here; a debug
                        // combat command starts combat.
                        keyboard_partyMemberShortcuts(playerActor);
                        if (ControlsManager.I.commandReleased["combatMode"] && Globals.debugMode)
                            playerActor.initiateCombat();
                    }
                }
            }
        }

        /// <summary>
        /// Picks up at most one item from tile tc, scanning from the last item to the first, and
        /// returns whether anything was taken. A tile holding any cantGrabItemsFromThisTile or
        /// shopTile item gives false right away.
        /// </summary>
        private bool tryGetting(TileCoord tc, Actor playerActor)
        {
            Tile targetTile = ZoneManager.I.z.getTileAt(tc);

            bool effectConsumed = false;

            if (targetTile.hasAnyItemsWithProperty(ItemType.specialProperty.cantGrabItemsFromThisTile, null, false))
                return false;

            if (targetTile.hasAnyItemsWithProperty(ItemType.specialProperty.shopTile, null, false))
                return false;

            for (int itemNum = targetTile.items.Count - 1; itemNum >= 0; itemNum--)
            {
                Item item = targetTile.items[itemNum];

                // Items that cannot be picked up, are heavier than other_maxItemCarryWeight, or
                // are buried are skipped so a lower item can still be taken.
                if (item.hasSpecialProperty(ItemType.specialProperty.cannotBePickedUp))
                    continue;

                if (Data.itemTypes_array[item.IDnum].weight > other_maxItemCarryWeight)
                    continue;

                if (item.buried)
                    continue;

                if (item.hasSpecialProperty(ItemType.specialProperty.currency))
                {
                    
                    // Currency is removed from the zone and passed straight to the player's
                    // equipItem rather than to the stash, and always counts as taken.
                    ZoneManager.I.removeItem(item, tc);
                    playerActor.equipItem(item, -1, false, false, true, true,false,true);
                    effectConsumed = true;
                }

                if (!effectConsumed)
                {
                    // Other items go to the stash cargo. When that fails, "STASH IS FULL!" is
                    // shown with an error sound and the scan moves on to the next lower item.
                    effectConsumed = trySendingGroundItemToStashCargo(tc, item);
                    if (!effectConsumed)
                    {
                        UIManager.I.addDamageNumber("STASH IS FULL!", playerActor.position);
                        SoundManager.I.playSound("sfx_error");
                    }
                }

                if (effectConsumed)
                    break;
            }

            // In travel mode a pickup plays the interact lean animation. The actor is busy for its
            // duration, and weapons stay sheathed for one more.
            if (currentMode == InputManager.gameMode.travel)
                if (effectConsumed)
                {
                    playerActor.animator.Animate("c_interact_lean");
                    playerActor.state.busyTimer = Data.animations["c_interact_lean"].duration;
                    playerActor.keepWeaponsSheathedTimer = Data.animations["c_interact_lean"].duration+1f;
                }

            return effectConsumed;
        }

        /// <summary>
        /// Looks for a non-controllable actor to talk to along the line from the player through
        /// useCoord, checking range + 1 tiles. Example: player at (5,5), useCoord (6,5), range 2
        /// checks (6,5), (7,5) and (8,5).
        /// </summary>
        private bool tryTalking(TileCoord useCoord, int range, Actor playerActor)
        {
            for (int card = 0; card <= range; card++)
            {
                TileCoord checkFacingCoord = useCoord + playerActor.positionTC.directionTo(useCoord) * card;
                // Tiles more than 9 tiles from the player are skipped.
                if (checkFacingCoord.distanceInTiles(playerActor.positionTC) <= 9f)
                {
                    if (ZoneManager.I.getActorAt(checkFacingCoord) != null && !ZoneManager.I.getActorAt(checkFacingCoord).isControllable())
                    {
                        // The first non-controllable actor found ends the search. Past the first
                        // tile, a roof item there blocks talking while roofs are drawn, and an
                        // actor with an empty dialogNodeID gives false.
                        if (card > 0)
                            if (Game1.camera.drawRoofs)
                                if (ZoneManager.I.anyItemsAt(ref ZoneManager.I.z, checkFacingCoord, "", ItemType.specialProperty.roof))
                                    return false;

                        if (ZoneManager.I.getActorAt(checkFacingCoord).dialogNodeID == "")
                            return false;

                        // The actor's ID at that tile is passed to talkToActor, and true tells the
                        // caller to stop trying other interactions.
                        talkToActor(ZoneManager.I.getActorIDAt(checkFacingCoord), true);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Allows undo only outside item cursor mode, when the actor whose turn it is is
        /// controllable and both currentTurnMoved and combat_justMoved are set.
        /// </summary>
        private bool canUndoMovement()
        {
            if (!buttonCursor_itemMode)
                if (ZoneManager.I.currentTurn != "" && ZoneManager.I.getActor(ZoneManager.I.currentTurn).isControllable())
                    if (ZoneManager.I.currentTurnMoved && combat_justMoved)
                        return true;

            return false;
        }


    }
}
