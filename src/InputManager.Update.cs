/*
 * Advances the input manager by one frame. It ticks its countdowns and refresh timers, switches
 * between the mouse pointer and a button cursor driven by keyboard or pad, and then routes input
 * to handlers for the current game mode. State is kept in fields across frames, so several steps
 * read values written by the previous call, such as windowInteracted, drawButtonCursor_prevFrame
 * and refreshTimer. A branch that calls changeMode does not reach the new mode's branch this
 * frame, because the switch has already been chosen. Forced hide flags are applied after the mode
 * branch, so they override anything that branch made visible.
 */
#region using statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Tactics.UI;

#endregion

namespace Tactics
{
    public sealed partial class InputManager
    {
        #region Update

        /// <summary>
        /// Called once per frame with the seconds elapsed since the last frame. playerActor may be
        /// null; the travel and combat branches check it before use, and the build branch may
        /// replace it with heldActor. When the game window is inactive in travel mode, only party
        /// movement runs and all other input handling is skipped.
        /// </summary>
        public void Update(float elapsedTime, Actor playerActor = null)
        {
            // drawButtonCursor is rebuilt every frame. The old value is kept for the
            // previous-frame check, and the flag starts false again. It becomes true only if every
            // check near the end of the input-handling path passes.
            drawButtonCursor_prevFrame = drawButtonCursor;
            drawButtonCursor = false;

			//Reset tooltip if not action mode, else tooltip is covered when player clicks on a tile
			if (confirmWindow.visible && currentMode != gameMode.action) { UIManager.clearTooltip(); }

            // timeHoldingItem measures how long items have been held without a break. It returns
            // to zero on the first frame heldItems reports none.
            if (heldItems.numOfItem("", false, false) > 0)
                timeHoldingItem += elapsedTime;
            else
                timeHoldingItem = 0;

            // Counts down with no floor, so it goes negative and stays there until other code
            // resets it.
            halveHighlightColorTimer -= elapsedTime;

            //If prioritizeKeyboard, unshow button cursor if mouse moved
            if (!Globals.prioritizeKeyboardControls && ControlsManager.I.anyMouseInteractionThisUpdate)
            {
                // When keyboard is not given priority, any mouse use drops both cursor modes and
                // forgets the remembered restricting windows. The next keyboard or pad use
                // therefore starts without a restriction.
                buttonCursorMode = false;
                buttonCursor_itemMode = false;

                buttonCursor_restrictToWindow_prev = null;
                buttonCursor_button_lastRestrictedWindow = null;
                
                Globals.enableButtonCursor = false;
            }

            //If using buttonCursorMode, always show button cursor
            if ((Globals.prioritizeKeyboardControls && ControlsManager.I.anyKeyboardInteractionThisUpdate) || ControlsManager.I.anyPadInteractionThisUpdate)
            {
                // Keyboard input re-enables the button cursor only when keyboard is prioritized,
                // while pad input always does. If the mouse was also used this frame, the mouse
                // check a few lines down turns it off again.
                Globals.enableButtonCursor = true;
            }

            // While the pad was the last device used, the mouse pointer is hidden every frame.
            if (ControlsManager.I.lastInteractionWasPad) { Game1.setCursor("none", 5); }

            //-------------------------------------

            refreshTimer += elapsedTime;
            // refreshTimer drives half-second work and slowRefreshTimer drives eight-second work.
            // Some branches below reset them when they do that work.
            slowRefreshTimer += elapsedTime;

            // Countdowns that block input while positive. Interaction is blocked further down for
            // as long as delay_preventInteraction stays above zero. timeSinceDroppedItem counts up
            // instead.
            delay_preventInteraction -= elapsedTime;
            delay_preventWalking -= elapsedTime;
            timeSinceDroppedItem += elapsedTime;
            endTurnPreventRepeat_timer -= elapsedTime;

            // movementToLightBlueHighlight survives into the next frame only if other code sets
            // clearMovementToLightBlueHighlight to false after this point. Otherwise the list is
            // emptied at the start of the next Update.
            if (clearMovementToLightBlueHighlight) { movementToLightBlueHighlight.Clear(); }
            clearMovementToLightBlueHighlight = true;

            //Ensure mouse cursor is showing
            if (ControlsManager.I.anyMouseInteractionThisUpdate) { Globals.enableButtonCursor = false; }

            //Leave buttonCursorMode if the mouse was used or the button is gone
            if (buttonCursorMode)
            {
                // Button cursor mode ends on mouse use, or when its target button is gone or
                // hidden. Item mode is exempt here, because its mouse exit is handled just below.
                if (!buttonCursor_itemMode)
                {
                    if (ControlsManager.I.anyMouseInteractionThisUpdate || buttonCursor_button == null || !buttonCursor_button.visible) { buttonCursorMode = false; }
                }
            }

            if (buttonCursor_itemMode)
            {
                // In travel, the player's position is set to its tile coordinate every frame while
                // items are aimed with the button cursor, which holds it on its tile.
                if (currentMode == gameMode.travel) { if (playerActor != null) { playerActor.position = playerActor.positionTC.ToVector2(); } }

                // The journal is closed every frame that item mode is active.
                closeJournal();

                if (ControlsManager.I.anyMouseInteractionThisUpdate) { buttonCursor_itemMode = false; }
            }

            // When the window the cursor is confined to gets hidden, the cursor falls back. With
            // no earlier window and no item mode, it is simply re-pointed. Outside travel and
            // combat, the earlier window becomes the restriction again, and the cursor returns to
            // the last button used there.
            if (buttonCursor_restrictToWindow != null) { if (!buttonCursor_restrictToWindow.visible)
            {
                //If not currently restricted, simply unrestrict
                if (buttonCursor_restrictToWindow_prev == null && !buttonCursor_itemMode) { pointButtonCursorAt(); }
                //Place pointer at last outerWindow before unrestricting
                if (currentMode != gameMode.travel && currentMode != gameMode.combat)
                {
                    // If no earlier window was remembered, this clears the restriction outright.
                    buttonCursor_restrictToWindow = buttonCursor_restrictToWindow_prev;
                    if (buttonCursor_button_lastRestrictedWindow != null) { pointButtonCursorAt(buttonCursor_restrictToWindow_prev, buttonCursor_button_lastRestrictedWindow, true); }
                }
            } }
            // Second pass. In travel or combat the hidden window is still set, and in other modes
            // the restored earlier window may itself be hidden. Either way the cursor is
            // re-pointed and the restriction is dropped.
            if (buttonCursor_restrictToWindow != null) { if (!buttonCursor_restrictToWindow.visible) { pointButtonCursorAt(); buttonCursor_restrictToWindow = null; } }

            // buttonCursorAt follows the button's last drawn screen position plus its own offset.
            // It is still read below for item mode after the button reference is cleared.
            if (buttonCursor_button != null) { buttonCursorAt = buttonCursor_button.lastScreenPos + buttonCursor_button.buttonCursorOffset; }

            //Use items on the tile where the last button/window was while in buttonCursorMode
            if (Globals.enableButtonCursor)
            {
                // Leaving button cursor mode while holding items switches to item mode, which
                // requires that a button was used before. The tile under the last cursor position
                // becomes the item target.
                if (buttonCursor_button_prev != null)
                {
                    if (!buttonCursorMode)
                    {
                        if (heldItems.numOfItem("", false, false) > 0)
                        {
                            // Converts the screen position taken from the button into a tile
                            // through the camera, so the target is the tile drawn under that
                            // button.
                            buttonCursorAt_itemMode = Game1.camera.getTileCoordAtScreenPosition(buttonCursorAt);
                            buttonCursor_itemMode = true;
                        }
                    }
                }
            }

            // Outside button cursor mode no button is targeted. That is why buttonCursorAt was
            // read from the button above first.
            if (!buttonCursorMode) { buttonCursor_button = null; }

            //On pad interaction, go straight into itemMode if in travel or combat mode and holding items
            if (ControlsManager.I.lastInteractionWasPad)
            {
                // Pad users in travel or combat who hold items go straight into item mode, without
                // selecting a button first.
                if (!buttonCursorMode && !buttonCursor_itemMode)
                {
                    if (currentMode == gameMode.combat || currentMode == gameMode.travel)
                    {
                        if (heldItems.numOfItem("", false, false) > 0) { buttonCursor_itemMode = true;}
                    }
                }
            }

            if (ControlsManager.I.anyInteractionThisUpdate)
            {
                // The turn order pointer is reset only when no red, light red or green tile
                // highlights exist. Only some highlight sets are cleared afterward; red and green
                // are kept for the mode handlers.
                if (Game1.camera.tileHighlightsLightRed.Count == 0 && Game1.camera.tileHighlightsRed.Count == 0 && Game1.camera.tileHighlightsGreen.Count == 0)
                { turnOrder_assignPointer(""); }

                Game1.camera.tileHighlightsLightRed.Clear();
                
                Game1.camera.tileHighlightsRedArrowBG.Clear();
                Game1.camera.tileHighlightsArrowFaint.Clear();
            }

            //Color the actors' names in class window based on enabled status
            if (classWindow.visible)
            {
                // A class gets the usable outline only if all of these hold: it is not a dummy, it
                // is selectable and known, it is usable by the class window's actor, it differs
                // from classWindow_class, and a class slot is being chosen. classWindow_actorID
                // must name an existing actor, or no outline changes at all.
                foreach (string playerClass in Data.actorClasses.Keys)
                {
                    if (!playerClass.Contains("dummy"))
                        if (Data.actorClasses[playerClass].selectableClass)
                            if (Game1.currentGameState.knownClasses.Contains(playerClass))
                                if (ZoneManager.I.getActor(classWindow_actorID) != null)
                                {
                                    if (playerClass != classWindow_class && Data.actorClasses[playerClass].isClassUsable(ZoneManager.I.getActor(classWindow_actorID)) && (selectingNewClass || selectingNewSecondary || selectingNewClass3 || selectingNewClass4))
                                    {
                                        // Thickness is raised by 2 only from 0 or 1, giving 2 or
                                        // 3, so repeated frames do not keep growing it.
                                        if (classWindow.uiPartsDict[playerClass].outlineThickness <= 1)
                                            classWindow.uiPartsDict[playerClass].outlineThickness += 2;

                                        classWindow.uiPartsDict[playerClass].outlineColor = Game1.highlightColor_greyOnly;
                                    }
                                    else
                                    {
                                        // Only a thickness of exactly 2 is lowered back to 0. A
                                        // thickness of 3, reached from 1 above, stays at 3 here.
                                        if (classWindow.uiPartsDict[playerClass].outlineThickness == 2)
                                            classWindow.uiPartsDict[playerClass].outlineThickness -= 2;

                                        classWindow.uiPartsDict[playerClass].outlineColor = Color.White;
                                    }
                                }
                }
            }

            //Highlight the look button while examine mode is on
            if (examineMode) { ((Tactics.UI.Button)travelCommandsWindow.uiPartsDict["lookBtn"]).upColor = Color.Yellow;
            }
            else { ((Tactics.UI.Button)travelCommandsWindow.uiPartsDict["lookBtn"]).upColor = Color.White;
            }

            //Handle keyboard/mouse input based on specific game mode
            bool time1 = false, time2 = false;

            // The inactive-window path only moves the party. It skips the pause checks, the mode
            // branches and the reset of escPressAlreadyHandled below.
            if (!Game1.windowIsActive && currentMode == gameMode.travel)
            { handlePartyMovement(playerActor); }
            else
            {
                escPressAlreadyHandled = false;

                if (currentMode == gameMode.travel)
                {
                    //If combat/victory window is up when leaving combat, slide it off screen
                    if (combatAndVictoryWindow.visible)
                    {
                        // While the combat window slides out after combat, the combat command bar
                        // is hidden.
                        combatCommandsWindow.visible = false;

                        // Sliding off happens in two stages. Above X = 1, the window eases toward
                        // 0 by a fraction of its distance. For example, with a move speed of 5 and
                        // 0.02 s frames, X = 100 moves by -100 × 5 × 2 × 0.02 + 0.01 = -19.99.
                        // After that it moves left by a share of size.X - X until X passes
                        // -size.X, and only then is it hidden.
                        if (combatAndVictoryWindow.position.X > 1) { float moveAmount = (-combatAndVictoryWindow.position.X) * turnOrder_moveSpeed * 2 * elapsedTime + 0.01f; combatAndVictoryWindow.position.X += moveAmount; }
                        else if (combatAndVictoryWindow.position.X > -combatAndVictoryWindow.size.X) { float moveAmount = (-(combatAndVictoryWindow.size.X - combatAndVictoryWindow.position.X) * turnOrder_moveSpeed) * elapsedTime + 0.01f; combatAndVictoryWindow.position.X += moveAmount; }
                        else combatAndVictoryWindow.visible = false;
                    }
                }

                //Disable player input if any of these things
                if (interaction_paused || delay_preventInteraction > 0)
                {
                    // Buffered and last movement input are dropped, so a move made before the
                    // block is not carried into it.
                    lastPlayerMovementInput = Vector2.Zero;
                    playerActorMoveInputsBuffer = Vector2.Zero;

                    highlightAnItem(null, null);
                    // A block longer than maxTimeToCountSingleClickAsUse shows the loading cursor.
                    // A shorter one hides the cursor instead.
                    if (delay_preventInteraction > maxTimeToCountSingleClickAsUse) { Game1.setCursor("loading", 8); }
                    else { Game1.setCursor("none", 9); }

                    // Cutscenes still move the party and take cutscene keys. They also hide the
                    // cursor and turn off the enemy speed-up toggle.
                    if (ZoneManager.I.cutsceneMode)
                    {
                        handlePartyMovement(playerActor);
                        handleKeyboardInput_cutsceneMode();

                        Game1.setCursor("none", 9);

                        speedUpEnemyTurnToggle = false;
                    }

                    // Outside combat the party keeps moving during the block. In a cutscene
                    // outside combat, this runs after the cutscene call above.
                    if (!ZoneManager.I.combatMode)
                        handlePartyMovement(playerActor);

                    // Runs whenever interaction is blocked, including during cutscenes.
                    handleKeyboardInput_whileCantInteract();
                }

                //Handle input
                else
                {
                    // windowInteracted still holds last frame's result here, because it is
                    // reassigned just below. An interaction with a window last frame clears any
                    // item highlight.
                    if (windowInteracted)
                    {
                        highlightAnItem(null, null);
                    }

                    // In button cursor mode, the UI manager's own input handling is skipped
                    // entirely and the mouse pointer stays hidden.
                    if (buttonCursorMode) { Game1.setCursor("none", 5); windowInteracted = false; }
                    else windowInteracted = UIManager.I.handleInput();

                    // Always true at this point, so every handler gated on mouseInput below runs.
                    bool mouseInput = true;

                    // A fresh left-click or use press clears this flag before the mouse handlers
                    // below run.
                    if (ControlsManager.I.commandPressed["lm"] || ControlsManager.I.commandPressed["use"])
                        lastClickWasActor_targetStats = false;

                    //MouseInput
                    handleMouseInput_All();

                    // Sampled before any branch resets the timers, so time1 and time2 reflect the
                    // totals reached this frame.
                    time1 = (refreshTimer > 0.5f);
                    time2 = (slowRefreshTimer > 8f);

                    switch (currentMode)
                    {
                        //--------------------------------------------------
                        // Travel Specific
                        //--------------------------------------------------
                        case gameMode.travel:

                            //Switch to combat mode once combat has started
                            if (ZoneManager.I.combatMode)
                            {
                                // The switch to combat waits until ZoneManager's delay before the
                                // next action has run out. Travel input is not handled in the
                                // meantime.
                                if (ZoneManager.I.delayUntilNextAction <= 0)
                                    changeMode(gameMode.combat);
                            }
                            else
                            {
                                // Per-frame travel UI refresh and player input run only while no
                                // combat is under way.
                                refreshTravelUI_everyFrame();
                                refreshMiscUI_everyFrame();

                                quickslotWindow.uiPartsDict["invZXFade"].visible = false;
                                

                                //Player move
                                if (playerActor != null)
                                {
                                    
                                    // Keyboard and mouse set the movement input first, and
                                    // handlePlayerMovements then applies it for this frame.
                                    handleKeyboardInput_travel(elapsedTime, playerActor);
                                    if (mouseInput)
                                        handleMouseInput_travel(elapsedTime, playerActor);
                                    handlePlayerMovements(playerActor, elapsedTime);

                                    // Autopilot steps are fed only once the player has stopped
                                    // moving. Leading waypoints equal to the current tile are
                                    // dropped, the AI assigns the next step, and the direction
                                    // from the player's tile to its new destination tile is
                                    // buffered as input. For a path [A, B] with the player
                                    // standing on A, A is removed and the player is sent toward B.
                                    if (playerActor.movementInputs == Vector2.Zero && playerActor.movement == Vector2.Zero)
                                    {
                                        if (playerAutopilot.Count > 0)
                                        {
                                            playerTimeMoving = 0;
                                            playerActor_autoMoveMode = false;

                                            while (playerAutopilot.Count > 0 && playerActor.positionTC == playerAutopilot[0])
                                                playerAutopilot.RemoveAt(0);

                                            AIManager.I.assignNextStepTowardPath(playerActor, ref playerAutopilot);
                                            playerActorMoveInputsBuffer = playerActor.positionTC.directionTo(playerActor.destinationTC).ToVector2();
                                            playerActor.destination = -Vector2.One;
                                        }
                                    }

                                    // With a pad, the stats window follows the player's highlight:
                                    // it is expanded while the player is highlighted and shrunk
                                    // otherwise.
                                    if (ControlsManager.I.padInsteadOfKeyboard)
                                    {
                                        if (playerActor.highlight) { handleUIPartInput("maximize_charStats", "", -1f, charStatsWindow.name, -1f); }
                                        else { handleUIPartInput("minimize_charStats", "", -1f, charStatsWindow.name, -1f); }
                                    }

                                    if (refreshTimer > 0.5f)
                                    {
                                        // Every half second while the player is stunned, asleep,
                                        // drowning or incapacitated, ZoneManager is told the
                                        // player acted or moved.
                                        if (playerActor.getActorValue("stun") > 0 || playerActor.getActorValue("sleep") > 0 || playerActor.getActorValue(Data.avIndex_drowning) > 0 || playerActor.incapacitated)
                                            ZoneManager.I.nonCombat_playerActedOrMoved();
						
						                //If a block was seen, refresh the minimap.  Also discover the fog of war
                                        if (newFogOfWarDiscovered)
                                        {
                                            if (minimapWindow.visible) { refreshMinimap(); }
                                        }
                                        // Fog of war is discovered only while the player can act.
                                        // The minimap check above uses newFogOfWarDiscovered as it
                                        // stood before this call.
                                        if (playerActor.isAbleToAct() && playerCanAct)
                                            ZoneManager.I.playerActor_discoverFogOfWar(playerActor);

                                        refreshHelpGem();
                                        
                                        refreshTimer = 0;
                                    }
                                    
                                    if (slowRefreshTimer > 8f)
                                    {
                                        slowRefreshTimer = 0;
                                        // Every eight seconds, ship alerts are queued beside
                                        // travelInfoWindow. This happens only when a player fleet
                                        // exists and the forced-hide flag is off. An alert is
                                        // queued for morale under 16, for food per crew member
                                        // under 1 with no foodDX in cargo, and for cargo over its
                                        // maximum. For example, 5 food for 10 crew gives 0.5, so
                                        // the food alert shows. The timer resets even when no
                                        // fleet exists.
                                        if (FleetManager.I.getPlayerFleet() != null)
                                        {
                                            if (!ACTUALLYHIDEQUICKSLOTSANDCHARSTATSFORGORRAMREAL)
                                            {
                                                //Handle putting an alert on ship panel for Morale being low
                                                if (Game1.currentGameState.crewMorale < 16f)
                                                    Camera.addFXtoQueue("exclaim_red", "White", travelInfoWindow.position + new Vector2(-16, 2), true, -1, 0);

                                                //Handle putting an alert on ship panel for food being low
                                                if (Game1.currentGameState.cargoInventory.numOfItem("food", true, false) / FleetManager.I.getPlayerFleet().getNumCrew() < 1)
                                                    if (!(Game1.currentGameState.cargoInventory.numOfItem("foodDX", false, false) > 0))
                                                        Camera.addFXtoQueue("exclaim_red", "White", travelInfoWindow.position + new Vector2(-14, 194), true, -1, 0);

                                                //Handle putting an alert on ship panel for cargo being full
                                                if (Game1.currentGameState.getCargoCurrent() > Game1.currentGameState.getCargoMax())
                                                    Camera.addFXtoQueue("exclaim_red", "White", travelInfoWindow.position + new Vector2(-14, 144), true, -1, 0);
                                            }
                                        }
                                    }

                                    // Runs every frame that a player actor exists, after movement
                                    // has been applied.
                                    refresh_playerLocation();
                                }

                                else if (ZoneManager.I.z.cantGameOver)
                                {
                                    // In a zone that can't end in game over, having no player
                                    // actor and an empty party hands control to overseer mode.
                                    if (Game1.currentGameState.partyActors.Count == 0)
                                        changeMode(gameMode.overseer);
                                }

                                // Runs in travel whether or not a player actor exists, but not
                                // while combat is starting.
                                update_stashContainerButton();
                            }

                            break;

                        //--------------------------------------------------
                        // Overseer Specific
                        //--------------------------------------------------
                        case gameMode.overseer:

                            //Take over for the dummy player actor
                            Game1.currentGameState.playerActorID = "";
                            // Overseer mode drives no actor, so every frame the player ID is
                            // emptied and any prepared action is dropped.
                            clearPreparedAction(false, false, false);

                            handleKeyboardInput_overseer(elapsedTime);

                            //MouseInput
                            handleMouseInput_overseer(elapsedTime);

                            // Drag and drop starts only when no window took the input and item
                            // mode is off. An actor drag is tried first, and items are dragged
                            // only if that returns false.
                            if (mouseInput && !windowInteracted && !buttonCursor_itemMode && !mouse_actorDragAndDrop(null, false, ControlsManager.I.mousePos(), "lm")) { mouse_itemDragAndDrop(null, ControlsManager.I.mousePos(), false, "lm"); }

                            update_stashContainerButton();

                            // Travel and party panels are forced hidden every frame, so they stay
                            // hidden while overseeing even if other code shows them.
                            hideQuickslots = true;
                            hideCharstats = true;
                            travelInfoWindow.visible = false;
                            travelCommandsWindow.visible = false;
                            combatCommandsWindow.visible = false;
                            party_charSelectWindow.visible = false;

                            if (refreshTimer > 0.5f)
                            {
                                // The half-second timer is only restarted here; this mode does no
                                // periodic work.
                                refreshTimer = 0;
                            }
                            break;

                        //--------------------------------------------------
                        // Build Specific
                        //--------------------------------------------------
                        case gameMode.build:
                            // Outside overseer mode, a held actor stands in for a missing player
                            // actor for the build handlers below.
                            if (!ZoneManager.I.z.overseerMode)
                                if (playerActor == null) if (heldActor != null) playerActor = heldActor;

                            // On each frame that time1 holds, every actor's highlightTimer is
                            // lowered by 0.5. This branch does not reset refreshTimer.
                            if (time1)
                            {
                                foreach (Actor actor in ZoneManager.I.z.actors.Values)
                                    actor.highlightTimer -= 0.5f;
                            }

                            handleKeyboardInput_build(elapsedTime, playerActor);
                            if (mouseInput)
                                handleMouseInput_build(elapsedTime, playerActor);

                            break;

                        //--------------------------------------------------
                        // Console
                        //--------------------------------------------------
                        case gameMode.console:
                            handleKeyboardInput_console();
                            handleMouseInput_console();

                            // Typed text is inserted at the caret, the caret moves past it, and
                            // any saved pre-autocomplete string is dropped. For example, "abc"
                            // with caret 1 and input "X" becomes "aXbc" with caret 2.
                            if (ControlsManager.I.textInput != "")
                            {
                                consoleString = consoleString.Insert(consoleStringIndex, ControlsManager.I.textInput);
                                consoleStringIndex += ControlsManager.I.textInput.Length;
                                consoleString_preAutocomplete = null;
                            }
                            // A copy gets a "|" at the caret for display only, so "aXbc" shows as
                            // "aX|bc" under the "~" debug key.
                            var t = consoleString;
                            t = t.Insert(consoleStringIndex, "|");

                            Game1.debugMessages["~"] = t;

                            break;

                        //--------------------------------------------------
                        // Combat Specific
                        //--------------------------------------------------
                        case gameMode.combat:

                            // When combat has ended, the mode goes back to travel and nothing else
                            // in this branch runs this frame.
                            if (!ZoneManager.I.combatMode) { changeMode(gameMode.travel); }

                            else
                            {
                                refreshTravelUI_everyFrame();

                                //If U/I isn't all the way down, keep bringing it down
                                if (turnOrder_selectGrid.position.X < turnOrder_select_Xpos)
                                {
                                    // The grids ease toward their target by a share of the
                                    // remaining distance plus 0.01, which keeps them moving when
                                    // the gap is tiny. For example, 20 px short with speed 5 and
                                    // 0.02 s frames gives a move of 20 × 5 × 0.02 + 0.01 = 2.01.
                                    // All three grids move by the same amount, measured from the
                                    // select grid only.
                                    float moveAmount = ((turnOrder_select_Xpos - turnOrder_selectGrid.position.X) * turnOrder_moveSpeed * elapsedTime) + 0.01f;
                                    turnOrder_selectGrid.position.X += moveAmount;
                                    turnOrder_timeGrid.position.X += moveAmount;
                                    turnOrder_bgGrid.position.X += moveAmount;
                                }
                                else
                                {
                                    // Once the select grid reaches its target, each grid snaps to
                                    // its own X target, which removes any overshoot.
                                    turnOrder_selectGrid.position.X = turnOrder_select_Xpos;
                                    turnOrder_timeGrid.position.X = turnOrder_time_Xpos;
                                    turnOrder_bgGrid.position.X = turnOrder_bg_Xpos;
                                }

                                // The pointer bobs with the half-second timer. refreshTimer 0.2
                                // gives Round(0.4) = 0, so no offset; 0.3 gives Round(0.6) = 1, so
                                // an offset of 2.
                                turnOrderWindow.uiPartsDict["pointer"].position.Y = turnOrderWindow.size.Y - 3 + (int)Math.Round(refreshTimer / 0.5f) * 2;       //0 to 2
                                turnOrderWindow.uiPartsDict["pointer_action"].position.Y = 16 + turnOrderWindow.size.Y - 3 + (int)Math.Round(refreshTimer / 0.5f) * 2;       //16 + 0 to 2

                                if (!ZoneManager.I.boardingMode) {
                                //Combat/Victory window
                                if (combatAndVictoryWindow.visible)
                                {
                                    // The combat window slides in from the left and out to the
                                    // right. While X is below 1, it eases in, ZoneManager's actors
                                    // and actions are paused, and a UI timer is started with 2 and
                                    // set_actorsAndActions_paused_false. Between 0 and 1 it moves
                                    // by a fixed 6 × elapsedTime. Below three quarters of the
                                    // screen width, it moves right by a share of size.X - X at
                                    // half speed, and the pause is lifted.
                                    float enemyActorVisualDelay = 2;

                                    bool offscreen = (combatAndVictoryWindow.position.X < 1);
                                    bool tooClose = (combatAndVictoryWindow.position.X < Game1.screenRectangle.Width * .25f);
                                    bool onscreen = (combatAndVictoryWindow.position.X < Game1.screenRectangle.Width * .75f);
                                    bool partyWindowDone = (combatAndVictoryWindow.position.X >= Game1.screenRectangle.Width);

                                    if (offscreen)
                                    {
                                        float moveAmount = ((-combatAndVictoryWindow.position.X) * turnOrder_moveSpeed * enemyActorVisualDelay * elapsedTime) + 0.01f;
                                        if (combatAndVictoryWindow.position.X >= 0)
                                            moveAmount = (3) * enemyActorVisualDelay * elapsedTime;
                                        combatAndVictoryWindow.position.X += moveAmount;
                                        ZoneManager.I.actorsAndActions_paused = true;

                                        UIManager.I.timer(2, "set_actorsAndActions_paused_false");
                                    }

                                    else if (onscreen)
                                    {
                                        float moveAmount = (combatAndVictoryWindow.size.X - combatAndVictoryWindow.position.X) * turnOrder_moveSpeed / enemyActorVisualDelay * elapsedTime + 0.01f;
                                        combatAndVictoryWindow.position.X += moveAmount;
                                        ZoneManager.I.actorsAndActions_paused = false;
                                    }

                                    //When player window is at least partially onscreen (but not too close to screen center)
                                    if (!tooClose && !offscreen)
                                    {

                                        // From a quarter of the screen width onward, formation
                                        // mode is requested on every frame of the slide, but only
                                        // outside boat zones and while the global var
                                        // enableFormationPhase is above 0.
                                        if (combatAndVictoryWindow.visible)
                                        {
                                            if (!ZoneManager.I.z.boatZone && Game1.currentGameState.getGlobalVar("enableFormationPhase") > 0)
                                            {
                                                Game1.camera.cameraCantBeChangedTimer = 3;
                                                handleUIPartInput("enterFormationMode");
                                            }
                                        }
                                    }

                                    //When finished, hide the combat and victory window
                                    if (partyWindowDone) { combatAndVictoryWindow.visible = false; }
                                }
                                }

                                if (playerActor != null)
                                {
                                    // Same pad rule as in travel: the stats window expands only
                                    // while the player actor is highlighted.
                                    if (ControlsManager.I.padInsteadOfKeyboard)
                                    {
                                        if (playerActor.highlight) { handleUIPartInput("maximize_charStats", "", -1f, charStatsWindow.name, -1f); }
                                        else { handleUIPartInput("minimize_charStats", "", -1f, charStatsWindow.name, -1f); }
                                    }
                                }

                                Actor currentActor = ZoneManager.I.getCurrentActor();

                                bool refreshCombatUI = false;
                                //If timer just started
                                if (refreshTimer == elapsedTime)
                                {
                                    ZoneManager.I.checkEndCombatConditions();
                                    if (ZoneManager.I.currentTurn != "")
                                        if (currentActor != null)
                                            if (quickslotWindow.uiPartsDict["favoredHand"].position != inventory.position + new Vector2(currentActor.favoredHand * 32 - 2))
                                                UIManager.I.tween(quickslotWindow.uiPartsDict["favoredHand"], 620, inventory.position + new Vector2(currentActor.favoredHand * 32 - 2, -2), new Vector2(34, 34));

                                    refreshCombatUI = true;
                                }

                                else if (time1)
                                {
                                    // At half a second the turn order timers are matched and the
                                    // timer resets, so the branch above fires on the following
                                    // frame.
                                    turnOrder_matchActTimers();
                                    refreshTimer = 0;
                                }

                                // An empty currentTurn means no actor holds the turn, so the
                                // status check is skipped.
                                if (ZoneManager.I.currentTurn != "")
                                {
                                    //If current actor is controllable, check its status
                                    if (currentActor.isControllable())
                                    {
                                        ZoneManager.I.combat_checkCurrentTurnActorStatus();
                                    }
                                }

                                // Every eight seconds, a pointer arrow is redrawn over a
                                // controllable, capable current actor that is idle. Idle means not
                                // moving, not busy, not choosing a tile, no facing arrow shown and
                                // no pending action delay. The slow timer resets only when a turn
                                // exists.
                                if (time2)
                                {
                                    //Point at the current actor if it is controllable and idle
                                    if (ZoneManager.I.currentTurn != "")
                                    {
                                        Actor currentActor_cpy = ZoneManager.I.getActor(ZoneManager.I.currentTurn);
                                        if (currentActor_cpy.isControllable() && !currentActor_cpy.incapacitated)
                                        if (!selectingActionTile && !selectingMoveTile && currentActor_cpy.movement == Vector2.Zero && currentActor_cpy.state.busyTimer <= 0 && !facingArrowWindow.visible && ZoneManager.I.delayUntilNextAction <= 0)
                                        {
                                            Camera.clearFXQueue("pointerArrow");
                                            Camera.addFXtoQueue("pointerArrow", currentActor_cpy.position - new Vector2(0, 1), "White");
                                        }

                                        slowRefreshTimer = 0;
                                    }
                                }
                                // The commands window receives the refresh flag set above, which
                                // is true only on the first frame after a timer reset.
                                update_combatCommandsWindow(refreshCombatUI);

                                handleKeyboardInput_combat(elapsedTime);

                                if (mouseInput)
                                    handleMouseInput_combat(elapsedTime);
                            }

                            break;

                        //--------------------------------------------------
                        // Dialog Specific
                        //--------------------------------------------------
                        case gameMode.dialog:
                            // Every frame, dialog hides the combat window outright, turns off
                            // global highlights and pauses the AI.
                            combatAndVictoryWindow.visible = false;
                            
                            Globals.highlightAllActors = false;     //Cancel out any effect that might want to highlight the world
                            Globals.highlightAllItems = false;
                            AIManager.I.paused = true;

                            handleKeyboardInput_dialog(elapsedTime);
                            facingArrowWindow.visible = false;  //Hide it for dialogs

                            if (mouseInput)
                                handleMouseInput_dialog(elapsedTime, windowInteracted);

                            // The continue prompt is hidden first. It is shown again only when the
                            // NPC line is fully revealed, no player reply window is open, no
                            // advanceDialog timer is pending and interaction isn't delayed.
                            dialogWindowNPC.uiPartsDict["clickContinue"].visible = false;
                            if (((Tactics.UI.UIDynamicText)dialogWindowNPC.uiPartsDict["dialog"]).isRevealed() && !dialogWindowPC.visible && !UIManager.I.doesTimerExist("advanceDialog") && delay_preventInteraction <= 0)
                                dialogWindowNPC.uiPartsDict["clickContinue"].visible = true;

                            handlePartyMovement(playerActor);       //If key was held before dialog

                            break;

                        //--------------------------------------------------
                        // Act Evaluate Specific
                        //--------------------------------------------------
                        case gameMode.action:
                            //Slide ability bar away
                            if (combatAndVictoryWindow.position.X < Game1.screenRectangle.Width)
                            {
                                // The combat window slides right by a half-speed share of size.X -
                                // X, and it is hidden once it reaches the screen width.
                                float moveAmount = (combatAndVictoryWindow.size.X - combatAndVictoryWindow.position.X) * turnOrder_moveSpeed / 2 * elapsedTime + 0.01f;
                                combatAndVictoryWindow.position.X += moveAmount;
                            }

                            else combatAndVictoryWindow.visible = false;

                            // While an action delay or queued actions remain, the rest of action
                            // mode is skipped this frame, though the slide above still runs.
                            if (ZoneManager.I.delayUntilNextAction > 0 || ZoneManager.I.getNumOf_actionsToBeExecuted("", "") > 0)
                            {
                                break;
                            }

                            // From here on, the formation phase runs with the dummy actor placed
                            // on the player's tile. It serves as the caster for tile selection and
                            // execution.
                            AIManager.I.delay = 0.5f;

                            Game1.camera.trackActor("");
                            ZoneManager.I.actorsAndActions_paused = false;

                            Data.dummyActor.positionTC = ZoneManager.I.getPlayer().positionTC;
                            refreshTravelUI_everyFrame();

                            selectingActionTile = true;

                            // The facing to apply is taken from the first party actor whenever
                            // camera keys or mouse look report a change, so the party list must
                            // not be empty.
                            if (keyboard_cameraControls(elapsedTime, Globals.cameraSpeed_combat, Globals.cameraSpeed_combat))
                                actionMode_facingRot = Game1.currentGameState.partyActors[0].facingRot;
                            keyboard_tileSelection(ZoneManager.I.getPlayer().positionTC);
                            handleTileSelection_executeButton(Data.dummyActor.ID);

                            if (!windowInteracted)
                                if (mouseInput)
                                {
                                    if (mouse_lookAtMouse_oneDirection(Game1.currentGameState.partyActors))
                                        actionMode_facingRot = Game1.currentGameState.partyActors[0].facingRot;
                                    mouse_cameraControls(elapsedTime);
                                    mouse_actionSelect(Data.dummyActor);
                                }

                            //Finish Action Mode and return to combat mode
                            foreach (Actor allyActor in Game1.currentGameState.partyActors)
                                allyActor.facingRot = actionMode_facingRot;

                            // With no red highlight left, a cast for the dummy actor is prepared.
                            // A "Begin combat?" prompt that can't be cancelled is then shown,
                            // naming endActionMode_formationPhase.
                            if (Game1.camera.tileHighlightsRed.Count <= 0)
                            {
                                ZoneManager.I.currentTurnActed = false;

                                prepareToCastAction(Data.dummyActor.ID, actionMode_action, null, -1, true, true);

                                confirmWindow.visible = true;

                                bool allowCancel = false;
                                askForConfirmation("Begin combat?", "", "endActionMode_formationPhase", -1, "", allowCancel, false, "endActionMode_formationPhase", "", false, new Vector2(actEvaluateWindow.position.X, Game1.screenRectangle.Height - 120), new Vector2(actEvaluateWindow.size.X, 60), true, false, 900);

                                pointButtonCursorAt();
                            }

                            // An override tile list replaces the red and dashed white highlights.
                            // If the selector sits off those tiles, it moves back to the player's
                            // tile, which becomes the only green tile. Green tiles are then
                            // removed from red so the two never overlap.
                            if (actionMode_tcOverride.Count > 0)
                            {
                                Game1.camera.tileHighlightsDashWhite.Clear();
                                Game1.camera.tileHighlightsDashWhite.AddRange(actionMode_tcOverride);

                                Game1.camera.tileHighlightsRed.Clear();
                                Game1.camera.tileHighlightsRedArrowBG.Clear();
                                Game1.camera.tileHighlightsRed.AddRange(actionMode_tcOverride);

                                if (!Game1.camera.tileHighlightsRed.Contains(Game1.camera.tileSelectorPosition))
                                {
                                    Game1.camera.tileSelectorPosition = ZoneManager.I.getPlayer().positionTC;

                                    Game1.camera.tileHighlightsGreen.Clear();
                                    Game1.camera.tileHighlightsGreenArrowBG.Clear();
                                    Game1.camera.tileHighlightsGreen.Add(ZoneManager.I.getPlayer().positionTC);
                                }

                                foreach (TileCoord tc in Game1.camera.tileHighlightsGreen)
                                    Game1.camera.tileHighlightsRed.Remove(tc);
                            }

                            //Shortcut wait window
                            if (ControlsManager.I.commandPressed["wait"])
                            {
                                    // The wait command shows an empty confirmation and ends the
                                    // formation phase at once.
                                    askForConfirmation("", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                                    handleUIPartInput("endActionMode_formationPhase");
                            }

                            //End action mode on end turn
                            if (ControlsManager.I.commandPressed["endTurn"])
								if (selectedTargets.Count == 0)
                            {
                                    // End turn does the same, but only while no targets are
                                    // selected.
                                    askForConfirmation("", "", "", -1, "", true, false, "", "", true, null, null, true, false, 900);
                                    handleUIPartInput("endActionMode_formationPhase");
                            }

                            // These panels are hidden on every frame of action mode.
                            combatCommandsWindow.visible = false;
                            quickslotWindow.visible = false;
                            charStatsWindow.visible = false;
                            mouse_hoverActor_combat();

                            break;

                        //--------------------------------------------------
                        // Main Menu
                        //--------------------------------------------------
                        case gameMode.mainMenu:

                            // Re-enabled each frame before the checks below. The main menu then
                            // takes input unless the options, save or mods window is visible.
                            mainMenu.interactive = true;

                            //If other screen or window is taking inputs, don't accept inputs here
                            if (optionsWindow.visible)
                                mainMenu.interactive = false;

                            if (saveMenuWindow.visible)
                                mainMenu.interactive = false;

                            if (modsWindow.visible)
                                mainMenu.interactive = false;

                            break;
                    }

                    if (debug_showMousePos)
                        Game1.debug_drawVector2String("mousePos", ControlsManager.I.mousePos());

                    // Global keys are handled after the mode handlers each frame.
                    handleKeyboardInput_All();

                    //Draw the button cursor while it is in use
                    if (Globals.enableButtonCursor)
                        if (delay_preventInteraction <= 0 && !loading)
                        if (buttonCursorMode || buttonCursor_itemMode)
                            if (buttonCursorAt != -Vector2.One)
                                drawButtonCursor = true;

                    // These overrides come after the mode branch, so they win over anything it
                    // made visible this frame.
                    if (Game1.currentGameState.hiddenUI) travelCommandsWindow.visible = false;

                    // The same hide set as overseer mode, minus the party select window.
                    if (ACTUALLYHIDEQUICKSLOTSANDCHARSTATSFORGORRAMREAL)
                    {
                        hideQuickslots = true;
                        hideCharstats = true;
                        travelInfoWindow.visible = false;
                        travelCommandsWindow.visible = false;
                        combatCommandsWindow.visible = false;
                    }

                    if (HIDECOMBATUIALLATIME)
                    {
                        // The combat UI and travel info are kept hidden in every mode while this
                        // flag is set.
                        setCombatUIVisible(false);
                        travelInfoWindow.visible = false;
                    }

                }
            }
        }

        #endregion
    }
}
