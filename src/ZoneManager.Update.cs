using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tactics
{
    /// <summary>
    /// The per-frame driver: queued actors, timers and actions, the combat timeline, the turns
    /// outside combat, and entering a new zone.
    /// </summary>
    public sealed partial class ZoneManager
    {
        #region frame update
        /// <summary>
        /// Updates the zone around the given actor, or around the camera when it is not here.
        /// </summary>
        public void Update(float elapsedTime, string actorID)
        {
            Actor a = getActor(actorID);
            Update(elapsedTime, a != null ? a.position : Game1.camera.position);
        }

        /// <summary>
        /// One frame of the current zone, with actors and item timers updated around updatingAt.
        /// </summary>
        public void Update(float elapsedTime, Vector2 updatingAt)
        {
            if (z == null) return;
            this.updatingAt = updatingAt;
            // A zone change that was asked for last frame has either loaded or been called off.
            aboutToChangeZones = false;

            z.Update(elapsedTime);
            updateSpecialZones(elapsedTime);
            addAndRemoveQueuedActors();
            if (reconstructShadowHulls_ASAP)
            {
                reconstructShadowHulls_ASAP = false;
                reconstructKryptonShadowHulls();
            }

            if (pauseTimer > 0f)
            {
                pauseTimer -= elapsedTime;
                return;
            }
            if (actorsAndActions_paused) return;

            updateTriggerTimers(elapsedTime);
            updateActions(elapsedTime);
            updateItemList(elapsedTime);

            Actor player = getPlayer(false, true);
            if (enterCombatASAP && delayUntilNextAction <= 0 && (player == null || player.state.busyTimer <= 0) && InputManager.I.currentMode != InputManager.gameMode.dialog)
            {
                enterCombatASAP = false;
                enterCombatMode(enterCombatAt, enterCombatRadius, enterCombatActor, true, true);
            }
            if (autosaveASAP && !combatMode && delayUntilNextAction <= 0 && actionsToBeExecuted.Count == 0)
            {
                autosaveASAP = false;
                if (Game1.currentGameState.isSavingAllowedByHardcoreMode(z.ID))
                    DataManager.autosave();
            }

            realTimeMode_readyToUpdate = !combatMode && Game1.currentGameState.isItRealtimeMode();
            updateNonCombatTurns(elapsedTime, player);

            actorAIsUpdatedThisFrame = 0;
            foreach (string actorID in new List<string>(z.actors.Keys))
            {
                if (!z.actors.ContainsKey(actorID) || actorsToRemove.Contains(actorID)) continue;
                updateActor(elapsedTime, actorID);
                if (actorID == Game1.currentGameState.playerActorID && z.actors.ContainsKey(actorID))
                    playerActor_updateMovement(z.actors[actorID], elapsedTime);
            }
            currentActorUpdating = "";

            if (combatMode)
            {
                if (currentTurn == "")
                {
                    // Time only moves on once everything from the last turn has settled.
                    if (delayUntilNextAction <= 0 && InputManager.I.currentMode != InputManager.gameMode.dialog && checkIfAllCombatantsAreDoneMoving())
                        advanceToNextTimer();
                }
                else
                {
                    timeSpentThisTurn += elapsedTime;
                    combat_checkCurrentTurnActorStatus();
                }
                AIManager.I.Update(elapsedTime);
            }

            // Actors update once per frame. Outside the turn-based travel mode their AI may also
            // be readied again every frame.
            bool refreshAI = realTimeMode_readyToUpdate || cutsceneMode;
            foreach (Actor a in z.actors.Values)
            {
                a.updated = false;
                if (refreshAI) a.updatedAI = false;
            }
        }

        /// <summary>
        /// While the screen fades for a load, the zone's effects and special zones keep moving; once
        /// it is completely black nothing needs to.
        /// </summary>
        public void Update_LoadingMode(float elapsedTime, bool completelyBlack)
        {
            if (z == null || completelyBlack) return;
            z.Update(elapsedTime);
            updateSpecialZones(elapsedTime);
        }

        /// <summary>
        /// Outside combat and realtime, the player and the NPCs take turns: once the player has
        /// acted and come to rest, the NPCs move until they are all still again. During a
        /// cutscene the NPCs act all the time.
        /// </summary>
        void updateNonCombatTurns(float elapsedTime, Actor player)
        {
            PCTurn_nonCombat = !combatMode && player != null
                && (player.state.path.Count > 0 || player.destination != -Vector2.One || player.state.nextAction != null);

            if (combatMode || realTimeMode_readyToUpdate)
            {
                NPCTurn_nonCombat = false;
                NPCTurn_ASAP_nonCombat = false;
                return;
            }
            if (cutsceneMode)
            {
                NPCTurn_nonCombat = true;
                return;
            }
            if (NPCTurn_nonCombat)
            {
                timeSpentThisTurn += elapsedTime;
                // At least a tenth of a second lets the NPCs start moving; after two seconds the
                // player gets the turn back even if some NPC is still walking.
                if ((timeSpentThisTurn >= 0.1f && areAllNPCsDone()) || timeSpentThisTurn > 2f)
                    NPCTurn_nonCombat = false;
            }
            else if (NPCTurn_ASAP_nonCombat && delayUntilNextAction <= 0
                && (player == null || (player.movement == Vector2.Zero && player.state.busyTimer <= 0)))
            {
                NPCTurn_ASAP_nonCombat = false;
                NPCTurn_nonCombat = true;
                timeSpentThisTurn = 0f;
            }
        }

        bool areAllNPCsDone()
        {
            foreach (Actor a in z.actors.Values)
            {
                if (Game1.currentGameState.partyActors.Contains(a)) continue;
                if (a.movement != Vector2.Zero || a.movementInputs != Vector2.Zero) return false;
                if (a.state.busyTimer > 0 || a.state.nextAction != null) return false;
            }
            return true;
        }

        /// <summary>
        /// Adds and removes the actors that addActor and removeActor queued, now that no loop is
        /// running over the zone's actors.
        /// </summary>
        void addAndRemoveQueuedActors()
        {
            if (actorsToRemove.Count > 0)
            {
                foreach (string actorID in actorsToRemove)
                    z.actors.Remove(actorID);
                actorsToRemove.Clear();
            }
            if (actorsToAdd.Count > 0)
            {
                List<Actor> adding = new List<Actor>(actorsToAdd);
                actorsToAdd.Clear();
                foreach (Actor a in adding)
                {
                    if (z.actors.ContainsKey(a.ID)) continue;
                    z.actors.Add(a.ID, a);
                    a.refreshStatModifiers(!combatMode, true);
                }
                if (combatMode) checkForNewCombatants();
            }
        }

        /// <summary>
        /// Counts delayed trigger effects down and runs those that are due.
        /// </summary>
        void updateTriggerTimers(float elapsedTime)
        {
            for (int i = 0; i < triggerTimers.Count; i++)
            {
                TriggerEffectTimer timer = triggerTimers[i];
                timer.timer -= elapsedTime;
                if (timer.timer <= 0f)
                {
                    // Removed first, because the effect may queue new timers or change zones.
                    triggerTimers.RemoveAt(i);
                    i--;
                    timer.execute();
                }
            }
        }

        /// <summary>
        /// Items that are sliding, waiting to react again or applying effects to their tile. An
        /// item leaves the list when its Update says so; an item listed twice is updated once.
        /// </summary>
        void updateItemList(float elapsedTime)
        {
            HashSet<Item> updated = new HashSet<Item>();
            foreach (Item item in new List<Item>(updateItems))
            {
                if (!updated.Add(item))
                {
                    updateItems.Remove(item);
                    continue;
                }
                if (!item.Update(elapsedTime))
                    updateItems.RemoveAll(i => i == item);
            }
        }

        /// <summary>
        /// Moves each special zone toward its target, linearly at speed tiles a second or, when
        /// easing, by a share of the distance left; a zone with a yoyo target swaps the two on
        /// arrival. Its scale follows targetScale the same way at scaleSpeed.
        /// </summary>
        void updateSpecialZones(float elapsedTime)
        {
            foreach (SpecialZone sz in new List<SpecialZone>(specialZones))
            {
                if (sz.position != sz.targetPosition && sz.speed > 0)
                {
                    Vector2 toTarget = sz.targetPosition - sz.position;
                    float step = sz.speed * elapsedTime;
                    if (sz.easingMovement)
                        step = toTarget.Length() * Math.Min(1f, step);
                    if (step >= toTarget.Length())
                        sz.position = sz.targetPosition;
                    else
                        sz.position += Vector2.Normalize(toTarget) * step;
                }
                if (sz.position == sz.targetPosition && sz.targetPositionYoyo != -Vector2.One)
                {
                    Vector2 back = sz.targetPositionYoyo;
                    sz.targetPositionYoyo = sz.targetPosition;
                    sz.targetPosition = back;
                }
                if (sz.scale != sz.targetScale)
                {
                    float step = sz.scaleSpeed * elapsedTime;
                    if (Math.Abs(sz.targetScale - sz.scale) <= step)
                        sz.scale = sz.targetScale;
                    else
                        sz.scale += Math.Sign(sz.targetScale - sz.scale) * step;
                }
            }
        }
        #endregion

        #region weather
        /// <summary>
        /// Takes every weather's effects off the zone and puts the current weather's on, with its
        /// sound, if the zone is open to the weather.
        /// </summary>
        public void addWeatherFX()
        {
            foreach (Weather w in Data.weather.Values)
                foreach (string fx in w.fx)
                    z.removeZoneFX(fx, true);
            if (!z.wind) return;

            Weather current = Data.weather[Game1.currentGameState.currentWeather];
            foreach (string fx in current.fx)
                z.addZoneFX(fx, Data.getFXDuration(fx), -1, -1, false);
            if (current.song != "")
                SoundManager.I.playSound(current.song);
        }

        /// <summary>
        /// Shows the current weather's start effect on entering a zone, then its lasting effects.
        /// </summary>
        public void addWeatherStartFX()
        {
            Weather current = Data.weather[Game1.currentGameState.currentWeather];
            if (current.startFX != "")
                Camera.addFXtoQueue(current.startFX);
            addWeatherFX();
        }
        #endregion

        #region entering a zone
        /// <summary>
        /// Leaves the current zone and enters newZoneName: the old zone is saved (unless a save is
        /// being loaded), the new one is read from memory or disk, the party is brought in and
        /// placed, and setupZone2 finishes the entry. newPlayerTC is a tile, NegativeOne for the
        /// first A travel point, or X -99 for A travel point number Y.
        /// </summary>
        public void loadNewZone(string newZoneName, TileCoord newPlayerTC)
        {
            bool loadingSave = Game1.loading_newSave;
            if (loadingSave)
            {
                // Zones and pending work kept from the game that was being played belong to it,
                // not to the save.
                extraZonesInMemory.Clear();
                specialZones.Clear();
                triggerTimers.Clear();
                cutsceneMode = false;
                boardingMode = false;
                enteringBoardingZone = false;
                pauseTimer = 0f;
            }

            firstTimeEnteringThisZone = false;
            SpecialZone loaded = loadSpecialZone(newZoneName, true);
            if (loaded == null)
            {
                Game1.debug_error("No zone called " + newZoneName + " to enter.");
                aboutToChangeZones = false;
                return;
            }
            specialZones.Remove(loaded);
            setupZoneASAP = true;

            if (z != null && z != loaded.zone)
            {
                addAndRemoveQueuedActors();
                if (!loadingSave)
                {
                    foreach (Actor a in new List<Actor>(z.actors.Values))
                        a.react(Element.leavingZone);
                    addAndRemoveQueuedActors();
                    handleWorldTimeChangesOnLeavingZone(z.ID);
                    saveZone(ref z, "current", true);
                }
                // The fleet's crew takes the party's objects, which may have changed ashore. A
                // loaded save's fleets keep their own: the old zone is the previous game's.
                if (!loadingSave) FleetManager.I.refreshActors_zonePriority();
                // The old zone may stay in memory, so the party must not stay in it too.
                foreach (Actor a in Game1.currentGameState.partyActors)
                    z.actors.Remove(a.ID);
            }

            combatMode = false;
            currentTurn = "";
            previousTurn = "";
            currentTurnActed = false;
            currentTurnMoved = false;
            enterCombatASAP = false;
            NPCTurn_ASAP_nonCombat = false;
            NPCTurn_nonCombat = false;
            actionsToBeExecuted.Clear();
            tileAffecterTimers.Clear();
            itemReactTimers.Clear();
            updateItems.Clear();
            actorsToAdd.Clear();
            actorsToRemove.Clear();
            actorReactionsThisTurn.Clear();
            triggersCurrentlyStandingIn.Clear();
            Game1.camera.zoneTileLimit_topLeft = TileCoord.NegativeOne;
            Game1.camera.zoneTileLimit_btmRight = TileCoord.NegativeOne;

            z = loaded.zone;
            Game1.currentGameState.currentZoneName = z.ID;
            if (z.paletteOverride != "") Game1.paletteOverride = z.paletteOverride;
            if (!Game1.currentGameState.triggersFlaggedAsDone.ContainsKey(z.ID))
                Game1.currentGameState.triggersFlaggedAsDone.Add(z.ID, new List<int>());
            Game1.currentGameState.initFogOfWar(z.ID, z.sizeX, z.sizeY);

            // Combat timers saved with the zone (boarding) mean the fight goes on.
            foreach (ActTimer at in z.actTimers)
                if (!string.IsNullOrEmpty(at.actorID) && at.itemTimed == null && at.actionToBeExecuted == null)
                    loadedCombatActTimersWithZone = true;

            // The fleets hold their boats as they are now (a boarding may have left one crewless
            // since this zone was saved): a boat zone takes the fleets' objects.
            if (z.boatZone && !loadingSave) FleetManager.I.refreshActors_fleetPriority();

            // At sea the party is its ship: a party on foot (or none) takes the flagship. Ashore
            // the ship's landing party is the party again.
            Actor partyLeader = getPlayer(false, true);
            if (z.boatZone && !loadingSave && (partyLeader == null || !Data.actorTypes_array[partyLeader.actorTypeIDnum].iAmABoat))
                Game1.currentGameState.swapToBoatOrCrew(true);
            else if (!z.boatZone && !loadingSave && partyLeader != null && Data.actorTypes_array[partyLeader.actorTypeIDnum].iAmABoat)
                Game1.currentGameState.swapToBoatOrCrew(false);

            foreach (Actor a in Game1.currentGameState.partyActors)
                if (!z.actors.ContainsKey(a.ID))
                    addActor(a, true);
            foreach (KeyValuePair<string, Actor> riderAndMount in mounts)
            {
                Actor rider = getActor(riderAndMount.Key);
                Actor mount = riderAndMount.Value;
                if (rider == null || z.actors.ContainsKey(mount.ID)) continue;
                mount.position = rider.position;
                addActor(mount, true);
                rider.mountedOn = mount.ID;
                mount.mountedBy = rider.ID;
            }
            mounts.Clear();

            // A loaded save keeps everyone where they were saved, and so does a fight that goes on
            // (back from a boarding).
            if (!loadingSave && !loadedCombatActTimersWithZone)
            {
                TileCoord dest = newPlayerTC;
                if (dest == null || dest == TileCoord.NegativeOne || dest.X == -99)
                {
                    int pointNum = (dest != null && dest.X == -99) ? dest.Y : 0;
                    TileCoordAndRot travelPoint = getTravelPoint(pointNum, 0);
                    // (0,0,0) is what getTravelPoint gives when the zone has no such point.
                    if (travelPoint.X == 0 && travelPoint.Y == 0 && travelPoint.rot == 0)
                        dest = z.getCenter();
                    else
                    {
                        dest = new TileCoord(travelPoint);
                        if (setPartyFacingOnZoneLoad == -1f) setPartyFacingOnZoneLoad = travelPoint.rot;
                    }
                }
                moveParty(new TileCoord(dest));
            }

            aboutToChangeZones = false;
            setupZone2();
            setupZoneASAP = false;
        }
        #endregion
    }
}
