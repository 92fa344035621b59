/*
 * Moves the player's party as a group within the current zone. It dismounts a rider, picks a
 * formation of free tiles around a destination, pulls distant members in and separates members
 * that share a tile. It also makes actors slide down sloped terrain or slope items, scheduling
 * fall damage and relocation as timed tile affecters, and decides whether a fleeing actor may
 * leave combat. The rest awards XP to the party and fleet crew, changes factions and IDs of zone
 * actors, and checks whether items fit on a tile. Most methods read and write shared state: the
 * ZoneManager singleton, the current zone z and Game1.currentGameState.partyActors, so the tiles
 * one method assigns are what the next one sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Tactics.UI;

namespace Tactics
{
    public sealed partial class ZoneManager
    {
        /// <summary>
        /// Dismounts the rider and regroups the party on the rider's tile. Returns false for a null
        /// rider, or when that tile can't be occupied and forceDismount is false. The order
        /// matters: moveParty lays out the formation first, then bringPartyNear pulls in far
        /// members, and tryToUnpileParty separates anyone left sharing a tile.
        /// </summary>
        public bool dismountAndMoveParty(Actor rider, bool forceDismount = false)
        {
            if (rider == null)
                return false;

            Actor mount = ZoneManager.I.getActor(rider.mountedOn);
            TileCoord tc = rider.positionTC;
            // tc is the rider's own tile, so the distance test always sees 0 and the outcome rests
            // on isTileOccupiable or forceDismount.
            if ((rider.positionTC.distanceInTiles(tc) <= 1 && isTileOccupiable(rider, tc)) || forceDismount)
            {
                if (mount == null) //If we're getting off a non-boat mount (typically the player)
                {
                    //Tell our boat/vehicle that we're leaving it
                    if (rider.mountedBy != "")
                        ZoneManager.I.getActor(rider.mountedBy).dismount();
                }

                // The rider's own dismount comes after any actor linked through mountedBy has been
                // told to dismount.
                rider.dismount();
                moveParty(tc);

                // In travel mode the queued party path is dropped and every member is set to
                // follow the player again. A member reported occupied on its tile is put on tc,
                // leaving that overlap for tryToUnpileParty below.
                if (InputManager.I.currentMode == InputManager.gameMode.travel)
                {
                    InputManager.I.clearPartyPath(false);
                    foreach (Actor a in Game1.currentGameState.partyActors)
                    {
                        a.aiTarget = Game1.currentGameState.playerActorID; //Reset where our party is following
                        if (ZoneManager.I.isTileOccupied(a.positionTC, a.ID))
                            a.positionTC = tc;
                    }
                }
                // Keeps interaction blocked for at least 0.1; a longer delay that is already set
                // is kept.
                InputManager.I.delay_preventInteraction = Math.Max(InputManager.I.delay_preventInteraction, 0.1f);
                bringPartyNear(tc);
                tryToUnpileParty();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Makes passes over the party until a pass finds no member on an occupied tile. Each stuck
        /// member moves to the nearest tile in its movement area, with its current tile excluded. A
        /// move can create a new overlap, which the next pass handles. The cap of 50 passes ends
        /// the loop even when an overlap can't be cleared.
        /// </summary>
        public void tryToUnpileParty()
        {
            bool def = true;
            int tries = 0;

            while (def && tries < 50)
            {
                def = false;
                tries++;
                foreach (Actor a in Game1.currentGameState.partyActors)
                {
                    if (isTileOccupied(a.positionTC, a.ID))
                    {
                        def = true;

                        List<TileCoord> ignoreTiles = new List<TileCoord>();
                        ignoreTiles.Add(a.positionTC);
                        repositionActor(a, getNearestTileCoord(getTilesInAoE(a.movementAoE, a.positionTC, -360, -1, ignoreTiles), a.positionTC), true);
                    }
                }
            }
        }

        /// <summary>
        /// Places the whole party around dest. It first finds a tile near dest that the player can
        /// stand on, then builds a list of tiles sized to the party, then hands out those tiles in
        /// party order, with dest first in the list.
        /// </summary>
        public void moveParty(TileCoord dest)
        {
            // dest may be adjusted through the ref argument before any tile tests.
            checkForZoneBounds(ref dest);
            List<TileCoord> finalSpacesToUse = new List<TileCoord>();

            Actor player = getPlayer();
            if (player == null)
                return;

            // The player is put on dest at once; this tile is what the search falls back to at the
            // end if no free tile is found.
            player.positionTC = dest;

            bool allowSecondGo = true;

            if(allowSecondGo)
            {
                // Probes neighbours in a fixed order by stepping dest. For dest (5,5) the tiles
                // tried are (5,5), (5,6), (5,4), (6,5) and finally (4,5), which the loop below
                // tests.
                if (!isTileOccupiable(player, dest, true))
                {
                    dest.Y++;
                    if (!isTileOccupiable(player, dest, true))
                    {
                        dest.Y -= 2;
                        if (!isTileOccupiable(player, dest, true))
                        {
                            dest.Y++;
                            dest.X++;
                            if (!isTileOccupiable(player, dest, true))
                                dest.X -= 2;
                        }
                    }
                }

                // If the probes failed, the search widens to the box dest±1 and then dest±2,
                // taking the first candidate from getOccupiableTCWithin that passes the strict
                // check. dest keeps the last candidate tried, so the ±2 box is centred on that
                // tile, not on the original.
                for (int i = 1; i < 3; i++)
                {
                    if (isTileOccupiable(player, dest, true))
                    {
                        break;
                    }
                    List<TileCoord> checkTC = getOccupiableTCWithin(dest - (TileCoord.One * i), dest + (TileCoord.One * i), player, false);
                    for (int j = 0; j < checkTC.Count; j++)
                    {
                        dest = checkTC[j];
                        if (isTileOccupiable(player, dest, true))
                        {
                            break;
                        }
                    }
                }
                if (!isTileOccupiable(player, dest, true)) //If the player cannot be moved to the destination, abort the move.
                    dest = player.positionTC;
            }

            // Fixed formations need every listed tile free. With four or fewer members the tiles
            // are dest, dest-Y, dest-X and dest+X, so a party of two uses only dest and dest-Y.
            // Five members add dest+Y. Six members add the diagonals dest-(1,1) and dest+(1,-1)
            // instead of dest+Y.
            if (Game1.currentGameState.partyActors.Count <= 4 &&
               isTileOccupiable(player, dest, true) &&
               isTileOccupiable(player, dest - TileCoord.XOne, true) &&
               isTileOccupiable(player, dest + TileCoord.XOne, true) &&
               isTileOccupiable(player, dest - TileCoord.YOne, true))
            {
                finalSpacesToUse.Add(dest); //Place the player one space above the checks
                finalSpacesToUse.Add(dest - TileCoord.YOne);
                finalSpacesToUse.Add(dest - TileCoord.XOne);
                finalSpacesToUse.Add(dest + TileCoord.XOne);
            }
            else if (Game1.currentGameState.partyActors.Count == 5 &&
                isTileOccupiable(player, dest, true) &&
               isTileOccupiable(player, dest - TileCoord.XOne, true) &&
               isTileOccupiable(player, dest + TileCoord.XOne, true) &&
               isTileOccupiable(player, dest - TileCoord.YOne, true) &&
               isTileOccupiable(player, dest + TileCoord.YOne, true))
            {
                finalSpacesToUse.Add(dest); //Place the player one space above the checks
                finalSpacesToUse.Add(dest - TileCoord.YOne);
                finalSpacesToUse.Add(dest - TileCoord.XOne);
                finalSpacesToUse.Add(dest + TileCoord.XOne);
                finalSpacesToUse.Add(dest + TileCoord.YOne);
            }
            else if (Game1.currentGameState.partyActors.Count == 6 &&
                isTileOccupiable(player, dest, true) &&
               isTileOccupiable(player, dest - TileCoord.XOne, true) &&
               isTileOccupiable(player, dest + TileCoord.XOne, true) &&
               isTileOccupiable(player, dest - TileCoord.YOne, true) &&
               isTileOccupiable(player, dest - TileCoord.One, true) &&
               isTileOccupiable(player, dest + new TileCoord(1,-1), true))
            {
                finalSpacesToUse.Add(dest); //Place the player one space above the checks
                finalSpacesToUse.Add(dest - TileCoord.YOne);
                finalSpacesToUse.Add(dest - TileCoord.XOne);
                finalSpacesToUse.Add(dest + TileCoord.XOne);
                finalSpacesToUse.Add(dest - TileCoord.One);
                finalSpacesToUse.Add(dest + new TileCoord(1, -1));
            }
            else //Fallback - any party member's shenanigans causes us to fail the 3x3
            {
                // Any other party size, or a blocked formation tile, falls back to the free tiles
                // in the 3x3 box around dest. That box is used only when it holds more tiles than
                // there are party members.
                List<TileCoord> otherSpaces = getOccupiableTCWithin(dest - TileCoord.One, dest + TileCoord.One, player, true);
                if (otherSpaces.Count > Game1.currentGameState.partyActors.Count) //If we can fit the party in this space before expanding the radius
                {
                    if (isTileOccupiable(player, dest, true))
                        finalSpacesToUse.Add(dest);
                    finalSpacesToUse.AddRange(otherSpaces);
                }
                else //Fallback - just put everyone stacked on top of each other
                {
                    // Otherwise the party is lined up from dest, using one offset per index from
                    // the player's facing helper, called with -i. The first blocked tile abandons
                    // the line and leaves dest as the only space, so every member ends up on dest.
                    bool justStack = false;
                    for (int i = 0; i < Game1.currentGameState.partyActors.Count; i++)
                    {
                        if(isTileOccupiable(player, dest + new TileCoord(player.getFacingDirection_Vector2_override(setPartyFacingOnZoneLoad, -i)), true))
                        {
                            finalSpacesToUse.Add(dest + new TileCoord(player.getFacingDirection_Vector2_override(setPartyFacingOnZoneLoad, -i)));
                        }
                        else
                        {
                            justStack = true;
                            break;
                        }
                    }
                    if(justStack)
                    {
                        finalSpacesToUse.Clear();
                        finalSpacesToUse.Add(dest);
                    }
                }
            }
            // Duplicates are removed so no tile is handed to two members. With fewer spaces than
            // members, the members past the end keep dest and share it.
            finalSpacesToUse = Data.removeDuplicatesFromList(finalSpacesToUse);
            
            // Each member is stopped and first set to dest, and its fleet copy is set to dest as
            // well, not to its final formation tile. It then takes the first remaining space, and
            // every copy of that tile is dropped from the list.
            foreach (Actor a in Game1.currentGameState.partyActors)
            {
                a.movement = Vector2.Zero;
                a.movementInputs = Vector2.Zero;
                a.positionTC = dest;
                if (FleetManager.I.getActor(a.ID) != null)
                    FleetManager.I.getActor(a.ID).positionTC = dest;
                if (finalSpacesToUse.Count > 0)
                {
                    a.positionTC = finalSpacesToUse[0];
                    while (finalSpacesToUse.Contains(a.positionTC))
                        finalSpacesToUse.Remove(a.positionTC);
                }
                // A mounted member's mount gets the member's position.
                if (a.mountedOn != "")
                    if (getActor(a.mountedOn) != null)
                        getActor(a.mountedOn).position = a.position;
            }

            // Every zone trigger whose area contains a party member's position is recorded in
            // triggersCurrentlyStandingIn, each numID once.
            foreach (Trigger t in z.triggers)
            {
                foreach (Actor a in Game1.currentGameState.partyActors)
                    if (t.isV2InTriggerArea(a.position))
                        if (!triggersCurrentlyStandingIn.Contains(t.numID))
                            triggersCurrentlyStandingIn.Add(t.numID);
            }
        }

        /// <summary>
        /// Assigns dest[i] to the i-th party member with no occupancy checks. Members past the end
        /// of dest keep their tiles, and extra coordinates are ignored.
        /// </summary>
        public void moveParty(List<TileCoord> dest)
        {
            for (int i = 0; i < Game1.currentGameState.partyActors.Count; i++)
            {
                if (dest.Count > i)
                    Game1.currentGameState.partyActors[i].positionTC = dest[i];
            }
        }
        
        /// <summary>
        /// Moves party members that are away from dest to the nearest free tile around it.
        /// </summary>
        public void bringPartyNear(TileCoord dest)
        {
            // Actors already on dest are parked at -Vector2.One during the search, then restored
            // from the cache, so each keeps its exact position.
            List<Actor> actorsThere = getActorsAt(dest);
            Dictionary<Actor, Vector2> playerActorsThereCurrentPos = new Dictionary<Actor, Vector2>();

            foreach (Actor a in actorsThere)
            {
                playerActorsThereCurrentPos.Add(a, a.position); //Cache position
                a.position = -Vector2.One; //Move them temporarily
            }
            // Skipped members are those on dest, and those whose movement area from getTilesInAoE,
            // with these arguments, already contains dest.
            foreach (Actor a in Game1.currentGameState.partyActors)
            {
                if (actorsThere.Contains(a))
                    continue;
                if (a.positionTC == dest)
                    continue;
                if (getTilesInAoE(a.movementAoE, a.positionTC, -360, 5).Contains(dest))
                    continue;

                // The rest go to the nearest occupiable tile in the 5x5 box around dest, with dest
                // excluded. If that tile fails the non-strict check, the member is put on dest
                // instead.
                List<TileCoord> possibleTiles = getOccupiableTCWithin(dest - (TileCoord.One * 2), dest + (TileCoord.One * 2), a, true);
                possibleTiles.Remove(dest);
                TileCoord nearest = getNearestTileCoord(possibleTiles, dest);
                a.ignoreCollisionsTimer = 0;
                if (!isTileOccupiable(a, nearest, false))
                    a.positionTC = dest;
                else
                    a.positionTC = nearest;
            }
            foreach (Actor a in actorsThere)
                a.position = playerActorsThereCurrentPos[a];
        }

        /// <summary>
        /// Uses the manager's current zone.
        /// </summary>
        public string getUnusedActorID(string baseID)
        {
            return getUnusedActorID(I.z, baseID);
        }
        /// <summary>
        /// Builds an ID of the form baseID_zoneID_ and, if it is taken, appends a counter starting
        /// at 0. baseID "guard" in zone "town" gives "guard_town_", then "guard_town_0",
        /// "guard_town_1" and so on, because "__" is collapsed to "_". With a null zone the result
        /// is baseID + "_nozone", with no check for clashes.
        /// </summary>
        public string getUnusedActorID(Zone z, string baseID)
        {
            if (z != null)
                baseID += "_" + z.ID + "_";
            else
                return baseID + "_nozone";

            string testID = baseID;
            testID = testID.Replace("__", "_");
            int iter = 0;
            // An ID counts as taken if it is a zone actor key, a reserved ID, a fleet actor ID, an
            // actor waiting in actorsToAdd, or, in combat, the ID of an actor act timer.
            List<string> checkIDs = new List<string>();
            checkIDs.AddRange(z.actors.Keys);
            checkIDs.AddRange(Game1.currentGameState.reservedActorIDs);
            foreach(Actor fa in FleetManager.I.getAllActors())
                if (!checkIDs.Contains(fa.ID))
                    checkIDs.Add(fa.ID);
            foreach (Actor a in actorsToAdd)
                checkIDs.Add(a.ID);
            if (I.combatMode)
            {
                foreach (ActTimer at in z.actTimers)
                    if (at.isAnActorTimer())
                        checkIDs.Add(at.getID());
            }
            while (checkIDs.Contains(testID))
            {
                testID = baseID + "_" + iter;
                iter++;
                testID = testID.Replace("__", "_");
            }
            return testID;
        }

        /// <summary>
        /// Decides whether an actor on sloped terrain or a slope item slides; if it does, pushes it
        /// down the slope and schedules damage and relocation. Returns true once a nonzero fall
        /// direction is found and the incapacitated check passes, even if the slide covers zero
        /// tiles.
        /// </summary>
        private bool checkIfActorShouldFall(Actor actor, bool forceFallCheck = false)
        {
            // These never fall: invisible or mounted actors, boats, busy actors, actors sharing a
            // tile with a mountable actor, and controllable actors while the player is mounted.
            if (!actor.visible)
                return false;
            if (actor.mountedOn != "")
                return false;
            if(Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
                return false;
            if (actor.state.busyTimer > 0)
                return false;
            foreach (Actor checkActor in z.actors.Values)
            {
                if (checkActor == actor)
                    continue;
                if (Data.actorTypes_array[checkActor.actorTypeIDnum].canBeMounted)
                    if (checkActor.positionTC == actor.positionTC)
                        return false;
            }
            if (actor.controllable)
                if (getPlayer() != null)
                    if (getPlayer().mountedOn != "")
                        return false;
            // Without forceFallCheck, the actor must also be still, tangible, not occupyAll and
            // not airborne, and its own tile must be unoccupiable. forceFallCheck skips these
            // tests.
            if (!forceFallCheck)
            {
                if (!(actor.movement == Vector2.Zero && !actor.intangible && actor.mountedOn == "" && !actor.movementAoE.occupyAll) || actor.movementAoE.airborne)
                    return false;

                if (isTileOccupiable(actor, actor.positionTC))
                    return false;
            }
            TileCoord direction = terrainFallDirection(actor.positionTC);

            if (direction != TileCoord.Zero)
            {
                // If the next tile slopes straight back, the two tiles form a dip, and an
                // incapacitated actor stays put there.
                if (terrainFallDirection(actor.positionTC+direction) == direction.negative())
                {
                    if (actor.incapacitated)
                        return false;
                }
                TileCoord fallTo = actor.positionTC;
                TileCoord fallDistance = TileCoord.Zero;
                // Walks down the slope while tiles can't be stood on, or are held by another
                // actor, and keep the same fall direction, stopping at a length of 60. Example: if
                // (3,3) and (4,3) slope +X and (5,3) is free, the walk ends at (5,3) with
                // fallDistance (2,0).
                while (fallDistance.LengthInTiles() < 60 &&
                    (!isTileOccupiable(actor, fallTo) || isTileOccupied(fallTo, actor.ID)) &&
                    terrainFallDirection(fallTo) == direction)
                {
                    fallTo += direction;
                    fallDistance += direction;
                }

                // The push speed is fixed at 16, and the delay below is derived from it.
                actor.tempMovementSpeed = 16;
                pushActor(actor, fallDistance, true, true, true, true);

                if (fallDistance != TileCoord.Zero)
                {
                    bool validTarget = true;
                    if(z.peaceful)
                        if (!actor.hostile && !actor.controllable)
                            validTarget = false;

                    // Damage is twice the fall length plus one, less jumpDistance: a 3-tile fall
                    // with jumpDistance 2 deals 7 - 2 = 5.
                    float actualFallHeight = fallDistance.LengthInTiles();
                    float fallDamage = ((actualFallHeight * 2) + 1);
                    fallDamage -= actor.getActorValue("jumpDistance");
                    // The landing tile is treated as a pit when it is free of actors, can't be
                    // stood on, doesn't slope onward (or slopes back) and has no actorFall
                    // reactions. Damage is then raised to at least the actor's HP.
                    if (!isTileOccupied(fallTo) && !isTileOccupiable(actor, fallTo) &&
                        (terrainFallDirection(fallTo) == TileCoord.Zero || terrainFallDirection(fallTo) == direction.negative()) && getTile(fallTo).getAllReactions(Element.actorFall).Count <= 0)
                        fallDamage = Math.Max(fallDamage, actor.getActorValue("HP")); //Checks for falling from pit into pit
                    // A 4-tile fall gives 4/16 + 0.1 = 0.35. In combat the next action waits that
                    // long; outside combat a controllable faller keeps the player busy at least as
                    // long.
                    float delay = (fallDistance.LengthInTiles() / (actor.tempMovementSpeed) + 0.1f); //Deter the actor from moving faster and falling for less damage.
                    if (combatMode)
                        delayUntilNextAction = delay;
                    else
                        if (actor.controllable)
                            if (getPlayer() != null)
                                getPlayer().state.busyTimer = Math.Max(getPlayer().state.busyTimer, delay);
                    actor.state.busyTimer = delay + 0.1f;
                    // Damage lands on fallTo after the delay, tagged actorFall and physical. It is
                    // queued only for valid targets that aren't invincible; peaceful zones spare
                    // actors that are neither hostile nor controllable.
                    TileAffecterTimer taf = new TileAffecterTimer(fallTo, new ActorValueAffecter("HP", (-fallDamage).ToString(), "-2", "100", Element.none), delay, actor);
                    taf.avAffecter.element.Add(Element.actorFall);
                    taf.avAffecter.element.Add(Element.physical);
                    taf.avAffecter.visibleMiss = false;
                    // The relocate affecter fires 0.1 after the damage, is non-harmful and is
                    // always queued.
                    TileAffecterTimer taf2 = new TileAffecterTimer(fallTo, new ActorValueAffecter("relocate", "1", "-2", "100 - m:targetIsCasterOrCasterMount * 100", Element.none), delay + 0.1f, actor);
                    if (validTarget)
                        if(!actor.isInvincible())
                            tileAffecterTimers.Add(taf);
                    taf2.avAffecter.harmful = false;
                    tileAffecterTimers.Add(taf2);
                    UIManager.I.timer(delay, "fx", "stomp_low_loud");
                    // Falls longer than 4 tiles play the long-fall sound; shorter ones play a
                    // lighter sound.
                    if (fallDistance.LengthInTiles() > 4)
                        SoundManager.I.playSound("sfx_longFall", 0.5f, -0.3f);
                    else
                        SoundManager.I.playSound("sfx_tweep", 0.5f, 0);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the terrain's fallAngle to a unit step: 0 to +X, 90 to +Y, 180 to -X and 270 to -Y.
        /// Any other value gives zero.
        /// </summary>
        private TileCoord terrainFallDirection(TileCoord tc)
        {
            TileCoord fallDir = TileCoord.Zero;
            Tile t = getTile(tc);
            switch (Data.terrainTypes_array[t.terrainTypeIDnum].fallAngle)
            {
                case 90:
                    fallDir = new TileCoord(0,1);
                    break;
                case 270:
                    fallDir = new TileCoord(0,-1);
                    break;
                case 0:
                    fallDir = new TileCoord(1,0);
                    break;
                case 180:
                    fallDir = new TileCoord(-1,0);
                    break;
            }
            // Items that block the tile can override the terrain direction. The first slopeRot
            // item gives a direction from its rotation, using the same mapping, or zero when it
            // points against the terrain's direction.
            if (t.getBlockedBy_items(tc, false, false, true, false, false, null))
            {
                if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeRot))
                {
                    float itemRot = t.getAllItemsWithProperty(ItemType.specialProperty.slopeRot)[0].getTrueRotation();
                    TileCoord itemfallDir = TileCoord.Zero;
                    if (itemRot == 0)
                        itemfallDir = new TileCoord(1, 0);
                    if (itemRot == 90)
                        itemfallDir = new TileCoord(0, 1);
                    if (itemRot == 180)
                        itemfallDir = new TileCoord(-1, 0);
                    if (itemRot == 270)
                        itemfallDir = new TileCoord(0, -1);
                    if (itemfallDir == fallDir.negative())
                        fallDir = TileCoord.Zero;
                    else
                        fallDir = itemfallDir;
                }
                else
                {
                    // Without a slopeRot item, the first slope flag in the order S, N, E, W
                    // decides. It yields zero when the opposite flag is also present or the
                    // terrain already falls the opposite way; for example, slopeS on terrain with
                    // angle 270 gives zero.
                    if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeS))
                    {
                        if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeN) || fallDir.Y == -1)
                            fallDir = TileCoord.Zero;
                        else
                            fallDir = new TileCoord(0, 1);
                    }
                    else if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeN))
                    {
                        if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeS) || fallDir.Y == 1)
                            fallDir = TileCoord.Zero;
                        else
                            fallDir = new TileCoord(0, -1);
                    }
                    else if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeE))
                    {
                        if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeW) || fallDir.X == -1)
                            fallDir = TileCoord.Zero;
                        else
                            fallDir = new TileCoord(1, 0);
                    }
                    else if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeW))
                    {
                        if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeE)  || fallDir.X == 1)
                            fallDir = TileCoord.Zero;
                        else
                            fallDir = new TileCoord(-1, 0);
                    }
                }
            }
            return fallDir;
        }

        /// <summary>
        /// Returns true if direction is among the sides collected from the terrain's
        /// canJumpOverFromAngle list (same angle mapping as above), the first slopeRot item's
        /// rotation, and any slope N/S/E/W flags on the tile's items. Unlike terrainFallDirection,
        /// these sides add up instead of cancelling, and the item checks don't depend on the items
        /// blocking the tile.
        /// </summary>
        private bool canTerrainFallFromThisDirection(TileCoord tc, TileCoord direction)
        {
            Tile t = getTile(tc);
            List<TileCoord> validSides = new List<TileCoord>();
            if (Data.terrainTypes_array[t.terrainTypeIDnum].canJumpOverFromAngle.Contains(90))
                validSides.Add(new TileCoord(0, 1));
            if (Data.terrainTypes_array[t.terrainTypeIDnum].canJumpOverFromAngle.Contains(270))
                validSides.Add(new TileCoord(0, -1));
            if (Data.terrainTypes_array[t.terrainTypeIDnum].canJumpOverFromAngle.Contains(0))
                validSides.Add(new TileCoord(1, 0));
            if (Data.terrainTypes_array[t.terrainTypeIDnum].canJumpOverFromAngle.Contains(180))
                validSides.Add(new TileCoord(-1, 0));
            if (t.items.Count > 0)
            {
                List<Item> itemsWithSlopeRot = t.getAllItemsWithProperty(ItemType.specialProperty.slopeRot);
                if (itemsWithSlopeRot.Count > 0)
                {
                    float itemRot = itemsWithSlopeRot[0].getTrueRotation();
                    if (itemRot == 0)
                        validSides.Add(new TileCoord(1, 0));
                    if (itemRot == 90)
                        validSides.Add(new TileCoord(0, 1));
                    if (itemRot == 180)
                        validSides.Add(new TileCoord(-1, 0));
                    if (itemRot == 270)
                        validSides.Add(new TileCoord(0, -1));
                }
                if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeN))
                    validSides.Add(new TileCoord(0, -1));
                if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeS))
                    validSides.Add(new TileCoord(0, 1));
                if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeE))
                    validSides.Add(new TileCoord(1, 0));
                if (t.hasAnyItemsWithProperty(ItemType.specialProperty.slopeW))
                    validSides.Add(new TileCoord(-1, 0));
            }
            if (validSides.Contains(direction))
                return true;
            return false;
        }
        
        /// <summary>
        /// actorID must be a key of z.actors. Actors with an act timer in combat, and boats, are
        /// always in range. Otherwise the squared distance from updatingAt is compared with
        /// Globals.maxRangeActorUpdate, so that value is read in squared distance units.
        /// </summary>
        private bool isActorInUpdateRange(string actorID, Vector2 updatingAt)
        {
            if (combatMode && z.getActTimerWithID(actorID) != null)
                return true;
            if (Data.actorTypes_array[z.actors[actorID].actorTypeIDnum].iAmABoat)
                return true;
            if ((z.actors[actorID].position - updatingAt).LengthSquared() > Globals.maxRangeActorUpdate)
                return false;
            return true;
        }

        /// <summary>
        /// Lets an actor leave combat unless it is fearless, boarding mode is on, or a
        /// non-incapacitated actor with an act timer, on the other side by isHostile, is under 99
        /// tiles away. On success it removes the actor, banks part of its XP worth and pauses
        /// combat behind a confirmation dialog.
        /// </summary>
        public bool actorTryFlee(string actorID)
        {
            Actor a = getActor(actorID);
            if (a.fearless)
                return false;
            bool haveOtherActorsAt = false;
            bool travelHostile = false;
            
            if (boardingMode)
                return false;

            if (!haveOtherActorsAt)
            {
                foreach (ActTimer px in z.actTimers.ToList())
                {
                    if (!px.isAnActorTimer())
                        continue;
                    if (z.actors[px.actorID].incapacitated)
                        continue;
                    if (z.actors[px.actorID].isHostile() == a.isHostile())
                        continue;
                    if (z.actors[px.actorID].positionTC.distanceInTiles(a.positionTC) < 99)
                        return false;
                }
            }
            cannotEndCombatYet = true;
            SoundManager.I.playSound("sfx_cloth1");
            Camera.addFXtoQueue("actor_flee", a.position, a.ID, "White");
            // Boats bank 5% of their worth into XPtoAward_boats; others bank 90% into XPtoAward,
            // so an actor worth 200 gives 180, truncated to int.
            if (Data.actorTypes_array[a.actorTypeIDnum].iAmABoat)
                XPtoAward_boats += (int)(a.getHowMuchXPIAmWorth() * 0.05f);
            else
                XPtoAward += (int)(a.getHowMuchXPIAmWorth() * 0.9f); //10% XP penalty for fleeing
            NPCactorsFledThisCombat++;
            removeActor(a.ID, false, true);
            // delayUntilNextAction is set very high, so the next action waits; the dialog carries
            // a resumeCombat action.
            delayUntilNextAction = 99999;
            InputManager.I.askForConfirmation(a.name + " has fled the battle!","","",-1,"",false,false,"resumeCombat","",true,null,null,true,false,900);
            return true;
        }

        /// <summary>
        /// Heals each party member. Fatigue is cured only when cureFatigue is above zero, with the
        /// value passed on as the amount.
        /// </summary>
        public void party_fullHeal(int cureFatigue = 99)
        {
            foreach(Actor aa in Game1.currentGameState.partyActors)
            {
                aa.heal(cureFatigue > 0, cureFatigue);
            }
        }

        /// <summary>
        /// Gives XPreward to each eligible party member. Zero or less is ignored. In combat the XP
        /// is banked in XPtoAward unless forceAwardXPNow is set, and delay is then left untouched.
        /// </summary>
        public void party_awardXP(int XPreward, ref float delay, bool showVisuals = true, bool forceAwardXPNow = false)
        {
            if (XPreward <= 0)
                return;

            bool awardedToActors = false;

            if (combatMode)
                if (!forceAwardXPNow)
                {
                    XPtoAward += XPreward;
                    return;
                }
            
            List<TileCoord> playerActorsPos = new List<TileCoord>();
            List<string> singleActorIDs = new List<string>();
            // In a boat zone the recipients are the zone's non-hostile, controllable actors with
            // full control, and delay restarts at 0. Elsewhere they are the fully controllable
            // party members, plus every missing member, who is always awarded directly.
            if (z.boatZone)
            {
                delay = 0;
                foreach (Actor a in z.actors.Values)
                    if (!a.hostile && a.controllable)
                        if (a.canControlFullyIfControllable)
                        {
                            // An actor that shares its tile with others is awarded directly. A
                            // lone actor's tile is collected once for a tile-cast award; the
                            // Remove then Add keeps each tile unique.
                            List<string> actorsAtPos = getActorIDsAt(a.positionTC, "", "", true, false);
                            if (actorsAtPos.Count > 1)
                                singleActorIDs.Add(a.ID);
                            else
                            {
                                playerActorsPos.Remove(a.positionTC);
                                playerActorsPos.Add(a.positionTC);
                            }
                        }
            }
            else
            {
                foreach (Actor a in Game1.currentGameState.partyActors)
                {
                    if (!a.canControlFullyIfControllable)
                        continue;

                    List<string> actorsAtPos = getActorIDsAt(a.positionTC, "", "", true, false);
                    if (actorsAtPos.Count > 1)
                        singleActorIDs.Add(a.ID);
                    else
                    {
                        playerActorsPos.Remove(a.positionTC);
                        playerActorsPos.Add(a.positionTC);
                    }
                }
                foreach (Actor a in Game1.currentGameState.partyActors_missing)
                    singleActorIDs.Add(a.ID);
            }
            foreach (TileCoord tc in playerActorsPos)
            {
                ActorValueAffecter avAffecter = new ActorValueAffecter("XP", XPreward.ToString(), "-2", "100");
                avAffecter.aoe.ignoreCannotTarget = true;
                avAffecter.harmful = false;
                avAffecter.affectIntangible = true;
                if (showVisuals && !Game1.hideMenus)
                {
                    avAffecter.FXOnTile.Add("upwardLines_quick");
                    avAffecter.FXOnTileColor.Add("White");

                    avAffecter.FXOnTile.Add("pixelBurst_bright");
                    avAffecter.FXOnTileColor.Add("White");

                    avAffecter.FXOnTile.Add("sfx_boodle");
                    avAffecter.FXOnTileColor.Add("White");
                }
                // With visuals or a pending delay, the XP affecter is cast on the tile and
                // advances delay, adding 0.2 per tile when showing visuals outside forced or
                // boat-zone awards, and walking is blocked until delay. Otherwise the actor on the
                // tile gets the XP directly, and an error is logged if none is found.
                if (showVisuals || delay > 0)
                {
                    List<float> percentages = new List<float>();
                    percentages.Add(100);
                    castAvAffecter(avAffecter, "awardXPAll", tc, tc, showVisuals, ref delay, percentages);
                    if (showVisuals && !forceAwardXPNow && !z.boatZone)
                        delay += 0.2f;
                    InputManager.I.delay_preventWalking = Math.Max(InputManager.I.delay_preventWalking, delay);
                }
                else
                {
                    if (getActorAt(tc, true, "", true) != null)
                        getActorAt(tc, true, "", true).awardXP(XPreward, "", showVisuals, false, true, false, false, false);
                    else
                        Game1.debug_error("No actor at " + tc.ToString() + " found to award XP to");
                }
            }
            // Direct awards look the actor up in the zone first, then in partyActors_missing.
            foreach (string id in singleActorIDs)
                if (getActor(id) != null)
                    getActor(id).awardXP(XPreward, "", showVisuals, false, true, false, false, false);
                else
                {
                    bool foundActor = false;
                    foreach (Actor a in Game1.currentGameState.partyActors_missing)
                        if (a.ID == id)
                        {
                            a.awardXP(XPreward, "", showVisuals, false, true, false, false, false);
                            foundActor = true;
                            break;
                        }
                    if (!foundActor)
                        Game1.debug_error("No such actor as " + id + " found to award XP to");
                }
        }

        /// <summary>
        /// Works like party_awardXP for party members, but without combat banking, the boat-zone
        /// case or missing members. It then awards every player fleet crew member who isn't a party
        /// member or in a party member's crew, with its own set of awardXP flags.
        /// </summary>
        public void allCrew_awardXP(int XPreward, ref float delay, bool showVisuals = true)
        {
            if (XPreward <= 0)
                return;

            List<TileCoord> playerActorsPos = new List<TileCoord>();
            List<string> singleActorIDs = new List<string>();
            foreach (Actor a in Game1.currentGameState.partyActors)
            {
                List<string> actorsAtPos = getActorIDsAt(a.positionTC, "", "", true, false);
                if (actorsAtPos.Count > 1)
                    singleActorIDs.Add(a.ID);
                else
                {
                    playerActorsPos.Remove(a.positionTC);
                    playerActorsPos.Add(a.positionTC);
                }
            }
            foreach (TileCoord tc in playerActorsPos)
            {
                ActorValueAffecter avAffecter = new ActorValueAffecter("XP", XPreward.ToString(), "-2", "100");
                avAffecter.aoe.ignoreCannotTarget = true;
                avAffecter.harmful = false;
                avAffecter.affectIntangible = true;
                if (showVisuals && !Game1.hideMenus)
                {
                    avAffecter.FXOnTile.Add("upwardLines_quick");
                    avAffecter.FXOnTileColor.Add("White");

                    avAffecter.FXOnTile.Add("pixelBurst_bright");
                    avAffecter.FXOnTileColor.Add("White");

                    avAffecter.FXOnTile.Add("sfx_boodle");
                    avAffecter.FXOnTileColor.Add("White");
                }
                if (showVisuals || delay > 0)
                {
                    List<float> percentages = new List<float>();
                    percentages.Add(100);
                    castAvAffecter(avAffecter, "awardXPAll", tc, tc, showVisuals, ref delay, percentages);
                    if (showVisuals)
                        delay += 0.2f;
                    InputManager.I.delay_preventWalking = Math.Max(InputManager.I.delay_preventWalking, delay);
                }
                else
                    getActorAt(tc, true, "", true).awardXP(XPreward, "", true, false, true, false, false, false);
            }
            foreach (string id in singleActorIDs)
                getActor(id).awardXP(XPreward, "", true, false, true, false, false, false);

            // Party members, already awarded above, and their crews are removed from the returned
            // crew list before the last loop.
            List<Actor> factionActors = FleetManager.I.getPlayerFleet().getAllCrew();
            foreach (Actor a in Game1.currentGameState.partyActors)
            {
                if (factionActors.Contains(a))
                    factionActors.Remove(a);
                if (a.crew != null)
                {
                    foreach (Actor a_ in a.crew)
                        if (factionActors.Contains(a_))
                            factionActors.Remove(a_);
                }
            }
            foreach (Actor a in factionActors)
                a.awardXP(XPreward, "", false, false, false, true, false, false);
        }

        /// <summary>
        /// Only actors in the current zone are changed; clearing dialogNodeID is on by default.
        /// </summary>
        public void setFactionHostile(string faction, bool hostile = true, bool clearDialogNodeID = true)
        {
            foreach (Actor a in I.z.actors.Values)
                if (a.faction == faction)
                {
                    a.hostile = hostile;
                    if (clearDialogNodeID)
                        a.dialogNodeID = "";
                }
        }

        /// <summary>
        /// Switches the Lua AI script of every actor of the faction in the current zone.
        /// </summary>
        public void setFactionAI(string faction, string script)
        {
            foreach (Actor a in I.z.actors.Values)
                if (a.faction == faction)
                {
                    a.ai_lua.gotoScript(script);
                }
        }

        /// <summary>
        /// Renames the faction only on non-controllable actors in the current zone, so controllable
        /// actors keep the old faction.
        /// </summary>
        public void changeFaction(string faction, string newFaction)
        {
            foreach(Actor a in I.z.actors.Values)
                if(!a.controllable)
                    if (a.faction == faction)
                        a.faction = newFaction;
        }

        /// <summary>
        /// Re-keys the actor in z.actors under newID; Dictionary.Add requires that newID is not
        /// already a key. An open conversation's actor reference follows the rename, and
        /// possibleActorsWithinAoE is cleared.
        /// </summary>
        public void changeActorID(string actorID, string newID)
        {
            Actor a = ZoneManager.I.getActor(actorID);
            if (a == null)
                return;
            a.ID = newID;
            z.actors.Remove(actorID);
            z.actors.Add(newID, a);
            if (InputManager.I.currentActorTalkingTo == actorID)
            {
                InputManager.I.currentActorTalkingTo = newID;
                InputManager.I.refreshNPCPortrait();
            }
            possibleActorsWithinAoE.Clear();
        }
        
        /// <summary>
        /// The checks run in this order: a null item fails; a special zone being set up accepts
        /// anything; a tile flagged by checkForZoneBounds fails. Then come the placement rules, the
        /// always-fit flags, actor occupancy, and finally the zone's own fit test.
        /// </summary>
        public bool canItemFit(Item item, TileCoord tc, bool ignoreActors = false, bool itemReaction = false)
        {
            if (item == null)
                return false;
            if (settingUpSpecialZone != "")
                return true;
            if (checkForZoneBounds(ref tc))
                return false;
            // Outside loading, build mode and item reactions, only canBeDroppedInOverworld items
            // may go into the overworld, and canOnlyBeDroppedInOverworld items may not go into
            // other zones.
            if (!itemReaction)
            if (!InputManager.I.loading)
                if (z.overworld)
                {
                    if (!(InputManager.I.currentMode == InputManager.gameMode.build))
                        if (!item.hasSpecialProperty(ItemType.specialProperty.canBeDroppedInOverworld))
                            return false;
                }
                else
                {
                    if (!(InputManager.I.currentMode == InputManager.gameMode.build))
                        if (item.hasSpecialProperty(ItemType.specialProperty.canOnlyBeDroppedInOverworld))
                            return false;
                }

            // The double negation reduces to travel, overseer or combat mode. In those modes a
            // tile holding a noPlayerPlacedItems item refuses new items, except while loading or
            // for an item reaction.
            if(!itemReaction)
                if (z.tiles[tc.X, tc.Y].hasAnyItemsWithProperty(ItemType.specialProperty.noPlayerPlacedItems))
                    if (!InputManager.I.loading)
                        if (!(InputManager.I.currentMode != InputManager.gameMode.travel && InputManager.I.currentMode != InputManager.gameMode.overseer) || InputManager.I.currentMode == InputManager.gameMode.combat)
                            return false;

            if (item.hasSpecialProperty(ItemType.specialProperty.canAlwaysFitInTile))
                return true;
            if (item.hasSpecialProperty(ItemType.specialProperty.canAlwaysFitInTile_build) && InputManager.I.currentMode == InputManager.gameMode.build)
                return true;
            // An actor on the tile, now or predicted, blocks only items that block walking or line
            // of effect; ignoreActors skips this check.
            if (!ignoreActors)
            if (isTileOccupied(tc) || isTileOccupiedPredictive(tc))
            {
                if (Data.itemTypes_array[item.IDnum].blockWalking || Data.itemTypes_array[item.IDnum].blockLoE)
                    return false;
            }

            return z.canItemFit(item, tc);
        }

        /// <summary>
        /// Fits a whole list into one tile. An empty list passes once the tile checks pass. Unlike
        /// canItemFit, any actor on the tile fails the list regardless of item type.
        /// </summary>
        public bool canItemsFit(List<Item> itemList, TileCoord tc, bool ignoreActors = false)
        {
            bool otherBigItem = false;

            if (settingUpSpecialZone != "")
                return true;
            if (checkForZoneBounds(ref tc))
                return false;

            if (z.tiles[tc.X, tc.Y].hasAnyItemsWithProperty(ItemType.specialProperty.noPlayerPlacedItems))
                if (!InputManager.I.loading)
                    if (!(InputManager.I.currentMode != InputManager.gameMode.travel && InputManager.I.currentMode != InputManager.gameMode.overseer) || InputManager.I.currentMode == InputManager.gameMode.combat)
                        return false;

            if (!ignoreActors)
            if (isTileOccupied(tc) || isTileOccupiedPredictive(tc))
            {
                return false;
            }

            // Reaching a canAlwaysFitInTile item, or its build variant in build mode, accepts the
            // list at once without checking later items.
            foreach (Item item in itemList)
            {
                if (item.hasSpecialProperty(ItemType.specialProperty.canAlwaysFitInTile))
                    return true;
                if (item.hasSpecialProperty(ItemType.specialProperty.canAlwaysFitInTile_build) && InputManager.I.currentMode == InputManager.gameMode.build)
                    return true;

                // Each item also goes through canItemFit with itemReaction false, so the overworld
                // rules apply to it.
                if (!canItemFit(item, tc, ignoreActors))
                    return false;

                // Outside build mode a huge item must be the only one in the list and the tile
                // must be empty. A huge item already on the tile blocks everything.
                if (!(InputManager.I.currentMode == InputManager.gameMode.build))
                    if (item.hasSpecialProperty(ItemType.specialProperty.huge))
                        if (itemList.Count > 1 || z.tiles[tc.X, tc.Y].items.Count > 0)
                            return false;
                if (z.tiles[tc.X, tc.Y].getAllItemsWithProperty(ItemType.specialProperty.huge).Count > 0)
                    return false;

                // A list may hold at most one big item, and none if the tile already holds one.
                if (item.hasSpecialProperty(ItemType.specialProperty.big))
                {
                    if (!otherBigItem)
                        otherBigItem = true;
                    else
                        return false;
                    if (z.tiles[tc.X, tc.Y].getAllItemsWithProperty(ItemType.specialProperty.big).Count > 0)
                        return false;
                }
            }
            return true;
        }
    }
}
