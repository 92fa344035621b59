/*
 * Turns a request to use an action into a cast (caster animation and FX), an execution (per-tile
 * stat effects) and optional caster movement, and queues or delays these steps. A call comes from
 * a tile origin or an Actor, directly or as a queued ActionExecution. In turn mode, the shared
 * delayUntilNextAction gates the work: while it is above zero, calls are appended to
 * actionsToBeExecuted instead of running. Once a cast runs, the delay is reset and rebuilt from
 * this cast's FX or animation timing. In combat, the ActionExecution overload sends charged
 * actions to act timers, and the caster-charging overload of castAction casts them later.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using Tactics.UI;

namespace Tactics {
    public sealed partial class ZoneManager {

        /// <summary>
        /// Casts from a bare tile with no actor, used for origin-based ActionExecutions. The origin
        /// is drawn at originRotation and also passed as the FX start and end point when measuring
        /// durations.
        /// </summary>
        public void castAction(TileCoord origin, string action, List<TileCoord> target, bool applyVisuals = true, bool executeAfterCast = true, float originRotation = -360f) {
            bool realtime = Game1.currentGameState.isItRealtimeMode();
            // The gate only applies in turn mode. In realtime mode, every call falls through and
            // runs immediately.
            if (!realtime && delayUntilNextAction > 0f) {
                // While an earlier action is still playing out in turn mode, the call is split
                // into two queued entries, one that only casts and one that only executes, so
                // visuals and effects replay in order once the delay ends. A call without
                // executeAfterCast (a charged action's cast-only pass) queues neither; its act
                // timer casts and executes it later.
                if (executeAfterCast) actionsToBeExecuted.Add(new ActionExecution(origin, action, target, applyVisuals, true, false, "", originRotation));
                if (executeAfterCast) actionsToBeExecuted.Add(new ActionExecution(origin, action, target, applyVisuals, false, true, "", originRotation));
            } else {
                // The delay is cleared before this cast rebuilds it, so it ends up as the longest
                // caster FX of this cast and not a leftover from an earlier one.
                delayUntilNextAction = 0f;
                if (applyVisuals) {
                    // The camera only moves in turn-mode combat when currentTurn is empty, so an
                    // actor's own turn keeps the camera where it is.
                    if (!realtime && combatMode && currentTurn == "") Game1.camera.pointCameraAt(origin, target[0], false);
                    float duration = 0f;
                    Action a = Data.actions[action];
                    int fxCounter = 0;
                    foreach (string fx in a.FXOnCaster) {
                        float delayUntilShowFX = duration;
                        // FXOnCasterTime -1 chains an FX after the previous chained ones, and any
                        // other value is an absolute start time that does not advance the chain.
                        // Example: FX A (-1, 0.5 s), FX B (0.2), FX C (-1) start at 0, 0.2 and
                        // 0.5.
                        if (a.FXOnCasterTime[fxCounter] != -1f) delayUntilShowFX = a.FXOnCasterTime[fxCounter];
                        else duration += Data.getFXDuration(fx, true, origin, origin);
                        Camera.addFXtoQueue(fx, a.FXOnCasterColor[fxCounter], new Vector2(origin.X, origin.Y), null, originRotation, 0f, 1f, Vector2.Zero, Vector2.Zero, 1f, delayUntilShowFX, 0f, 0f, 0f, 0f, 0f, 1, 1, "");
                        if (!realtime && Data.getFXDuration(fx, false) > delayUntilNextAction) delayUntilNextAction = Data.getFXDuration(fx, false);
                        fxCounter++;
                    }
                    // With visuals on, execution is queued behind the FX instead of running now.
                    // Without visuals, the else branch executes immediately.
                    if (executeAfterCast) actionsToBeExecuted.Add(new ActionExecution(origin, action, target, applyVisuals, false, true, "", originRotation));
                } else if (executeAfterCast) executeAction(origin, action, target, applyVisuals, originRotation);
            }
        }

        public void castAction(Actor caster, string actionID, List<TileCoord> target, bool applyVisuals = true, bool executeAfterCast = true, string animationOverride = "", Item itemToUse = null) {  
            // Returns silently when there is no caster or its ID is no longer registered in the
            // zone. Later steps act on the zone's registered Actor (casterA), which can differ
            // from the passed caster instance.
            if (caster == null || getActor(caster.ID) == null) return;
            Action a = Data.actions[actionID];
            // Charge time is truncated to whole turns, and the caster's actor value for actionID
            // acts as the rank. Example: a calculated 1.9 becomes 1.
            int chargeTime = (int)a.chargeTime.calculate(caster, null, caster.getActorValue(actionID, false, false));
            bool castNotCharge = false; //Used when a caster does not have actionID prepared and still tries to use it. We will print this in the dev message for debugging.
            bool realtime = Game1.currentGameState.isItRealtimeMode();
            // castNotCharge marks an action that has a charge time but neither requiresCasting nor
            // requiresCharging, so it is cast and executed in two passes rather than charged.
            if (chargeTime > 0) if (!a.special.Contains(Action.specialProperty.requiresCasting) && !a.special.Contains(Action.specialProperty.requiresCharging)) castNotCharge = true;
            // An actor that cannot act may still cast if the action has usableEvenWhenCantAct or
            // castNotCharge is set.
            if (!getActor(caster.ID).isAbleToAct() && !a.special.Contains(Action.specialProperty.usableEvenWhenCantAct) && !castNotCharge) return;
            if (!realtime && delayUntilNextAction > 0f) {
                // Same split as the tile overload: both entries are queued only when execution
                // should follow.
                if (executeAfterCast) actionsToBeExecuted.Add(new ActionExecution(ref itemToUse, caster, actionID, target, applyVisuals, true, false, ""));
                if (executeAfterCast) actionsToBeExecuted.Add(new ActionExecution(ref itemToUse, caster, actionID, target, applyVisuals, false, true, ""));
            }
            else {
                bool delayActions = true;
                // dontDelayOtherActions keeps this cast from raising delayUntilNextAction, so the
                // following actions are not held back.
                if (a.special.Contains(Action.specialProperty.dontDelayOtherActions)) delayActions = false;
                delayUntilNextAction = 0f;
                Actor casterA = getActor(caster.ID);
                // The caster keeps its facing when it is itself among the targets or the action
                // has dontLookAtTarget.
                if (!target.Contains(caster.positionTC) && !a.special.Contains(Action.specialProperty.dontLookAtTarget)) { 
                    // With a charge time in combat, the caster turns only on its own turn or when
                    // the action has cancelChargingOnMove or repositionOnMove. With no charge
                    // time, it always turns. facingRot is copied back so the passed caster matches
                    // the zone's actor.
                    if (!(combatMode && currentTurn != caster.ID && !a.special.Contains(Action.specialProperty.cancelChargingOnMove) && !a.special.Contains(Action.specialProperty.repositionOnMove)) || chargeTime <= 0) {
                        casterA.lookAt(target[0].ToVector2(), a.roundFacingTo90);
                        caster.facingRot = casterA.facingRot;
                    }
                }
                if (applyVisuals && casterA != null) {
                    if (!realtime && combatMode && currentTurn == "") Game1.camera.pointCameraAt(caster.positionTC, target[0], false);
                    // Outside combat, attractAttention actions alert others within a global
                    // distance. attractEnemyAttentionInCombat instead uses the action's maximum
                    // AoE range and applies in or out of combat.
                    if (!combatMode && a.attractAttention) attractAttention(caster.positionTC, target[0], Globals.DISTANCE_ACTIONS_ATTRACT_ATTENTION, false, true, false);
                    if (a.special.Contains(Action.specialProperty.attractEnemyAttentionInCombat)) {
                        attractAttention(caster.positionTC, target[0], a.aoe.calculateMaxRange(caster.ID, actionID), true, !caster.isHostile(), false);
                    }
                    string animToPlay = a.getCasterAnimation(caster, target[0]);
                    // The animation and caster FX play on a plain action, on a cast-only pass
                    // (executeAfterCast false), on casting or charging actions, or outside combat.
                    // This skips them on the execute pass of a two-pass combat action, whose
                    // visuals already played.
                    if (chargeTime <= 0 || executeAfterCast == false || a.special.Contains(Action.specialProperty.requiresCasting) || a.special.Contains(Action.specialProperty.requiresCharging) || !combatMode) {
                        if (a.casterAnimation != "" || animationOverride != "") {
                            // The override is taken only if it exists in Data.animations. The
                            // chosen name is then passed through caster.getAnim, which may
                            // substitute a caster-specific animation.
                            if (animationOverride != "") if (Data.animations.ContainsKey(animationOverride)) animToPlay = animationOverride;
                            animToPlay = caster.getAnim(animToPlay);
                            Animation currentAnim;
                            if (Data.animations.TryGetValue(animToPlay, out currentAnim)) {
                                // Example: a 1.0 s animation with casterAnimationLoops 1 at speed
                                // 2 keeps the caster busy for (1.0 * 2) / 2 = 1.0 s.
                                casterA.state.busyTimer = (currentAnim.duration * (a.casterAnimationLoops + 1)) / a.casterAnimationSpeed; // +1 to loops because the first loop is still 'new'. Playing the animation twice should equate 1 loop.
                                casterA.animator.Animate(animToPlay, a.casterAnimationSpeed, 0, true, false, a.casterAnimationLoops, true, target[0].ToVector2() - caster.position);
                            }
                            else Game1.debug_error("No animation " + animToPlay + " found");

                        } else casterA.animator.animationlessAttackKeyframeOverride = true;
                        float duration = 0f;
                        int fxCounter = 0;
                        foreach(string fx in a.FXOnCaster) {
                            string fX = fx;
                            if (a.FXChangesWithWeaponHand) if (animationOverride.EndsWith("1")) fX += "1";
                            float delayUntilShowFX = duration;
                            if (a.FXOnCasterTime[fxCounter] != -1f) delayUntilShowFX = a.FXOnCasterTime[fxCounter];
                            else duration += Data.getFXDuration(fX, true, caster.positionTC, caster.positionTC);
                            if (Data.FXs.ContainsKey(fx) && Data.FXs[fx].addCasterRotation) Camera.addFXtoQueue(fX, a.FXOnCasterColor[fxCounter], caster.position, null, caster.facingRot, 0f, 1f, Vector2.Zero, Vector2.Zero, 1f, delayUntilShowFX, 0f, 0f, 0f, 0f, 0f, 1, 1, caster.ID);
                            else Camera.addFXtoQueue(fX, a.FXOnCasterColor[fxCounter], caster.position, 0f, 1f, Vector2.Zero, Vector2.Zero, 1f, delayUntilShowFX, 0f, 0f, 0f, 0f, 0f, 1, 1, caster.ID);
                            fxCounter++;
                            if (realtime) if (delayActions) if (Data.getFXDuration(fX, false) > delayUntilNextAction) delayUntilNextAction = Data.getFXDuration(fX, false);
                        }
                        if (a.casterAnimation != "" || animationOverride != "") {
                            // Example: an attack keyframe at 0.6 s at casterAnimationSpeed 2 gives
                            // a delay of 0.3 s, so the execution queued below runs when the hit
                            // lands.
                            if (!realtime) if (delayActions) delayUntilNextAction = Data.animations[animToPlay].durationUntilAttackKeyframe / a.casterAnimationSpeed;
                            if (itemToUse != null) {
                                if (!a.special.Contains(Action.specialProperty.doNotApplyActionUsedToItemUsed)) {
                                    // The item receives actionUsed after the full animation length
                                    // divided by speed, and actionStarted right away, both tagged
                                    // with the caster ID.
                                    itemReactTimers.Add(new ItemReactTimer(itemToUse, Element.actionUsed, Data.animations[animToPlay].duration / a.casterAnimationSpeed, caster.ID));
                                    itemReactTimers.Add(new ItemReactTimer(itemToUse, Element.actionStarted, 0f, caster.ID));
                                }
                            }
                                
                        }
                    }
                    if (executeAfterCast) {
                        // The execute-only entry keeps the item reference when one was supplied.
                        if (itemToUse != null) actionsToBeExecuted.Add(new ActionExecution(ref itemToUse, caster, actionID, target, applyVisuals, false, true, "")); 
                        else actionsToBeExecuted.Add(new ActionExecution(caster, actionID, target, applyVisuals, false, true, ""));
                    }
                    // Movement follows the cast when execution follows too, or when
                    // moveEvenWhenNotExecuteAfterCast lets a cast-only pass move the caster.
                    if (executeAfterCast || a.special.Contains(Action.specialProperty.moveEvenWhenNotExecuteAfterCast)) {
                        float moveEvenWhenNotExecuteAfterCastDelay = 0f;
                        if (a.special.Contains(Action.specialProperty.delayMovement01)) moveEvenWhenNotExecuteAfterCastDelay = 0.1f;
                        // If both delay flags are present, 0.5 s wins because it is checked last.
                        if (a.special.Contains(Action.specialProperty.delayMovement05)) moveEvenWhenNotExecuteAfterCastDelay = 0.5f;
                        if (moveEvenWhenNotExecuteAfterCastDelay > 0f) {
                            Task t = new Task("executeActionMovement");
                            t.actorID = casterA.ID;
                            t.tileCoords.Clear();
                            t.tileCoords.AddRange(target);
                            t.strings.Add(actionID);
                            t.delay = moveEvenWhenNotExecuteAfterCastDelay;
                            // A delayed move goes through a Tasker task with the same actor,
                            // targets and action ID, and the AI manager's delay grows by the same
                            // amount.
                            AIManager.I.delay += moveEvenWhenNotExecuteAfterCastDelay;
                            Tasker.addTask(t);
                        }
                        else executeActionMovement(casterA, a, target);
                        // casterTurnAround flips facing by 180 degrees after movement is set up or
                        // scheduled.
                        if (a.special.Contains(Action.specialProperty.casterTurnAround)) casterA.facingRot += 180f;
                        //Prevents from having more than 5 remote bombs spawn in travel mode
                        if (a.special.Contains(Action.specialProperty.limitRemoteBombsTo5InTravelMode)) {
                            int remoteBombToExplode = -1;
                            float closestTime = 9999f;
                            int actTimerCount = 0;
                            // The cap only applies in travel mode.
                            if (InputManager.I.currentMode == InputManager.gameMode.travel) {
                                for (int i = 0; i < z.actTimers.Count; i++) {
                                    if (z.actTimers[i].itemTimed != null)
                                        if (z.actTimers[i].itemTimed.ID.StartsWith("remote_")) {
                                            actTimerCount++;
                                            // The timer with the least time left is chosen.
                                            // Example: remote timers with 3, 1, 4, 2 and 5 s left
                                            // give a count of 5, and the 1 s timer's tile reacts
                                            // with replaceCapsule.
                                            if (z.actTimers[i].getTimeLeft() < closestTime) {
                                                closestTime = z.actTimers[i].getTimeLeft();
                                                remoteBombToExplode = i;
                                            }
                                        }
                                }
                                // The count includes the existing remote timers only, so reaching
                                // 5 already triggers the oldest one to go.
                                if (actTimerCount >= 5 && remoteBombToExplode != -1) {
                                    z.getTileAt(z.actTimers[remoteBombToExplode].itemTC).react(Element.replaceCapsule, false, false, true);
                                }
                            }
                        }
                        // Only an uncharged action ends the turn here, 0.8 s after the current
                        // delay. Charged actions end the turn in the ActionExecution overload.
                        if (a.special.Contains(Action.specialProperty.endCombatTurn))
                            if (chargeTime == 0) UIManager.I.timer(delayUntilNextAction + 0.8f, "endTurn");
                    }
                }
                else if (executeAfterCast) executeAction(caster, actionID, target, applyVisuals, null, false);
            }
            return;
        }

        /// <summary>
        /// Sets up caster motion for the action's movement property by filling movement (a tile
        /// offset), tempMovementSpeed and intangible, which other code consumes. Afterwards it
        /// fires move reactions and, on the current combat actor's turn, counts moved tiles.
        /// </summary>
        public void executeActionMovement(Actor casterA, Action action, List<TileCoord> target) {
            bool casterMovement = false;
            bool skipNextPhaseOfMovement = false;
            TileCoord castLoc = casterA.positionTC;
            float actionSpeed = 6f;
            // Base speed is 6. fastMovement gives 12, slowMovement gives 1.2, and instantMovement
            // gives 999. The flags are checked in that order, so the first one present wins.
            if (action.special.Contains(Action.specialProperty.fastMovement)) actionSpeed *= 2;
            else if (action.special.Contains(Action.specialProperty.slowMovement)) actionSpeed *= .2f;
            else if (action.special.Contains(Action.specialProperty.instantMovement)) actionSpeed = 999f;

            bool pointCameraAt = casterA.isControllable() || combatMode;
            // Movement is intangible unless the action has movementIsNotIntangible.
            bool intangible = !action.special.Contains(Action.specialProperty.movementIsNotIntangible);
            // This check stands apart from the else-if chain below. If a later branch also
            // matches, its movement overwrites this one.
            if (action.special.Contains(Action.specialProperty.moveCasterTowardTarget)) {
                TileCoord targetTile = getNearestReachableTileCoord(ref action.aoe, casterA.positionTC, target[0]);
                // The reachable tile is used only if the caster could stand on it and no one is
                // there. Otherwise movement is left unchanged.
                if (isTileOccupiable(casterA, targetTile) && !isTileOccupied(targetTile)) {
                    casterA.movement = (targetTile - casterA.positionTC).ToVector2();
                    if (pointCameraAt) Game1.camera.pointCameraAt(casterA.ID, true);
                    casterA.intangible = intangible;
                    casterA.tempMovementSpeed = actionSpeed;
                }
            }
            if (action.special.Contains(Action.specialProperty.moveCasterToTarget)) { 
                // Moves straight onto the first target with no occupancy check.
                casterA.movement = (target[0] - casterA.positionTC).ToVector2();
                if (pointCameraAt) Game1.camera.pointCameraAt(casterA.ID, true);
                casterA.intangible = intangible;
                casterA.tempMovementSpeed = actionSpeed;
            }
            else if (action.special.Contains(Action.specialProperty.moveCasterNextToTarget)) {
                TileCoord direction = getDirectionToTC(target[0], casterA.positionTC);
                // The destination is the first target offset by getDirectionToTC(target, caster),
                // snapped to the nearest tile reachable under the action's AoE. Unlike the branch
                // below, it is taken without an occupancy check.
                TileCoord targetTile = getNearestReachableTileCoord(ref action.aoe, casterA.positionTC, target[0] + direction);
                casterA.movement = (targetTile - casterA.positionTC).ToVector2();
                if (pointCameraAt) Game1.camera.pointCameraAt(casterA.ID, true);
                casterA.intangible = intangible;
                casterA.tempMovementSpeed = actionSpeed;
            } else if (action.special.Contains(Action.specialProperty.moveCasterNextToTowardTarget)) {
                TileCoord direction = getDirectionToTC(target[0], casterA.positionTC);
                TileCoord targetTile = getNearestReachableTileCoord(ref action.aoe, casterA.positionTC, target[0] + direction);
                if (isTileOccupiable(casterA, targetTile) && !isTileOccupied(targetTile)) {
                    casterA.movement = (targetTile - casterA.positionTC).ToVector2();
                    if (pointCameraAt) Game1.camera.pointCameraAt(casterA.ID, true);
                    casterA.intangible = intangible;
                    casterA.tempMovementSpeed = actionSpeed;
                }
            } else if (action.special.Contains(Action.specialProperty.walkCasterToTarget)) {
                if (pointCameraAt) Game1.camera.pointCameraAt(casterA.ID, true);
                // Clears any destination and busy time so the path starts now. Movement then
                // points at the last path node, and the path itself stays in state.path.
                casterA.destination = -Vector2.One;
                casterA.state.busyTimer = 0f;
                casterA.state.path = findPath(casterA.positionTC, target[0], ref action.aoe, action.aoe.calculateMaxRange(casterA.ID, action.ID), casterA.ID);
                casterA.movement = (casterA.state.path[casterA.state.path.Count - 1] - casterA.positionTC).ToVector2();
                casterA.intangible = intangible;
                casterA.tempMovementSpeed = actionSpeed;
            }
            else if (action.special.Contains(Action.specialProperty.moveCasterPastTarget)) {
                // The tile one step past the target along the caster's facing must be occupiable
                // and empty. Example: a caster at (2,5) facing (1,0) with a target at (4,5) gets
                // movement (3,0) to land on (5,5).
                if (isTileOccupiable(casterA, target[0] + casterA.getFacingDirection(), true)
                    && !isTileOccupied(target[0] + casterA.getFacingDirection())) {
                    casterA.movement = (target[0] - casterA.positionTC + casterA.getFacingDirection()).ToVector2();
                    if (pointCameraAt) Game1.camera.pointCameraAt(casterA.ID, true);
                    casterA.intangible = intangible;
                    casterA.tempMovementSpeed = actionSpeed;
                }
            //Tile past the target, else next to the target toward the caster
            } else if (action.special.Contains(Action.specialProperty.moveCasterPastTargetOrTowards)) {
                if (isTileOccupiable(casterA, target[0] + casterA.getFacingDirection(), true)
                    && !isTileOccupied(target[0] + casterA.getFacingDirection())) {
                    casterA.movement = (target[0] - casterA.positionTC + casterA.getFacingDirection()).ToVector2();
                    if (pointCameraAt) Game1.camera.pointCameraAt(casterA.ID, true);
                    casterA.intangible = intangible;
                    casterA.tempMovementSpeed = actionSpeed;
                } else {
                    // Fallback when the tile past the target is blocked: the same next-to-target
                    // destination as moveCasterNextToTarget.
                    TileCoord direction = getDirectionToTC(target[0], casterA.positionTC);
                    TileCoord targetTile = getNearestReachableTileCoord(ref action.aoe, casterA.positionTC, target[0] + direction);
                    casterA.movement = (targetTile - casterA.positionTC).ToVector2();
                    if (pointCameraAt) Game1.camera.pointCameraAt(casterA.ID, true);
                    casterA.intangible = intangible;
                    casterA.tempMovementSpeed = actionSpeed;
                }
            }
            // Any nonzero movement counts as caster movement. Swap properties count too, even
            // though this method moves nothing for them; the swap moves the caster elsewhere, so
            // the extra tiles are added below.
            if (casterA.movement != Vector2.Zero) casterMovement = true;
            else if (action.special.Contains(Action.specialProperty.swapCasterWithTarget) || action.special.Contains(Action.specialProperty.swapCasterWithTarget_delay) || (action.special.Contains(Action.specialProperty.swapTargetWithTarget) && target.Contains(casterA.positionTC)) || (action.special.Contains(Action.specialProperty.swapTargetWithTarget_movement) && target.Contains(casterA.positionTC))) {
                casterMovement = true;
                skipNextPhaseOfMovement = true;
            }
            if (casterMovement) {
                casterA.dismount();
                // Both the caster's tile and the caster react with moveAbilUsed after it
                // dismounts.
                reactTileWithElement(casterA.positionTC, Element.moveAbilUsed, 0f, false);
                casterA.react(Element.moveAbilUsed, "", casterA);
                if (combatMode && getCurrentActor() == casterA) {
                    // Adds the length of the movement offset plus any shift of the caster's tile
                    // from castLoc. For swaps, it also adds the distance to target[0], or to
                    // target[1] when the caster stands on target[0].
                    InputManager.I.tilesMovedThisTurn += new TileCoord(casterA.movement).LengthInTiles() + castLoc.distanceInTiles(casterA.positionTC);
                    if (skipNextPhaseOfMovement) { 
                        if (target[0] != casterA.positionTC) InputManager.I.tilesMovedThisTurn += castLoc.distanceInTiles(target[0]);
                        else if (target.Count > 1) InputManager.I.tilesMovedThisTurn += castLoc.distanceInTiles(target[1]);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a single target tile in a list for the list overload.
        /// </summary>
        public void castAction(Actor caster, string action, TileCoord target, bool applyVisuals = true, bool executeAfterCast = true, string animationOverride = "", Item itemToUse = null) {
            List<TileCoord> l = new List<TileCoord>();
            l.Add(target);
            castAction(caster, action, l, applyVisuals, executeAfterCast, animationOverride, itemToUse);
        }

        /// <summary>
        /// Entry point for queued ActionExecutions. In combat, unless bypassChargeTime is set,
        /// actions with a charge time are turned into act timers instead of running now.
        /// </summary>
        public void castAction(ActionExecution aE, bool bypassChargeTime = false) {
            Game1.camera.clearTileHighlightsOfID(aE.caster.ID);
            Action a = Data.actions[aE.action];

            bool applyChargeTimeIfAppropriate = combatMode && !bypassChargeTime;
            
            if (applyChargeTimeIfAppropriate) {
                int chargeTime = (int)a.chargeTime.calculate(aE.caster, null, aE.rank);
                if (chargeTime > 0) {
                    if (a.special.Contains(Action.specialProperty.requiresCharging)) {
                        if (aE.caster != null) {
                            // Charging lasts chargeTime + 1 and casting lasts chargeTime + 2,
                            // applied through the zone's registered actor and the passed caster
                            // respectively.
                            getActor(aE.caster.ID).applyAVEffect("charging", 1f, chargeTime + 1);
                            getActor(aE.caster.ID).react(Element.any, "charging", aE.caster);
                        }
                        // The act timer holds the whole ActionExecution, and it is cast and
                        // executed when the timer runs out.
                        z.actTimers.Add(new ActTimer(aE, chargeTime, z.getUnusedActTimerIDNum()));
                        if (a.special.Contains(Action.specialProperty.endCombatTurn)) if (aE.caster.isControllable()) endCurrentTurn(true);
                    } else if (a.special.Contains(Action.specialProperty.requiresCasting)) {
                        if (aE.caster != null) {
                            aE.caster.applyAVEffect("casting", 1f, chargeTime + 2);
                            aE.caster.react(Element.any, "casting", aE.caster);
                        }
                        z.actTimers.Add(new ActTimer(aE, chargeTime, z.getUnusedActTimerIDNum()));
                        if (a.special.Contains(Action.specialProperty.endCombatTurn)) if (aE.caster.isControllable()) endCurrentTurn(true);
                    } else {
                        // Neither charging nor casting: tryAction must pass. Then the cast-only
                        // pass runs now, stillNeedsToBeCast is cleared, and the act timer only
                        // executes later.
                        if (!tryAction(aE)) return;
                        if (aE.origin != null) castAction(aE.origin, aE.action, aE.target, aE.applyVisuals, false, aE.originRotation);
                        else castAction(aE.caster, aE.action, aE.target, aE.applyVisuals, false, aE.animationOverride, aE.itemToUse);
                        aE.stillNeedsToBeCast = false;
                        z.actTimers.Add(new ActTimer(aE, chargeTime, z.getUnusedActTimerIDNum()));
                    }
                    // A charged action never falls through to the immediate cast below.
                    return;
                }
            }
            // Immediate path: tryAction gates it, then the tile overload is used when there is an
            // origin, else the actor overload with the entry's own executeAfterCast.
            if (!tryAction(aE)) return;
            if (aE.origin != null) castAction(aE.origin, aE.action, aE.target, aE.applyVisuals, aE.executeAfterCast, aE.originRotation);
            else castAction(aE.caster, aE.action, aE.target, aE.applyVisuals, aE.executeAfterCast, aE.animationOverride, aE.itemToUse);
        }

        public void queueNextAction(Actor caster, string action, List<TileCoord> target, bool applyVisuals = true, string animationOverride = "") {
            // An empty action leaves nextAction unchanged.
            if(action != "") caster.state.nextAction = new ActionExecution(caster, action, target, applyVisuals, true, true, animationOverride);
            // Actions that need a weapon element get the caster's weapon (looked up with
            // Element.none) attached as the item to use.
            if (action != "" && Data.actions[action].requiredWeaponElement != Element.none)
                caster.state.nextAction.assignItemToUse(caster.getWeapon(Element.none));
        }

        public void queueNextAction(Actor caster, string action, TileCoord target, bool applyVisuals = true, string animationOverride = "") {
            List<TileCoord> l = new List<TileCoord>();
            l.Add(target);
            queueNextAction(caster, action, l, applyVisuals, animationOverride);
        }

        public void queueNextAction(Item itemUsed, int itemSlot, Actor caster, string action, List<TileCoord> target, bool applyVisuals = true) {
            // Using the action already selected in InputManager's action mode executes it at once
            // with no cast and no queue.
            if (InputManager.I.actionMode_action == action) {
                executeAction(caster, action, target, applyVisuals, null, true);
            } else if (action != "") {
                // The animation is resolved now from the item slot and then mapped through
                // caster.getAnim, and stored in the queued entry.
                string animation = Data.actions[action].getCasterAnimation(caster, target[0], itemSlot);
                animation = caster.getAnim(animation);
                if(itemUsed != null) caster.state.nextAction = new ActionExecution(ref itemUsed, caster, action, target, applyVisuals, true, true, animation);
                else caster.state.nextAction = new ActionExecution(caster, action, target, applyVisuals, true, true, animation);
				
            }
        }

        public void queueNextAction(Item itemUsed, int itemSlot, Actor caster, string action, TileCoord target, bool applyVisuals = true) {
            List<TileCoord> l = new List<TileCoord>();
            l.Add(target);
            queueNextAction(itemUsed, itemSlot, caster, action, l, applyVisuals);
        }

        public void queueNextAction(ActionExecution a) {
            // Stores on the zone's registered actor for the caster's ID, replacing any pending
            // next action.
            getActor(a.caster.ID).state.nextAction = a;
        }

        /// <summary>
        /// Applies an action's effects to each target tile from a tile origin. In turn mode, while
        /// an earlier action is still playing out, it only queues an execute-only entry carrying
        /// the rank.
        /// </summary>
        public void executeAction(TileCoord origin, string action, List<TileCoord> target, bool applyVisuals = true, float originRotation = -360f, float rank = 0f) {
            bool realtime = Game1.currentGameState.isItRealtimeMode();
            if (!realtime && delayUntilNextAction > 0f) {
                actionsToBeExecuted.Add(new ActionExecution(origin, action, target, applyVisuals, false, true, "", originRotation, rank));
            } else {
                Action a = Data.actions[action];
                bool delayActions = true;
                if (a.special.Contains(Action.specialProperty.dontDelayOtherActions)) delayActions = false;
                delayUntilNextAction = 0f;
                float duration = 0f;
                // In combat, cameraLookAtActionInCombat points the camera at the first target.
                if (combatMode) if (a.special.Contains(Action.specialProperty.cameraLookAtActionInCombat)) Game1.camera.pointCameraAt(target[0], false);
                List<float> randomRolls;
                if (applyVisuals) {
                    int fxCounter = 0;
                    foreach (string fx in a.FXOnTarget) {
                        float delayUntilShowFX = duration;
                        // Same timing rule as the caster FX, but duration is not advanced here. It
                        // only grows through castAvAffecter, which receives it by reference.
                        if (a.FXOnTargetTime[fxCounter] != -1f) delayUntilShowFX = a.FXOnTargetTime[fxCounter];
                        // Each FX plays on every target tile, from the height-adjusted origin to
                        // the height-adjusted target.
                        foreach(TileCoord t in target) Camera.addFXtoQueue(fx, a.FXOnTargetColor[fxCounter], adjForHeight(t), adjForHeight(origin), 0f, 0f, 1f, Vector2.Zero, Vector2.Zero, 1f, delayUntilShowFX, 0f, 0f, 0f, 0f, 0f, 1, 1, "");
                        fxCounter++;
                        // The turn-mode delay becomes the longest target FX (origin to first
                        // target) plus 0.1 s.
                        if (!realtime) if (delayActions) if (Data.getFXDuration(fx, true, origin, target[0]) > delayUntilNextAction) delayUntilNextAction = Data.getFXDuration(fx, true, origin, target[0]) + .1f;
                    }
                }
                randomRolls = new List<float>();
                // Fifty rolls are drawn once and shared by all affecters on all target tiles.
                for (int di = 0; di < 50; di++) {
                    randomRolls.Add(Data.rollRandomChance(false));
                }
                foreach (TileCoord t in target) {
                    // An action-level requirement gates each tile. It is evaluated against the
                    // actor on that tile, if any, with the rank, tile and origin.
                    if (Data.actions[action].fReq == null
                        || a.fReq.calculate(null, getActorAt(t, true, "", true), rank, false, 0f, t, origin) > 0f) {
                        foreach (ActorValueAffecter aV in a.avAffecters) {
                            // Evaluation-only and weapon affecters are skipped. The others must
                            // also pass their own requirement.
                            if (aV.forActEvalPurposesOnly) continue;
                            if (aV.fReq == null
                                || aV.fReq.calculate(null, getActorAt(t, true, "", true), rank, false, 0f, t, origin) > 0f)
                                if (!aV.weaponAvAffecter)
                                    castAvAffecter(aV, action, origin, t, applyVisuals, ref duration, randomRolls, rank, originRotation);
                            }
                    }
                }
                if (a.special.Contains(Action.specialProperty.swapCasterWithTarget)) {
                    // Repositions actors off the first target onto the origin for as long as any
                    // remain there.
                    while (getActorAt(target[0], true, "", true) != null) {
                        repositionActor(getActorAt(target[0], true, "", true), origin, true);
                    }
                }
            }
        }

    }
}
