/*
 * Handles the mouse for combat targeting, movement selection, hovering over actors, and the
 * build-mode editor: terrain brush, fill, eyedropper, grab and stamp of map regions, and
 * trigger-area editing. The methods share input-manager state. tcMouse is the hovered tile,
 * lastTargetTC the last confirmed hover, and lastClickMode the current build tool. The
 * selectingActionTile and selectingMoveTile flags mark targeting and moving, and the camera's
 * highlight lists hold the tiles shown. handleMouseInput_build runs hover logic first, then the
 * trigger window, then drag-and-drop, then the active tool. Each later step can end the frame
 * early with a return. The combat selectors set the cursor on every call, but act on clicks only
 * when the mouse did something this update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tactics.UI;

namespace Tactics {
    sealed public partial class InputManager { // mouse1 methods

        #region action_mouse

        /// <summary>
        /// Returns true when a right click prepares the caster's weapon action, or when a left
        /// click is accepted as a target pick (cast or prompt for more); otherwise false. The first
        /// block is a right-click shortcut to the weapon attack; everything after it only applies
        /// while an action tile is being chosen.
        /// </summary>
        bool mouse_actionSelect(Actor caster) {

            Actor actorAtMouseTile = ZoneManager.I.getActorAt(tcMouse);

            // The shortcut needs empty hands, no held actor, and a turn that has not acted yet.
            if (ControlsManager.I.commandPressed["rm"] && heldItems.numOfItem() == 0 && heldActor == null && !ZoneManager.I.currentTurnActed) {
                if (currentMode == gameMode.combat && canActor(caster.ID, true)) {
                    if (!selectingActionTile) {
                        // The shortcut is considered when the actor has already moved this turn,
                        // or when the hovered tile holds a hostile, non-incapacitated actor.
                        if (ZoneManager.I.currentTurnMoved || (actorAtMouseTile != null && actorAtMouseTile.isHostile() && !actorAtMouseTile.incapacitated)) {
                            bool b = false;
                            if (ZoneManager.I.currentTurnMoved) b = true;
                            // If the actor hasn't moved, hovering an enemy is not enough: the
                            // hovered tile must also lie in the weapon action's area, measured
                            // from the actor's position and facing. An enemy out of reach leaves b
                            // false and nothing is prepared.
                            if (!b) {
                                Actor actor2 = ZoneManager.I.getActor(caster.ID);
                                if (!String.IsNullOrEmpty(actor2.getWeaponAction())) {
                                    if (ZoneManager.I.getTilesInAoE(actor2.ID, Data.actions[actor2.getWeaponAction()].aoe, actor2.positionTC, actor2.facingRot, actor2.getWeaponAction(), -1).Contains(tcMouse)) b = true;
                                }
                            }
                            if (b) {
                                Actor actor = ZoneManager.I.getActor(caster.ID);
                                int actionIndex = -1;
                                // actionIndex starts at -1 and is filled through ref by getWeapon,
                                // then passed on so the prepared action refers to the same weapon
                                // slot.
                                Item weapon = actor.getWeapon(ref actionIndex, Element.none, false);
                                prepareToCastAction(caster.ID, actor.getWeaponAction(), weapon, actionIndex, true, true);
                                return true;
                            }
                        }
                    }
                    else {
                        clearPreparedAction(true, true); // cancels out from action mode when they click the uncastable action again
                    }
                }
            }

            // Every later step only applies while choosing an action tile; once a move tile is
            // being chosen, this method leaves the click to the move selector.
            if (!selectingActionTile || selectingMoveTile) return false;

            // On rolling-pin zones, tiles that isWorldTCAboveRollingPin reports for get a cancel
            // cursor and take no input.
            if (ZoneManager.I.z.rollingPinStyle) {
                if (Game1.camera.isWorldTCAboveRollingPin(tcMouse)) {
                    Game1.setCursor("cancel");
                    return false;
                }
            }

            // Sword cursor over valid targets (red) or affecter tiles (green). Elsewhere it shows
            // cancel, except in action mode, where the cursor is left as it is.
            if (Game1.camera.tileHighlightsRed.Contains(tcMouse) || Game1.camera.doTileHighlightsGreenContainTC(tcMouse)) {
                Game1.setCursor("sword");
            }
            else if (selectingActionTile) {
                if (currentMode != gameMode.action) Game1.setCursor("cancel");
            }
        
            // The cursor is updated every frame, but selection logic only runs when the mouse did
            // something this update.
            if (!ControlsManager.I.anyMouseInteractionThisUpdate) return false;

            // Hovering a valid target moves the selector there and records lastTargetTC, which the
            // click test below compares against, so a click confirms the tile last hovered.
            if (Game1.camera.tileHighlightsRed.Contains(tcMouse)) {
                lastTargetTC = tcMouse;
                hide_targetStatsWindow(true);
                actEvaluateWindow.visible = false;
                // setting the selector position
                Game1.camera.tileSelectorVisible = true;
                // The blip and scale pulse fire only when the selector lands on a new tile, not on
                // every frame spent over the same one.
                if (Game1.camera.tileSelectorPosition != tcMouse) {
                    Game1.camera.greenTileScaleOffset = Globals.GREEN_TILE_HIGHLIGHT_SCALE_OFFSET_ON_SELECT_NEW_TILE;
                    SoundManager.I.playSound("sfx_selectBlip_q");
                }
                Game1.camera.tileSelectorPosition = tcMouse;
                // affecter highlights store
                highlightAvAffecters(ref Game1.camera.tileHighlightsGreen, ref Game1.camera.tileHighlightsGreenArrowBG, ref Game1.camera.tileHighlightsArrow, caster.ID, actionToCast, tcMouse);
            }

            // drawing the turn window
            if (Game1.camera.doTileHighlightsGreenContainTC(tcMouse)) {
                actEvaluateWindow.visible = false;
                string actorIDAtTarget = "";
                if (actorAtMouseTile != null) {
                    actorIDAtTarget = actorAtMouseTile.ID;
                    // For an invincible actor the tile is queried again, passing that actor's ID;
                    // the ID this returns is the one the evaluation and stats windows show.
                    if (actorAtMouseTile.isInvincible()) actorIDAtTarget = ZoneManager.I.getActorIDAt(tcMouse, true, actorIDAtTarget);
                }
                if (!String.IsNullOrEmpty(actorIDAtTarget)) {
                    if (caster != null) {
                        reassign_actEvaluateWindow(caster, ZoneManager.I.z.actors[actorIDAtTarget], Game1.camera.tileSelectorPosition);
                    }
                    reassign_targetStatsWindow(actorIDAtTarget);
                }
            }

            if (ControlsManager.I.commandPressed["lm"]) {

                // The caster turns toward the clicked tile unless the action has the
                // dontLookAtTarget property.
                if (!Data.actions[actionToCast].special.Contains(Action.specialProperty.dontLookAtTarget)) caster.lookAt(tcMouse.ToVector2());

                // A click is accepted when it lands on the tile last hovered as a valid target, or
                // on an affecter-only tile with no valid target. Any other click falls to the else
                // branch and cancels the prepared action.
                if (
                       lastTargetTC != null && tcMouse == lastTargetTC // make sure the player is clicking twice on the same tile
                    || Game1.camera.doTileHighlightsGreenContainTC(tcMouse) && !Game1.camera.tileHighlightsRed.Contains(tcMouse) // OR if the player is clicking and there's an av affecter on a tile where there is no valid target
                ) {
                    // Clicking an already selected tile removes it from the selection.
                    if (selectedTargets.Contains(tcMouse)) {
                        modifySelectedTargets(tcMouse, caster.ID, actionToCast, false);
                    }
                    else {
                        // When dashed-white tiles exist, only those tiles may be added; an empty
                        // dashed list allows any tile.
                        if (Game1.camera.tileHighlightsDashWhite.Count == 0 || Game1.camera.tileHighlightsDashWhite.Contains(tcMouse)) {
                            // If the clicked tile lies in the action's area from the caster's
                            // position and facing, that tile is added; otherwise the selector's
                            // tile, the last valid target hovered, is added.
                            if (ZoneManager.I.getTilesInAoE(caster.ID, Data.actions[actionToCast].aoe, caster.positionTC, caster.facingRot).Contains(tcMouse)) {
                                modifySelectedTargets(tcMouse, caster.ID, actionToCast, true);
                            }
                            else {
                                modifySelectedTargets(Game1.camera.tileSelectorPosition, caster.ID, actionToCast, true);
                            }
                        }
                        highlightAction(caster.ID, actionToCast); // re highlights, accounting for void tiles not being havling the center
                    }

                    // if enough has been selected, the player actually casts
                    if (selectedTargets.Count >= targetsToSelect) {
                        // remove the highlylight from the last thing that was selected to cast
                        if (ZoneManager.I.getActor(highlightActorID) != null) ZoneManager.I.getActor(highlightActorID).highlight = false;
                        highlightActorID = "";

                        executeSelectedAction(caster.ID, selectedTargets);
                    }
                    // if not, the game asks if they want to select another target
                    else {
                        askAboutSelectingMoreTargets();
                    }

                    refreshTimer = 0.5f;

                    // True tells the caller this click was consumed.
                    return true;
                }
                // if not the same tile, wipe the selection so that they can start over
                else clearPreparedAction(true, true);
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Returns true only when a left click on the green tile starts a move; every other path
        /// returns false, including the cancel and re-show branches.
        /// </summary>
        bool mouse_moveSelect(Actor actor) {

            // No move selection while an action target is being chosen.
            if (selectingActionTile) return false;

            if (ZoneManager.I.z.rollingPinStyle) {
                if (Game1.camera.isWorldTCAboveRollingPin(tcMouse)) {
                    Game1.setCursor("cancel");
                    return false;
                }
            }

            // change the cursour over the move highlight
            if (Game1.camera.tileHighlightsBlue.Contains(tcMouse) || Game1.camera.doTileHighlightsGreenContainTC(tcMouse)) {
                Game1.setCursor("feet");
            }
            else if (selectingMoveTile) { // if you're "moving", a cancel cursor is a surefire way to tell the player to stop
                Game1.setCursor("cancel");
            }

            if (!ControlsManager.I.anyMouseInteractionThisUpdate) return false;

            if (canActor(actor.ID, false, true)) { // check to see if the actor can move
                // The hovered blue tile becomes the only green tile. Earlier green tiles go back
                // into blue, and the hovered tile moves from blue to green. Example: green {A},
                // hover B: blue gains A and loses B, and green becomes {B}.
                if (Game1.camera.tileHighlightsBlue.Contains(tcMouse)) {
                    Game1.camera.tileSelectorVisible = true;
                    if (Game1.camera.tileSelectorPosition != tcMouse) {
                        Game1.camera.greenTileScaleOffset = Globals.GREEN_TILE_HIGHLIGHT_SCALE_OFFSET_ON_SELECT_NEW_TILE;
                        SoundManager.I.playSound("sfx_selectBlip_q");
                    }
                    Game1.camera.tileSelectorPosition = tcMouse;
                    Game1.camera.tileHighlightsBlue.AddRange(Game1.camera.tileHighlightsGreen);
                    Game1.camera.tileHighlightsGreen.Clear();
                    Game1.camera.tileHighlightsGreenArrowBG.Clear();
                    Game1.camera.tileHighlightsGreen.Add(tcMouse);
                    Game1.camera.tileHighlightsBlue.Remove(tcMouse);
                    // Runs after the highlight swap, so the preview is based on the tile now shown
                    // green.
                    hoverMoveSelection(actor, tcMouse);
                }

                if (ControlsManager.I.commandPressed["lm"] || ControlsManager.I.commandPressed["rm"]) {
                    // A click on lastTargetTC quits move selection; any other tile is judged
                    // below.
                    if (tcMouse != lastTargetTC) {

                        // they want to move!
                        if (Game1.camera.doTileHighlightsGreenContainTC(tcMouse) && ControlsManager.I.commandPressed["lm"]) {
                            executeSelectedMovement(actor.ID, tcMouse);
                            return true;
                        }
                        // they want to show the highlights again
                        else if (!selectingMoveTile && ControlsManager.I.commandPressed["rm"]) { 
                            showMovementTiles(actor.ID);
                            Game1.camera.tileSelectorVisible = false;
                        }
                        // they clicked aghain somewhere else entirely, reset
                        else clearPreparedAction(true, true);
                    }
                    // they want to quit out of selecting a move
                    else clearPreparedAction(true, true);
                }
            }

            return false;
        }

        /// <summary>
        /// Drives hover feedback in combat and build modes: the small info windows, a light-blue
        /// preview of the hovered actor's movement, swap highlighting and the hand cursor,
        /// tooltips, and action-mode target stats. In item mode the button cursor's tile replaces
        /// the mouse tile.
        /// </summary>
        void mouse_hoverActor_combat() {

            string actorID = ZoneManager.I.getActorIDAt(tcMouse, true, "", true, true);
            if (buttonCursor_itemMode) actorID = ZoneManager.I.getActorIDAt(buttonCursorAt_itemMode, true, "", true, true);

            // The small windows are left alone while a UI window is being interacted with.
            if (!windowInteracted) showSmallTabWindows(actorID); // handles the bottom left windows that are shown when a chracter is highlighted

            // highlighting a tile for actor movements
            bool checkToCalculateMoveableTiles = false;
            // The movement preview is considered when the current-turn actor can act, or in action
            // or build mode. A hovered actor whose invisible value (queried with true) is above
            // zero turns it off.
            if (ZoneManager.I.currentTurn != "" && canActor(ZoneManager.I.currentTurn)) checkToCalculateMoveableTiles = true;
            if (currentMode == gameMode.action || currentMode == gameMode.build) checkToCalculateMoveableTiles = true;

            Actor actorAtMouseTC = ZoneManager.I.getActor(actorID);
            if (actorAtMouseTC != null) {
                if (actorAtMouseTC.getActorValue(Data.avIndex_invisible, true) > 0) checkToCalculateMoveableTiles = false;
            }

            if (checkToCalculateMoveableTiles) {
                // show stats for other actors
                if (ControlsManager.I.anyMouseInteractionThisUpdate || ControlsManager.I.anyPadInteractionThisUpdate) {

                    // The preview is cleared on each mouse or pad interaction before it is
                    // rebuilt, so it never outlives the hover. It stays cleared when a window is
                    // being used.
                    Game1.camera.tileHighlightsLightBlue.Clear();
                    if (windowInteracted) return;

                    // For the current-turn actor the preview is skipped once a move is being
                    // chosen or the actor has already moved.
                    if (actorAtMouseTC != null && (ZoneManager.I.currentTurn != actorID || (!selectingMoveTile && !ZoneManager.I.currentTurnMoved))) { // you dont need these if you've already selected an action
                        
                        bool showMovement = false;
                        // Action mode previews only visible, non-incapacitated, non-controllable
                        // actors. Other modes preview any non-incapacitated actor that is visible
                        // or controllable, but not while an action tile is being chosen.
                        if (currentMode == gameMode.action) showMovement = !actorAtMouseTC.incapacitated && actorAtMouseTC.getActorValue(Data.avIndex_invisible, false) <= 0 && !actorAtMouseTC.controllable;
                        else showMovement = !selectingActionTile && !actorAtMouseTC.incapacitated && (actorAtMouseTC.getActorValue(Data.avIndex_invisible, false) <= 0 || actorAtMouseTC.controllable);

                        if (!actorAtMouseTC.canSeeStats()) showMovement = false;

                        // show other actor movements
                        if (showMovement) if (ZoneManager.I.getActor(actorID).positionTC == tcMouse || buttonCursor_itemMode) Game1.camera.tileHighlightsLightBlue.AddRange(ZoneManager.I.getActorMovementTC(actorAtMouseTC));
                    }
                }
            }

            if (actorAtMouseTC != null) {

                // Tries the hovered actor, then its rider (mountedBy), then its mount (mountedOn).
                // The first one that can be swapped to is highlighted and gets the pointing-hand
                // cursor.
                if (canCombatSwapToActor(actorAtMouseTC)) {
                    highlightAnActor(actorAtMouseTC.ID);
                    Game1.setCursor("handPoint", 4);
                }
                else if (canCombatSwapToActor(ZoneManager.I.getActor(actorAtMouseTC.mountedBy))) {
                    highlightAnActor(actorAtMouseTC.mountedBy);
                    Game1.setCursor("handPoint", 4);
                }
                else if (canCombatSwapToActor(ZoneManager.I.getActor(actorAtMouseTC.mountedOn))) {
                    highlightAnActor(actorAtMouseTC.mountedOn);
                    Game1.setCursor("handPoint", 4);
                }
            }

            // tooltip for actor
            if (UI.UIManager.tryTooltip()) {
                if (actorAtMouseTC != null) {
                    // Invisible actors get a tooltip only if they are controllable.
                    if (actorAtMouseTC.getActorValue(Data.avIndex_invisible, false) <= 0 || actorAtMouseTC.controllable) {
                        UI.UIManager.doTooltip(Vector2.Zero, actorAtMouseTC.getNameTooltip(true), actorAtMouseTC.getDescription(), actorAtMouseTC.getStatusEffectDescription(), "", 1f, 140f);
                    }
                }
            }

            // In action mode, hovering empty ground clears the target stats. An actor on a tile
            // outside the dashed-white and green sets gets its windows, a name tooltip and stats
            // here, since the targeting code handles those tiles.
            if (currentMode == gameMode.action) {
                if (actorID == "") reassign_targetStatsWindow("");
                if (actorID != "") {
                    if (!Game1.camera.tileHighlightsDashWhite.Contains(tcMouse) && !Game1.camera.doTileHighlightsGreenContainTC(tcMouse)) {
                        showSmallTabWindows(actorID);
                        UI.UIManager.doTooltip(Vector2.Zero, "", actorAtMouseTC.getNameTooltip(false));
                        reassign_targetStatsWindow(actorID);
                    }
                }
            }
        }

        #region build_mouse

        /// <summary>
        /// Runs the build editor for one frame. The order is: hover logic, then the trigger window
        /// (which takes all input while open), then actor and item drag-and-drop, then the active
        /// tool in lastClickMode, then scroll-wheel zoom, scale or height. Several branches return
        /// early so that a frame runs only one tool.
        /// </summary>
        void handleMouseInput_build(float elapsedTime, Actor playerActor) {

            if (!windowInteracted) {

                // Reset every frame before drag-and-drop runs.
                previousItemLocation = new TileCoord(9999, 9999);

                mouse_hoverActor_combat();

                #region mouse trigger
                
                // While the trigger window is open, mouse input goes only to trigger editing and
                // the hovered tile is shown as a debug string.
                if (buildTriggerWindow.visible) { // if the trigger window is open, control w/ this
                    Game1.debug_drawString("mousePos", tcMouse);
                    build_mouse_trigger(tcMouse);
                    return;
                }
                else {
                    Game1.debug_clearDrawString("mousePos");
                }
                
                #endregion

                // With a player actor, item drag-and-drop is tried when actor drag-and-drop
                // doesn't take the input. With no player actor, or when the actor drag did take
                // it, overseer mode tries both from TileCoord.One. Outside overseer mode the frame
                // ends there.
                if (playerActor != null && !mouse_actorDragAndDrop(playerActor.positionTC, true, ControlsManager.I.mousePos(), "lm")) {
                    if (mouse_itemDragAndDrop(playerActor.positionTC, ControlsManager.I.mousePos(), false, "lm")) return;
                }
                else if (ZoneManager.I.z.overseerMode) {
                    mouse_actorDragAndDrop(TileCoord.One, true, ControlsManager.I.mousePos(), "lm");
                    if (mouse_itemDragAndDrop(TileCoord.One, ControlsManager.I.mousePos(), false, "lm")) { return; }
                }
                else return;

                // Brushing runs while either button is held in terrain mode. With no tool set and
                // empty hands, it starts after a hold above 0.5. Left takes precedence over right.
                if ((lastClickMode == "terrain" && (ControlsManager.I.commandHeld["lm"] != 0 || ControlsManager.I.commandHeld["rm"] != 0))
                    || lastClickMode == "" && heldItems.numOfItem() == 0 && heldActor == null && (ControlsManager.I.commandHeld["lm"] > 0.5f || ControlsManager.I.commandHeld["rm"] > 0.5f)) {
                            if (ControlsManager.I.commandHeld["lm"] != 0)
                                build_brushTerrain(tcMouse, buildModeID_lm);
                            else if (ControlsManager.I.commandHeld["rm"] != 0) build_brushTerrain(tcMouse, buildModeID_rm);
                }
                else if (lastClickMode == "eyedropper") {

                    Game1.setCursor("eyedrop", 2);

                    // The left button loads the tile into the left-button slot and the right
                    // button into the right slot; either ends the frame.
                    if (ControlsManager.I.commandPressed["lm"]) {
                        build_eyedropTerrain(tcMouse, true);
                        return;
                    }
                    else if (ControlsManager.I.commandPressed["rm"]) {
                        build_eyedropTerrain(tcMouse, false);
                        return;
                    }
                }
                else if (lastClickMode == "fill") {

                    Game1.setCursor("fill", 2);

                    // Both checks are independent, so pressing both buttons in one frame fills
                    // with the left ID and then the right.
                    if (ControlsManager.I.commandPressed["lm"]) build_fillTerrain(tcMouse, buildModeID_lm);
                    if (ControlsManager.I.commandPressed["rm"]) build_fillTerrain(tcMouse, buildModeID_rm);
                }

                else if (lastClickMode == "stamp") { // stamping

                    Game1.setCursor("handClosed", 2);

                    // The grabZone special zone follows the mouse with its top-left corner on the
                    // hovered tile. Its footprint is drawn light red: a 3×2 zone at (10,4) covers
                    // x 10–12, y 4–5.
                    ZoneManager.SpecialZone grabbedSpecialZone = ZoneManager.I.getSpecialZone("grabZone");
                    if (grabbedSpecialZone != null) {
                        grabbedSpecialZone.position = tcMouse.ToVector2();
                        grabbedSpecialZone.targetPosition = tcMouse.ToVector2();
                        Game1.camera.tileHighlightsLightRed.Clear();
                        Game1.camera.tileHighlightsRedArrowBG.Clear();
                        for (int x = 0; x < grabbedSpecialZone.zone.sizeX; x++) {
                            for (int y = 0; y < grabbedSpecialZone.zone.sizeY; y++)
                                Game1.camera.tileHighlightsLightRed.Add(new TileCoord(tcMouse.X + x, tcMouse.Y + y));
                        }
                    }

                    if (ControlsManager.I.commandPressed["lm"]) { /// LMSTAMP
                        if (grabbedSpecialZone != null) {
                            // Left and right stamps differ only in the first flag passed to
                            // mergeSpecialZone. A loaded set piece changes the last flag, and the
                            // set-piece ID is cleared after either stamp.
                            bool wasItSetPiece = build_specialZone_setPieceID != "";
                            ZoneManager.I.mergeSpecialZone(grabbedSpecialZone, TileCoord.Zero, TileCoord.Zero, true, true, false, true, !wasItSetPiece);
                            build_specialZone_setPieceID = "";
                        }
                        return;
                    }
                    else if (ControlsManager.I.commandPressed["rm"]) { /// RMSTAMP
                        if (grabbedSpecialZone != null) {
                            bool wasItSetPiece = build_specialZone_setPieceID != "";
                            ZoneManager.I.mergeSpecialZone(grabbedSpecialZone, TileCoord.Zero, TileCoord.Zero, false, true, false, true, !wasItSetPiece);
                            build_specialZone_setPieceID = "";
                        }
                        return;
                    }
                    else if (!carryingGrabSpecialZone) {

                        // The scroll wheel cycles set pieces only when no grabbed region is being
                        // carried.
                        if (ControlsManager.I.scrollWheelChange != 0) {
                            // collect the set pieces usable in build mode so we can cycle them
                            List<string> setPieces = new List<string>();
                            // The list is rebuilt on every scroll from set pieces marked usable in
                            // build mode; the scroll's sign picks the direction.
                            foreach (string ID in Data.setPieces.Keys) if (Data.setPieces[ID].usableInBuildMode) setPieces.Add(Data.setPieces[ID].zoneName);

                            // rotate the stamp
                            build_specialZone_setPieceID = Data.getNextInList(setPieces, build_specialZone_setPieceID, Math.Sign(ControlsManager.I.scrollWheelChange));

                            // load the zone
                            ZoneManager.I.clearSpecialZone("grabZone");
                            ZoneManager.SpecialZone setPieceSpecialZone = ZoneManager.I.loadSpecialZone(build_specialZone_setPieceID, true);
                            // The loaded zone is renamed grabZone so the stamp code above finds it
                            // next frame.
                            if (setPieceSpecialZone != null) setPieceSpecialZone.zone.ID = "grabZone";

                            return;
                        }
                    }
                }

                else {
                    // Grab tool: a press records the corner, a hold draws the red rectangle from
                    // that corner to the mouse, and a release copies the area into a carried zone
                    // and switches to stamp.
                    if (lastClickMode == "grab") {

                        Game1.setCursor("handOpen", 2);

                        if (ControlsManager.I.commandPressed["lm"]) {
                            tc_grabDrag = tcMouse;
                        }
                        if (ControlsManager.I.commandHeld["lm"] > 0) { /// OKBUT YOU'RE HOLDING DOWN THE MOUSE

                            Game1.setCursor("handClosed", 3);

                            Game1.camera.tileHighlightsRed.Clear();
                            // The loops fill only when the mouse is right of and below the corner;
                            // otherwise the rectangle stays empty.
                            for (int x = tc_grabDrag.X; x <= tcMouse.X; x++) {
                                for (int y = tc_grabDrag.Y; y <= tcMouse.Y; y++)
                                    Game1.camera.tileHighlightsRed.Add(new TileCoord(x, y));
                            }
                        }
                        if (ControlsManager.I.commandReleased["lm"]) { /// YOU LET GO
                            // The release switches to stamp mode even when no region is built,
                            // such as when the mouse ended up left of or above the corner.
                            carryingGrabSpecialZone = true;
                            lastClickMode = "stamp";

                            // grab zone
                            if (tc_grabDrag != null && tc_grabDrag.X <= tcMouse.X && tc_grabDrag.Y <= tcMouse.Y) {

                                // The size is inclusive of both corners: a corner at (2,3) and the
                                // mouse at (5,4) give a 4×2 zone.
                                Zone z = new Zone("grabZone", 1 + tcMouse.X - tc_grabDrag.X, 1 + tcMouse.Y - tc_grabDrag.Y, "c_dirt1");
                                ZoneManager.SpecialZone specialZone = ZoneManager.I.addSpecialZone(z);
                                specialZone.position = tc_grabDrag.ToVector2();
                                specialZone.shouldFlicker = true;
                                // The merge runs before the source tiles are cleared below.
                                ZoneManager.I.mergeSpecialZone(specialZone, TileCoord.Zero, TileCoord.Zero, true, false, false, true, true);
                                // if ctrl is not being held, the grabbed area is cleared
                                if (ControlsManager.I.commandHeld["Ctrl"] <= 0) {
                                    foreach (TileCoord tc in Game1.camera.tileHighlightsRed) {
                                        ZoneManager.I.changeTileToNewTerrainType(tc.X, tc.Y, ZoneManager.I.z, "c_dirt1"); //replace the terrain
                                        ZoneManager.I.removeItems(tc, ItemType.specialProperty.none, ItemType.specialProperty.none, false); // replace items
                                    }
                                }

                                Game1.camera.tileHighlightsRed.Clear();
                                Game1.camera.tileHighlightsRedArrowBG.Clear();
                                tc_grabDrag = null;
                            }
                        }

                        return;
                    }

                    // Middle hold erases items on an unoccupied tile when nothing is held. Roofs
                    // are spared while roofs are hidden.
                    if (ControlsManager.I.commandHeld["mm"] != 0) { /// < middle mouse

                        if (heldItems.numOfItem() == 0 && heldActor == null && !ZoneManager.I.isTileOccupied(tcMouse)) {
                            if (Game1.camera.drawRoofs) ZoneManager.I.removeItems(tcMouse);
                            else ZoneManager.I.removeItems(tcMouse, ItemType.specialProperty.none, ItemType.specialProperty.roof);
                            lastClickMode = "eraseItems";
                        }
                    }
                    else if (ControlsManager.I.commandHeld["lm"] <= 0 && ControlsManager.I.commandHeld["rm"] <= 0 && ControlsManager.I.commandHeld["mm"] <= 0) {
                        carryingGrabSpecialZone = false;
                        lastClickMode = "";
                    }
                }

                // terrain modification
                bool isRoof = false;
                // isRoof becomes true if any item is on the tile while roofs are drawn, or if any
                // item is neither a roof nor hidden under roofs. Either case keeps a click on the
                // tile from starting terrain editing.
                foreach (Item item in ZoneManager.I.z.getTileAt(tcMouse).items) {
                    bool propertyRequired = (!Data.itemTypes_array[item.IDnum].invisibleUnderRoofs && !Data.itemTypes_array[item.IDnum].roof);
                    if (Game1.camera.drawRoofs || propertyRequired) {
                        isRoof = true;
                        break;
                    }
                }

                // A fresh click with empty hands, no actor under the cursor and no such item sets
                // terrain mode, and brushing starts from the next frame.
                if (heldItems.numOfItem() == 0 && heldActor == null && (ControlsManager.I.commandPressed["lm"] || ControlsManager.I.commandPressed["rm"])) { //seee if user is trying to click items
                    if (String.IsNullOrEmpty(Game1.camera.getActorIDAtScreenPosition(ControlsManager.I.mousePos()))) { //if not actor
                        if (!isRoof) {
                            lastClickMode = "terrain"; // interpret the click as terrain editing
                        }
                    }
                }

                // set tile heights
                if (ControlsManager.I.commandHeld["Alt"] > 0) {
                    // With Alt held, scrolling up sets screen scale 2 and scrolling down sets 1.
                    if (ControlsManager.I.scrollWheelChange > 0) Globals.screenScale = 2;
                    else if (ControlsManager.I.scrollWheelChange < 0) Globals.screenScale = 1;
                }
                else if (ControlsManager.I.commandHeld["Ctrl"] > 0) {
                    if (ControlsManager.I.scrollWheelChange > 0) {
                        // Ctrl zoom steps by 1 and is clamped to 0.75–6. From 0.75, scrolling up
                        // goes to 1, not 1.75. From 1, scrolling down gives 0, which the clamp
                        // raises to 0.75.
                        if (Game1.camera.targetScale == 0.75f) Game1.camera.targetScale = 1;
                        else Game1.camera.targetScale++;
                    }
                    else if (ControlsManager.I.scrollWheelChange < 0) Game1.camera.targetScale--; ;
                    Game1.camera.targetScale = Math.Max(Game1.camera.targetScale, 0.75f);
                    Game1.camera.targetScale = Math.Min(Game1.camera.targetScale, 6);
                }
                else {
                    // Plain scrolling changes the paint height only with empty hands and no active
                    // tool.
                    if (heldItems.numOfItem() == 0 && lastClickMode == "") {
                        if (ControlsManager.I.scrollWheelChange > 0) buildMode_height++;
                        else if (ControlsManager.I.scrollWheelChange < 0) buildMode_height--;
                    }

                    // The paint height is kept within ±94 whichever branch ran.
                    int hc = 94;
                    if (buildMode_height < -hc) buildMode_height = -hc;
                    if (buildMode_height > hc) buildMode_height = hc;
                }
            }
        }

        /// <summary>
        /// Paints one tile and records its old terrain and height in the three recentlyChanged
        /// lists. The lists are appended together, so one index describes one change.
        /// </summary>
        void build_changeTerrain(TileCoord tcMouse, string buildID) {
            // bounds
            if (ZoneManager.I.checkForZoneBounds(ref tcMouse)) return;
            if (lastClickMode == "grab") return;

            // height
            int previousHeight = ZoneManager.I.z.tiles[tcMouse.X, tcMouse.Y].height;
            // The old height is captured first so the undo lists can restore it. The new height is
            // written below even when the terrain ID already matches, so painting the same terrain
            // still reshapes the tile.
            bool didHeightChange = previousHeight != buildMode_height;

            // real tile change
            if (ZoneManager.I.z.tiles[tcMouse.X, tcMouse.Y].terrainTypeID != buildID || didHeightChange) {

                TileCoord tc = TileCoord.Zero;
                // Nothing is painted while items are held or an item sits under the cursor's
                // screen position. That check uses the cursor, not the tile being painted, so it
                // applies to every tile of a brush stroke.
                if (heldItems.numOfItem() == 0 && Game1.camera.getItemAtScreenPosition(ControlsManager.I.mousePos(), ref tc) == null) {
                    recentlyChangedTiles.Add(tcMouse);
                    recentlyChangedTileIDs.Add(ZoneManager.I.z.tiles[tcMouse.X, tcMouse.Y].terrainTypeID);
                    recentlyChangedTileHeights.Add(previousHeight);
                    ZoneManager.I.z.tiles[tcMouse.X, tcMouse.Y].height = buildMode_height;
                    // The final argument is true only for brush sizes below 8.
                    ZoneManager.I.changeTileToNewTerrainType(tcMouse.X, tcMouse.Y, ZoneManager.I.z, buildID, didHeightChange, build_brushSize < 8);

                    if (minimapWindow.visible) refreshMinimap();
                }
            }
        }

        /// <summary>
        /// Paints the centre and eight rays of length build_brushSize: along both axes and both
        /// diagonals. Size 2 makes 17 tile calls, for example (3,3) to (5,5) on the diagonal, but
        /// skips tiles such as (4,3).
        /// </summary>
        void build_brushTerrain(TileCoord tcMouse, string buildID) {

            if (lastClickMode == "grab") return;

            build_changeTerrain(tcMouse, buildID);

            if (build_brushSize > 0) {
                // square brush  -- you don't need to worry about z since it checks for bounds
                for (int i = 1; i <= build_brushSize; i++) {
                    build_changeTerrain(new TileCoord(tcMouse.X + i, tcMouse.Y), buildID);
                    build_changeTerrain(new TileCoord(tcMouse.X + i, tcMouse.Y + i), buildID);
                    build_changeTerrain(new TileCoord(tcMouse.X, tcMouse.Y + i), buildID);
                    build_changeTerrain(new TileCoord(tcMouse.X - i, tcMouse.Y), buildID);
                    build_changeTerrain(new TileCoord(tcMouse.X - i, tcMouse.Y - i), buildID);
                    build_changeTerrain(new TileCoord(tcMouse.X, tcMouse.Y - i), buildID);
                    build_changeTerrain(new TileCoord(tcMouse.X + i, tcMouse.Y - i), buildID);
                    build_changeTerrain(new TileCoord(tcMouse.X - i, tcMouse.Y + i), buildID);
                }
            }
        }

        /// <summary>
        /// Replaces every tile in the "fill" area around the click that has the clicked tile's
        /// terrain. It does nothing if the terrain already matches or items are held.
        /// </summary>
        void build_fillTerrain(TileCoord tcMouse, string buildID) {

            string previousID = ZoneManager.I.z.tiles[tcMouse.X, tcMouse.Y].terrainTypeID;

            if (previousID != buildID) {

                if (heldItems.numOfItem() == 0) {

                    AreaOfEffect aoe = Data.AoE["fill"];
                    // The area is taken from the click with a -360 facing. Tiles are then filtered
                    // in place.
                    List<TileCoord> tiles = ZoneManager.I.getTilesInAoE(ref aoe, tcMouse, -360, -1);

                    for (int i = 0; i < tiles.Count; i++) {

                        // skip tiles that aren't the terrain being replaced
                        if (ZoneManager.I.z.getTileAt(tiles[i]).terrainTypeID != previousID) {
                            // Decrementing i after RemoveAt keeps the loop on the element that
                            // shifted into slot i.
                            tiles.RemoveAt(i); i--;
                        }
                        else {
                            recentlyChangedTiles.Add(tiles[i]);
                            recentlyChangedTileIDs.Add(previousID);
                            // The height recorded is the current one, since filling changes only
                            // the terrain ID.
                            recentlyChangedTileHeights.Add(ZoneManager.I.getTile(tiles[i]).height);
                            ZoneManager.I.changeTileToNewTerrainType(tiles[i].X, tiles[i].Y, ZoneManager.I.z, buildID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the left or right brush to the clicked tile's terrain and copies its height, so the
        /// next stroke matches the sampled tile.
        /// </summary>
        void build_eyedropTerrain(TileCoord tcMouse, bool lm) {
            if (lm) handleUIPartInput("assignBuild_lm", ZoneManager.I.z.getTileAt(tcMouse).terrainTypeID);
            else handleUIPartInput("assignBuild_rm", ZoneManager.I.z.getTileAt(tcMouse).terrainTypeID);

            buildMode_height = ZoneManager.I.z.tiles[tcMouse.X, tcMouse.Y].height;
        }

        /// <summary>
        /// Edits trigger areas, each a rectangle stored as the same index in topLeft and btmRight.
        /// A left release picks a trigger, a right press adds an area, left actions resize or
        /// switch, and the middle button deletes.
        /// </summary>
        void build_mouse_trigger(TileCoord tcMouse) {

            if (ZoneManager.I.checkForZoneBounds(ref tcMouse)) return;
            Game1.setCursor("target", 5);

            //clear mode
            if (ControlsManager.I.commandHeld["lm"] <= 0 && ControlsManager.I.commandHeld["rm"] <= 0 && ControlsManager.I.commandHeld["mm"] <= 0) {
                lastClickMode = "";
            }

            // select which trigger to edit
            if (currentTrigger == null) {
                // With no trigger selected, releasing the left button inside any trigger's area
                // opens that trigger with the clicked area selected.
                if (ControlsManager.I.commandReleased["lm"]) {
                    foreach (Trigger trigger in ZoneManager.I.z.triggers) {
                        if (trigger.isV2InTriggerArea(tcMouse.ToVector2())) {
                            lastClickMode = "triggerAssign";
                            assignTriggerToWindow(trigger);
                            indexOfTriggerAreaBeingAssigned = trigger.indexOfTriggeringArea(tcMouse.ToVector2());
                            return; // this stops the multiple assignment problem
                        }
                    }
                }
            }

            // place range
            if (currentTrigger != null) {

                // Pulls the area index back to the last area if it is past the end of the list.
                if (currentTrigger.topLeft.Count <= indexOfTriggerAreaBeingAssigned) indexOfTriggerAreaBeingAssigned = currentTrigger.topLeft.Count - 1;

                // A right press adds a 1×1 area at the mouse and selects it; holding right then
                // drags its bottom-right corner.
                if (ControlsManager.I.commandPressed["rm"]) {
                    currentTrigger.topLeft.Add(tcMouse);
                    currentTrigger.btmRight.Add(tcMouse);

                    indexOfTriggerAreaBeingAssigned = currentTrigger.topLeft.Count - 1;
                }
                
                // A left press inside another trigger switches to it. A press inside one of the
                // current trigger's areas selects that area and sets triggerAssign, so no corner
                // moves while the button stays down.
                if (ControlsManager.I.commandPressed["lm"]) {

                    foreach (Trigger trigger in ZoneManager.I.z.triggers) {
                        if (trigger != currentTrigger && trigger.isV2InTriggerArea(tcMouse.ToVector2())) {
                            lastClickMode = "triggerAssign";
                            assignTriggerToWindow(trigger);
                            indexOfTriggerAreaBeingAssigned = trigger.indexOfTriggeringArea(tcMouse.ToVector2());
                            return; // this stops the multiple assignment problem
                        }
                    }

                    if (currentTrigger.isV2InTriggerArea(tcMouse.ToVector2())) {
                        lastClickMode = "triggerAssign";
                        indexOfTriggerAreaBeingAssigned = currentTrigger.indexOfTriggeringArea(tcMouse.ToVector2());
                    }
                }

                if (lastClickMode != "triggerAssign") {

                    // A left press moves the top-left corner. If the rectangle is inverted, the
                    // old bottom-right becomes the top-left and the mouse becomes the
                    // bottom-right. Example: (2,2)–(5,5), press at (1,1) gives (1,1)–(5,5).
                    if (ControlsManager.I.commandPressed["lm"]) {
                        if (currentTrigger.btmRight[indexOfTriggerAreaBeingAssigned].X < currentTrigger.topLeft[indexOfTriggerAreaBeingAssigned].X || currentTrigger.btmRight[indexOfTriggerAreaBeingAssigned].Y < currentTrigger.topLeft[indexOfTriggerAreaBeingAssigned].Y) {
                            currentTrigger.topLeft[indexOfTriggerAreaBeingAssigned] = currentTrigger.btmRight[indexOfTriggerAreaBeingAssigned];
                            currentTrigger.btmRight[indexOfTriggerAreaBeingAssigned] = tcMouse;
                        }
                        else currentTrigger.topLeft[indexOfTriggerAreaBeingAssigned] = tcMouse;
                    }
                    else if (ControlsManager.I.commandHeld["lm"] > 0 || ControlsManager.I.commandHeld["rm"] > 0) {
                        // A held button moves the bottom-right corner, with the mirrored swap when
                        // inverted. Example: (1,1)–(5,5), drag to (6,7) gives (1,1)–(6,7).
                        if (currentTrigger.topLeft[indexOfTriggerAreaBeingAssigned].X > currentTrigger.btmRight[indexOfTriggerAreaBeingAssigned].X || currentTrigger.topLeft[indexOfTriggerAreaBeingAssigned].Y > currentTrigger.btmRight[indexOfTriggerAreaBeingAssigned].Y) {
                            currentTrigger.btmRight[indexOfTriggerAreaBeingAssigned] = currentTrigger.topLeft[indexOfTriggerAreaBeingAssigned];
                            currentTrigger.topLeft[indexOfTriggerAreaBeingAssigned] = tcMouse;
                        }
                        else currentTrigger.btmRight[indexOfTriggerAreaBeingAssigned] = tcMouse;
                    }
                }
            }

            // delete range
            if (currentTrigger != null) {
                // A middle press deletes the area under the mouse, unless it is the trigger's only
                // area.
                if (ControlsManager.I.commandPressed["mm"]) {
                    // you can delete the range that you clicked on only as long as it isn't the last range
                    if (currentTrigger.isV2InTriggerArea(tcMouse.ToVector2())) {
                        int index = currentTrigger.indexOfTriggeringArea(tcMouse.ToVector2());
                        if (currentTrigger.topLeft.Count > 1) {
                            currentTrigger.topLeft.RemoveAt(index);
                            currentTrigger.btmRight.RemoveAt(index);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
