/*
 * Manages the actors of the current zone: finding them, adding and removing them, placing them on
 * marked tiles, reacting to the tiles they step on or leave, and pushing or relocating them.
 * Lookups start in the current zone `z` and fall back to global variables, fleets, the held actor,
 * prefabs and special zones. Adds and removes either change `z.actors` at once or queue the actor
 * in `actorsToAdd`/`actorsToRemove`, and both clear the `possibleActorsWithinAoE` cache. Tile
 * effects work as a chain: `repositionActor` calls `actor_leaveTile` and then `actor_onTile`, and
 * the per-frame `actor_updateTile` ends in `actor_onTile`. Any tile reaction sets
 * `AIManager.I.somethingHappenedDuringMovement`. `pushActor` shortens a push until it reaches a
 * free tile, may extend it by one tile for a fall, and then deals damage through the shared
 * `pushedInto` action.
 */
#region Using Declarations
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Tactics
{
    public sealed partial class ZoneManager
    {
        /// <summary>
        /// Returns true only when every test passes: no cutscene, no combat, the actor is the
        /// controlled player, its type is not a boat, it has no destination, it is not mounted, and
        /// both its normal and temporary speeds are at most 7. Every other path returns false. For
        /// example, a player with movementSpeed 8 gets false.
        /// </summary>
        bool shouldIUseSpecialPlayerOnlyMovementSystem(Actor actor)
        {
            bool ans = true;

            if (cutsceneMode)
                return false;

            // Each nested if is one more AND condition; failing any one of them falls through to
            // the final return false.
            if (!combatMode)
            if (actor.ID == Game1.currentGameState.playerActorID)
            if (!Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
            {
                Vector2 i = actor.destination;

                // A destination of -Vector2.One is the "no destination set" value tested here.
                if (actor.destination == -Vector2.One)
                if (actor.mountedOn == "")
                if (7f >= actor.movementSpeed && 7f >= actor.tempMovementSpeed)
                    return true;
            }

            return false;
        }



        /// <summary>
        /// Runs the tile effects for one actor on each update: pressure reactions around its tile,
        /// act timers that fire when an actor enters their target tiles, pressure-plate handling
        /// through actor_onTile, and combat triggers.
        /// </summary>
        void actor_updateTile(Actor actor, float elapsedTime)
        {
            TileCoord tc = actor.positionTC;


            // While the actor moves, pressureMove is tried on its tile and its four orthogonal
            // neighbours. Because || short-circuits, once one tile reacts the tiles after it are
            // not asked during this call.
            if (actor.movement != Vector2.Zero)
            if (reactTileWithElement(tc, Element.pressureMove)
                || reactTileWithElement(tc - new TileCoord(1, 0), Element.pressureMove)
                || reactTileWithElement(tc - new TileCoord(0, 1), Element.pressureMove)
                || reactTileWithElement(tc + new TileCoord(1, 0), Element.pressureMove)
                || reactTileWithElement(tc + new TileCoord(0, 1), Element.pressureMove))
                { AIManager.I.somethingHappenedDuringMovement = true; }


            TileCoord nextTC, futureTC;
            // Looks at every zone act timer whose pending action has castWhenActorEntersTile, and
            // fires it when the actor's current tile is one of that action's targets.
            for (int e = 0; e < z.actTimers.Count; e++)
            {
                if (z.actTimers[e].actionToBeExecuted != null)
                if (Data.actions[z.actTimers[e].actionToBeExecuted.action].special.Contains(Action.specialProperty.castWhenActorEntersTile))
                {
                    // Passes unless an ally-only action meets an actor of different hostility, or
                    // an enemy-only action meets one of the same hostility. Example: a hostile
                    // caster with onlyCastWhenAllyEntersTile and a non-hostile actor gives false.
                    // If both flags are set, it can never pass.
                    bool enemyAllyChecker = (!Data.actions[z.actTimers[e].actionToBeExecuted.action].special.Contains(Action.specialProperty.onlyCastWhenAllyEntersTile)
                                            || z.actTimers[e].actionToBeExecuted.caster.isHostile() == actor.isHostile()) &&
                                            (!Data.actions[z.actTimers[e].actionToBeExecuted.action].special.Contains(Action.specialProperty.onlyCastWhenEnemyEntersTile)
                                            || !(z.actTimers[e].actionToBeExecuted.caster.isHostile() == actor.isHostile()));


                    if (enemyAllyChecker)
                    if (z.actTimers[e].actionToBeExecuted.target.Contains(tc))
                    {
                        executeActTimer(e);
                        // After a timer fires, player interaction is held off for another half
                        // second.
                        InputManager.I.delay_preventInteraction += 0.5f;
                        AIManager.I.somethingHappenedDuringMovement = true;
                    }
                }
            }


            // The across/to/jump pressure reactions need a tangible, unmounted actor whose
            // re-trigger cooldown has run out. Each reaction resets the cooldown to
            // 1/movementSpeed; for example, speed 4 gives 0.25 before the next one.
            if (actor.movement != Vector2.Zero)
            if (!actor.intangible && actor.mountedOn == "" && actor.canTriggerAnotherPressureMoveActionTimer <= 0f)
            {
                if (!actor.isJumping())
                {
                    // Movement components above 1 are cut by one, so position + facingPos points
                    // one tile short of the end of a long move. For example, movement (2.5, 0)
                    // becomes (1.5, 0). Negative components are left as they are.
                    Vector2 facingPos = actor.movement;
                    if (facingPos.X > 1f)
                        facingPos.X--;
                    if (facingPos.Y > 1f)
                        facingPos.Y--;

                    if (actor.canCausePressureReactions())
                    {
                        // pressureMoveAcross can fire on any eligible call; only the cooldown
                        // stops it from repeating every frame.
                        if (reactTileWithElement(tc, Element.pressureMoveAcross))
                        { actor.canTriggerAnotherPressureMoveActionTimer = 1f / actor.movementSpeed; AIManager.I.somethingHappenedDuringMovement = true; }

                        // pressureMoveTo fires only while the point position + facingPos is still
                        // inside the actor's current tile.
                        if (new TileCoord(actor.position + facingPos) == tc)
                        if (reactTileWithElement(tc, Element.pressureMoveTo))
                        { actor.canTriggerAnotherPressureMoveActionTimer = 1f / actor.movementSpeed; AIManager.I.somethingHappenedDuringMovement = true; }
                    }
                }
                else
                {
                    // Jumping actors trigger only pressureJumpAcross, and this branch does not
                    // check canCausePressureReactions.
                    if (reactTileWithElement(tc, Element.pressureJumpAcross))
                    { actor.canTriggerAnotherPressureMoveActionTimer = 1f / actor.movementSpeed;  AIManager.I.somethingHappenedDuringMovement = true; }
                }
            }


            nextTC = actor.positionTC + actor.movementInputs;
            futureTC = new TileCoord((actor.position + actor.movement));
            // Handles pressurePlateDown for the tile the actor is on now; its own early returns
            // decide whether anything happens.
            actor_onTile(actor);

            // In combat, a moving controllable actor is tested against each trigger that is not
            // travel-mode-only, and every trigger it satisfies is executed.
            if (combatMode)
                    if (actor.controllable)
                        if (actor.movement != Vector2.Zero)
                        {
                            foreach (Trigger tri in z.triggers)
                                if (!tri.travelModeOnly)
                                    if (tri.checkIfActorTriggers(actor)) tri.executeTrigger(actor);
                        }
        }
        /// <summary>
        /// Handles the effects of an actor leaving a tile, then shifts the targets of delayed
        /// actions by the distance moved. repositionActor sets the new positionTC before calling
        /// this, so the difference below is the real move.
        /// </summary>
        public void actor_leaveTile(Actor actor, TileCoord tcThatActorJustLeft)
        {
            // A negative X is the parked position set by pickUpActor (-999, -999), so a picked-up
            // actor causes no leave effects.
            if (actor.position.X < 0f) return;


            // pressurePlateUp fires only when all of these hold: the actor's type weighs at least
            // 10 (the same threshold actor_onTile uses for pressing down), the tile has a
            // pressure-reactive item, no other actor is on it, and the items left on it weigh
            // under 10 in total.
            if (Data.actorTypes_array[actor.actorTypeIDnum].weight >= 10f)
            if (ZoneManager.I.z.tiles[tcThatActorJustLeft.X, tcThatActorJustLeft.Y].hasAnyItemsWithProperty(ItemType.specialProperty.reactsToPressure, (Item)null, false))
            if (!isTileOccupied(tcThatActorJustLeft, actor.ID, false))
            if (ZoneManager.I.z.tiles[tcThatActorJustLeft.X, tcThatActorJustLeft.Y].getTotalItemWeight() < 10f)
            if (ZoneManager.I.z.tiles[tcThatActorJustLeft.X, tcThatActorJustLeft.Y].react(Element.pressurePlateUp, false))
            {
                InputManager.I.combat_justMoved = false;
                AIManager.I.somethingHappenedDuringMovement = true;
            }


            // Offset from the tile left to the tile now occupied. For example, moving from (3,4)
            // to (5,4) gives (2,0), which is added to the targets of delayed actions.
            TileCoord repositionDist = actor.positionTC - tcThatActorJustLeft;
            
            // A rider moves with its mount, so the rider's delayed actions are shifted as well.
            if (actor.mountedBy != "")
            {
                Actor riderActor = getActor(actor.mountedBy);
                if (riderActor != null)
                {
                    repositionDelayedRelativePositionActions(riderActor, repositionDist);
                }
            }


            // A mounted actor's own actions are shifted only through its mount's call, which
            // avoids shifting them twice.
            if (actor.mountedOn == "")
                repositionDelayedRelativePositionActions(actor, repositionDist);
        }
        /// <summary>
        /// Applies pressurePlateDown for the actor's current tile. It skips mounted or jumping
        /// actors, out-of-bounds tiles, actors that cannot cause pressure, and actor types lighter
        /// than 10.
        /// </summary>
        void actor_onTile(Actor actor)
        {
            if (actor.mountedOn != "")
                return;


            if (actor.isJumping())
                return;


            // checkForZoneBounds returning true means the tile is outside the zone, so no tile
            // lookup is made.
            if (checkForZoneBounds(actor.positionTC))
                return;

            if (!actor.canCausePressureReactions())
                return;


            if (Data.actorTypes_array[actor.actorTypeIDnum].weight < 10f) return;
            if (ZoneManager.I.z.tiles[actor.positionTC.X, actor.positionTC.Y].react(Element.pressurePlateDown, false))
            {
                InputManager.I.combat_justMoved = false;
                AIManager.I.somethingHappenedDuringMovement = true;
            }
        }


        /// <summary>
        /// gets actor if in current zone
        /// </summary>
        public Actor getActor(string actorID, bool includeFleets = false, bool includeHeldActor = false, bool includeActorPrefabs = false, bool includeSpecialZones = false)
        {
            // Null and empty IDs return null at once, before any dictionary lookup.
            if (actorID == null)
                return null;

            if (actorID == "")
                return null;

            Actor toReturn = null;
            // Lookup order: current zone by ID, the dummy actor, then the ID used as the name of a
            // global string variable whose value is looked up as an actor ID in the zone. After
            // that come the optional sources: fleets, the held actor, prefabs and special zones,
            // in that order.
            if (z.actors.TryGetValue(actorID, out toReturn))
                return toReturn;
            else
            {
                if (actorID == "dummyActor")
                    return Data.dummyActor;
                // For example, if "guide" is not an actor ID but a global variable "guide" holds
                // "npc_7", the zone actor "npc_7" is returned.
                string globalActorID = Game1.currentGameState.getGlobalVar_string(actorID);
                if (z.actors.TryGetValue(globalActorID, out toReturn))
                    return toReturn;
                else
                {
                    if (includeFleets)
                    if (FleetManager.I.getActor(actorID) != null)
                        return FleetManager.I.getActor(actorID);

                    if (includeHeldActor)
                    if (InputManager.I.heldActor != null)
                    if (InputManager.I.heldActor.ID == actorID)
                        return InputManager.I.heldActor;

                    // Returns the stored prefab object itself, not a new actor built from it.
                    if (includeActorPrefabs)
                        if (Data.actorPrefabs.ContainsKey(actorID))
                            return Data.actorPrefabs[actorID];

                    // Special zones are searched by the raw ID only, not by the global-variable
                    // value.
                    if (includeSpecialZones)
                        foreach (SpecialZone zo in specialZones)
                        {
                            if (zo.zone.actors.TryGetValue(actorID, out toReturn))
                                return toReturn;
                        }

                    return null;
                }
            }
        }

        public Actor getPlayer(bool getMainPlayer = false, bool returnNullInsteadOfDummyActor = false)
        {
            Actor toReturn;

            bool setToCurrentRelativePartyPositions = true;

            // With getMainPlayer set, the main player is returned even if another party member is
            // being controlled; at sea the main player is aboard, among the fleet's crew.
            if (getMainPlayer)
                return getActor(Game1.currentGameState.mainPlayerActorID, true);


            // The controlled player actor is found in the current zone first. If it is missing,
            // the first party member is used, and if the party is empty the result is null or
            // dummyActor.
            if (z.actors.TryGetValue(Game1.currentGameState.playerActorID, out toReturn))
                return toReturn;
            else
            if (Game1.currentGameState.partyActors.Count > 0)
                return Game1.currentGameState.partyActors[0];
            else if (returnNullInsteadOfDummyActor)
                return null;
            else return dummyActor;
        }

        /// <summary>
        /// Returns the actor whose turn it is in combat (null if that ID is not in the zone).
        /// Outside combat it returns the player, falling back as getPlayer does.
        /// </summary>
        public Actor getCurrentActor()
        {
            Actor toReturn;

            if (combatMode)
            {
                if (z.actors.TryGetValue(currentTurn, out toReturn))
                    return toReturn;
            }
            else
            {
                if (z.actors.TryGetValue(Game1.currentGameState.playerActorID, out toReturn))
                    return toReturn;
                else
                if (Game1.currentGameState.partyActors.Count > 0)
                    return Game1.currentGameState.partyActors[0];

                bool showErrorForNoPlayer = true;
                // When neither the player nor any party member is available, the main player is
                // looked up, including fleets; this can still return null.
                return getPlayer(true);
            }

            return null;
        }

        /// <summary>
        /// Adds an actor to the current zone, or to the special zone being set up when
        /// settingUpSpecialZone is not empty. A duplicate ID is either replaced or reported as an
        /// error and ignored.
        /// </summary>
        public void addActor(Actor actor, bool addActorNOW = false, bool replaceExistingActor = false)
        {
            // The cached list of actors within an area of effect depends on which actors exist, so
            // it is cleared on every add.
            possibleActorsWithinAoE.Clear();

            Zone theZone = z;
            if (settingUpSpecialZone != "")
                theZone = getSpecialZone(settingUpSpecialZone).zone;

            if (theZone.actors.ContainsKey(actor.ID))
            {
                // On a replace, the new actor takes over the old actor's position, and the old one
                // is removed at once so the ID slot is free for the new actor.
                if (replaceExistingActor)
                {
                    actor.position = theZone.actors[actor.ID].position;

                    // Removed at once and without touching the party, so the recursive add finds
                    // the ID free and the actor keeps its party membership.
                    removeActor(actor.ID, true, false);
                    addActor(actor, addActorNOW);
                }
                else Game1.debug_error("Actor '" + actor.ID + "' already exists!");
            }
            else
            {

                //just to make sure actors added near the edges have their tile positions set to a minimum of 0,0
                TileCoord tc = actor.positionTC;
                if (checkForZoneBounds(ref tc, ref theZone))
                    actor.positionTC = tc;


                // An immediate add updates the combatant list and stat modifiers now. A queued add
                // sits in actorsToAdd and is not in z.actors yet, so getActor cannot find it until
                // the queue is applied.
                if (addActorNOW)
                {
                    theZone.actors.Add(actor.ID, actor);
                    if (combatMode) checkForNewCombatants();

                    actor.refreshStatModifiers(!combatMode, true);
                }
                else actorsToAdd.Add(actor);


                // A boat that is not controllable, added to a boat zone, gets its own Fleet unless
                // the fleet manager already knows its ID.
                if (!actor.controllable)
                if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
                if (theZone.boatZone)
                if (FleetManager.I.getActor(actor.ID) == null)
                {
                    FleetManager.I.addFleet(new Fleet(actor));
                }

                actor.refreshPeacefulInvincible();
            }
        }
        /// <summary>
        /// Optionally moves the actors onto tiles that carry the given item property, then adds
        /// each actor whose ID getActor does not already resolve.
        /// </summary>
        public void addActors(List<Actor> actors, bool addActorsNOW = false, ItemType.specialProperty itemType = ItemType.specialProperty.none, bool randomizeTC = false)
        {
            if (itemType != ItemType.specialProperty.none) putActorsOnItemType(actors, itemType, true, randomizeTC);

            foreach (Actor a in actors)
            {
                if (getActor(a.ID) == null)
                    addActor(a, addActorsNOW);
            }
        }
        /// <summary>
        /// Places actor i at basePos plus offset i and gives it rotation i, so the list needs at
        /// least as many entries as there are actors. For example, base (10,5) with offset (1,0)
        /// and rot 90 puts the actor at (11,5) facing 90. Positions are set even for actors that
        /// are skipped as duplicates.
        /// </summary>
        public void addActors(List<Actor> actors, bool addActorsNOW, List<TileCoordAndRot> tcOffsets_rots, TileCoord basePos)
        {
            int count = 0;
            foreach (Actor a in actors)
            {
                a.positionTC = basePos + (TileCoord)tcOffsets_rots[count];
                a.facingRot = tcOffsets_rots[count].rot;

                if (getActor(a.ID) == null)
                    addActor(a, addActorsNOW);

                count++;
            }
        }

        /// <summary>
        /// Puts specified actors on special item tiles (like spawnPoint or travel_pointA)
        /// </summary>
        public void putActorsOnItemType(List<Actor> actors, ItemType.specialProperty special, bool unoccupiedTilesOnly = false, bool randomizeTC = false)
        {
            List<TileCoord> knownTCs = new List<TileCoord>();
            List<float> rots = new List<float>();
            int c;


            // getNearestItem is used here only to check that some matching item exists; if there
            // is none, no actor is moved.
            if (special != ItemType.specialProperty.none)
            {
                Item item = getNearestItem(TileCoord.One, ref knownTCs, ref rots, 999, "", special);
                if (item == null) return;



                // Travel points take their tiles and facings, in point order, from getTravelPointSet;
                // knownTCs[c] and rots[c] are read together further down.
                if (special == ItemType.specialProperty.travel_pointA)
                {
                    knownTCs.Clear(); rots.Clear(); foreach (TileCoordAndRot tcr in getTravelPointSet(special, z)) { knownTCs.Add(tcr); rots.Add(tcr.rot); }
                }
                else if (special == ItemType.specialProperty.travel_pointB)
                {
                    knownTCs.Clear(); rots.Clear(); foreach (TileCoordAndRot tcr in getTravelPointSet(special, z)) { knownTCs.Add(tcr); rots.Add(tcr.rot); }
                }
                else if (special == ItemType.specialProperty.travel_pointC)
                {
                    knownTCs.Clear(); rots.Clear(); foreach (TileCoordAndRot tcr in getTravelPointSet(special, z)) { knownTCs.Add(tcr); rots.Add(tcr.rot); }
                }
                else if (special == ItemType.specialProperty.travel_pointD)
                {
                    knownTCs.Clear(); rots.Clear(); foreach (TileCoordAndRot tcr in getTravelPointSet(special, z)) { knownTCs.Add(tcr); rots.Add(tcr.rot); }
                }
                else
                {
                    // For other properties every tile is scanned, and the rotation taken is that
                    // of the first matching item on each tile.
                    knownTCs.Clear();
                    rots.Clear();
                    Tile[,] temptileset = z.tiles;

                    for (int x = temptileset.GetLowerBound(0), xm = temptileset.GetUpperBound(0); x <= xm; x++)
                    {
                        for (int y = temptileset.GetLowerBound(1), ym = temptileset.GetUpperBound(1); y <= ym; y++)
                        {
                            Tile t = temptileset[x, y];
                            if (t.hasAnyItemsWithProperty(special, (Item)null, true))
                            {
                                knownTCs.Add(t.tc());
                                rots.Add(t.getAllItemsWithProperty(special, true)[0].rot);
                            }
                        }
                    }
                }
            }


            if (randomizeTC)
            {
                // Tiles and their rotations are shuffled together so each pair stays matched.
                List<TileCoordAndRot> pairs = new List<TileCoordAndRot>();
                for (int i = 0; i < knownTCs.Count; i++) pairs.Add(new TileCoordAndRot(knownTCs[i], rots[i]));
                ListHelper.shuffleList(pairs);
                knownTCs.Clear(); rots.Clear(); foreach (TileCoordAndRot tcr in pairs) { knownTCs.Add(tcr); rots.Add(tcr.rot); }
            }


            c = 0;
            
            // Occupied tiles are dropped from both lists together; i-- keeps the index on the
            // entry that shifted into the removed slot.
            if (unoccupiedTilesOnly)
            {
                for (int i = 0; i < knownTCs.Count; i++)
                   if (isTileOccupied(knownTCs[i], false))
                   {
                       knownTCs.RemoveAt(i);
                       rots.RemoveAt(i);
                       i--;
                   }
            }


            // If no tiles are left, the actors are not touched at all.
            if (knownTCs.Count > 0)
            {
                foreach (Actor a in actors)
                {
                    // Leftover movement is cleared so the actor does not slide away from its new
                    // tile.
                    a.movement = Vector2.Zero;
                    a.movementInputs = Vector2.Zero;

                    // Actors beyond the number of tiles are placed near a random listed tile
                    // instead. For example, 3 tiles and 5 actors: actors 0–2 take the tiles, and
                    // actors 3 and 4 each pick a free tile in the 3×3 box around a random one. If
                    // that box has no free tile, the actor stays where it was.
                    if (c < knownTCs.Count)
                    {
                        a.positionTC = knownTCs[c];
                        a.facingRot = rots[c];
                    }
                    else
                    {
                        int randomTCIndex = Game1.random.Next(0, knownTCs.Count);
                        List<TileCoord> possibleTCs = getOccupiableTCWithin(knownTCs[randomTCIndex] - TileCoord.One, knownTCs[randomTCIndex] + TileCoord.One, a, true);
                        if (possibleTCs.Count > 0)
                        {
                            a.positionTC = possibleTCs[Game1.random.Next(0, possibleTCs.Count)];
                            a.facingRot = rots[randomTCIndex];
                        }
                    }

                    c++;
                }
            }
        }

        /// <summary>
        /// Removes an actor from the current zone, handing control to someone else if it was the
        /// player, and cleaning up party, turn, timer, tile and mount state. IDs that are not in
        /// the current zone are ignored.
        /// </summary>
        public void removeActor(string actorID, bool removeActorNOW = false, bool alsoRemoveFromParty = true)
        {
            possibleActorsWithinAoE.Clear();

            if (!z.actors.ContainsKey(actorID))
            {
                return;
            }


            Game1.camera.tileHighlightsWithIDs.Remove(actorID);
            Actor actor = getActor(actorID);

            if (!I.combatMode) //player
            if (Game1.currentGameState.playerActorID == actorID)
            {
                InputManager.I.reassign_charStatsWindow("");
                // When the player's boat is removed, leadership moves to another boat of the
                // player fleet and the method returns there, so the rest of the cleanup below does
                // not run for this call. It also returns early when there is no player fleet.
                if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
                {
                    if (FleetManager.I.getPlayerFleet() == null)
                        return;

                    foreach (Actor boat in FleetManager.I.getPlayerFleet().getBoats())
                        if (boat.ID != Game1.currentGameState.playerActorID)
                        {
                            Game1.currentGameState.swapLeaderBoat(boat.ID);
                            return;
                        }
                }
                else
                {
                    // Control passes to the first party member that cannot be mounted and is not
                    // the player. If there is none, gameOver is called and removal continues.
                    bool done = false;
                    foreach (Actor member in Game1.currentGameState.partyActors)
                    {
                        if (!member.canBeMounted())
                        if (member.ID != Game1.currentGameState.playerActorID)
                        {
                            InputManager.I.changePlayerActor(member.ID, false, false, false, true, true);
                            done = true;
                            break;
                        }
                    }


                    if (!done) //player lost
                        gameOver();
                }
            }

            if (alsoRemoveFromParty)
            if (Game1.currentGameState.partyActors.Contains(actor))
            {
                Game1.currentGameState.partyActors.Remove(actor);
                InputManager.I.refresh_party_charSelectWindow();
            }


            if (actorID == Game1.currentGameState.playerActorID) Game1.currentGameState.playerActorID = "";


            actor.cancelChargingAndCasting(true);

            if (combatMode)
            {
                if (currentTurn == actorID)
                {
                    InputManager.I.reassign_charStatsWindow("");
                    currentTurn = "";
                    currentTurnActed = false;
                    currentTurnMoved = false;
                }


                z.clearChargingActTimers(actorID, false, false);

                // If the removed actor's timer sits at or before the advance index, the index is
                // decremented so it keeps pointing at the same next timer. For example, index 3
                // with the actor's timer at 1 gives index 2.
                int pos = z.actTimers.IndexOf(z.getActTimerWithID(actorID));
                if (pos >= 0 && !(actTimerAdvanceIndex < pos))
                    actTimerAdvanceIndex--;

                z.actTimers.Remove(z.getActTimerWithID(actorID));
            }

            // Called while the actor is still in z.actors, so a pressure plate under it can come
            // up. The occupancy check excludes the actor's own ID.
            actor_leaveTile(actor, actor.positionTC);





            actor.dismountRider();
            actor.dismount();

            if (combatMode)
                AIManager.I.actorWasRemoved(actorID);


            // A deferred removal puts the ID in actorsToRemove; until that list is applied the
            // actor is still found by lookups.
            if (removeActorNOW)
                z.actors.Remove(actorID);
            else actorsToRemove.Add(actorID);


            if (InputManager.I.targetStatsWindow_actor == actorID)
                InputManager.I.hide_targetStatsWindow(true);
        }

        /// <summary>
        /// Puts a held actor back into the zone: it is kept inside the zone bounds, re-added if
        /// missing, and then presses its tile through actor_onTile.
        /// </summary>
        public void putDownActor(Actor actor)
        {
            possibleActorsWithinAoE.Clear();

            TileCoord tc = actor.positionTC;
            if (checkForZoneBounds(ref tc))
                actor.positionTC = tc;

            if (!z.actors.ContainsKey(actor.ID))
                addActor(actor, true);

            actor_onTile(actor);
        }
        /// <summary>
        /// Lifts an actor out of play without removing it: it leaves its tile, mount links are
        /// cleared on the partner's side, and it is parked at (-999, -999). The partner must be in
        /// z.actors or the lookup throws.
        /// </summary>
        public void pickUpActor(string actorID)
        {
            possibleActorsWithinAoE.Clear();

            if (!z.actors.ContainsKey(actorID))
            {
                Game1.debug_error("Can't pick up actor; actor '" + actorID + "' does not exist");
                return;
            }

            actor_leaveTile(z.actors[actorID], z.actors[actorID].positionTC);

            if (z.actors[actorID].mountedBy != "")
                z.actors[z.actors[actorID].mountedBy].mountedOn = "";
            if (z.actors[actorID].mountedOn != "")
                z.actors[z.actors[actorID].mountedOn].mountedBy = "";

            z.actors[actorID].position = new Vector2(-999, -999);
        }

        /// <summary>
        /// Teleports an actor to a tile, running leave and enter tile effects, combat triggers,
        /// on-move cancellations and a short pause of the stuck-in-wall check.
        /// </summary>
        public void repositionActor(Actor a, TileCoord newPos, bool canFireTriggers = true)
        {
            if (a == null) return;

            TileCoord oldPos = a.positionTC;
            a.positionTC = newPos;

            // positionTC is set before actor_leaveTile because it uses the new tile to work out
            // the offset for delayed actions. The tile left is the one actor_leaveTile tests for
            // pressurePlateUp.
            actor_leaveTile(a, oldPos);
            actor_onTile(a);

            if (canFireTriggers)
                if (a.controllable)
                {
                    // The combat test is inside the loop, so outside combat no trigger is checked
                    // at all.
                    foreach (Trigger tri in z.triggers) if (combatMode)
                            if (tri.checkIfActorTriggers(a)) tri.executeTrigger(a);
                }


            a.cancelOnMoveActions();

            // Gives the actor 0.2 seconds before the stuck-in-wall check runs again after the
            // jump.
            a.doNotCheckForStuckInWallTimer = 0.2f;
        }
        public void swapActorsBetweenTiles(TileCoord tc1, TileCoord tc2)
        {
            // Both tiles' actors are collected before anything moves, so actors moved into tc2 are
            // not carried back to tc1.
            List<Actor> atc1actors = getActorsAt(tc1);
            List<Actor> atc2actors = getActorsAt(tc2);


            foreach (Actor a in atc1actors)
            {
                repositionActor(a, tc2);
            }
            foreach (Actor a in atc2actors)
            {
                repositionActor(a, tc1);
            }
        }

        /// <summary>
        /// Pushes an actor by pushDist. The push grows on increasePushesBy1 items and shrinks until
        /// it ends on a free tile. A shortened push can turn into a fall one tile further, and it
        /// deals push, fall and bleed effects.
        /// </summary>
        public void pushActor(Actor actor, TileCoord pushDist, bool ignoreOccupiablity = false, bool painAnimation = true, bool canHurtActor = true, bool canMakeActorFall = true, bool distCanBeIncreasedByItems = true)
        {
            if (Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
            {
                canHurtActor = false;
                canMakeActorFall = false;
            }

            // Boats and actors with ledgeProtection are never made to fall; boats also take no
            // push damage.
            if (actor.getActorValue("ledgeProtection", false, false) > 0f)
                canMakeActorFall = false;

            TileCoord facingTC = TileCoord.Zero;

            Vector2 actorPos = new Vector2(actor.positionTC.X, actor.positionTC.Y);
            // If the actor is already moving in the push direction, the push is added to its
            // remaining movement. For example, an actor at (4,4) moving (1,0) and pushed (2,0)
            // aims for (7,4). Otherwise its movement and path are cleared first.
            if (new TileCoord(actor.movement).direction() == pushDist.direction())
                facingTC = new TileCoord(actorPos + actor.movement + pushDist.ToVector2(), true, false);
            else 
            {
                actor.movement = Vector2.Zero;
                actor.state.path.Clear();
                facingTC = new TileCoord(actorPos + pushDist.ToVector2(), true, false);
            }

            // A push whose first target is outside the zone is cancelled completely.
            if (checkForZoneBounds(ref facingTC, ref z))
                return;

            TileCoord itemCheckTC = facingTC;
            if (distCanBeIncreasedByItems)
            {
                // The bound is read again on every pass, so each extension allows one more check.
                // The checked tile advances only after an item extends the push.
                for (int i = 0; i < pushDist.LengthInTiles(); i++)
                {
                    if (z.tiles[itemCheckTC.X, itemCheckTC.Y].hasAnyItemsWithProperty(ItemType.specialProperty.increasePushesBy1, (Item)null, false))
                    {
                        pushDist.changeLengthBy(1);
                        itemCheckTC += pushDist.direction();
                    }
                }
            }


            // velocityTC keeps the full, possibly extended, push so its direction is still known
            // after pushDist has been shortened.
            TileCoord velocityTC = new TileCoord(pushDist);

            int startingPushDist = pushDist.LengthInTiles();


            TileCoord facingTC2 = TileCoord.Zero;
            if (new TileCoord(actor.movement).direction() == pushDist.direction())
                facingTC2 = new TileCoord(actorPos + actor.movement + pushDist.ToVector2(), true, false);
            else facingTC2 = new TileCoord(actorPos + pushDist.ToVector2(), true, false); //moving in one direction while affected by a "push" that isn't moving them in that direction - for an example necromancer's cart in phase 2


            // With occupancy ignored, movement is set to the push itself rather than added to. No
            // shrinking, falling or damage happens on this path.
            if (ignoreOccupiablity)
            {
                actor.movement = pushDist.ToVector2();
                actor.setTempMovementSpeed(6f);
                if (painAnimation) actor.animator.Animate(actor.getAnim("pain"), 1f, 0, true, false);
            }
            else
            {
                bool canMove = true;
                Element exemptElement = Element.none;

                // Actors that are drowning, boats and swimmers are not stopped by water in the
                // line-of-effect check.
                if (actor.getActorValue(Data.avIndex_drowning, true, false) > 0 || Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat || actor.movementAoE.canSwim) exemptElement = Element.water;


                bool canMakeActorFallCondition = !actor.movementAoE.airborne;

                // Tries up to 20 times, each time shortening both axes by one toward zero, until
                // the target is occupiable, not predicted to be occupied, and in line of effect.
                // For example, a push of (3,0) with a wall two tiles away tries (3,0) and (2,0),
                // then stops at (1,0).
                int count = 20;
                while (count > 0 && (!isTileOccupiable(actor, facingTC2, false)
                       || isTileOccupiedPredictive(facingTC2, actor.ID, false)
                       || !checkLineOfSightOrEffect(actor.positionTC, facingTC2, false, true, canMakeActorFallCondition, false, -1f, false, false, Element.none, exemptElement, "")))
                {
                    count--;
                    if (pushDist.X > 0) pushDist.X--;
                    else if (pushDist.X < 0) pushDist.X++;

                    if (pushDist.Y > 0) pushDist.Y--;
                    else if (pushDist.Y < 0) pushDist.Y++;

                    facingTC2 = new TileCoord(actorPos + actor.movement + pushDist.ToVector2(), true, false);
                }
                if (checkForZoneBounds(ref facingTC2) || count < 0)
                    canMove = false;


                // Looks at the tile just past where the shortened push stops, in the push
                // direction.
                TileCoord fallFacingTC = facingTC2 + velocityTC.direction();
                Tile facingAndFallingTile = getTile(fallFacingTC);
                bool forcePushOnce = false;
                bool forcePushOnce2 = false;
                if (canMove)
                {
                    if (combatMode)
                    {
                        actor.state.path.Clear();
                    }


                    // A fall is only considered for non-airborne actors that can fall, with the
                    // pain animation on, when the push was actually shortened.
                    if (canMakeActorFallCondition)
                    if (canMakeActorFall && painAnimation)
                    if (startingPushDist != pushDist.LengthInTiles())
                    {
                        bool terrainFallState = false;
                        // The tile counts as a fall tile only if nothing overrides terrain
                        // collisions, nothing forbids falling, no actor is on it, and it has
                        // actorFall reactions.
                        if (facingAndFallingTile.hasAnyItemsWithProperty(ItemType.specialProperty.overrideTerrainCollisions, (Item)null, false))
                            terrainFallState = false;
                        else if (facingAndFallingTile.hasAnyItemsWithProperty(ItemType.specialProperty.actorsAndItemsCannotFall, (Item)null, false))
                            terrainFallState = false;
                        else if (isTileOccupied(fallFacingTC, false))
                            terrainFallState = false;
                        else terrainFallState = facingAndFallingTile.getAllReactions(Element.actorFall).Count > 0;

                        TileCoord fallDirection = terrainFallDirection(fallFacingTC);
                        // If the fall is allowed and the path is open, the push is extended one
                        // tile onto the fall tile. forcePushOnce2 marks a reaction fall and
                        // forcePushOnce marks a terrain-direction fall.
                        if (terrainFallState || canTerrainFallFromThisDirection(fallFacingTC, velocityTC.direction()))
                        {
                            if (checkLineOfSightOrEffect(facingTC2, fallFacingTC, false, false, true, true))
                            if (!facingAndFallingTile.getBlockedBy(fallFacingTC, false, true, false, false, false, false, (Item)null))
                            {
                                facingTC2 = fallFacingTC;
                                fallFacingTC = facingTC2 + velocityTC.direction();
                                pushDist += velocityTC.direction();

                                if (terrainFallState) forcePushOnce2 = true;
                                else forcePushOnce = true;
                            }
                        }
                    }


                    actor.movement += pushDist.ToVector2();
                    actor.setTempMovementSpeed(6f);
                    if (painAnimation) actor.animator.Animate(actor.getAnim("pain"), 1f, 0, true, false);
                }



                // Time to cover the push at the temporary speed of 6 plus 0.1 seconds; for
                // example, 3 tiles gives 0.6. The same value delays the cast effects below.
                float ignorePreventTimer = (pushDist.LengthInTiles() / 6f) + 0.1f; //kinda like above-average speed
                actor.doNotCheckForStuckInWallTimer = ignorePreventTimer;
                actor.ignoreMoveCostSpeedChangeTimer = ignorePreventTimer;

                if (canHurtActor || canMakeActorFall)
                {
                    // Effects apply only if the push was shortened or a fall was forced, and only
                    // with the pain animation on.
                    if (pushDist.LengthInTiles() < startingPushDist || forcePushOnce || forcePushOnce2)
                    if (painAnimation)
                    {
                        List<float> magnitudeOutput = new List<float>();
                        magnitudeOutput.Add(99f);

                        bool overrideFallHeight = false;

                        // A terrain fall direction at the stop tile counts as a terrain fall: tile
                        // fall actions are skipped and push damage is suppressed.
                        if (terrainFallDirection(facingTC2) != TileCoord.Zero)
                        {
                            overrideFallHeight = true;
                            forcePushOnce = true;
                        }


                        if (!overrideFallHeight)
                        if (!getTile(facingTC2).hasAnyItemsWithProperty(ItemType.specialProperty.actorsAndItemsCannotFall, (Item)null, false))
                        foreach (ElementReaction tr in getTile(facingTC2).getAllReactions(Element.actorFall))
                        if (tr.action != "")
                        {
                                // Fall actions are cast only if the actor's actorFall multiplier
                                // is positive, but any fall action on the tile still marks the
                                // push as a reaction fall.
                                if (actor.getReactionMultiplier(Element.actorFall, "", true) > 0)
                                foreach (ActorValueAffecter avaAffecter in Data.actions[tr.action].avAffecters)
                                    castAvAffecter(avaAffecter, tr.action, facingTC2, facingTC2, true, ref ignorePreventTimer, magnitudeOutput, 0f, -360f);

                            forcePushOnce2 = true;
                        }

                        if (canHurtActor && !forcePushOnce)
                        {
                            // Push damage needs an unmounted actor, and either another actor on
                            // the tile beyond or no reaction fall. The amount uses the tiles lost,
                            // starting length minus final length; for example, 3 shortened to 1
                            // gives 2.
                            if (actor.mountedOn == "") if (isTileOccupied(fallFacingTC, actor.ID) || !forcePushOnce2)
                            dealPushDamage(facingTC2, fallFacingTC, startingPushDist - pushDist.LengthInTiles(), ignorePreventTimer);
                        }
                    }
                }

                if (canMove)
                if (actor.getActorValue(Data.avIndex_bleed, true, false) > 0)
                    dealPushBleedDamage(actor, facingTC2, pushDist.LengthInTiles(), actor.getActorValue(Data.avIndex_bleed, true, false), ignorePreventTimer);


                // When the Steam API is initialised, a hostile actor that fell through a tile
                // reaction requests the ACTORFALL achievement.
                if (Globals.steamAPIInit)
                if (forcePushOnce2)
                if (actor.hostile)
                    InputManager.I.handleUIPartInput("triggerEffect", "trySetAchievement", -1f, "ACTORFALL", -1f);
            }
        }

        /// <summary>
        /// Shifts the targets of the actor's delayed actions by repositionDist, so pending attacks
        /// move with the caster. For example, (2,0) moves a target at (6,3) to (8,3).
        /// </summary>
        void repositionDelayedRelativePositionActions(Actor actor, TileCoord repositionDist)
        {
            if (actor.state.nextAction != null)
            {
                bool canBeRepositioned = Data.actions[actor.state.nextAction.action].canBeRepositionedByPushes();
                if (canBeRepositioned)
                {
                    for (int t = 0; t < actor.state.nextAction.target.Count; t++)
                        actor.state.nextAction.target[t] += repositionDist;
                }
            }


            // Tile affecter timers from this caster move only when their affecter is a weapon
            // affecter.
            foreach (TileAffecterTimer tat in tileAffecterTimers)
                if (tat.caster != null)
                if (tat.caster.ID == actor.ID)
                    if (tat.avAffecter.weaponAvAffecter)
                        tat.t += repositionDist;


            // Among actions still waiting to be cast, only the first repositionable one of this
            // caster is shifted, because of the break.
            foreach (ActionExecution ae in actionsToBeExecuted)
            if (ae.caster != null)
            if (ae.caster.ID == actor.ID)
            if (ae.stillNeedsToBeCast)
            {
                bool canBePushed = Data.actions[ae.action].canBeRepositionedByPushes();
                if (canBePushed)
                {
                    for (int t = 0; t < ae.target.Count; t++)
                        ae.target[t] += repositionDist;
                    break;
                }
            }


            // Every repositionable act timer of this caster is shifted, not just the first one.
            for (int i = 0; i < z.actTimers.Count; i++)
            {
                ActionExecution ae = z.actTimers[i].actionToBeExecuted;
                if (ae != null)
                if (ae.caster != null)
                if (ae.caster.ID == actor.ID)
                {
                    bool canBePushed = Data.actions[ae.action].canBeRepositionedByPushes();
                    if (canBePushed)
                    {
                        for (int t = 0; t < ae.target.Count; t++)
                            ae.target[t] += repositionDist;
                    }
                }
            }
        }

        /// <summary>
        /// Deals collision damage for a push that was cut short, casting the shared pushedInto
        /// action first at the pushed tile and then from it toward the tile that was hit.
        /// </summary>
        void dealPushDamage(TileCoord pushedTC, TileCoord pushedIntoTC, int pushDistanceReduced, float timingDelay)
        {
            float modifier = -1f * pushDistanceReduced;
            // Rewrites the formula of the shared action, so it stays set until the next call. For
            // example, 2 tiles lost gives "-2 + d:pushDmgMod + d:pushDmgModPerTile * 2".
            Data.actions["pushedInto"].avAffecters[0].magnitude.formulaString = modifier.ToString() + " + d:pushDmgMod + d:pushDmgModPerTile * " + pushDistanceReduced.ToString();
            List<float> magnitudeOutput = new List<float>();
            magnitudeOutput.Add(99f);


            castAvAffecter(Data.actions["pushedInto"].avAffecters[0], "pushedInto", pushedTC, pushedTC, true, ref timingDelay, magnitudeOutput, 0f, -360f);

            Camera.addFXtoQueue("tinyShakeHoriz", true, timingDelay);


            bool dealThisShit = true;


            if (dealThisShit)
            {
                castAvAffecter(Data.actions["pushedInto"].avAffecters[0], "pushedInto", pushedTC, pushedIntoTC, true, ref timingDelay, magnitudeOutput, 0f, -360f);


                // The directional element is swapped after both casts, so it stays on the shared
                // affecter for its next use.
                Data.actions["pushedInto"].avAffecters[0].element.Remove(Element.pushedInto0);
                Data.actions["pushedInto"].avAffecters[0].element.Remove(Element.pushedInto90);
                Data.actions["pushedInto"].avAffecters[0].element.Remove(Element.pushedInto180);
                Data.actions["pushedInto"].avAffecters[0].element.Remove(Element.pushedInto270);

                // The angle from the pushed tile to the hit tile is moved into 0–360 and snapped
                // to a multiple of 90. For example, 90 gives the element named pushedInto90.
                float rot = TileCoord.getFacingRotOfTileCoord(pushedIntoTC - pushedTC);
                if (rot < 0f)
                    rot += 360f;

                rot = Data.getNearestRot(rot, 90f);



                Element thisElement = (Element)Enum.Parse(typeof(Element), "pushedInto" + rot.ToString());
                Data.actions["pushedInto"].avAffecters[0].element.Add(thisElement);
            }
        }
        /// <summary>
        /// Bleed damage is the distance moved made negative, doubled at bleed level 1 and tripled
        /// at level 2. For example, 3 tiles at level 2 gives -9, which is written into the shared
        /// action's formula before it is cast.
        /// </summary>
        void dealPushBleedDamage(Actor bleeder, TileCoord pushedIntoTC, int distanceMoved, float bleedLevel, float timingDelay)
        {
            float modifier = -distanceMoved;
            if (bleedLevel == 1) modifier *= 2;
            else if (bleedLevel == 2) modifier *= 3;
            Data.actions["c_bleedFromPush_act"].avAffecters[0].magnitude.formulaString = modifier.ToString();

            List<float> magnitudeOutput = new List<float>();
            magnitudeOutput.Add(99f);

            castAvAffecter(Data.actions["c_bleedFromPush_act"].avAffecters[0], "c_bleedFromPush_act", bleeder, pushedIntoTC, true, ref timingDelay, magnitudeOutput);
        }

        /// <summary>
        /// Moves an actor off a tile it cannot stay on. It tries one step back, then one step
        /// forward, then the nearest tile in its movement area, then a fall, then any free tile
        /// within two. It returns false only when none of these works.
        /// </summary>
        public bool forceRelocateActor(Actor actor, bool painAnimation = true, bool instantPush = false, bool currentTileChanging = false)
        {
            Vector2 movementDirection = actor.movement;
            TileCoord pushDist = null;

            if (movementDirection == Vector2.Zero)
                movementDirection = actor.getFacingDirection_Vector2(0, 1);


            Vector2 actorPos = new Vector2(actor.positionTC.X, actor.positionTC.Y);
            TileCoord fromTC = new TileCoord(actorPos + actor.movement, true, false);


            // Steps back against the movement (or facing) direction from the tile the movement
            // leads to, and two steps if one step lands on the current tile. For example, at (5,5)
            // moving (1,0): fromTC is (6,5), one step back is (5,5), so (4,5) is used.
            TileCoord pushBackwardsTC = new TileCoord(fromTC.X - System.Math.Sign(movementDirection.X), fromTC.Y - System.Math.Sign(movementDirection.Y));

            if (pushBackwardsTC == actor.positionTC)
                pushBackwardsTC = new TileCoord(pushBackwardsTC.X - System.Math.Sign(movementDirection.X), pushBackwardsTC.Y - System.Math.Sign(movementDirection.Y));

            if (!isTileOccupiable(actor, pushBackwardsTC, true) || isTileOccupiedPredictive(pushBackwardsTC, actor.ID, false)) // cornered
            {
                TileCoord pushForwardTC = new TileCoord(fromTC.X + System.Math.Sign(movementDirection.X), fromTC.Y + System.Math.Sign(movementDirection.Y));

                if (!isTileOccupiable(actor, pushForwardTC, true) || isTileOccupiedPredictive(pushForwardTC, actor.ID, false))
                {
                    List<TileCoord> possibleMoves = getTilesInAoE(ref actor.movementAoE, fromTC);
                    if (possibleMoves.Count > 0)
                        pushActor(actor, getClosestTCtoGoal(possibleMoves, fromTC, fromTC) - fromTC, ignoreOccupiablity: false, painAnimation: painAnimation);
                    else
                    {
                        if (checkIfActorShouldFall(actor, currentTileChanging)) return true; 

                        // Last resort: a free tile in the 5×5 box around the actor closest to its
                        // current tile is set directly, with no push.
                        List<TileCoord> possibles = getOccupiableTCWithin(actor.positionTC - (TileCoord.One * 2), actor.positionTC + (TileCoord.One * 2), actor, false);
                        if (possibles.Count > 0)
                        {
                            actor.positionTC = getClosestTCtoGoal(possibles, actor.positionTC, actor.positionTC);

                            checkForZoneBounds(ref actor.position);

                            actor.movement = Vector2.Zero;
                            return true;
                        }

                        actor.movement = Vector2.Zero;

                        return false;
                    }
                }
                else pushDist = pushForwardTC - fromTC;
            }
            else pushDist = pushBackwardsTC - fromTC;


            if (pushDist != null)
            {
                // The back or forward step is either applied at once or run as a push that ignores
                // occupancy, so it cannot be shortened.
                if (instantPush)
                    actor.positionTC = actor.positionTC + pushDist;
                else pushActor(actor, pushDist, ignoreOccupiablity: true, painAnimation: painAnimation);


            }

            return true;
        }

        /// <summary>
        /// Outside combat, party members other than the controlled player are not pushed; they are
        /// sent toward the player instead. For example, a follower at (2,2) with the player at
        /// (5,2) gets movement (3,0).
        /// </summary>
        public bool forceRelocateActor_playerTravel(Actor actor, bool painAnimation = true, bool instantPush = false, bool currentTileChanging = false)
        {
            if (!combatMode)
            if (actor.ID != Game1.currentGameState.playerActorID)
            if (Game1.currentGameState.partyActors.Contains(actor))
            {
                actor.movement = getPlayer().position - actor.position;
                return true;
            }

            return forceRelocateActor(actor, painAnimation, instantPush, currentTileChanging);
        }



        /// <summary>
        /// Gives every party actor the same facing, whether or not it is in the current zone.
        /// </summary>
        public void setPartyFacingRot(float facingRot)
        {
            for (int a = 0; a < Game1.currentGameState.partyActors.Count; a++)
            {
                Game1.currentGameState.partyActors[a].facingRot = facingRot;
            }
        }
    }
}
