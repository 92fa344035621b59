/*
 * Runs the targeting phase of casting an action: it checks whether an actor may act, picks target
 * tiles and fills the camera's tile-highlight lists. prepareToCastAction checks zone, turn and
 * weapon limits and stores the pending action in actionToCast, itemToUse and itemSlotToUse. It
 * then calls highlightAction to fill the red range tiles and highlightAvAffecters to fill the
 * green effect tiles and push/pull arrows around the chosen tile. selectedTargets is shared state:
 * modifySelectedTargets changes it, isTCCorrectDistanceToSelectedTargets checks candidate tiles
 * against it, and both highlight methods read it. clearPreparedAction undoes all of this,
 * including draw sprites added to global item types, and prepareToCastAction calls it before
 * building new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Steamworks;

namespace Tactics
{
    public sealed partial class InputManager
    {
        /// <summary>
        /// Starts targeting for an action without casting it, unless the action autocasts. The
        /// checks run from cheapest to most specific: empty ID, trade mode, missing caster, zone or
        /// tile act bans, and the one-action-per-turn rule in combat. Only then is the old prepared
        /// state cleared and replaced. preHighlightAvAffecters controls whether the selector is
        /// placed and the effect tiles are drawn at once. changeCamera only matters outside
        /// realtime mode.
        /// </summary>
        private void prepareToCastAction(String casterID, String actionID, Item item = null, int slot = -1, bool preHighlightAvAffecters = true, bool changeCamera = true)
        {
            // Returning here also means an empty ID never reaches the Data.actions lookup below.
            if (actionID == "")
            {
                return; //no action specified
            }

            if (Globals.tradeMode)
            { //can't cast actions in trade mode
                return;
            }

            Actor caster = ZoneManager.I.getActor(casterID);
            if (caster == null)
            {
                return; //caster does not exist
            }

            Action action = Data.actions[actionID];
            // The ban starts from the zone-wide flag. The tile checks below can only add to it, so
            // they are skipped when the zone already forbids acting.
            bool cantAct = ZoneManager.I.z.cantAct;
            if (!cantAct)
            {
                if (ZoneManager.I.z.getTileAt(casterID).hasAnyItemsWithProperty(ItemType.specialProperty.cannotAct))
                {
                    cantAct = true;
                }
                if (ZoneManager.I.z.peaceful && ZoneManager.I.z.getTileAt(casterID).hasAnyItemsWithProperty(ItemType.specialProperty.cannotActInPeacefulZones))
                {
                    cantAct = true;
                }
            }
            // Either exemption property lifts the ban, whatever its cause: the zone flag, a
            // cannotAct item, or a peaceful-zone item.
            if (cantAct)
            {
                if (action.special.Contains(Action.specialProperty.usableEvenWhenCantAct))
                {
                    cantAct = false;
                }
                else if (action.special.Contains(Action.specialProperty.usableEvenUnderZoneActRestrictions))
                {
                    cantAct = false;
                }
                else
                {
                    UI.UIManager.I.addDamageNumber("CAN'T ACT HERE", -Vector2.One);
                    return;
                }
            }

            if (casterID == Game1.currentGameState.playerActorID)
            {
                // Snaps the player's float position onto its tile, so the damage numbers and
                // selector math below work from the tile the player stands on.
                caster.position = caster.positionTC.ToVector2();
            }

            if (ZoneManager.I.combatMode)
            {
                if (ZoneManager.I.currentTurnActed)
                { //can only cast one action per turn
                    // Both messages block the cast. The "disable" actor value only picks which
                    // text is shown.
                    if (caster.getActorValue("disable") > 0)
                    {
                        UI.UIManager.I.addDamageNumber("CAN'T ACT", caster.position);
                    }
                    else
                    {
                        UI.UIManager.I.addDamageNumber("ALREADY ACTED", caster.position + new Vector2(0, 0.7f));
                    }
                    return;
                }
            }

            // canActor with act=true repeats the turn, busy and ability checks. isControllable
            // keeps preparation to actors the input layer can drive.
            if (caster != null && canActor(casterID, true) && caster.isControllable())
            {
                TileCoord casterTC = caster.positionTC;
                // The facing is snapped to the nearest 90 or 45 degrees, depending on whether the
                // actor type has diagonal stances. facingDirectionInt then becomes a whole tile
                // step that can be scaled along a line.
                if (!Data.actorTypes_array[caster.actorTypeIDnum].include45DegStance)
                    caster.facingRot = Data.getNearestRot(caster.facingRot, 90);
                else
                    caster.facingRot = Data.getNearestRot(caster.facingRot, 45);
                TileCoord facingDirectionInt = TileCoord.getFacingDirectionOfRot(caster.facingRot);

                // This runs after validation, so a rejected request leaves an earlier prepared
                // action in place. Once past this point, any early return leaves nothing prepared.
                clearPreparedAction();

                // The target count comes from the action's numTargets formula, fed the caster's
                // actor value stored under this action's ID. It is cast to int.
                targetsToSelect = (int)action.numTargets.calculate(caster, null, (int)caster.getActorValue(actionID), true);

                if (action.checkForWeaponAvAffecter(includeAlwaysAssignItemToUse: true))
                    item = caster.getWeapon(ref slot, action.requiredWeaponElement);
                // A required weapon element overrides any item passed in. slot stays -1 when
                // getWeapon finds no matching weapon, and that rejects the cast.
                if (action.requiredWeaponElement != Element.none)
                {
                    item = caster.getWeapon(ref slot, action.requiredWeaponElement);
                    if (slot == -1)
                    {
                        UI.UIManager.I.addDamageNumber("Wrong Weapon Type", caster.position);
                        return;
                    }
                }
                bool isRealTimeMode = Game1.currentGameState.isItRealtimeMode();
                if (!isRealTimeMode && changeCamera)
                    Game1.camera.pointCameraAt(casterID);
                // These fields carry the pending action until it is executed or cleared.
                // clearPreparedAction resets actionToCast and itemToUse.
                actionToCast = actionID;
                itemToUse = item;
                itemSlotToUse = slot;

                // If tryAction refuses the action for this caster and item, the state just stored
                // is wiped so no half-prepared action remains.
                if (!ZoneManager.I.tryAction(caster, actionToCast, itemToUse, false, true))
                {
                    clearPreparedAction();
                }
                else
                {
                    reassign_actionNameWindow(actionID, caster);
                    turnOrder_assignPointer(actionID);

                    // Sets the favoured hand from the weapon slot, so the hand that will swing
                    // matches the weapon chosen above.
                    assignFavoredHand(casterID, slot, false, true);

                    //highlight damage/action/targeting area for this action
                    selectingActionTile = true;
                    // Fills tileHighlightsRed with the action's reachable area. Everything below
                    // tests tiles for membership in this list.
                    highlightAction(casterID, actionID);
                    turnOrder_assignPointer(actionID);
                    if (preHighlightAvAffecters)
                    {
                        // The selector starts on the caster and walks outward along the facing for
                        // 13 steps. Each red tile it meets overwrites the position, so it ends on
                        // the farthest red tile in that line. For example, facing east with red
                        // tiles at +2 and +3, the selector ends at +3.
                        Game1.camera.tileSelectorPosition = casterTC; //initial Tile Selector position (for Camera) will be the caster
                        for (int i = 1; i < 14; i++)
                        {
                            if (Game1.camera.tileHighlightsRed.Contains(casterTC + facingDirectionInt * i))
                                Game1.camera.tileSelectorPosition = casterTC + facingDirectionInt * i;
                        }

                        // A mouse tile inside the range wins over the scanned tile. lastTargetTC
                        // records the tile whose effect is now drawn in green.
                        if (Game1.camera.tileHighlightsRed.Contains(tcMouse))
                        {
                            Game1.camera.tileSelectorPosition = tcMouse;
                            lastTargetTC = tcMouse;
                            highlightAvAffecters(ref Game1.camera.tileHighlightsGreen, ref Game1.camera.tileHighlightsGreenArrowBG, ref Game1.camera.tileHighlightsArrow, casterID, actionID, lastTargetTC);
                            Game1.camera.tileSelectorVisible = true;
                            // Autocast actions skip manual confirmation as soon as a valid target
                            // tile exists. They return at once, so the target windows below are
                            // not updated.
                            if (currentMode == gameMode.travel)
                            {
                                if (action.special.Contains(Action.specialProperty.autocastInTravel))
                                {
                                    executeSelectedAction(casterID, Game1.camera.tileSelectorPosition);
                                    return;
                                }
                            }
                            else if (currentMode == gameMode.combat)
                            {
                                if (action.special.Contains(Action.specialProperty.autocastInCombat))
                                {
                                    executeSelectedAction(casterID, Game1.camera.tileSelectorPosition);
                                    return;
                                }
                            }
                        }
                        else if (Game1.camera.tileHighlightsRed.Contains(Game1.camera.tileSelectorPosition))
                        {
                            lastTargetTC = Game1.camera.tileSelectorPosition;
                            highlightAvAffecters(ref Game1.camera.tileHighlightsGreen, ref Game1.camera.tileHighlightsGreenArrowBG, ref Game1.camera.tileHighlightsArrow, casterID, actionID, lastTargetTC);
                            Game1.camera.tileSelectorVisible = true;
                            if (currentMode == gameMode.travel)
                            {
                                if (action.special.Contains(Action.specialProperty.autocastInTravel))
                                {
                                    executeSelectedAction(casterID, Game1.camera.tileSelectorPosition);
                                    return;
                                }
                            }
                            else if (currentMode == gameMode.combat)
                            {
                                if (action.special.Contains(Action.specialProperty.autocastInCombat))
                                {
                                    // In combat, this branch casts at the selected tile and
                                    // clears the prepared state. It does not go through
                                    // executeSelectedAction.
                                    ZoneManager.I.castAction(caster, actionID, Game1.camera.tileSelectorPosition);
                                    clearPreparedAction();
                                    return;
                                }
                            }
                        }
                        // Overlapping affecter areas can add the same tile more than once. The
                        // list is deduplicated before later membership checks.
                        Game1.camera.tileHighlightsGreen = Data.removeDuplicateTileCoords(Game1.camera.tileHighlightsGreen);
                    }
                    // The target preview only shows when an actor stands on the selector tile and
                    // that tile is inside the green effect area.
                    Actor highlightedActor = ZoneManager.I.getActorAt(Game1.camera.tileSelectorPosition, true);
                    if (highlightedActor != null && Game1.camera.doTileHighlightsGreenContainTC(Game1.camera.tileSelectorPosition))
                    {
                        // For a mounted actor, the stats window shows the mount it rides, not the
                        // rider.
                        Actor mount = ZoneManager.I.getActor(highlightedActor.mountedOn);
                        if (mount != null)
                            highlightedActor = mount;
                        reassign_targetStatsWindow(highlightedActor.ID);
                        reassign_actEvaluateWindow(caster, highlightedActor, Game1.camera.tileSelectorPosition, "");
                    }
                    else
                    {
                        // With no affected actor under the selector, both preview windows are
                        // hidden so stale stats are not shown.
                        hide_targetStatsWindow(true);
                        actEvaluateWindow.visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Adds or removes one chosen target, then redraws the range, since the range can depend on
        /// the chosen targets. A tile is added only if it is new and passes the distance rules
        /// against the current selection. A removal always plays feedback, even for a tile that was
        /// not selected.
        /// </summary>
        private void modifySelectedTargets(TileCoord t, String caster, String action, bool add = true)
        {
            if (add)
            {
                if (!selectedTargets.Contains(t))
                    if (isTCCorrectDistanceToSelectedTargets(selectedTargets, t, action))
                    {
                        selectedTargets.Add(t);
                        Camera.addFXtoQueue("sfx_selectBlip_high");
                        Camera.addFXtoQueue("tileSelector_select", t.ToVector2(), "White");
                    }
            }
            else
            {
                Camera.addFXtoQueue("sfx_selectBlip_high");
                Camera.addFXtoQueue("tileSelector_select", t.ToVector2(), "White");
                selectedTargets.Remove(t);
                // When the action limits the distance between targets, removing one clears the
                // whole selection, and the player picks the chain again from the start.
                if (Data.actions[action].maxDistanceBetweenTargets > 0)
                    selectedTargets.Clear();
            }

            highlightAction(caster, action);
        }

        /// <summary>
        /// Rebuilds tileHighlightsRed, the tiles where a target may still be placed, from the
        /// action's area and the current selection. It also applies temporary item-type draw
        /// sprites tied to the action.
        /// </summary>
        private void highlightAction(String casterID, String actionID)
        {
            Actor caster = ZoneManager.I.getActor(casterID);
            if (caster == null)
                return;
            Action action = Data.actions[actionID];

            Game1.camera.tileHighlightsRed.Clear();
            Game1.camera.tileHighlightsRedArrowBG.Clear();
            Game1.camera.tileHighlightsRed.AddRange(ZoneManager.I.getTilesInAoE(casterID, action.aoe, caster.positionTC, caster.facingRot, actionID));

            // With recalcActionAoEFromEachTarget, the range is measured from the most recently
            // chosen target instead of the caster, so targets can be chained.
            if (selectedTargets.Count > 0)
                if (action.special.Contains(Action.specialProperty.recalcActionAoEFromEachTarget))
                {
                    Game1.camera.tileHighlightsRed.Clear();
                    Game1.camera.tileHighlightsRedArrowBG.Clear();
                    Game1.camera.tileHighlightsRed.AddRange(ZoneManager.I.getTilesInAoE(casterID, action.aoe, selectedTargets[selectedTargets.Count - 1], caster.facingRot, actionID));
                }
            if ((action.minDistanceBetweenTargets > 0 || action.maxDistanceBetweenTargets > 0) && selectedTargets.Count > 0)
            {
                for (int i = 0; i < Game1.camera.tileHighlightsRed.Count; i++)
                {
                    // Removing at i shifts later entries down, so i is decremented to recheck the
                    // same index. For example, with min distance 2, any tile closer than 2 to a
                    // chosen target is dropped.
                    if (!isTCCorrectDistanceToSelectedTargets(selectedTargets, Game1.camera.tileHighlightsRed[i], actionID))
                    {
                        Game1.camera.tileHighlightsRed.Remove(Game1.camera.tileHighlightsRed[i]);
                        i--;
                    }
                }
            }

            // The first remaining red tile is added to the selection before the prompt, so the
            // confirm option always has a target to act on.
            if (action.special.Contains(Action.specialProperty.showConfirmOptionAlways))
            {
                if (Game1.camera.tileHighlightsRed.Count > 0)
                    selectedTargets.Add(Game1.camera.tileHighlightsRed[0]);
                askAboutSelectingMoreTargets();
            }

            // Each listed item type gets the action's sprite added to its draw list while the
            // action is prepared. Names missing from Data.itemTypes are skipped.
            foreach (String str in action.setItemType_drawSprite.Keys)
            {
                int IDnum = 0;
                if (!Data.itemTypes.ContainsKey(str))
                {
                }
                else
                {
                    IDnum = Data.itemTypes[str].IDnum;
                    // The dictionary records what was added, so clearPreparedAction can take it
                    // off again. The key check stops repeated highlightAction calls, such as those
                    // from modifySelectedTargets, from stacking the same sprite.
                    if (!overrideItemTypes_drawSprite_toRemove.ContainsKey(str))
                    {
                        overrideItemTypes_drawSprite_toRemove.Add(str, action.setItemType_drawSprite[str]);
                        Data.itemTypes_array[IDnum].drawSprite.Add(action.setItemType_drawSprite[str]);
                        Data.itemTypes_array[IDnum].drawSprite_depthMod.Add(3050);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the given lists with the tiles and arrows the action would affect if cast at
        /// target. The lists are ref, so the deduplicated copies made at the end replace the
        /// caller's variables, such as the camera's fields. clearFirst=false lets callers add
        /// several casts into one set of lists.
        /// </summary>
        public void highlightAvAffecters(ref List<TileCoord> highlights, ref List<TileCoordAndRot> arrowBGHighlights, ref List<TileCoordAndRot> arrowHighlights, String caster, String actionID, TileCoord target, bool clearFirst = true, float rotIfNoCaster = -360f, TileHighlight useCasterAsHighlightID = null)
        {
            if (clearFirst)
            {
                highlights.Clear();
                arrowHighlights.Clear();
                arrowBGHighlights.Clear();
            }

            Action action = Data.actions[actionID];
            // A target that breaks the distance rules against the current selection draws nothing
            // of its own. Selected targets and queued actions are still drawn below.
            if (selectedTargets.Count == 0 || isTCCorrectDistanceToSelectedTargets(selectedTargets, target, actionID))
            {
                foreach (ActorValueAffecter av in action.avAffecters)
                {
                    highlightAV(av, ref highlights, ref arrowBGHighlights, ref arrowHighlights, caster, actionID, target, rotIfNoCaster, useCasterAsHighlightID);
                }
            }

            // Reference equality: only when filling the camera's live green list are the already
            // chosen targets drawn again. The effects of every selected target then stay visible
            // while the player aims the next one.
            if (selectedTargets.Count > 0)
                if (highlights == Game1.camera.tileHighlightsGreen)
                {
                    foreach (TileCoord selected in selectedTargets)
                    {
                        foreach (ActorValueAffecter av in action.avAffecters)
                        {
                            highlightAV(av, ref highlights, ref arrowBGHighlights, ref arrowHighlights, caster, actionID, selected, rotIfNoCaster, useCasterAsHighlightID);
                        }
                    }
                }

            // Only the first queued action that tryAction accepts, and whose matching requirement
            // formula is positive or absent, is drawn. The break stops after it. It is drawn at
            // the same target without clearing, so its tiles join this action's tiles.
            foreach (String str in action.queueAnotherAction)
            {
                Actor casterAct = ZoneManager.I.getActor(caster);
                if (str != "")
                {
                    // IndexOf finds the first matching entry, so this index pairs the queued
                    // action with its fReq_queueAnotherAction formula. When the formula list is
                    // shorter, the action needs no check.
                    int num = action.queueAnotherAction.IndexOf(str);
                    if (ZoneManager.I.tryAction(casterAct, str, null, false, false))
                        if (action.fReq_queueAnotherAction.Count <= num || action.fReq_queueAnotherAction[num].calculate(casterAct, ZoneManager.I.getActorAt(target, true), casterAct.getActorValue(actionID, true), false, 0f, target) > 0)
                        {
                            highlightAvAffecters(ref highlights, ref arrowBGHighlights, ref arrowHighlights, caster, str, target, false, rotIfNoCaster, useCasterAsHighlightID);
                            break;
                        }
                }
            }

            // Arrow lists are not deduplicated here, because highlightTileArrows already skips
            // arrows that are present.
            highlights = Data.removeDuplicateTileCoords(highlights);
            arrowBGHighlights = Data.removeDuplicatesFromList(arrowBGHighlights);
        }

        /// <summary>
        /// Draws one affecter's area into highlights, or into arrow lists for push and pull
        /// effects. A weapon affecter first expands into the visible affecters of the caster's
        /// weapon action, then draws its own area too.
        /// </summary>
        private void highlightAV(ActorValueAffecter av, ref List<TileCoord> highlights, ref List<TileCoordAndRot> arrowBGHighlights, ref List<TileCoordAndRot> arrowHighlights, String caster, String action, TileCoord target, float rotIfNoCaster = -360f, TileHighlight useCasterAsHighlightID = null)
        {
            if (!av.visibleEvaluations) return;
            if (!av.visibleActEval)
                return;
            List<TileCoord> TCsInAoE = new List<TileCoord>();

            // With a caster, an actor missing from the zone ends the call unless the game is in
            // action mode. A non-positive fReq result also means this affecter would not apply at
            // this target.
            if (caster != "")
            {
                if (!ZoneManager.I.z.actors.ContainsKey(caster) && !(currentMode == gameMode.action))
                    return;
                if (av.fReq != null)
                    if (av.fReq.calculate(ZoneManager.I.getActor(caster), ZoneManager.I.getActorAt(target, true), 0, false, 0f, target) <= 0)
                        return;

                // Affecters tied to a weapon action are redrawn with this action's settings. The
                // one at the weapon action's primaryAvNum is merged with av. The others take this
                // action's primary area, or keep their own when
                // inheritAoEOfActionAddingMeAsWeaponAvAffecter is false.
                if (av.weaponAvAffecter)
                {
                    String weaponEffect = ZoneManager.I.getActor(caster).getWeaponAction(Element.none, av.weaponAvAffecter_useOffhand);
                    int affecterNum = 0;
                    foreach (ActorValueAffecter weaponAv in Data.actions[weaponEffect].avAffecters)
                    {
                        if (weaponAv.addAsWeaponAvAffecter)
                            if (weaponAv.visibleEvaluations)
                            {
                                if (affecterNum == Data.actions[weaponEffect].primaryAvNum)
                                    highlightAV(new ActorValueAffecter(weaponAv, av), ref highlights, ref arrowBGHighlights, ref arrowHighlights, caster, action, target, useCasterAsHighlightID: useCasterAsHighlightID);
                                else
                                {
                                    AreaOfEffect aoeOverride = Data.actions[action].avAffecters[Data.actions[action].primaryAvNum].aoe;
                                    if (!weaponAv.inheritAoEOfActionAddingMeAsWeaponAvAffecter)
                                        aoeOverride = weaponAv.aoe;
                                    highlightAV(new ActorValueAffecter(weaponAv, aoeOverride), ref highlights, ref arrowBGHighlights, ref arrowHighlights, caster, action, target, useCasterAsHighlightID: useCasterAsHighlightID);
                                }
                            }
                        // The count advances for every weapon affecter, including skipped ones, so
                        // it matches the list position compared with primaryAvNum.
                        affecterNum++;
                    }
                }
            }

            if (!String.IsNullOrEmpty(caster))
            {
                // The area is turned by the angle between the target and caster tiles, so
                // directional shapes point along the line from caster to target. roundFacingTo90
                // snaps it to a right angle.
                float casterRot = ZoneManager.I.getAngleBetweenVector2s(target.ToVector2(), ZoneManager.I.getActor(caster).positionTC.ToVector2(), false);
                if (Data.actions[action].roundFacingTo90)
                    casterRot = Data.getNearestRot(casterRot, 90); 

                // With a highlight ID, the tiles go straight to the camera under this caster.
                // TCsInAoE stays empty, so nothing is added to the passed lists.
                if (useCasterAsHighlightID != null)
                {
                    Game1.camera.addTileHighlights(caster, useCasterAsHighlightID, new List<TileCoord>(ZoneManager.I.getTilesInAoE(caster, av.aoe, target, casterRot, action)));
                }
                else
                    TCsInAoE.AddRange(ZoneManager.I.getTilesInAoE(caster, av.aoe, target, casterRot, action));
            }
            else
                TCsInAoE.AddRange(ZoneManager.I.getTilesInAoE(ref av.aoe, target, rotIfNoCaster, -1f, null, caster));

            // When the affecter pushes or pulls, its tiles are drawn only as arrows. Plain tiles
            // are added only when no new arrow was created.
            if (!highlightTileArrows(TCsInAoE, arrowBGHighlights, arrowHighlights, av, caster, target, action))
                highlights.AddRange(TCsInAoE);
        }

        //if there is an ActorValueAffecter to highlight arrows, return true and Game1.camera.tileHighlightsArrow will be updated with arrows
        //if not, return false
        private bool highlightTileArrows(List<TileCoord> highlights, List<TileCoordAndRot> arrowBGHighlights, List<TileCoordAndRot> arrowHighlights, ActorValueAffecter av, String caster, TileCoord target, String action)
        {
            // With no caster there is no origin for the arrows, so casterless highlights always
            // fall back to plain tiles.
            if (String.IsNullOrEmpty(caster))
                return false;
            bool affectsArrows = false;

            // Only these four actor values move actors, so only they get arrows.
            if (av.actorValue == "push" || av.actorValue == "push_safe" || av.actorValue == "push_rot" || av.actorValue == "pull")
            {
                foreach (TileCoord t in highlights)
                {
                    float rot = 0;
                    // The arrow origin is the target tile by default. With
                    // useCasterAsOriginForDirectionalEffects it is the caster's tile instead, so
                    // arrows fan away from the caster.
                    TileCoord directionOfOriginToTCInt = target;
                    float directionOfOriginToTCIntRotBias = -360;

                    if (av.useCasterAsOriginForDirectionalEffects)
                        if (!String.IsNullOrEmpty(caster))
                            directionOfOriginToTCInt = ZoneManager.I.getActor(caster).positionTC;

                    directionOfOriginToTCIntRotBias = getDirectionRotBiasOfPush(av, caster, target, action);

                    TileCoord direction = ZoneManager.getDirectionToTC(directionOfOriginToTCInt, t, rotBias: directionOfOriginToTCIntRotBias);
                    // A pull points back toward the origin, so the direction is reversed.
                    if (av.actorValue == "pull")
                        direction *= -1;

                    rot = Data.getFacingRot(direction.ToVector2(), directionOfOriginToTCIntRotBias);
                    // -360 in rotOverride means no override. rotMod then adds an offset, wrapped
                    // by % 360. For example, a rot of 270 with a rotMod of 180 gives 450 % 360 =
                    // 90.
                    if (av.rotOverride != -360)
                        rot = av.rotOverride;
                    rot = (rot + av.rotMod) % 360;
                    // The origin tile itself has no direction from itself. It uses the rotation
                    // bias from the caster toward the target instead.
                    if (directionOfOriginToTCInt != t)
                    {
                        TileCoordAndRot priorTCAndRot = new TileCoordAndRot(t, rot);
                        // The background list gets an entry only when a new arrow is added. The
                        // result turns true only then, so when every arrow already exists the
                        // caller adds plain tiles instead.
                        if (!arrowHighlights.Contains(priorTCAndRot))
                        {
                            arrowHighlights.Add(priorTCAndRot);
                            affectsArrows = true;
                            arrowBGHighlights.Add(priorTCAndRot);
                        }
                    }
                    else
                    {
                        TileCoordAndRot priorTCAndRot = new TileCoordAndRot(t, (directionOfOriginToTCIntRotBias + av.rotMod) % 360);
                        if (!arrowHighlights.Contains(priorTCAndRot))
                        {
                            arrowHighlights.Add(priorTCAndRot);
                            affectsArrows = true;
                            arrowBGHighlights.Add(priorTCAndRot);
                        }
                    }
                }
            }

            return affectsArrows;
        }

        /// <summary>
        /// Returns the facing from the caster toward the target, used as a tie-break for push
        /// directions. -360 means no bias. The bias is given only when the affecter uses the caster
        /// as origin, a caster is named, and the action, if named, lacks dontLookAtTarget.
        /// </summary>
        public float getDirectionRotBiasOfPush(ActorValueAffecter av, String caster, TileCoord target, String action = "")
        {
            float directionRotBias = -360;
            if (av.useCasterAsOriginForDirectionalEffects)
                if (!String.IsNullOrEmpty(caster))
                {
                    if (action == "" || !Data.actions[action].special.Contains(Action.specialProperty.dontLookAtTarget))
                        directionRotBias = TileCoord.getFacingRotOfTileCoord(target - ZoneManager.I.getActor(caster).positionTC, false);
                }
            return directionRotBias;
        }

        /// <summary>
        /// Draws the effect of something already waiting on the act timer with this ID, using the
        /// faint arrow list. A queued action with a caster may get its caster's tile marked in
        /// light blue, and is drawn at each of its targets without clearing. A casterless action,
        /// or a timed item's timerUp reaction, is drawn from its origin or item tile. Those two
        /// calls leave clearFirst at its default of true, so the passed lists are cleared first.
        /// </summary>
        public void highlightActionBeingCast(int IDnum, ref List<TileCoord> tileHighlights, ref List<TileCoordAndRot> tileHighlightsArrowBG, bool highlightCaster = true, TileHighlight useCasterAsHighlightID = null)
        {
            if (IDnum > -1)
                if (ZoneManager.I.z.getActTimerOfIDnum(IDnum) != null)
                {
                    if (ZoneManager.I.z.getActTimerOfIDnum(IDnum).actionToBeExecuted != null)
                        if (ZoneManager.I.z.getActTimerOfIDnum(IDnum).actionToBeExecuted.caster != null)
                        {
                            if (highlightCaster)
                            {
                                TileCoord tcOfCaster = ZoneManager.I.z.getActTimerOfIDnum(IDnum).actionToBeExecuted.caster.positionTC;
                                // The Contains check keeps the caster tile from being listed twice
                                // when several timers share a caster.
                                if (!Game1.camera.tileHighlightsLightBlue.Contains(tcOfCaster))
                                    Game1.camera.tileHighlightsLightBlue.Add(tcOfCaster);
                            }
                            foreach (TileCoord t in ZoneManager.I.z.getActTimerOfIDnum(IDnum).actionToBeExecuted.target)
                                highlightAvAffecters(ref tileHighlights, ref tileHighlightsArrowBG, ref Game1.camera.tileHighlightsArrowFaint, ZoneManager.I.z.getActTimerOfIDnum(IDnum).actionToBeExecuted.caster.ID, ZoneManager.I.z.getActTimerOfIDnum(IDnum).actionToBeExecuted.action, t, false, useCasterAsHighlightID: useCasterAsHighlightID);
                        }
                        else
                            highlightAvAffecters(ref tileHighlights, ref tileHighlightsArrowBG, ref Game1.camera.tileHighlightsArrowFaint, "", ZoneManager.I.z.getActTimerOfIDnum(IDnum).actionToBeExecuted.action, ZoneManager.I.z.getActTimerOfIDnum(IDnum).actionToBeExecuted.origin);
                    else if (ZoneManager.I.z.getActTimerOfIDnum(IDnum).itemTimed != null)
                    {
                        // A timed item shows the action its item type runs when the timer runs
                        // out. A null reaction or empty action draws nothing. The item's own
                        // rotation is used because there is no caster to face from.
                        ElementReaction timerUp = Data.itemTypes_array[ZoneManager.I.z.getActTimerOfIDnum(IDnum).itemTimed.IDnum].getReactionTo(Element.timerUp);
                        if (timerUp != null && timerUp.action != "")
                            highlightAvAffecters(ref tileHighlights, ref tileHighlightsArrowBG, ref Game1.camera.tileHighlightsArrowFaint, "", timerUp.action, ZoneManager.I.z.getActTimerOfIDnum(IDnum).itemTC, rotIfNoCaster: ZoneManager.I.z.getActTimerOfIDnum(IDnum).itemTimed.getTrueRotation());
                    }
                }
        }

        /// <summary>
        /// Resets every piece of targeting state so a new action can be prepared. The flags keep
        /// the target window in combat, keep the button cursor, or keep the confirmation prompt
        /// when a combat turn starts.
        /// </summary>
        private void clearPreparedAction(bool clearTargetWindowAlso = true, bool clearButtonCursor = true, bool clearingBecauseOfCombatTurnStart = false)
        {
            //Revert the caster's facing dir to the initial facing direction BEFORE confirming the action that's being cleared
            if (ZoneManager.I.combatMode)
            {
                // Outside pad input, on the first turn or earlier, leaving move selection also
                // clears the overlay text.
                if (Game1.currentGameState.getGlobalVar("turnsTaken") <= 1)
                    if (!ControlsManager.I.lastInteractionWasPad)
                        if (selectingMoveTile)
                            assignOverlayText("", 0);
                revertToOriginalFacingIfNeeded(ZoneManager.I.getCurrentActor());
            }

            foreach (String str in overrideItemTypes_drawSprite_toRemove.Keys)
            {
                // drawSprite and drawSprite_depthMod are parallel lists. The sprite's index is
                // found first, so the depth entry at that same index is removed too, keeping them
                // aligned. A sprite that is already gone is skipped.
                int indexOfSprite = Data.itemTypes[str].drawSprite.IndexOf(overrideItemTypes_drawSprite_toRemove[str]);
                if (indexOfSprite == -1) { }
                else
                {
                    Data.itemTypes[str].drawSprite.Remove(overrideItemTypes_drawSprite_toRemove[str]);
                    Data.itemTypes[str].drawSprite_depthMod.RemoveAt(indexOfSprite);
                }
            }

            overrideItemTypes_drawSprite_toRemove.Clear();
            Tactics.UI.UIManager.I.cancelTimer("toggleStashContainer_lm");
            lastTargetTC = null;
            actionToCast = "";
            itemToUse = null;
            selectingActionTile = false;
            selectingMoveTile = false;
            selectedPath.Clear();
            highlightAltActor_targetStats = false;
            Camera.clearFXQueue("pointerArrow");
            if (clearButtonCursor)
            {
                buttonCursorMode = false;
                buttonCursor_itemMode = false;
                buttonCursor_restrictToWindow_prev = null;
                buttonCursor_button_lastRestrictedWindow = null;
            }
            assignFavoredHand("", -1);

            // The confirmation prompt is reset unless this clear comes from a new combat turn and
            // the prompt is set to survive turn starts.
            if (!clearingBecauseOfCombatTurnStart || confirmWindow_clearWithTurnStart)
            {
                askForConfirmation("", "", "", -1, "", true);
            }

            // One target is the default until prepareToCastAction works out the action's count
            // again.
            targetsToSelect = 1;
            selectedTargets.Clear();
            Game1.camera.tileSelectorVisible = false;
            actEvaluateWindow.visible = false;
            actionNameWindow.visible = false;
            actConfirmCancelWindow.visible = false;
            hideFacingArrows();
            // In combat the target stats window stays open. Elsewhere it closes when
            // clearTargetWindowAlso is set.
            if (!(currentMode == gameMode.combat) && clearTargetWindowAlso)
                hide_targetStatsWindow(true);
            turnOrder_assignPointer("");
            Game1.camera.tileHighlightsRed.Clear();
            Game1.camera.tileHighlightsRedArrowBG.Clear();
            Game1.camera.tileHighlightsBlue.Clear();
            Game1.camera.tileHighlightsGreen.Clear();
            Game1.camera.tileHighlightsGreenArrowBG.Clear();
            Game1.camera.tileHighlightsLightBlue.Clear();
            Game1.camera.tileHighlightsLightRed.Clear();
            Game1.camera.tileHighlightsRedArrowBG.Clear();
            Game1.camera.tileHighlightsFaintBlue.Clear();
            Game1.camera.tileHighlightsWhite.Clear();
            Game1.camera.tileHighlightsWhiteArrowBG.Clear();
            Game1.camera.tileHighlightsArrow.Clear();
            Game1.camera.tileHighlightsArrowFaint.Clear();
            Game1.camera.tileHighlightsDashWhite.Clear();
            actionIconsToDraw.Clear();
            actionIconsToDraw_tc.Clear();

            turnOrderWindow.uiPartsDict["pointer"].visible = false;
        }

        //pre-condition: selected TCs are actually valid targets
        public bool isTCCorrectDistanceToSelectedTargets(List<TileCoord> selected, TileCoord tc, String actionID)
        {
            // An empty selection allows any tile. With targets chosen, a tile closer than
            // minDistanceBetweenTargets to any of them is rejected at once. The max limit only
            // needs one selected target within range. For example, with min 2 and max 4, distances
            // 3 and 6 pass through the 3, while any distance of 1 fails. With neither limit set,
            // any tile passes.
            if (selected.Count == 0)
                return true;
            Action action = Data.actions[actionID];
            bool distOk = false;
            foreach (TileCoord oldTarget in selected)
            {
                bool thisOneOk = true;
                if (action.minDistanceBetweenTargets > 0)
                    if (oldTarget.distanceInTiles(tc) < action.minDistanceBetweenTargets)
                    {
                        distOk = false;
                        break;
                    }
                if (action.maxDistanceBetweenTargets > 0)
                    if (oldTarget.distanceInTiles(tc) > action.maxDistanceBetweenTargets)
                    {
                        thisOneOk = false;
                    }
                if (thisOneOk)
                    distOk = true;
            }
            return distOk;
        }

        //if the given actor is on an ActorType with restrictedTurningInCombat, undoes any turning
        //that occured when they moved within the confirmed movement area
        private void revertToOriginalFacingIfNeeded(Actor a)
        {
            // Only controllable actors whose type restricts turning in combat are reset. They face
            // facingRotAfterMoving if they moved this turn, otherwise their facing from before
            // moving. -360 means no stored facing, and the facing is then left alone.
            if (a != null)
                if (a.isControllable())
                    if (Data.actorTypes_array[a.actorTypeIDnum].restrictedTurningInCombat)
                    {
                        float turnTowards = facingRotAfterMoving;

                        if (!ZoneManager.I.currentTurnMoved)
                            turnTowards = a.state.facingRotBeforeMoving;

                        if (turnTowards != -360)
                            a.facingRot = turnTowards;
                    }
        }

        /// <summary>
        /// The flags ask about acting, moving and handling items, and any false check denies. Early
        /// returns come first: dummyActor, item handling in overseer mode, and an empty ID in
        /// dialog always pass. Build mode passes once the actor exists. In combat only the actor
        /// whose turn it is can pass. Spent action, move or item rights set can to false rather
        /// than returning.
        /// </summary>
        bool canActor(String actorID, bool act = false, bool move = false, bool manipItems = false, bool currentActorOnly = true)
        {
            bool can = true;

            if (actorID == "dummyActor")
                return true;

            else if (currentMode == gameMode.overseer && manipItems)
                return true;

            else if (currentMode == gameMode.dialog && actorID == "")
                return true;

            else
            {
                Actor act1 = ZoneManager.I.getActor(actorID);
                if (act1 == null)
                    return false;

                if (currentMode == gameMode.build)
                    return true;

                if (ZoneManager.I.delayUntilNextAction > 0)
                    return false;

                // While any trigger timer runs an effect whose ID contains "save", controllable
                // actors cannot do anything.
                if (act1.isControllable())
                    if (ZoneManager.I.triggerTimers.Count > 0)
                    {
                        foreach (ZoneManager.TriggerEffectTimer tET in ZoneManager.I.triggerTimers)
                            if (tET.tE.effectID.Contains("save"))
                                return false;
                    }

                if (act || move)
                    if (heldActor != null)
                        return false;

                // The actor must be controllable, have no busy time left and be standing still.
                // Any ongoing movement blocks every kind of input.
                if (!((currentMode == gameMode.build || act1.isControllable()) && act1.state.busyTimer <= 0) || act1.movement != Vector2.Zero)
                    return false;

                if (move)
                    if (!act1.isAbleToMove())
                        return false;

                if (act)
                    if (!act1.isAbleToAct())
                        return false;

                // Boats skip the acting check for item handling, but acting with a boat needs a
                // boat zone.
                if (manipItems)
                    if (!Data.actorTypes_array[act1.actorTypeIDnum].iAmABoat)
                        if (!ZoneManager.I.z.actors[actorID].isAbleToAct())
                            return false;

                if (act)
                    if (Data.actorTypes_array[act1.actorTypeIDnum].iAmABoat)
                        if (!ZoneManager.I.z.boatZone)
                            return false;

                if (currentMode == gameMode.combat)
                {
                    if (ZoneManager.I.currentTurn != actorID)
                        return false;

                    if (act)
                        if (ZoneManager.I.currentTurnActed)
                            can = false;

                    if (move)
                        if (ZoneManager.I.currentTurnMoved)
                            can = false;

                    if (manipItems)
                        if (!(!ZoneManager.I.currentTurnActed || currentActionIsItemManipulation) || Data.actorTypes_array[act1.actorTypeIDnum].iAmABoat)
                            can = false;
                }
                else if (currentMode == gameMode.travel)
                {
                    // Outside combat, only the player's actor may act when currentActorOnly is
                    // set. Moving and item handling are not limited here.
                    if (Game1.currentGameState.playerActorID != actorID && currentActorOnly)
                        if (act)
                            return false;
                }

                return can;
            }
        }

        public void handleUIPartInput(String action, String name = "", float IDnum = -1, String value = "", float fValue = -1)
        {
            Task task = new Task(action);
            task.strings.Add(name);
            task.strings.Add(value);
            task.floats.Add(IDnum);
            task.floats.Add(fValue);
            // All five UI values are passed unchanged to handleUIPartInput_command, which does the
            // handling.
            handleUIPartInput_command(action, name, IDnum, value, fValue);
        }
    }
}
