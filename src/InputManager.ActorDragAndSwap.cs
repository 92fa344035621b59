/*
 * Handles pointer and pad input for actors in the world and for changing who leads the party.
 * Hovering sets cursors, highlights, the target stats window and tooltips. Pressing and holding on
 * an actor picks it up into heldActor; a later press puts it down, mounts it, or adds it to a
 * boat's fleet or crew. Double presses open inventories, class or fleet windows, or start
 * dialogue, and the middle button opens build-mode editors. Separately, changePlayerActor reorders
 * partyActors, and canCombatSwapToActor gates setControllableActorAsCurrentCombatActor. The pieces
 * share heldActor, lastClickMode, previousItemLocation, partyPositionsBeforeMounting and
 * selectedPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Tactics.UI;

namespace Tactics
{
/// <summary>
/// This class controls all input handling, and delegates to the approprate gameMode.
/// </summary>

    public sealed partial class InputManager
    {

        #region target reticle and tooltips stuff


        /// <summary>
        /// Called once per update with a cursor position. It returns true when the input was
        /// consumed (an actor placed, picked up, revived, cloned, dismounted or used on a tile) and
        /// false after an early exit or when nothing happened. inputKeyOverride is the key into the
        /// ControlsManager command dictionaries; any key other than "lm" also counts the actor
        /// under the current position as the one the press started on.
        /// </summary>
        public bool mouse_actorDragAndDrop(TileCoord tcOrigin, bool canPickUpLiving, Vector2 mousePos, string inputKeyOverride = "lm")
        {
            if (!Game1.screenRectangle.Contains((int)mousePos.X, (int)mousePos.Y)) return false;//don't do anything when cursor is outside of screen

            // In button-cursor modes the left mouse is handled by the button cursor, so only other
            // keys go on from here.
            if ((buttonCursorMode || buttonCursor_itemMode) && inputKeyOverride == "lm") return false;
             
            string inputKey = inputKeyOverride;
            bool buildMode = currentMode == gameMode.build;
            
            // lastClickMode is cleared only by the release check below, so while it is "grab" this
            // method returns before that reset can run.
            if (lastClickMode == "grab") return false;

            // Releasing the key or the right mouse ends the current pickup or drop, so the next
            // press can start a new one.
            if (ControlsManager.I.commandReleased[inputKey] || ControlsManager.I.commandReleased["rm"]) lastClickMode = "";


            TileCoord clickedTileCoord = Game1.camera.getTileCoordAtScreenPosition(mousePos);
            string clickedActorID = Game1.camera.getActorIDAtScreenPosition(mousePos);
            // This is the actor under the point where the mouse went down, compared later with the
            // hovered actor so that a drag only picks up the actor it started on.
            string clickedActorID_orig = Game1.camera.getActorIDAtScreenPosition(ControlsManager.I.positionOnMousePressed);
            if (inputKeyOverride != "lm")
            {
                // Keys other than the mouse have no press position, so the hovered actor stands in
                // as the origin and the drag check always matches.
                clickedActorID_orig = clickedActorID;
            }
            Actor clickedActor = ZoneManager.I.getActor(clickedActorID, false, false);

            //Clear/refresh target stat window
            if (ControlsManager.I.commandPressed[inputKey]) hide_targetStatsWindow(true);

            //clicking on invis actors?
            if (clickedActor != null) if (clickedActor.getActorValue(Data.avIndex_invisible, true) > 0 && !clickedActor.controllable && currentMode != gameMode.build) return false;

            //no click results when fog of war is on
            if (Game1.camera.drawFogOfWar && Game1.currentGameState.zoneFogOfWar[Game1.currentGameState.currentZoneName][clickedTileCoord.X, clickedTileCoord.Y].known == false)
            {
                // An unknown tile under fog of war gives no hover or click result, even when an
                // actor stands on it.
                return false;
            }

            //clicking on roofs?
            if (!buildMode)
                if (!ZoneManager.I.combatMode)
            if (Game1.camera.drawRoofs && ZoneManager.I.getTile(clickedTileCoord).hasAnyItemsWithProperty(ItemType.specialProperty.roof))
            {
                // Outside combat and build mode, a roof drawn over the tile blocks clicks on what
                // is beneath it.
                return false;
            }

            //clicking on unlit roofs?
            if (!buildMode)
                if (Game1.camera.tilesToNotBlacken.Count > 0 && Game1.camera.blackenTilesRowY > 0)
                    if (!Game1.camera.tilesToNotBlacken.Contains(clickedTileCoord)) return false;


            // Only the first press of a sequence records previousActorClicked. On a double press
            // the second press leaves it unchanged, so the later equality check needs both presses
            // to land on the same actor.
            if (ControlsManager.I.commandPressed[inputKey] && ControlsManager.I.commandNumPresses[inputKey] <= 1)//one shot
            {
                previousActorClicked = clickedActorID;
                if (!string.IsNullOrEmpty(clickedActorID)) lastClickWasActor_targetStats = true;
            }


            //variables
            TileCoord heldItem_lastItemPos = TileCoord.Zero;
            Item clickedItem = Game1.camera.getItemAtScreenPosition(mousePos, ref heldItem_lastItemPos, false);//this is here so it can be highlighted
            bool passInvisCheck = false;
            // True when the hovered item can be picked up and weighs no more than
            // other_maxItemCarryWeight. When true, a travel-mode press on a party member skips the
            // leader-change branch below.
            if (clickedItem != null) passInvisCheck = !clickedItem.hasSpecialProperty(ItemType.specialProperty.cannotBePickedUp) && Data.itemTypes[clickedItem.ID].weight <= other_maxItemCarryWeight;

            // With nothing hovered and no sticky actor click, the target stats window is cleared.
            // In alt-highlight or build mode, targetStatsWindow_actor stays highlighted instead.
            if (string.IsNullOrEmpty(clickedActorID) && !lastClickWasActor_targetStats)
            {
                if (!highlightAltActor_targetStats && currentMode != gameMode.build) { reassign_targetStatsWindow(""); }
                else highlightAnActor(targetStatsWindow_actor);
            }

            float timeSinceLastMouseChange = ControlsManager.I.timeSinceLastMouseChange;
            float timeSinceLastPadchange = ControlsManager.I.timeSinceLastPadChange;


            // Examine mode takes over the whole click, and none of the drag, tooltip or use logic
            // below runs.
            if (examineMode)
            {
                Game1.setCursor("examine", 1);
                return tryExamine(clickedActor, inputKey);
            }
            else
            {
                //cursors and tooltips
                if (heldActor != null)
                {
                    // While an actor is being carried, the stats window stays hidden so it does
                    // not cover the drop target.
                    hide_targetStatsWindow(true);
                }
                else if (!string.IsNullOrEmpty(clickedActorID) && clickedActor != null)
                {
                    // The window only follows the hover once the mouse (or the pad, in item mode)
                    // has been still for longer than maxTimeToCountSingleClickAsUse and neither
                    // the camera nor the player is moving, so panning or walking over actors does
                    // not keep swapping it.
                    if (!lastClickWasActor_targetStats && !highlightAltActor_targetStats)
                        if (timeSinceLastMouseChange > maxTimeToCountSingleClickAsUse || buttonCursor_itemMode && timeSinceLastPadchange > maxTimeToCountSingleClickAsUse)
                            if (Game1.camera.movementThisUpdate.LengthSquared() < 0.0001f)
                                if (ZoneManager.I.getPlayer() == null || ZoneManager.I.getPlayer().movement == Vector2.Zero)
                                    if (!buildMode) reassign_targetStatsWindow(clickedActorID);

                    //highlight if you can do stuff
                    if ((clickedActorID == Game1.currentGameState.playerActorID && currentMode != gameMode.combat) || checkIfCanReachTileCoordInCurrentMode(tcOrigin, clickedTileCoord, 0, false, false, "lm"))
                    {
                        // Reachable actors, or the player outside combat, get hand cursors.
                        // Outside build mode, invisible, hidden or vanished-corpse actors end the
                        // method with false here.
                        if (!buildMode)//don't do this in build mode
                        {
                            if (!clickedActor.visible) return false;
                            if (!clickedActor.controllable && clickedActor.getActorValue(Data.avIndex_invisible, true) > 0) return false;
                            if (!clickedActor.controllable && clickedActor.incapacitated && Data.actorTypes_array[clickedActor.actorTypeIDnum].disappearOnDeath) return false;
                        }

                        //cursors
                        if (clickedActor.incapacitated && clickedActor.canManipCorpse)
                        {
                            // An open hand marks a corpse that can be manipulated; everyone else
                            // reachable gets the pointing hand.
                            highlightAnActor(clickedActorID);
                            Game1.setCursor("handOpen", 0);
                        }
                        else Game1.setCursor("handPoint", 0);

                        if (Data.actorTypes_array[clickedActor.actorTypeIDnum].canBeMounted && !clickedActor.isControllable())
                        {
                            highlightAnActor(clickedActorID);
                        }

                        if (heldItems.numOfItem() > 0)
                        {
                            // With items in hand, corpses, controllable actors and actors whose
                            // inventory can be opened are highlighted as drop targets.
                            if ((clickedActor.incapacitated && clickedActor.canManipCorpse || clickedActor.isControllable()) || clickedActor.playerCanOpenInv) { highlightAnActor(clickedActorID); }
                        }
                    }

                    // A non-hostile actor with a dialog node shows the pointing hand when the
                    // player is within 9 tiles, even if the reach test above failed.
                    if (!clickedActor.isHostile() && clickedActor.dialogNodeID != "") if (ZoneManager.I.getPlayer() != null) if (ZoneManager.I.getPlayer().positionTC.distanceInTiles(clickedActor.positionTC) <= 9)
                                Game1.setCursor("handPoint", 0);

                    // With an alternate actor highlighted, only that same actor gets a tooltip.
                    // The full tooltip appears when UIManager allows one or in combat item mode.
                    // Otherwise a short name tooltip is shown for conscious, visible actors.
                    if (!highlightAltActor_targetStats || clickedActorID == targetStatsWindow_actor)
                        if (UIManager.tryTooltip(true, true, true) ||
                            currentMode == gameMode.combat && buttonCursor_itemMode)
                        {
                            if (currentMode != gameMode.travel || Data.actorTypes_array[clickedActor.actorTypeIDnum].canSeeNameTravelMode)
                            {
                                //show stat windows
                                if (clickedActor.canSeeStats()) showSmallTabWindows(clickedActorID);
                                UIManager.doTooltip(Vector2.Zero, clickedActor.getNameTooltip(true), clickedActor.getDescription(false), clickedActor.getStatusEffectDescription(), "", 1.0f, 140.0f, "", 1, -1f, -1f, false);
                            }
                        }
                        else if (!clickedActor.incapacitated && clickedActor.getActorValue(Data.avIndex_invisible, true) <= 0)
                        {
                            if (currentMode != gameMode.travel || Data.actorTypes_array[clickedActor.actorTypeIDnum].canSeeNameTravelMode)
                            {
                                //show stat windows
                                Vector2 tooltipPosOverride = Vector2.Zero;
                                // In a peaceful zone the small stat tabs and head-relative
                                // placement apply only to controllable actors.
                                if (!ZoneManager.I.z.peaceful || clickedActor.controllable)
                                {
                                    if (clickedActor.canSeeStats()) showSmallTabWindows(clickedActorID);
                                    if (ZoneManager.I.combatMode)
                                        if (!Data.actorTypes_array[clickedActor.actorTypeIDnum].multiPartCollisions)
                                        {
                                            //pop above head based on cursor positions
                                            Vector2 tileVec = Game1.camera.getTileVector2AtScreenPosition(ControlsManager.I.mousePos()) - clickedActor.positionTC.ToVector2();
                                            // tileVec is the cursor offset from the actor's tile,
                                            // in tiles. For an offset of (0.5, 0.5): X = 0.26 -
                                            // 0.21 = 0.05 and Y = -0.5 - 0.6 = -1.1, so the
                                            // tooltip shifts against the cursor's position inside
                                            // the tile.
                                            tooltipPosOverride = new Vector2(0.26f - tileVec.X * 0.42f, -0.5f - tileVec.Y * 1.2f);
                                        }
                                }

                                string statusEffects = clickedActor.getStatusEffectDescription();
                                // Without status effects the name goes in the body and uses the
                                // head-relative position. With effects the name becomes the title,
                                // the effects follow the "<adjY=6>" markup, and the position
                                // override is not used.
                                if (statusEffects == "") UIManager.doTooltip(tooltipPosOverride, "", clickedActor.getNameTooltip(false), "", "", 1.0f, -1f, "", 1, -1f, -1f, true);
                                else UIManager.doTooltip(Vector2.Zero, clickedActor.getNameTooltip(false), "<adjY=6>" + statusEffects, "", "", 1.0f, -1f, "", 1, -1f, -1f, true);
                            }

                        }
                }
                else if (!buildMode && !lastClickWasActor_targetStats && !highlightAltActor_targetStats) reassign_targetStatsWindow("");
                
                //actor clicking stuff
                if (lastClickMode == "")
                {
                    // Press handling runs only while no pickup or drop is in progress. Setting
                    // lastClickMode to "actor" keeps later frames out until the key is released.
                    if (ControlsManager.I.commandPressed[inputKey])
                    {
                        halveHighlightColorTimer = 0.05f;

                        if (heldActor != null)
                        {
                            // In travel mode, a press while carrying a living actor sends it back
                            // to where it was picked up. If that tile is occupied the actor stays
                            // held, but true is still returned.
                            if (currentMode == gameMode.travel && !heldActor.incapacitated) { returnHeldActor(); return true; }

                            lastClickMode = "actor";
                            // A drop needs an empty tile that the held actor's movement area can
                            // occupy and that can be reached from tcOrigin.
                            if (string.IsNullOrEmpty(clickedActorID) && ZoneManager.I.isTileOccupiable(ref heldActor.movementAoE, clickedTileCoord, clickedTileCoord, true) && checkIfCanReachTileCoordInCurrentMode(tcOrigin, clickedTileCoord, 0, false, true, "lm"))
                            {
                                heldActor.positionTC = clickedTileCoord;
                                ZoneManager.I.putDownActor(heldActor);
                                // The player's actor is re-added to the party after the drop, and
                                // playerPreviousPosition moves to the drop tile.
                                if (heldActor.ID == Game1.currentGameState.playerActorID) { Game1.currentGameState.addToParty(Game1.currentGameState.playerActorID, true, true); playerPreviousPosition = heldActor.positionTC; }
                                heldActor = null;

                                // A drop counts as an action only when the tile differs from the
                                // pickup tile. In combat it costs an item manipulation, and in
                                // travel it advances non-combat time.
                                if (clickedTileCoord != previousItemLocation)
                                {
                                    if (currentMode == gameMode.combat)
                                    {
                                        combat_itemManip(null);
                                    }
                                    else if (currentMode == gameMode.travel) ZoneManager.I.nonCombat_playerActedOrMoved(false);
                                }
                            }
                            else if (buildMode)
                            {
                                // In build mode a held actor dropped on another actor joins it. A
                                // boat dropped on a boat joins that boat's fleet when one exists
                                // and does not already contain it; a non-boat dropped on a boat
                                // joins the crew; a non-boat dropped on an unmounted non-boat
                                // mounts it. In every other case the actor stays held.
                                if (clickedActor != null)
                                {
                                    if (Data.actorTypes_array[clickedActor.actorTypeIDnum].iAmABoat)
                                    {
                                      
                                        if (Data.actorTypes_array[heldActor.actorTypeIDnum].iAmABoat)
                                        {
                                            if (FleetManager.I.getFleet(clickedActor) != null) if (!FleetManager.I.getFleet(clickedActor).getBoats().Contains(heldActor))
                                            {
                                                // A boat joining a controllable boat's fleet becomes
                                                // controllable as well.
                                                if (clickedActor.controllable) heldActor.controllable = true;
                                                FleetManager.I.getFleet(clickedActor).addBoat(heldActor);
                                                heldActor = null;
                                            }
                                        }
                                        else
                                        {
                                            // The crew target is looked up again by tile rather
                                            // than reusing clickedActor.
                                            ZoneManager.I.getActorAt(clickedTileCoord, true).addActorToCrew(heldActor, -1);
                                            heldActor = null;
                                        }
                                    }
                                    else
                                    {
                                        if (clickedActor.mountedBy == "")
                                        {
                                            // Dismount first, then place the actor on the mount's
                                            // tile, then mount, so the rider does not stay
                                            // attached to an earlier mount.
                                            heldActor.positionTC = clickedTileCoord;
                                            heldActor.dismount();
                                            ZoneManager.I.putDownActor(heldActor);
                                            heldActor.mount(clickedActor);
                                            // A rider whose type ID contains "wisp" also applies
                                            // the "possess" effect to its mount. Picking the actor
                                            // up again removes it.
                                            if (heldActor.actorTypeID.Contains("wisp")) clickedActor.applyAVEffect("possess", 1, -1);

                                            if (heldActor.ID == Game1.currentGameState.playerActorID) Game1.currentGameState.addToParty(Game1.currentGameState.playerActorID, true, true);

                                            heldActor = null;
                                        }
                                    }
                                    
                                }
                            }

                            // Every press while carrying ends here, whether or not the actor was
                            // placed, so the pickup branch below cannot run in the same frame.
                            return true;
                        }
                        else if (clickedActorID == "") { hide_targetStatsWindow(true); }
                    }

                    if (ControlsManager.I.commandHeld[inputKey] > 0)
                    {
                        // Selection and pickup need an actor under the cursor and empty hands.
                        if (!string.IsNullOrEmpty(clickedActorID) && heldItems.numOfItem() <= 0 && heldActor == null)
                        {
                            //target stats selection
                            if (ControlsManager.I.commandPressed[inputKey])
                            {
                                clickedActor.highlightTimer = 0.3f;
                                bool reassignTargetStats = false;

                                // In build mode, Ctrl with a press makes a copy of the actor under
                                // a new unused ID and carries the copy. The original stays in
                                // place.
                                if (buildMode && ControlsManager.I.commandHeld["Ctrl"] > 0)
                                {
                                    heldActor = Actor.cloneActor(ZoneManager.I.getActor(clickedActorID), ZoneManager.I.getUnusedActorID(clickedActorID));
                                    return true;
                                }
                                
                                // In travel mode, pressing a conscious party member does not
                                // switch leaders at once. It starts a "changePlayerActor" timer of
                                // maxTimeToCountSingleClickAsUse, and a second press on the same
                                // actor cancels that timer and opens the class window instead.
                                if (currentMode == gameMode.travel && clickedActor.isControllable() && !clickedActor.incapacitated && !passInvisCheck)
                                {
                                    if (classWindow.visible) reassign_classWindow(clickedActorID, clickedActor.actorClass, false);
                                    // A mountable actor with no rider plays its speech sound as
                                    // feedback; otherwise a low select blip plays at the actor.
                                    if (Data.actorTypes_array[clickedActor.actorTypeIDnum].canBeMounted && clickedActor.mountedBy == "" && !UIManager.I.doesTimerExist("changePlayerActor")) clickedActor.playSpeechSound(0f);
                                    else Camera.addFXtoQueue("sfx_selectBlip_low", clickedActor.position, "White");  
                                    if (clickedActorID != Game1.currentGameState.playerActorID) UIManager.I.timer(maxTimeToCountSingleClickAsUse, "changePlayerActor", "", -1, clickedActorID);
                                    else if (clickedActor.mountedBy != "") UIManager.I.timer(maxTimeToCountSingleClickAsUse, "changePlayerActor", "", -1, clickedActor.mountedBy);
                                    else
                                    {
                                        reassign_targetStatsWindow(clickedActorID);
                                        reassignTargetStats = true;
                                    }
                                }
                                else if (canCombatSwapToActor(clickedActor, true, true))
                                {
                                    // In combat, a press on a swappable party member hands the
                                    // turn to it.
                                    setControllableActorAsCurrentCombatActor(clickedActor.ID);
                                }
                                else
                                {
                                    reassign_targetStatsWindow(clickedActorID);
                                    reassignTargetStats = true;
                                }
                                // Only a combat target that is conscious points the button cursor
                                // at the stats window's portrait.
                                if (reassignTargetStats)
                                    if (currentMode == gameMode.combat)
                                        if (!clickedActor.incapacitated)
                                            if (buttonCursorMode || buttonCursor_itemMode) pointButtonCursorAt(targetStatsWindow, "portrait", true);
                            }
                            


                            //party swapping
                            if (buildMode || currentMode == gameMode.combat || clickedActorID != Game1.currentGameState.playerActorID)
                            {
                                // Picking up and swapping apply in build mode, in combat, or to
                                // anyone other than the player, and only when the tile is
                                // reachable and, in combat, the current actor can still act and no
                                // move or action tile is being chosen.
                                if (!checkIfCanReachTileCoordInCurrentMode(tcOrigin, clickedTileCoord, 0, false, false, "lm")) return false;
                                if (currentMode == gameMode.combat)
                                    if (!canActor(ZoneManager.I.currentTurn, false, false, true, true) || selectingActionTile || selectingMoveTile)
                                        return false;
                                // A pad needs the key held longer than 0.25 seconds; the mouse
                                // starts a pickup at once.
                                if (!ControlsManager.I.lastInteractionWasPad || ControlsManager.I.commandHeld[inputKey] > 0.25f)
                                    if (canPickUpLiving || (clickedActor.incapacitated && clickedActor.canManipCorpse))
                                    {
                                        // A mouse pickup needs a drag, meaning the mouse moved and
                                        // the press began on this same actor.
                                        if (ControlsManager.I.mouseChange != Vector2.Zero || inputKey != "lm")
                                        {//changed from previous pick up attempt?
                                            if (clickedActorID == clickedActorID_orig)
                                            {
                                                // The actor type must weigh strictly less than
                                                // other_maxItemCarryWeight, while items may equal
                                                // it. Build mode ignores weight.
                                                if (Data.actorTypes_array[clickedActor.actorTypeIDnum].weight < other_maxItemCarryWeight || buildMode)
                                                {
                                                    // In travel mode a controllable actor that is still
                                                    // found by this lookup receives a "revive" effect
                                                    // instead of being picked up.
                                                    if (currentMode == gameMode.travel) if (clickedActor.controllable)
                                                            if (ZoneManager.I.getActor(clickedActor.ID, false, true) != null)
                                                            { clickedActor.applyAVEffect("revive", 1, -2); return true; }

                                                    // Pickup order: possession is removed, the actor
                                                    // leaves any mount and any rider, it is taken out of
                                                    // the zone, and its tile is recorded for
                                                    // returnHeldActor and for the moved-or-not check on
                                                    // drop.
                                                    lastClickMode = "actor";
                                                    heldActor = clickedActor;
                                                    heldActor.removeAVEffect("", false, "possess", false);
                                                    heldActor.dismount();
                                                    heldActor.dismountRider();
                                                    ZoneManager.I.pickUpActor(heldActor.ID);
                                                    assignPreviousItemLocation(clickedTileCoord);

                                                    //close inventory
                                                    closeContainerUI(heldActor.inventory);

                                                    //removed from corpse list
                                                    if (Game1.currentGameState.partyActors_corpse.Contains(clickedActor))
                                                        Game1.currentGameState.partyActors_corpse.Remove(clickedActor);

                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                // A press on anyone other than a conscious controllable actor is
                                // consumed here and never reaches the double-press handling below.
                                if (!clickedActor.isControllable() || clickedActor.incapacitated) return true;
                            }
                        }
                    }


                    //other clicking stuff
                    bool doubleClick = ControlsManager.I.commandNumPresses[inputKey] % 2 == 0;
                    // doubleClick above is true on even press counts, so the 2nd and 4th presses
                    // count as double presses and the 1st and 3rd do not. The one-shot trigger
                    // fires only on the press or release of such a count.
                    bool doID_oneShotTrigger = ControlsManager.I.commandPressed[inputKey] || ControlsManager.I.commandReleased[inputKey];
                    if (!doubleClick) doID_oneShotTrigger = false;
                    // On a pad, releasing over an incapacitated actor also triggers the
                    // double-press actions, so corpses can be looted with a single press.
                    bool doID_corpseTrigger = ControlsManager.I.lastInteractionWasPad && ((ControlsManager.I.commandReleased[inputKey] && (!string.IsNullOrEmpty(clickedActorID) && clickedActor.incapacitated)) || doID_oneShotTrigger);

                    if (doID_oneShotTrigger || doID_corpseTrigger)
                    {

                        if (clickedActor != null) if (clickedActor.getActorValue(Data.avIndex_invisible, true) > 0 && !clickedActor.controllable) return false;
                        // This reach test uses a range of 5 with both flags on, a longer reach
                        // than the pickup test uses.
                        if (!checkIfCanReachTileCoordInCurrentMode(tcOrigin, clickedTileCoord, 5, true, true, "lm")) return false;//manip is longer

                        if (!string.IsNullOrEmpty(clickedActorID))//actor related
                        {
                            // Outside combat, a double press on a mounted party member dismounts
                            // the party. If that succeeds, nothing else runs.
                            if (currentMode != gameMode.combat && clickedActor.isControllable() && clickedActor.mountedOn != "")
                            {
                                //travel mode undo mount
                                if (ZoneManager.I.dismountAndMoveParty(clickedActor, false)) return true;
                            }

                            if (clickedActor.isControllable() || clickedActor.playerCanOpenInv || canPickUpLiving || (clickedActor.incapacitated && clickedActor.canManipCorpse && clickedActor.canLootCorpse))
                            {//do stuff to actor clicked on
                                // Windows open only when the actor is reachable, is either fully
                                // controllable or not controllable at all, and both presses hit
                                // it.
                                if (checkIfCanReachTileCoordInCurrentMode(tcOrigin, clickedTileCoord, 0, false, true, "lm")
                                    && (clickedActor.canControlFullyIfControllable || !clickedActor.isControllable()))
                                    if (previousActorClicked == clickedActorID)
                                    {
                                        //open inventory
                                        if (Data.actorTypes_array[clickedActor.actorTypeIDnum].iAmABoat)
                                        {//open fleet window
                                            // A boat opens the fleet window; in build mode the
                                            // fleet's cargo container opens too.
                                            refresh_fleetWindow(FleetManager.I.getFleet(clickedActor));
                                            if (currentMode == gameMode.build)
                                                if (FleetManager.I.getFleet(clickedActor) != null)
                                                    openContainerUI(FleetManager.I.getFleet(clickedActor).cargo, "", clickedTileCoord, null, false, false);
                                        }
                                        else
                                        {
                                            if (clickedActor.isControllable()) reassign_classWindow(clickedActorID, clickedActor.actorClass, true);//open class wind
                                            else openContainerUI(clickedActor.inventory, clickedActorID, clickedTileCoord, null, true, true);//open inv
                                            // Cancelling the timer stops the leader change started
                                            // by the first press of this double press.
                                            UIManager.I.cancelTimer("changePlayerActor");
                                        }
                                    }

                            }
                            else if ((currentMode == gameMode.travel || currentMode == gameMode.overseer) && clickedActor.dialogNodeID != "")
                            {//do npc stuff
                                // In overseer mode dialogue starts with no checks. In travel it
                                // needs no pending action delay, a player able to act, and a
                                // distance of 9 tiles or less.
                                if (currentMode == gameMode.overseer)
                                {
                                    talkToActor(clickedActorID, false);
                                }
                                else
                                    if (ZoneManager.I.delayUntilNextAction <= 0 && playerCanAct && canActor(Game1.currentGameState.playerActorID, true, false, false, true))
                                        if (tcOrigin == null || clickedActor.positionTC.distanceInTiles(ZoneManager.I.getPlayer().positionTC) <= 9)
                                            talkToActor(clickedActorID, true);
                            }
                            else if (tryUsingAtTileCoord(clickedTileCoord, ZoneManager.I.getPlayer(false), (clickedTileCoord.distanceInTiles(tcOrigin) <= 1f)))
                            return true;
                            
                        }
                    }

                    //build mode particular actions
                    if (ControlsManager.I.commandPressed["mm"])
                        if (buildMode && !string.IsNullOrEmpty(clickedActorID))
                        {
                            actorEditor.visible = true;
                            terrainTypeEditor.visible = false;
                            zoneEditor.visible = false;
                            buildTriggerWindow.visible = false;

                            actorEditor.setupEditor<Actor>(
                                ZoneManager.I.getActor(clickedActorID), clickedActorID, -1);
                        }
                        else if (buildMode)
                        {
                            // On a tile without an actor the terrain type under it is edited.
                            string terrainTypeID = ZoneManager.I.z.getTileAt(clickedTileCoord).terrainTypeID;
                            terrainTypeEditor.visible = true;
                            actorEditor.visible = false;
                            zoneEditor.visible = false;
                            buildTriggerWindow.visible = false;

                            terrainTypeEditor.setupEditor(Data.terrainTypes[terrainTypeID], terrainTypeID);
                            UIManager.I.bringWindowToFront(terrainTypeEditor);
                        }
                }
            }


            // Reached when nothing above consumed the input.
            return false;
        }
        #endregion

        #region methods
        #region heldItems related

        //clears the current heldValueAndType
        private void clearHeldValue()
        {
            // Empties the held texture, value and type, leaving nothing held.
            heldTexture = "";
            heldValue = "";
            heldValueType = heldType.none;
        }
        #endregion

        /// <summary>
        /// Makes the given actor the party leader. It rejects actors that cannot be controlled,
        /// non-boats in a boat zone, and changes while the current leader is mounted or, unless
        /// changeEvenIfLeaderIsBusy is set, busy. The new leader moves to index 0 of partyActors
        /// and the other actors are reordered by the flags. Windows, quickslots, the camera and any
        /// mount state are then updated to match.
        /// </summary>
        public void changePlayerActor(string newPlayerActorID, bool pushCurrentActorToBack, bool bringSubsequentActorsToFront = false, bool pushLeadingActorsToBack = true, bool playFX = true, bool changeEvenIfLeaderIsBusy = false)
        {
            // When hideCharstats is set, no leader change happens at all.
            if (hideCharstats) return;
            playerActorMoveInputsBuffer = Vector2.Zero;

            Actor newPlayerActor = ZoneManager.I.getActor(newPlayerActorID);
            Actor currentPlayerActor = ZoneManager.I.getPlayer();

            if (newPlayerActor == null) return;
            //don't change if new player actor is not controllable
            if (!newPlayerActor.isControllable() || !newPlayerActor.canControlFullyIfControllable) return;
            //don't change if the player is mounted
            if (currentPlayerActor.mountedOn != "") return;
            //don't change if the current player actor is busy
            if (!changeEvenIfLeaderIsBusy) if (currentPlayerActor.state.busyTimer > 0) return;
            //don't change if not in a boat zone
            if (ZoneManager.I.z.boatZone) if (!Data.actorTypes_array[newPlayerActor.actorTypeIDnum].iAmABoat) return;

            //add character selection related markers
            playerPreviousPosition = newPlayerActor.positionTC;
            // Any action being prepared for the old leader is dropped before control moves.
            clearPreparedAction(true, true);


            // When the new leader was following someone, every follower is retargeted to the new
            // leader below.
            bool wasFollowingPlayer = newPlayerActor.aiTarget != "";

            //reassignment/reordering of actors and quickslots
            foreach (Actor a in Game1.currentGameState.partyActors)
            {
                // Every party member loses its destination and path. The new leader gets an empty
                // AI script and everyone else the "party" script, so only the leader takes player
                // input.
                a.updated = true;
                a.destination = -Vector2.One;
                a.state.path.Clear();
                if (a.ID == newPlayerActorID)
                {
                    a.ai_lua.gotoScript("");
                }
                else
                {
                    a.ai_lua.gotoScript("party");
                }
                if (wasFollowingPlayer) if (a.aiTarget != "")
                    a.aiTarget = newPlayerActorID;

            }

            // An actor from outside the party is added first, so IndexOf below finds it.
            if (!Game1.currentGameState.partyActors.Contains(newPlayerActor)) Game1.currentGameState.addToParty(newPlayerActor.ID, false, true);
            int originalIndex = Game1.currentGameState.partyActors.IndexOf(newPlayerActor);


            Game1.currentGameState.partyActors.Remove(newPlayerActor);
            Game1.currentGameState.partyActors.Insert(0, newPlayerActor);

            // pushLeadingActorsToBack moves the actors that stood ahead of the new leader to the
            // end, in their old order. With [A,B,C,D] and C chosen (index 2): after the front
            // insert the list is [C,A,B,D]; i=1 moves A to give [C,B,D,A]; i=2 reads index 1,
            // which is B, to give [C,D,A,B].
            if (pushLeadingActorsToBack)
            {
                int moveCount = 0;

                for (int i = 1; i < originalIndex + 1; i++)
                {
                    // Each move shifts the remaining leaders down by one slot, so subtracting
                    // moveCount keeps reading the next original leader.
                    Actor a = Game1.currentGameState.partyActors[i - moveCount];
                    Game1.currentGameState.partyActors.Remove(a);
                    Game1.currentGameState.partyActors.Add(a);
                    moveCount++;
                }
            }
            else if (pushCurrentActorToBack)
            {
                // Used only when pushLeadingActorsToBack is false; it sends just the previous
                // leader to the back.
                Game1.currentGameState.partyActors.Remove(currentPlayerActor);
                Game1.currentGameState.partyActors.Add(currentPlayerActor);
            }

            // bringSubsequentActorsToFront pulls the actors after the new leader's old slot in
            // right behind it. With [A,B,C,D,E], C chosen and no push: [C,A,B,D,E] becomes
            // [C,D,A,B,E], then [C,D,E,A,B].
            if (bringSubsequentActorsToFront)
            {
                int insertAt = 1;

                for (int i = originalIndex + 1; i < Game1.currentGameState.partyActors.Count; i++)
                {
                    Actor a = Game1.currentGameState.partyActors[i];
                    // Moving an element from i to an earlier index shifts the elements in between
                    // right, so index i+1 on the next pass is the next original follower.
                    Game1.currentGameState.partyActors.Remove(a);
                    Game1.currentGameState.partyActors.Insert(insertAt, a);
                    insertAt++;
                }
            }


            Game1.currentGameState.playerActorID = newPlayerActorID;
            reassign_charStatsWindow(newPlayerActorID);
            hide_targetStatsWindow(true);
            quickslotGrid.scrollTo(0);

            if (classWindow.visible) reassign_classWindow(newPlayerActorID, newPlayerActor.actorClass, false);

            // Inventory UI parts are rebound to the new leader's ID.
            foreach (UIActorContent uiac in inventory.uiParts)
                uiac.value = newPlayerActorID;


            // The window's visibility is saved before the quickslots are reassigned and is put
            // back afterwards, unless the quickslots are hidden.
            bool quickslotsVisible = quickslotWindow.visible;
            reassignQuickslotAbilities(newPlayerActorID);
            assignFavoredHand(newPlayerActorID, newPlayerActor.favoredHand, false, true);
            if (!_hideQuickslots)
            {
                quickslotWindow.visible = quickslotsVisible;
                if (Game1.currentGameState.helpGemUnlocked) refreshHelpGem();
            }

            if (playFX)
            {
                Camera.addFXtoQueue("act_Circle", newPlayerActor.position, true);
                playPartyLeaderChangeFX(newPlayerActor, newPlayerActor.movement == Vector2.Zero && currentPlayerActor.movement == Vector2.Zero);
            }

            if (currentMode == gameMode.overseer)
            {
                // Overseer mode hides the quickslots and leaves the camera in place; the other
                // modes center the camera on the new leader.
                hideQuickslots = true;
            }
            else
            {
                Game1.camera.pointCameraAt(newPlayerActorID, true);
            }
            // Every new leader starts at walking speed; a mountable leader gets its type's speed
            // below.
            newPlayerActor.movementSpeed = playerActor_walkSpeed;


            //undo mounted stuff early
            if (Data.actorTypes_array[currentPlayerActor.actorTypeIDnum].canBeMounted)
            {
                // If the old leader was a mount with a rider, the rider dismounts and party
                // members go back to their positions from before mounting. A member moves only if
                // that position is within 3 tiles of the rider and still free; the saved positions
                // are then cleared.
                Actor mounter = ZoneManager.I.getActor(currentPlayerActor.mountedBy);
                if (mounter != null)
                {
                    ZoneManager.I.dismountAndMoveParty(mounter, true);
                    SoundManager.I.playSound("sfx_step");
                    foreach (Actor a in Game1.currentGameState.partyActors)
                        if (partyPositionsBeforeMounting.ContainsKey(a.ID))
                            if (partyPositionsBeforeMounting[a.ID].distanceInTiles(mounter.positionTC) < 3)
                                if (ZoneManager.I.isTileOccupiable(a, partyPositionsBeforeMounting[a.ID], false))
                                    a.positionTC = partyPositionsBeforeMounting[a.ID];
                }
                partyPositionsBeforeMounting.Clear();
            }

            //mounting
            if (Data.actorTypes_array[newPlayerActor.actorTypeIDnum].canBeMounted)
            {
                //do stuff for player using a mountable creature
                newPlayerActor.movementSpeed = Data.actorTypes_array[newPlayerActor.actorTypeIDnum].movementSpeed;

                // The rider is the actor that last moved, or the old leader when there is none.
                // Party positions are saved first so dismounting can restore them.
                Actor lastMovedActor = ZoneManager.I.getPlayer(true);
                if (lastMovedActor == null) lastMovedActor = currentPlayerActor;
                
                foreach (Actor a in Game1.currentGameState.partyActors) partyPositionsBeforeMounting[a.ID] = a.positionTC;
                lastMovedActor.mount(newPlayerActor);
                newPlayerActor.mountedBy = lastMovedActor.ID;
                lastMovedActor.animator.Animate(lastMovedActor.getAnim("mount"), 1.0f);
                // Both animation names are looked up on the rider, including the mount's
                // "getMounted" animation.
                newPlayerActor.animator.Animate(lastMovedActor.getAnim("getMounted"), 1.0f);
                SoundManager.I.queueSound("sfx_heavyEquip", 1f, 0f, 0.05f);
            }

            playerActorPathWalked.Clear();
            // Inserting at index 0 reverses the party order, so the walked path starts with the
            // last member's tile and ends with the leader's.
            foreach (Actor a in Game1.currentGameState.partyActors) playerActorPathWalked.Insert(0, a.positionTC);

            playerTimeMoving = 0f;
            playerActor_autoMoveMode = false;

            // Any boost timer is cancelled and its effect removed from both the old and the new
            // leader.
            UIManager.I.cancelTimer("boostFx");
            newPlayerActor.removeAVEffect("boost", false);
            currentPlayerActor.removeAVEffect("boost", false);
            refresh_party_charSelectWindow();

        }

        //move a selection cursor on party
        private string getNextPlayerActor(string currentActorID, int mod)
        {
            // Returns the actor ID mod steps away from currentActorID among controllable, non-boat
            // party members. In a boat zone, or when the party has none, controllable fleet crew
            // are added as well. With no candidates it returns currentActorID unchanged.
            List<string> alternates = new List<string>();
            for (int i = 0; i < Game1.currentGameState.partyActors.Count; i++)
                if (!Data.actorTypes_array[Game1.currentGameState.partyActors[i].actorTypeIDnum].iAmABoat)
                    if (Game1.currentGameState.partyActors[i].controllable) alternates.Add(Game1.currentGameState.partyActors[i].ID);
            //gather crew members that arn't in the party for resistance zones
            if (ZoneManager.I.z.boatZone || alternates.Count <= 0) 
                foreach (Actor a in FleetManager.I.getPlayerFleet().getAllCrew(false))
                    if (!alternates.Contains(a.ID))
                        if (a.controllable) alternates.Add(a.ID);


            //cycle through non boat controllable actors
            if (alternates.Count == 0) return currentActorID;
            else return (Data.getNextInList(alternates, currentActorID, mod));
        }


        /// <summary>
        /// Reassigns combat commands and targeting window to work off of the specified actor id.
        /// </summary>
        public void setControllableActorAsCurrentCombatActor(string actorID)
        {

            // Without a current actor the swap does nothing.
            Actor previousActor = ZoneManager.I.getCurrentActor();
            if (previousActor == null) return;

            // The tutorial counter advances on each swap until it reaches 2, refreshing the
            // overlay text each time.
            if (Game1.currentGameState.getGlobalVar("swapActorTutorial") < 2)
            {
                Game1.currentGameState.modGlobalVar("swapActorTutorial", 1);
                assignOverlayText();
            }

            //undo previous actor's move
            if (ZoneManager.I.currentTurnMoved)
            {
                // The current turn's movement is undone unless the new actor is the previous
                // actor's rider, since they share the move.
                if (previousActor.mountedBy != actorID) undoMovement(ZoneManager.I.currentTurn);
            }

            // A previous actor mounted on something other than the new actor also has its mount's
            // movement undone.
            if (previousActor.mountedOn != "" && actorID != previousActor.mountedOn) undoMovement(previousActor.mountedOn);

            previousActor.react(Element.swapAwayFromTurn, "", previousActor);
            if (previousActor.mountedBy != actorID)
            {
                previousActor.state.clearCombatState(previousActor.mountedOn);
            }

            // The turn ends, the previous actor's timer is incremented by 999, and the new actor's
            // timer is swapped forward once for each act timer in the zone before the turn order
            // display is matched again.
            ZoneManager.I.endCurrentTurn(false);
            ZoneManager.I.z.getActTimerWithID(previousActor.ID).increment(999, false);
            for (int i = 0; i < ZoneManager.I.z.actTimers.Count; i++) ZoneManager.I.z.swapActTimerForwardWithControllable(actorID);
            turnOrder_matchActTimers();
            ZoneManager.I.previousTurn = ZoneManager.I.currentTurn;
            playPartyLeaderChangeFX(ZoneManager.I.getActor(actorID));
        }

        /// <summary>
        /// Returns true only in combat, for a conscious, controllable party member other than the
        /// current actor. It must be able to take a turn, not be marked lastInTurn, have an act
        /// timer with no time left and, when excluding is on, not stand on a blue, green or
        /// green-arrow highlighted tile. The current turn must not have acted, nor moved unless
        /// combat_justMoved is set.
        /// </summary>
        public bool canCombatSwapToActor(Actor actor, bool excludeActorsUnderBlueHighlights = true, bool showErrorMessage = false)
        {
            if (actor == null) return false;
            if (!(currentMode == gameMode.combat)) return false;
            if (actor.getActorValue("lastInTurn", true, false) > 0) return false;
            if (!actor.isAbleToTakeTurn()) return false;

            ActTimer t = ZoneManager.I.z.getActTimerWithID(actor.ID);
            if (t == null) return false;//doesn't have a timer?!
            if (t.getTimeLeft() > 0) return false;

            //exclude blue highlighted actors (or those waiting for an interaction to queue), those highlighted are either chosen or someone's targeted
            if (excludeActorsUnderBlueHighlights)
                if (Game1.camera.tileHighlightsBlue.Contains(actor.positionTC) ||
                    Game1.camera.tileHighlightsGreen.Contains(actor.positionTC) ||
                    Data.doesTileCoordAndRotListContain(Game1.camera.tileHighlightsGreenArrowBG, actor.positionTC))
                    return false;

            if (ZoneManager.I.currentTurnMoved && !combat_justMoved) return false;
            if (ZoneManager.I.currentTurnActed)
            {
                // The "CAN'T SWAP" message appears only while no damage numbers are showing, so
                // repeated presses do not pile them up.
                if (showErrorMessage) if (!(UIManager.I.damageNumbers.Count > 0))
                    {
                        addDamageNumberAtCursor("CAN'T SWAP");
                        addDamageNumberAtTC("ALREADY ACTED", ZoneManager.I.getCurrentActor().positionTC);
                        // A ping on the end-turn button points the player at the way forward.
                        Camera.addFXtoQueue("square16_ping_thick_big", "White", combatCommands_endButton.lastScreenPos + Game1.tileVector2);
                    }
                return false;
            }


            if (!actor.incapacitated && actor.isControllable() && actor.ID != ZoneManager.I.currentTurn) return true;
            else return false;
        }


        /// <summary>
        /// Queues an expanding circle on the actor, plus "actor_select1" when playFX2 is true, and
        /// plays a select blip.
        /// </summary>
        private void playPartyLeaderChangeFX(Actor actor, bool playFX2 = true)
        {
            float scaleAdjust = 0f;
            Vector2 drawPt = Game1.camera.getActorScreenPosition(actor);
            actor.getDrawPtMountAdjust(ref drawPt, ref scaleAdjust, Game1.camera.scale);

            Camera.addFXtoQueue("act_Circle_expand", actor.position, actor.ID);
            if (playFX2) Camera.addFXtoQueue("actor_select1", actor.position, actor.ID);

            SoundManager.I.playSound("sfx_selectBlip_q");
        }

        /// <summary>
        /// True when the actor has the heavyBandolier ability, its mount has heavyMountedBandolier,
        /// or the container is previousContainer and the actor has a positive freeInventoryManip
        /// value. Null actors and all other cases return false.
        /// </summary>
        private bool canManipItemsWithoutUsingCombatAction(Actor actor, Container container = null)
        {
            if (actor == null) return false;
            if (actor.supportAbilities.Contains("heavyBandolier")) return true;
            // This assumes the mount ID resolves to an actor.
            if (actor.mountedOn != "") if (ZoneManager.I.getActor(actor.mountedOn).supportAbilities.Contains("heavyMountedBandolier")) return true;
            if (container != null) if (container == previousContainer)
                    if (actor.getActorValue("freeInventoryManip", false, false) > 0) return true;
           
            return false;
        }

        /// <summary>
        /// Rebuilds selectedPath, the move preview toward tc. Index 0 holds the newest end of the
        /// path, so extensions are inserted at the front.
        /// </summary>
        private void hoverMoveSelection(Actor actor, TileCoord tc)
        {
            // Path extension happens only for actors whose type has restrictedTurningInCombat set
            // or while manualPathing is held.
            bool allowTurning = Data.actorTypes_array[actor.actorTypeIDnum].restrictedTurningInCombat;
            if (ControlsManager.I.commandHeld["manualPathing"] > 0) allowTurning = true;

            if ((allowTurning ? 1 : 1) != 0)
            {
                if (allowTurning && selectedPath.Count > 0)
                {
                    // Extension uses the points left after the path so far. With a maximum range
                    // of 6 and 2 consumed, 4 points remain. A negative consumed value counts as 0.
                    float maxMovePoints = actor.movementAoE.calculateMaxRange(actor.ID, "", 0) - Math.Max(0, selectedPath_moveConsumed);
                    List<TileCoord> extensionPath = ZoneManager.I.findPath(selectedPath[0], tc, ref actor.movementAoE, ref selectedPath_moveConsumed, maxMovePoints, actor.ID);

                    if (extensionPath.Contains(tc))
                    {
                        // When the extension reaches tc, it is added in front of the existing
                        // path.
                        selectedPath.InsertRange(0, extensionPath);
                    }
                    else
                    {
                        // When the extension cannot reach tc, the path is planned again from the
                        // actor's own tile with no range limit.
                        selectedPath.Clear();
                        selectedPath_moveConsumed = 0;
                        selectedPath.AddRange(ZoneManager.I.findPath(actor.positionTC, tc, ref actor.movementAoE, ref selectedPath_moveConsumed, -1f, actor.ID));
                    }
                }
                else
                {
                    // Without turning control, every hover plans a fresh path from the actor's
                    // tile.
                    selectedPath.Clear();
                    selectedPath_moveConsumed = 0;
                    selectedPath.AddRange(ZoneManager.I.findPath(actor.positionTC, tc, ref actor.movementAoE, ref selectedPath_moveConsumed, -1f, actor.ID));
                }
            }
        }


        /// <summary>
        /// Puts heldActor back on previousItemLocation when that location was recorded (X above -1)
        /// and the tile is still free. Otherwise the actor stays held. A successful return marks
        /// the Esc press as handled.
        /// </summary>
        private void returnHeldActor()
        {
            if (previousItemLocation.X > -1)
            {
                if (ZoneManager.I.isTileOccupiable(heldActor, previousItemLocation, true))
                {
                    heldActor.positionTC = previousItemLocation;
                    ZoneManager.I.putDownActor(heldActor);
                    heldActor = null;
                    escPressAlreadyHandled = true;
                }
            }
        }

        private void changeActorSecondaryClass(Actor a, string newClass)
        {

            // Nothing changes when the class is unchanged, but the combat bookkeeping at the end
            // still runs.
            if (a.secondaryClass != newClass)
            {
                // Only controllable actors have their skillset swapped from the old secondary
                // class to the new one.
                if (a.controllable) ActorClass.assignNewSkillsetToActor(a, newClass, a.secondaryClass);

                string prevClass = a.secondaryClass;
                a.secondaryClass = newClass;
                // Quickslots are rebuilt for the current player, not for the actor a.
                reassignQuickslotAbilities(Game1.currentGameState.playerActorID);

                if (prevClass != newClass)
                {
                    //move new class' abilities to earliest free slots
                    foreach (string ability in Data.actorClasses[newClass].actions)
                    {
                        // Each action of the new class moves to the earliest free quickslot for
                        // the actor shown in the class window.
                        tryMoveAbilToEarliestSlot(classWindow_actorID, ability);
                    }
                }

            }

            if (currentMode == gameMode.combat)
            {
                // In combat any call to this method uses up the turn's action, even when the class
                // did not change.
                ZoneManager.I.currentTurnActed = true;//swap class during turn
                currentActionIsClassPassivesManipulation = true;
            }
        }
        #endregion
    }
}
