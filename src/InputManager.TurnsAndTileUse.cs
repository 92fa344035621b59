/*
 * Handles the player's per-turn combat UI, reach tests and tile interaction for the input layer.
 * nextTurnStarted resets per-turn state and windows for the new current actor and restores any
 * earlier move from that actor's saved state. currentTurnEnding clears the ending actor's saved
 * combat state and marks its mount as already moved. update_combatCommandsWindow then refreshes
 * the move and undo buttons, the item-use fade and the facing arrows from flags such as
 * combat_justMoved and currentActionIsItemManipulation and from the ZoneManager turn flags.
 * checkIfCanReachTileCoordInCurrentMode decides by mode whether a tile is within reach and line of
 * sight, and tryUsingAtTileCoord performs the use: containers, talking, triggers, pushing,
 * mounting and looting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Tactics.UI;
using Microsoft.Xna.Framework.Input;

namespace Tactics
{
    public sealed partial class InputManager
    {
        #region core methods


        /// <summary>
        /// Re-derives the combat command and quickslot window state for the current actor on each
        /// call. refreshExpensiveStuff only gates the movement-range tile search, so callers can
        /// refresh the cheap visual state more often than the AoE lookup.
        /// </summary>
        private void update_combatCommandsWindow(bool refreshExpensiveStuff)
        {
            // Any of the three hide flags hides the command window and skips all other updates, so
            // the quickslot borders and fade keep whatever state they last had.
            if (hideQuickslots || HIDECOMBATUIALLATIME || ACTUALLYHIDEQUICKSLOTSANDCHARSTATSFORGORRAMREAL)
                combatCommandsWindow.visible = false;
            else
            {
                // don't do anything if currently selecting tile.
                if (selectingActionTile || selectingMoveTile)
                    return;

                // The empty-string check on currentTurn comes before getActor, so no lookup is
                // made when nobody holds the turn. For non-controllable actors nothing in this
                // branch runs and the window keeps its previous visibility.
                if (currentMode == gameMode.combat && ZoneManager.I.currentTurn != "" && ZoneManager.I.getActor(ZoneManager.I.currentTurn).isControllable())
                {
                    Actor a = ZoneManager.I.getActor(ZoneManager.I.currentTurn);

                    // Icon precedence: blocked (immobilised, or no move distance left) beats
                    // bleeding, which beats the normal icon. An immobilised, bleeding actor
                    // therefore shows the blocked icon.
                    if (a.getActorValue("immob") > 0 || a.getActorValue(Data.avIndex_moveDistance) <= 0)
                        combatCommands_moveButton.texture = "nes_moveIcon_blocked";
                    else if (a.getActorValue(Data.avIndex_bleed) > 0)
                        combatCommands_moveButton.texture = "nes_moveIcon_bleed";
                    else
                        combatCommands_moveButton.texture = "nes_moveIcon";

                    // Range highlights are added only once any pending action delay has run out.
                    if (ZoneManager.I.delayUntilNextAction <= 0)
                    {
                        if (refreshExpensiveStuff)
                        {
                            // The highlights are added only when all three highlight lists are
                            // empty. Without this, every expensive refresh would append the same
                            // movement tiles again. nextTurnStarted clears the faint list so that
                            // a new actor gets fresh tiles.
                            if (Game1.camera.tileHighlightsFaintBlue.Count <= 0 && Game1.camera.tileHighlightsBlue.Count <= 0 && Game1.camera.tileHighlightsRed.Count <= 0 && !ZoneManager.I.currentTurnMoved && a.isAbleToMove())
                            {
                                Game1.camera.tileHighlightsFaintBlue.AddRange(ZoneManager.I.getTilesInAoE(ZoneManager.I.currentTurn, a.movementAoE, a.positionTC, a.facingRot));
                            }
                        }
                    }

                    // Reached for every controllable current actor, whether or not the range tiles
                    // were refreshed.
                    combatCommandsWindow.visible = true;

                    Tactics.UI.UIManager.I.bringWindowToFront("quickslotWindow");
                    // The Z/X fade starts hidden on every call. It is shown again below only when
                    // the actor has acted and item use would cost an action.
                    quickslotWindow.uiPartsDict["invZXFade"].visible = false;
                    
                    // Light borders are the default and are swapped for the dark variants below
                    // once the turn's action is spent.
                    quickslotWindow.borderSetTexture = "ui_playerBorder";
                    inventory.borderSetTexture = "ui_itemQslotBorder";

                    // The fade covers 288 pixels of quickslots, narrowed to 64 in boat zones.
                    quickslotWindow.uiPartsDict["invZXFade"].size.X = 288f;
                    if (ZoneManager.I.z.boatZone)
                        quickslotWindow.uiPartsDict["invZXFade"].size.X = 64f;

                    // A spent action darkens the quickslot border even when items can still be
                    // handled for free.
                    if (ZoneManager.I.currentTurnActed)
                    {
                        // The dark border is set here before the item check, so it applies whether
                        // or not the fade is shown.
                        quickslotWindow.borderSetTexture = "ui_playerBorderDark";

                        // show Z and X faded out if player can't use items.
                        if (!currentActionIsItemManipulation && !canManipItemsWithoutUsingCombatAction(ZoneManager.I.getCurrentActor(), null))
                        {
                            // The width is set again inside this branch, so the boat-zone width
                            // above is overwritten here. Only the actor type's ability to carry
                            // items or weapons narrows it to 64.
                            quickslotWindow.uiPartsDict["invZXFade"].size.X = 288f;
                            if (!Data.actorTypes_array[ZoneManager.I.getCurrentActor().actorTypeIDnum].canCarryItemsOrWeapons)
                                quickslotWindow.uiPartsDict["invZXFade"].size.X = 64f;

                            quickslotWindow.uiPartsDict["invZXFade"].visible = true;
                            // The fade is brought forward first and the hand and both item parts
                            // after it, so those four parts end up ordered in front of the fade.
                            quickslotWindow.bringUIPartToFront("invZXFade");
                            quickslotWindow.bringUIPartToFront("favoredHand");
                            quickslotWindow.bringUIPartToFront("item1");
                            quickslotWindow.bringUIPartToFront("item2");
                            inventory.borderSetTexture = "ui_itemQslotBorderDark";
                        }
                    }


                    // The move button accepts input only while it is not disabled.
                    combatCommands_moveButton.interactive = !combatCommands_moveButton.disabled;

                    // Undo is offered only when movement is already locked and the move happened
                    // this turn. The controller cursor is then pointed at undo instead of the move
                    // button, and the two flags are swapped back otherwise.
                    if (combatCommands_moveButton.disabled && combat_justMoved)
                    {
                        combatCommandsWindow.uiPartsDict["undoMoveButton"].visible = true;
                        combatCommandsWindow.uiPartsDict["undoMoveButton"].canBePointedAtByButtonCursor = true;
                        combatCommandsWindow.uiPartsDict["moveButton"].canBePointedAtByButtonCursor = false;
                    }
                    else
                    {
                        combatCommandsWindow.uiPartsDict["undoMoveButton"].visible = false;
                        combatCommandsWindow.uiPartsDict["undoMoveButton"].canBePointedAtByButtonCursor = false;
                        combatCommandsWindow.uiPartsDict["moveButton"].canBePointedAtByButtonCursor = true;

                    }

                    // The disabled overlay is reset and then shown only while moveButton is
                    // disabled, so it always follows the button's current state.
                    combatCommandsWindow.uiPartsDict["moveBtn_disabled"].visible = false;
                    if (((Button)combatCommandsWindow.uiPartsDict["moveButton"]).disabled)
                        combatCommandsWindow.uiPartsDict["moveBtn_disabled"].visible = true;

                    // Facing arrows appear automatically only when the actor has both acted and
                    // moved, is standing still, holds no items or actor, is not mid item action,
                    // and no delay is pending. At that point choosing a facing is the only step
                    // left.
                    if (ZoneManager.I.currentTurnActed && ZoneManager.I.currentTurnMoved && a.movement == Vector2.Zero && heldItems.numOfItem() == 0 && heldActor == null && !currentActionIsItemManipulation && ZoneManager.I.delayUntilNextAction <= 0)
                    {
                        showFacingArrows(false);
                    }
                    else
                    {
                        // Otherwise the arrows are hidden unless the player opened them manually.
                        if (!manualToggle_showFacingArrows)
                            facingArrowWindow.visible = false;

                    }                   
                }
            }
        }


        /// <summary>
        /// Hides the facing arrows and also clears the manual toggle, so the automatic check in
        /// update_combatCommandsWindow is free to hide them again.
        /// </summary>
        private void hideFacingArrows()
        {
            facingArrowWindow.visible = false;
            manualToggle_showFacingArrows = false;
        }


        #endregion
        #region end- and start-turn methods

        /// <summary>
        /// Runs for the actor whose turn is ending. It does nothing when there is no current actor,
        /// and with applyEndTurnEffects false it only leaves examine mode.
        /// </summary>
        public void currentTurnEnding(bool applyEndTurnEffects)
        {
            // this function resets anything that might need to reset at the end of this actor's turn.
            Actor actorWhoseTurnIsEnding = ZoneManager.I.getCurrentActor();
            // The null check comes first, so examineMode stays as it is when nobody holds the
            // turn.
            if (actorWhoseTurnIsEnding == null)
                return;
            examineMode = false;
            if (applyEndTurnEffects)
            {
                // The mount is the actor currently ridden, or, if the rider got off during this
                // turn, the one it rode before moving.
                Actor mountActor = ZoneManager.I.getActor(actorWhoseTurnIsEnding.mountedOn);
                if (mountActor == null)
                    if (actorWhoseTurnIsEnding.state.mountedOnBeforeMoving != "")
                        mountActor = ZoneManager.I.getActor(actorWhoseTurnIsEnding.state.mountedOnBeforeMoving);

                // Only a mountable actor type with a saved pre-move position is updated. Its undo
                // snapshot is cleared, using NegativeOne for the position and -360 for the facing.
                if (mountActor != null) if (Data.actorTypes_array[mountActor.actorTypeIDnum].canBeMounted) if (mountActor.state.positionBeforeMoving != TileCoord.NegativeOne)
                        {
                            mountActor.state.positionBeforeMoving = TileCoord.NegativeOne;
                            // The mount's pre-move mount record is set to whatever that mount
                            // itself is riding.
                            mountActor.state.mountedOnBeforeMoving = mountActor.mountedOn;
                            mountActor.state.facingRotBeforeMoving = -360;
                            // nextTurnStarted reads alreadyMoved above 0 as a reason to treat this
                            // mount's next turn as already moved.
                            mountActor.applyAVEffect("alreadyMoved", 1, 1);
                        }

                // The ending actor's own combat state is cleared last, after the mount lookup
                // above has read its mountedOnBeforeMoving.
                actorWhoseTurnIsEnding.state.clearCombatState(actorWhoseTurnIsEnding.mountedOn);
            }            
        }
        
                
        /// <summary>
        /// Resets per-turn UI and input state for the actor now holding the turn, then sets up the
        /// controllable or AI-specific windows and tutorials.
        /// </summary>
        public void nextTurnStarted()
        {
            // shifts round 2 to round 1 on the combat turn UI and matches act timers so you can see what's going to happen next.
            turnOrder_matchActTimers();            
            // The path, manual arrow toggle and faint highlights are cleared, so
            // update_combatCommandsWindow recomputes the range tiles for the new actor.
            selectedPath.Clear();
            manualToggle_showFacingArrows = false;
            Game1.camera.tileHighlightsFaintBlue.Clear();

            // The turn-order grids slide left by 42 only when the turn actually changed from a
            // real previous turn. The >= test allows one last step below the threshold: with a
            // threshold of 0, a grid at 42 moves to 0, then to -42, and then stops.
            if (ZoneManager.I.currentTurn != ZoneManager.I.previousTurn && ZoneManager.I.previousTurn != "")
                if (turnOrder_selectGrid.position.X >= turnOrder_select_Xpos)
                {
                    turnOrder_selectGrid.position.X -= 42f;
                    turnOrder_timeGrid.position.X -= 42f;
                    turnOrder_bgGrid.position.X -= 42f;
                }

            // The tile counter starts at zero and is restored below from the actor's saved state
            // if it had already moved this turn.
            tilesMovedThisTurn = 0;

            clearPreparedAction(true, true, true);
            clearAllContainerUIs(false);


            // Everything below is skipped when no actor holds the turn.
            if (ZoneManager.I.currentTurn != "")
            {
                Actor a = ZoneManager.I.getCurrentActor();
                currentActionIsItemManipulation = false;
                charStatsWindow.visible = true;
                reassign_charStatsWindow(ZoneManager.I.currentTurn);
                
                hide_targetStatsWindow(true);

                Game1.camera.pointCameraAt(ZoneManager.I.currentTurn, false);

                // Both windows start hidden and are shown again only for controllable actors when
                // the hide flags are off.
                combatCommandsWindow.visible = false;
                quickslotWindow.visible = false;

                // This picks up the alreadyMoved value that currentTurnEnding applies to mounts.
                if (a.getActorValue("alreadyMoved") > 0)
                    ZoneManager.I.currentTurnMoved = true;

                if (a.isControllable())
                {

                        // The inventory parts are rebound only when the first part shows another
                        // actor. Every element of inventory.uiParts must be a UIActorContent,
                        // because both the cast and the foreach convert each part to that type.
                        if (ZoneManager.I.currentTurn != ((UIActorContent)inventory.uiParts[0]).value)
                        {
                            foreach (UIActorContent i in inventory.uiParts)
                                i.value = ZoneManager.I.currentTurn;
                        }
                    

                    reassignQuickslotAbilities(ZoneManager.I.currentTurn);

                    if (!hideQuickslots && !HIDECOMBATUIALLATIME)
                    {
                        quickslotWindow.visible = true;
                        combatCommandsWindow.visible = true;
                    }

                    // Both buttons are enabled here. The move button's final state is set again
                    // after the moved checks below.
                    combatCommands_moveButton.disabled = false;
                    combatCommands_endButton.disabled = false;

                    assignFavoredHand(ZoneManager.I.currentTurn, -1, false, true);

                    if (!a.incapacitated)
                    {
                        // The pointer arrow is placed one unit above the actor, and it and the
                        // leader-change effect are skipped for incapacitated actors.
                        Camera.addFXtoQueue("pointerArrow", a.position - new Vector2(0, 1), "White");
                        playPartyLeaderChangeFX(a, true);
                    }

                    combat_justMoved = false;
                    // A saved pre-move position means this actor already moved this turn. Its
                    // moved state and tile count are restored, and combat_justMoved lets
                    // update_combatCommandsWindow offer undo.
                    if (a.state.positionBeforeMoving != TileCoord.NegativeOne)
                    {
                        ZoneManager.I.currentTurnMoved = true;
                        combat_justMoved = true;
                        combatCommands_moveButton.disabled = true;
                        tilesMovedThisTurn = a.state.tilesMovedThisTurn;
                    }

                    // An actor that has not moved gets the move button pressed automatically after
                    // 0.15 seconds, unless a confirm window is open.
                    if (!ZoneManager.I.currentTurnMoved)
                        if (!confirmWindow.visible)
                            Tactics.UI.UIManager.I.timer(0.15f, "moveButton_auto");

                    
                    // Final word on the move button: it is locked exactly when the turn already
                    // counts as moved.
                    combatCommands_moveButton.disabled = ZoneManager.I.currentTurnMoved;
                    ZoneManager.I.combat_checkCurrentTurnActorStatus();

                    // The right-click hint is shown once, after the first combat win and only for
                    // mouse users. It bumps its counter past 0 and cancels the auto move so the
                    // player can try it.
                    if (Game1.currentGameState.getGlobalVar("combatsWon") == 1 && Game1.currentGameState.getGlobalVar("rightClickTutorial") <= 0)
                        if (!ControlsManager.I.lastInteractionWasPad)
                        {
                            Game1.currentGameState.modGlobalVar("rightClickTutorial", 1);
                            assignOverlayText("Right-click the ground to select movement.<bg=fbg>", 0, 0f, 300f);
                            Tactics.UI.UIManager.I.cancelTimer("moveButton_auto");
                        }

                    // With five or more party actors, the swap hint is shown while its counter is
                    // below 2. This method only ever sets it to 1, so the condition keeps holding
                    // on later turns here. The auto move is cancelled and the movement tiles are
                    // scheduled to clear.
                    if (Game1.currentGameState.partyActors.Count >= 5)
                    {
                        if (Game1.currentGameState.getGlobalVar("swapActorTutorial") < 2)
                        {
                            Game1.currentGameState.setGlobalVar("swapActorTutorial", 1f);

                            if (!ControlsManager.I.lastInteractionWasPad)
                                assignOverlayText("Left-click an ally to make it their turn.<bg=fbg>", 0, 0f, 300f);
                            else
                                assignOverlayText("Use <keybind=nextPlayer> or <keybind=prevPlayer> to select an ally to make it their turn.<bg=fbg>", 0, 0f, 300f);

                            Tactics.UI.UIManager.I.cancelTimer("moveButton_auto");
                            Tactics.UI.UIManager.I.timer(0.1f, "clearMovementTiles");
                        }
                    }
                    
                    // turnsTaken counts only controllable turns. The early-game checks elsewhere
                    // in this file compare it against 1.
                    Game1.currentGameState.modGlobalVar("turnsTaken", 1);
                }
                else
                {
                    // On an AI turn the confirm window closes, and tutorial overlay text is
                    // cleared during the first turn or while the swap hint is active.
                    confirmWindow.visible = false;
                    if (Game1.currentGameState.getGlobalVar("turnsTaken") <= 1)
                        assignOverlayText("");
                    if (Game1.currentGameState.getGlobalVar("swapActorTutorial") == 1)
                    {
                        assignOverlayText("");
                    }
                }                
            }
        }


        #endregion


        /// <summary>
        /// Shows the VICTORY banner in place of COMBAT and plays the fanfare. It does nothing in
        /// boarding mode.
        /// </summary>
        public void showVictoryWindow()
        {
            if (ZoneManager.I.boardingMode)
                return;

            combatCommandsWindow.visible = false;
            // The window's X is set to its own width.
            combatAndVictoryWindow.position.X = combatAndVictoryWindow.size.X;
            combatAndVictoryWindow.visible = true;
            combatAndVictoryWindow.uiPartsDict["COMBAT"].visible = false;
            combatAndVictoryWindow.uiPartsDict["VICTORY"].visible = true;
            // Centres the banner inside the window: for a 400x200 window and a 160x40 banner the
            // position is (120, 80).
            combatAndVictoryWindow.uiPartsDict["VICTORY"].position = combatAndVictoryWindow.size / 2f - combatAndVictoryWindow.uiPartsDict["VICTORY"].size / 2f;
            SoundManager.I.playSound("sfx_victory_fanfare_short");
            if (Game1.currentGameState.getGlobalVar("turnsTaken") <= 1)
                assignOverlayText("");
        }
        

        /// <summary>
        /// In combat, handling items that cost an action spends the turn's action and marks it as
        /// item manipulation. Outside combat, or when the handling is free, nothing changes.
        /// </summary>
        private void combat_itemManip(Container container = null)
        {
            if (currentMode == gameMode.combat)
            {
                if (!canManipItemsWithoutUsingCombatAction(ZoneManager.I.getActor(ZoneManager.I.currentTurn), container))
                {
                    // combat_justMoved is cleared so update_combatCommandsWindow stops offering
                    // undo once the action is spent.
                    combat_justMoved = false;
                    currentActionIsItemManipulation = true;
                    ZoneManager.I.currentTurnActed = true;                    
                }
            }
        }


        #region tile and tilecoord methods



        /// <summary>
        /// Decides whether the player can reach tcTarget from tcOrigin under the current mode's
        /// range and line-of-sight rules. Failure messages appear only while inputKey is released
        /// (or, for the enemy check, held) and showMessages is true, and only when no other damage
        /// number is on screen, so messages do not stack.
        /// </summary>
        private bool checkIfCanReachTileCoordInCurrentMode(TileCoord tcOrigin, TileCoord tcTarget, int rangeModifier = 0, bool LoSOnly = false, bool showMessages = true, string inputKey = "lm")
        {
            int maxRange = 0;
            // The line-of-sight flags start strict and each mode relaxes them. LoSOnly and the
            // gate-hand ability can tighten them again.
            bool aimCheckIgnoreActors, LoScheckIgnoreActors, LoScheckIgnoreOpenTiles, LoScheckIgnoreItems, LoScheckIgnoreRoofs;
            Element waterElement;
            aimCheckIgnoreActors = false;
            LoScheckIgnoreActors = false;
            LoScheckIgnoreOpenTiles = false;
            LoScheckIgnoreItems = false;
            LoScheckIgnoreRoofs = false;
            waterElement = Element.none;

            // A null origin always passes, as does any target within 1.5 AoE-style tiles, which
            // covers the eight surrounding tiles.
            if (tcOrigin == null)
                return true;
            else if (tcOrigin.distanceInTilesAoEStyle(tcTarget) <= 1.5f)
                return true;


            // Set when a tile rule fixes the grab range, so the gate-hand doubling below is not
            // applied on top of it.
            bool checkedGateHand = false;
            switch (currentMode)
            {
                case gameMode.build:
                case gameMode.overseer:
                    return true;

                // Travel starts from the shared grab range with items, open tiles, roofs and
                // actors all ignored for line of sight.
                case gameMode.travel:
                    maxRange = travel_maxItemGrabRange;
                    LoScheckIgnoreItems = true;
                    LoScheckIgnoreOpenTiles = true;
                    LoScheckIgnoreRoofs = true;
                    LoScheckIgnoreActors = true;

             
                    // Zones flagged cantGameOver allow every reach in travel.
                    if (ZoneManager.I.z.cantGameOver)
                        return true;

                    if (ZoneManager.I.getPlayer().isClimbing())
                        maxRange = 1;

                    // Standing on an item with this property cuts the range to 1 and blocks the
                    // gate-hand doubling.
                    if (ZoneManager.I.getTile(tcOrigin).hasAnyItemsWithProperty(ItemType.specialProperty.reduceItemGrabRangeWhenStoodUpon))
                    {
                        maxRange = 1;
                        checkedGateHand = true;
                    }


                    Tile targetTile = ZoneManager.I.getTile(tcTarget);


                    // Both properties cap the range at 5 through Math.Min: a range of 8 becomes 5,
                    // while a range of 1 stays 1. Only the override variant also blocks the
                    // gate-hand doubling.
                    if (targetTile.hasAnyItemsWithProperty(ItemType.specialProperty.canOnlyReachThisTileFromWithin5_overrideGateHand)) { maxRange = Math.Min(maxRange, 5); checkedGateHand = true; }
                    else if (targetTile.hasAnyItemsWithProperty(ItemType.specialProperty.canOnlyReachThisTileFromWithin5))
                        maxRange = Math.Min(maxRange, 5);

                    // This check runs before canAlwaysReachThisTile, so a roof tile stays
                    // unreachable while roofs are drawn even if it also carries that property.
                    if (Game1.camera.drawRoofs && targetTile.hasAnyItemsWithProperty(ItemType.specialProperty.roof))
                        return false;


                    if (targetTile.hasAnyItemsWithProperty(ItemType.specialProperty.canAlwaysReachThisTile))
                        return true;

                    // In boat zones open tiles block sight again, and the water element is passed
                    // to the line-of-sight checks.
                    if (ZoneManager.I.z.boatZone)
                    {
                        LoScheckIgnoreOpenTiles = false;
                        waterElement = Element.water;
                    }

                    
                    // Beyond 2 tiles, any conscious hostile that is not on the target, is within 5
                    // tiles of it and can see it makes the target unreachable. "TOO FAR" shows
                    // only for an unoccupied target holding something the player could be after,
                    // but false is returned either way.
                    if (tcOrigin.distanceInTiles(tcTarget) > 2)
                    {
                        foreach (Actor i in ZoneManager.I.z.actors.Values)
                        {
                            if (i.isHostile() && !i.incapacitated && i.positionTC != tcTarget)
                                if (tcTarget.distanceInTiles(i.positionTC) <= 5)
                                    if (ZoneManager.I.checkLineOfSightOrEffect(i.positionTC, tcTarget, false, true, false))
                                    {
                                        if (!ZoneManager.I.isTileOccupied(tcTarget, true, "", "", false))
                                        {
                                            bool tileContainsPotentiallyValidTarget = highlightItem != null || heldItems.numOfItem() > 0;
                                            Actor a = ZoneManager.I.getActorAt(tcTarget, false);
                                            if (a != null && a.incapacitated) tileContainsPotentiallyValidTarget = true;

                                            if (tileContainsPotentiallyValidTarget)
                                                if (ControlsManager.I.commandReleased[inputKey] || ControlsManager.I.commandHeld[inputKey] > 0)
                                                    if (showMessages)
                                                        if (Tactics.UI.UIManager.I.damageNumbers.Count == 0)
                                                            Tactics.UI.UIManager.I.addDamageNumber("TOO FAR", tcTarget.ToVector2());
                                        }

                                        return false;
                                    }                            
                        }
                    }
                    break;

                case gameMode.combat:
                    // Combat reach is 2 plus the modifier: a modifier of 1 gives 3. Actors block
                    // line of sight here.
                    maxRange = 2;
                    maxRange += rangeModifier;

                    LoScheckIgnoreItems = true;
                    LoScheckIgnoreRoofs = true;
                    LoScheckIgnoreOpenTiles = true;
                    LoScheckIgnoreActors = false;
                    break;
            }

            // A sight-only check makes items and open tiles block again in every mode.
            if (LoSOnly)
            {
                LoScheckIgnoreItems = false;
                LoScheckIgnoreOpenTiles = false;
            }

            if (currentMode == gameMode.travel)
            {
                // Gate hand in travel doubles the range (4 becomes 8) but makes items and open
                // tiles block sight.
                if (!checkedGateHand && ZoneManager.I.getPlayer().supportAbilities.Contains("c_gateHand"))
                {
                    LoScheckIgnoreOpenTiles = false;
                    LoScheckIgnoreItems = false;
                    maxRange *= 2;
                }
                else
                {
                    // Without gate hand, a target more than 1 tile away whose four orthogonal
                    // neighbours are all blocked from the origin cannot be reached. "CAN'T REACH"
                    // shows on release outside boat zones.
                    if (tcTarget.distanceInTiles(tcOrigin) > 1)
                        if (ZoneManager.I.getTile(tcTarget + TileCoord.XOne).getBlockedBy(tcOrigin, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false)
                           && ZoneManager.I.getTile(tcTarget + TileCoord.YOne).getBlockedBy(tcOrigin, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false)
                           && ZoneManager.I.getTile(tcTarget - TileCoord.XOne).getBlockedBy(tcOrigin, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false)
                           && ZoneManager.I.getTile(tcTarget - TileCoord.YOne).getBlockedBy(tcOrigin, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false))
                        {
                            if (ControlsManager.I.commandReleased[inputKey])
                                if (showMessages)
                                    if (!ZoneManager.I.z.boatZone)
                                        if (Tactics.UI.UIManager.I.damageNumbers.Count == 0)
                                            Tactics.UI.UIManager.I.addDamageNumber("CAN'T REACH", tcTarget.ToVector2());

                            return false;
                        }
                }
            }

            if (currentMode == gameMode.combat)
            {
                // In combat, gate hand replaces the 2-plus-modifier range with the travel grab
                // range.
                if (ZoneManager.I.currentTurn != "")
                    if (ZoneManager.I.getActor(ZoneManager.I.currentTurn).supportAbilities.Contains("c_gateHand"))
                    {
                        LoScheckIgnoreOpenTiles = false;
                        LoScheckIgnoreItems = false;
                        maxRange = travel_maxItemGrabRange;
                    }
            }


            // Targets beyond maxRange skip both fallbacks below and go straight to the failure
            // messages.
            if (tcTarget.distanceInTiles(tcOrigin) <= maxRange)
            {
                if (tcTarget.distanceInTilesAoEStyle(tcOrigin) <= 1.5f)
                    return true;

                #region Loop through other actors to consider using them instead of your character.
                // Only when actors are ignored for sight (travel mode) may any conscious party
                // member within range of both the origin and the target stand in for the player. A
                // member that is climbing while roofs are ignored has range 1.
                if (LoScheckIgnoreActors)
                {
                    foreach (Actor i in Game1.currentGameState.partyActors)
                    {
                        // if our character's LoS is bad, consider allowing actions from every other character if appropriate.
                        float maxRangeForActor = maxRange;
                        if (LoScheckIgnoreRoofs && i.isClimbing())
                            maxRangeForActor = 1f;

                        if (!i.incapacitated)
                        {
                            if (tcOrigin.distanceInTiles(i.positionTC) <= maxRangeForActor)
                            {
                                if (tcTarget.distanceInTiles(i.positionTC) > maxRangeForActor)
                                    continue;

                                // With no direct line, an L-shaped route is tried through a corner
                                // on the larger-difference axis. A member at (2,2) aiming at (7,4)
                                // has dx 5 > dy 2, so the corner is (7,2). It needs sight to the
                                // corner, a corner the member could stand on, and sight from the
                                // corner to the target.
                                if (!ZoneManager.I.checkLineOfSightOrEffect(i.positionTC, tcTarget, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false, -1f, false, false, waterElement))
                                {
                                    TileCoord changedTarget = i.positionTC;

                                    if (System.Math.Abs(changedTarget.X - tcTarget.X) > System.Math.Abs(changedTarget.Y - tcTarget.Y))
                                        changedTarget.X = tcTarget.X;
                                    else
                                        changedTarget.Y = tcTarget.Y;

                                    // anyway the X or Y coord needs to be willing to act.
                                    if (!ZoneManager.I.checkLineOfSightOrEffect(i.positionTC, changedTarget, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false, -1f, false, false, waterElement))
                                    {
                                        continue;
                                    }


                                    if (!ZoneManager.I.isTileOccupiable(i, changedTarget)
                                        || !ZoneManager.I.checkLineOfSightOrEffect(changedTarget, tcTarget, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false, -1f, false, false, waterElement))
                                    {
                                        continue;
                                    }
                                }
                            }
                            else
                            { 
                                continue;
                            }

                            // Reached by the first member that either sees the target directly or
                            // passes every corner check.
                            return true;
                        }
                    }
                }
                #endregion

                // Last fallback: the line is walked from the origin toward the target up to
                // maxRange and stepped back one tile to the last clear tile. If that tile is not
                // the origin, detours are tried sideways from it.
                TileCoord lineOfSightOrientation = ZoneManager.getDirectionToTC(tcOrigin, tcTarget, true);
                TileCoord endOfLine = ZoneManager.I.searchLineOfSightOrEffect(tcOrigin.ToVector2(), lineOfSightOrientation.ToVector2(), aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false, maxRange);
                endOfLine = endOfLine - lineOfSightOrientation;
                if (endOfLine != tcOrigin)
                {
                    // Up to 3 tiles are tried on each side, perpendicular to the line. Facing
                    // (1,0) from (5,3), the candidates are (5,3) to (5,6) and (5,3) to (5,0). Each
                    // needs sight from the line's end and to the target.
                    for (int i = 0; i < 4; i++)
                    {
                        TileCoord newTarget = endOfLine + new TileCoord(lineOfSightOrientation.Y * i, lineOfSightOrientation.X * i);
                        if (ZoneManager.I.checkLineOfSightOrEffect(endOfLine, newTarget, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false, -1f, false, false, waterElement))
                            if (ZoneManager.I.checkLineOfSightOrEffect(newTarget, tcTarget, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false, -1f, false, false, waterElement))
                                return true;
                        newTarget = endOfLine + new TileCoord(lineOfSightOrientation.Y * -i, lineOfSightOrientation.X * -i);
                        if (ZoneManager.I.checkLineOfSightOrEffect(endOfLine, newTarget, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false, -1f, false, false, waterElement))
                            if (ZoneManager.I.checkLineOfSightOrEffect(newTarget, tcTarget, aimCheckIgnoreActors, LoScheckIgnoreItems, LoScheckIgnoreOpenTiles, false, -1f, false, false, waterElement))
                                return true;
                    }
                }
            }

            // Errors show only when no tile selection is in progress, the action is unspent, and
            // the target is not occupied by the player.
            if (!selectingActionTile && !selectingMoveTile && !ZoneManager.I.currentTurnActed && !ZoneManager.I.isTileOccupied(tcTarget, true, "player", "", false))
            {
                // Out-of-range targets report "TOO FAR" with the error sound. Targets in range but
                // blocked report "CAN'T REACH", except in boat zones.
                if (ControlsManager.I.commandReleased[inputKey] && tcTarget.distanceInTiles(tcOrigin) > maxRange)
                {
                    if (showMessages)
                        if (Tactics.UI.UIManager.I.damageNumbers.Count == 0)
                        {
                            SoundManager.I.playSound("sfx_error");
                            Tactics.UI.UIManager.I.addDamageNumber("TOO FAR", tcTarget.ToVector2());
                        }
                    return false;
                }

                if (ControlsManager.I.commandReleased[inputKey])
                    if (showMessages)
                        if (!ZoneManager.I.z.boatZone)
                            if (Tactics.UI.UIManager.I.damageNumbers.Count == 0)
                            {
                                SoundManager.I.playSound("sfx_error");
                                Tactics.UI.UIManager.I.addDamageNumber("CAN'T REACH", tcTarget.ToVector2());
                            }
            }
            // Every path that finds no route ends here as unreachable, with or without a message.
            return false;
        }
        

        /// <summary>
        /// Uses the tile at useCoord for actor and returns whether anything happened. A true result
        /// in travel plays the interact animation, and outside boat zones it notifies ZoneManager
        /// and clears playerCanAct.
        /// </summary>
        public bool tryUsingAtTileCoord(TileCoord useCoord, Actor actor, bool fromAdjacent, bool forceAnimation = false)
        {
            bool actionTaken = false;
            // Tiles flagged cantGrabItemsFromThisTile return false early when empty. When
            // occupied, they still allow talking before returning false further down.
            bool cantGrabItemsFromThisTile = ZoneManager.I.getTile(useCoord).hasAnyItemsWithProperty(ItemType.specialProperty.cantGrabItemsFromThisTile);

            if (!ZoneManager.I.isTileOccupied(useCoord))
            {
                if (cantGrabItemsFromThisTile)
                    return false;

                if (ZoneManager.I.z.getTileAt(useCoord).items.Count > 0)
                {
                    // Each container on the tile is toggled: an open UI (index not -100) is
                    // closed. Otherwise an unlocked container, or any container in build mode,
                    // either gives a random item to held items outside build mode or opens its UI.
                    foreach (Item i in ZoneManager.I.z.getTileAt(useCoord).items)
                        if (i.hasSpecialProperty(ItemType.specialProperty.container))
                        {
                            actionTaken = true;
                            if (getContainerUIIndex(i.container) != -100)
                            {
                                closeContainerUI(i.container);
                            }
                            else
                            {
                                if ((currentMode == gameMode.build) || !i.hasSpecialProperty(ItemType.specialProperty.lockedContainer))
                                {
                                    if (i.hasSpecialProperty(ItemType.specialProperty.container_drawRandomItem) && !(currentMode == gameMode.build))
                                        heldItems.addItem(i.container.removeRandomItem());
                                    else
                                    {                                                                      
                                        openContainerUI(i.container, actor.ID, useCoord, null, false, false, false, true, true, false, true, true, false);
                                        pointButtonCursorAtContainerUI(containerUIs[getContainerUIIndex(i.container)], false, true);
                                        // Opening a container UI returns false straight away, so
                                        // the animation, triggers and acted notification below are
                                        // skipped.
                                        return false;
                                    }
                                }
                            }
                        }
                }

                // Outside combat, a mounted actor using an adjacent tile it could stand on
                // dismounts the party.
                if (!ZoneManager.I.combatMode)
                    if (actor != null)
                        if (actor.mountedOn != "")
                            if (actor.positionTC.distanceInTiles(useCoord) <= 1f)
                                if (ZoneManager.I.isTileOccupiable(actor, useCoord))
                                    ZoneManager.I.dismountAndMoveParty(actor, false);
            }



            else if (currentMode == gameMode.travel)
            {
                if (actor != null)
                {
                    // In travel, non-controllable occupants within 9 tiles are talked to, and a
                    // successful talk returns true at once. Otherwise the use still counts as an
                    // action.
                    if (useCoord.distanceInTiles(actor.positionTC) <= 9)
                    {
                        if (!ZoneManager.I.getActorAt(useCoord, true).isControllable())
                            if (talkToActor(ZoneManager.I.getActorIDAt(useCoord, true), true))
                                return true;



                        actionTaken = true;

                    }
                }

            }
            bool skipUseReact = false;

            if (cantGrabItemsFromThisTile)
                return false;

            // The tile reacts to use unless the zone forbids acting and the tile holds a
            // cannotUseInContainer item. The reaction's result counts as an action and is needed
            // for entering locations.
            if (!ZoneManager.I.z.cantAct || !ZoneManager.I.z.getTileAt(useCoord).hasAnyItemsWithProperty(ItemType.specialProperty.cannotUseInContainer))
                skipUseReact = ZoneManager.I.z.getTileAt(useCoord).react(Element.use);

            if (currentMode != gameMode.build && currentMode != gameMode.combat)
            {
                // Outside build and combat, a reacting tile with a location item sends the actor
                // into it once.
                foreach (Item i in ZoneManager.I.z.getTileAt(useCoord).getAllItemsWithProperty(ItemType.specialProperty.location))
                    if (skipUseReact)
                    {
                        ZoneManager.I.actorMove_tryEnteringLocation(actor, useCoord);
                        break;
                    }
            }
            // Every trigger is checked without stopping early, so all matching triggers fire.
            foreach (Trigger i in ZoneManager.I.z.triggers)
                if (i.checkIfUseTriggers(useCoord))
                    actionTaken = true;
            if (skipUseReact)
                actionTaken = true;


            // Occupants, reacting tiles and pushable items are handled here. Pushables qualify
            // only when used from an adjacent tile or from a tile that can always be reached.
            if (ZoneManager.I.isTileOccupied(useCoord) || skipUseReact || ((fromAdjacent || ZoneManager.I.z.getTileAt(useCoord).hasAnyItemsWithProperty(ItemType.specialProperty.canAlwaysReachThisTile)) && ZoneManager.I.z.getTileAt(useCoord).hasAnyItemsWithProperty(ItemType.specialProperty.pushable)))
            {
                // Items on an empty tile are pushed one tile away from the actor's position.
                if (actor != null)
                    if (!ZoneManager.I.isTileOccupied(useCoord))
                        if (ZoneManager.I.pushItems(actor.positionTC, useCoord, 1, -360, true, false, false, false, false))
                        {
                            actionTaken = true;
                        }


                if (actor != null)
                    if (actor.mountedOn == "")
                    {
                        string actorID_zoneTile = ZoneManager.I.getActorIDAt(useCoord, true);
                        if (!string.IsNullOrEmpty(actorID_zoneTile))
                        {
                            Actor actor_zoneTile = ZoneManager.I.getActor(actorID_zoneTile);
                            // An unmounted actor mounts a non-hostile, non-controllable, unridden
                            // mountable occupant outside combat, but only from adjacent, otherwise
                            // it shows "TOO FAR". A lootable incapacitated occupant opens its
                            // inventory instead.
                            if (!actor_zoneTile.isHostile() && currentMode != gameMode.combat && Data.actorTypes_array[actor_zoneTile.actorTypeIDnum].canBeMounted && actor_zoneTile.mountedBy == "" && !actor_zoneTile.isControllable())
                            {
                                if (fromAdjacent || actor_zoneTile.positionTC.distanceInTiles(actor.positionTC) <= 1f)
                                {
                                    actor.mount(actor_zoneTile);
                                    actionTaken = true;
                                }
                                else
                                Tactics.UI.UIManager.I.addDamageNumber("TOO FAR", useCoord.ToVector2());
                            }
                            else if (actor_zoneTile.incapacitated && actor_zoneTile.canLootCorpse)
                            {
                                    openContainerUI(actor_zoneTile.inventory, actor_zoneTile.ID, useCoord, null, true, true, false, true, true, false, true, true, false);
                                    actionTaken = true;
                            }
                        }
                    }
                    else if (actor.movement == Vector2.Zero && ZoneManager.I.getActor(actor.mountedOn).movement == Vector2.Zero && actor.canMove(actor.getFacingDirection_Vector2(0, 1, false)) && !ZoneManager.I.combatMode)
                    {

                        // A mounted actor, with both rider and mount standing still and the tile
                        // ahead free, dismounts outside combat by stepping one tile in its facing
                        // direction.
                        ZoneManager.I.getActor(actor.mountedOn).mountedBy = "";
                        actor.mountedOn = "";
                        actor.movement = actor.getFacingDirection_Vector2(0, 1, false);
                        actionTaken = true;
                    }
            }

            if (actor != null)
                if (currentMode == gameMode.travel)
                    if (forceAnimation || actionTaken)
                    {
                        // Weapons stay sheathed for one second longer than the interact animation
                        // lasts.
                        actor.animator.Animate("c_interact");
                        actor.keepWeaponsSheathedTimer = Data.animations["c_interact"].duration + 1f;
                    }

            // Boat zones never notify ZoneManager or block the next action, though the result is
            // still returned.
            if (!ZoneManager.I.z.boatZone)
                if (actionTaken)
                {
                    ZoneManager.I.nonCombat_playerActedOrMoved();
                    playerCanAct = false;
                }
            return actionTaken;
        }



        #endregion



    }
}
