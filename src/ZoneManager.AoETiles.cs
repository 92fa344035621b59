/*
 * Works out which tile coordinates an area of effect covers in the zone held in z. The main
 * getTilesInAoE overload moves the origin by a rotated offset, builds candidate tiles for the AoE
 * shape (grid scans, walk areas, lines, diagonals, actor positions, the whole map or a caster's
 * pending delayed action), then narrows them with a fixed chain of filters and optional ordering.
 * The other overloads feed it: one derives range, faction and origin from an actor, one swaps z
 * for another zone and restores it, and one intersects the result with a given list. The aoe
 * argument is passed by ref and some of its fields are changed during a call and put back before
 * it returns.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tactics
{
    public sealed partial class ZoneManager
    {
        /// <summary>
        /// Zone that every lookup in these methods reads (actors, tiles, size, peaceful flag); the
        /// explicit-zone overload swaps it and restores it afterwards.
        /// </summary>
        public Zone z;

        /// <summary>
        /// Filled with IDs of actors near the origin at the start of each getTilesInAoE call and
        /// cleared again before that call returns, so it only has contents while a call is running.
        /// </summary>
        private List<string> possibleActorsWithinAoE = new List<string>();

        /// <summary>
        /// gets the ZoneManager instance
        /// </summary>
        public static ZoneManager I
        {
            // Returns the instance held in the static Game1.zoneManager rather than keeping its
            // own copy.
            get { return Game1.zoneManager; }
        }


        /// <summary>
        /// returns a list of valid TileCoords depending on aoe settings. implicit zone = CurrentZone.
        /// </summary>
        /// <param name="aoe"></param>
        /// <param name="originTC"></param>
        /// <param name="originRotation"></param>
        /// <returns></returns>
        public List<TileCoord> getTilesInAoE(ref AreaOfEffect aoe, TileCoord originTC, float originRotation = -360, float maxRangeOverride = -1, List<TileCoord> excludeTiles = null, string casterID = null, bool ignoreMovementCost_override = false)
        {
            TileCoord origin = new TileCoord(originTC); //copy the origin tilecoord rather than just referencing it, because if its referenced, then we may modify the original tilecoord without knowing
            List<TileCoord> validTC = new List<TileCoord>();

            // ignoreMovementCost is written straight into the caller's aoe when the override is
            // set, so the old value is kept here and written back just before the return.
            bool savedIgnoreMovementCost = aoe.ignoreMovementCost;
            if (ignoreMovementCost_override)
                aoe.ignoreMovementCost = ignoreMovementCost_override;

            possibleActorsWithinAoE.Clear(); //Let's just work with IDs only since references to actors could complicate things

            // A maxRangeOverride of -1 means no override; any other value, including 0, replaces
            // aoe.maxRange for the whole call.
            float maxRange = aoe.maxRange;
            if (maxRangeOverride != -1)
                maxRange = maxRangeOverride;

            //Thankfully .cfx files can't use decimals, so we can mess with these however we want!
            float originalMaxRange = maxRange;
            // A range ending in .5 is turned into a larger whole radius used only for the actor
            // prefilter: 3.5 % 1 is 0.5, so it becomes (3.5 - 0.5) * 2 = 6, while a whole range
            // such as 3 stays 3.
            if (originalMaxRange % 1 == 0.5f)
                originalMaxRange = (originalMaxRange - 0.5f) * 2;

            // Shape cases that build a larger area and then cut parts of it away put the tiles to
            // cut here; they are removed from validTC after the switch.
            List<TileCoord> ignoreTiles;


            //first check for a difference in origin from the offset, if necessary.
            if (aoe.originOffset != TileCoord.Zero)
            {
                Vector2 rotatedVector = Data.RotateVector2(aoe.originOffset.ToVector2(), originRotation, Vector2.Zero);

                //refactored my code so it accounts for rotation of origin
                Vector2 rotatedPoint = Vector2.Transform(aoe.originOffset.ToVector2(), Matrix.CreateRotationZ(MathHelper.ToRadians(originRotation)));

                // The offset is rotated by originRotation degrees about the Z axis before being
                // added: offset (1,0) at 90 degrees becomes about (0,1), and the default -360 is a
                // full turn, which leaves the offset pointing as given.
                origin += new TileCoord(rotatedPoint, true, false);
            }

            //then, let's populate a list of possible actors to filter through whatever shape the aoe is.
            foreach (Actor a in z.actors.Values)
            {
                // An actor is kept if it lies within the prefilter radius, or if its type uses
                // multi-part collisions and its distance minus its body parts and extra hurtboxes
                // is within it: radius 3, distance 5, two parts and no extra hurtboxes gives 5 - 2
                // = 3, so it is kept.
                if (a.positionTC.distanceInTiles(origin) <= originalMaxRange
                    || (Data.actorTypes_array[a.actorTypeIDnum].multiPartCollisions
                    && a.positionTC.distanceInTiles(origin) - (a.bodyParts.Count + Data.actorTypes_array[a.actorTypeIDnum].extraBodyHurtboxes.Count) <= originalMaxRange))
                    possibleActorsWithinAoE.Add(a.ID);
            }


            // Created fresh on every call, so cuts from one call never carry into the next.
            ignoreTiles = new List<TileCoord>();
            switch(aoe.shape)
            {
                case AoEShapeType.plus: //X Y
                    // Plus is the grid scan in getTilesInPlusAoE, limited by range, occupiability
                    // and line of sight or effect.
                    validTC = getTilesInPlusAoE(ref aoe, origin, maxRangeOverride, excludeTiles);
                    break;

                case AoEShapeType.circle: //X
                    //this is basically the same thing as the plus AoE except with a radius instead, and with a few tiles removed from the side to add roundness
                    validTC = getTilesInPlusAoE(ref aoe, origin, maxRangeOverride, excludeTiles);
                    // With a whole range the plus scan has already limited distance to maxRange,
                    // so this trim removes nothing; with a fractional range the scan keeps its
                    // whole square, and dropping tiles beyond maxRange + 1 is what rounds off the
                    // corners.
                    foreach (TileCoord tc in validTC)
                    {
                        if (tc.distanceInTiles(origin) > maxRange + 1)
                            ignoreTiles.Add(tc);
                    }
                    break;

                case AoEShapeType.walkpath: //X
                    // The walkpath shape is the area findWalkableArea reports as reachable from
                    // the origin, with no further shaping here.
                    validTC = findWalkableArea(origin, ref aoe, maxRangeOverride, "", originRotation); //Faster method, check for walkable area every tile
                    break;

                case AoEShapeType.walkpathShape_straightLinesPlus1:
                case AoEShapeType.walkpathShape_straightLinesPlus2: //generates a square, then a smaller one around the caster. The tiles that are left over are used as the AoE. Ex. angel feathers. move 6, AoE = move 5, but the tiles directly in line with origin are used. Angel feathers would perform this at +2. //X
                    validTC = findWalkableArea(origin, ref aoe, maxRangeOverride, "", originRotation);

                    // The ring width to cut is 1 for the Plus1 shape and 2 for Plus2.
                    int radiusSmaller = 1;
                    if (aoe.shape == AoEShapeType.walkpathShape_straightLinesPlus2)
                        radiusSmaller = 2;

                    // The smaller walk area is made by lowering the range on the shared ref aoe,
                    // so the very next lines must add the same amount back or the caller's aoe
                    // keeps the smaller range.
                    aoe.maxRange -= radiusSmaller;
                    List<TileCoord> ignore = findWalkableArea(origin, ref aoe, maxRangeOverride, "", originRotation);
                    aoe.maxRange += radiusSmaller; //Just in case all over agai.

                    // Tiles inside the smaller area stay; tiles in the outer ring stay only when
                    // they lie beyond the threshold, share a row or column with the origin and
                    // pass the line check; every other tile goes to ignoreTiles.
                    foreach (TileCoord tc in validTC)
                    {
                        if (ignore.Contains(tc))
                        {
                            continue; //this tilecoord should not be subtracted. The smaller radius contains it.
                        }

                        // check see if there is an FOW-less line between origin and the tile coordinates
                        if (tc.distanceInTiles(origin) > aoe.calculateMaxRange("", "", 0) - radiusSmaller) //we will fill the outskirters of the aoe with straight lines rather than outskirters
                        {
                            // Both tests are needed: an off-axis ring tile, or an on-axis one
                            // whose line check fails, drops through to the ignore list.
                            if (tc.X == origin.X || tc.Y == origin.Y) //we'll fill it with lines in a cross pattern also. The other tiles will be removed from the list.
                                if (checkLineOfSightOrEffect(origin, tc, true, true, true, true, -1, false, false, Element.none, Element.none, aoe.faction))
                                {
                                    continue;
                                }
                        }

                        ignoreTiles.Add(tc);
                    }
                    break;

                case AoEShapeType.line: //X
                    // The range is cast to int, so a fractional range such as 3.5 walks only 3
                    // tiles; each tile found is then kept only if it passes the sight and effect
                    // checks for this aoe.
                    List<TileCoord> line = getTilesInLineAoE(ref aoe, origin, aoe.horizMax, -1, (int)maxRange, true, true, true, true, excludeTiles);
                    foreach (TileCoord tc in line) if (checkLineOfSightOrEffect(origin, tc, aoe.needsLoS, aoe.needsLoE, !aoe.airborne, false, -1, aoe.arc, aoe.airborne)) validTC.Add(tc);
                    break;

                case AoEShapeType.wideLine:
                    // A fresh copy of the "adjacent" AoE takes over this aoe's projectile and
                    // sight flags and is used to widen every tile on the line by a small plus.
                    AreaOfEffect regularPlusAoE = new AreaOfEffect(new Dictionary<string, string>(), Data.AoE["adjacent"]);
                    regularPlusAoE.airborne = aoe.airborne;
                    regularPlusAoE.arc = aoe.arc;
                    regularPlusAoE.needsLoS = aoe.needsLoS;
                    regularPlusAoE.needsLoE = aoe.needsLoE;

                    // Unlike the plain line shape, horizMax is not passed here; -1 is used
                    // instead.
                    List<TileCoord> line2 = getTilesInLineAoE(ref aoe, origin, -1, -1, (int)maxRange, true, true, true, true, excludeTiles);
                    foreach (TileCoord tc in line2)
                    {
                        if (checkLineOfSightOrEffect(origin, tc, aoe.needsLoS, aoe.needsLoE, !aoe.airborne, false, -1, aoe.arc, aoe.airborne))
                        {
                            validTC.Add(tc);

                            //add plus aoe at each point
                            List<TileCoord> plusaoe = getTilesInPlusAoE(ref regularPlusAoE, tc, -1, validTC);
                            // Plus tiles are kept only if they are not the origin and lie within
                            // floor(maxRange) + 0.5 by the AoE-style distance; a range of 3 gives
                            // a limit of 3.5.
                            foreach (TileCoord plusTC in plusaoe)
                                if (plusTC != origin && plusTC.distanceInTilesAoEStyle(origin) <= Math.Floor(maxRange) + .5)
                                    validTC.Add(plusTC);
                        }
                    }
                    break;

                case AoEShapeType.diagonalX: //X //Don't know how this works, but ok //This seems to work correctly really, at least with how I want to use it.
                    // The four diagonal rays from getTilesInDiagonalXAoE are added as they are;
                    // duplicates of the origin are removed later by the set step.
                    validTC.AddRange(getTilesInDiagonalXAoE(ref aoe, origin, maxRangeOverride));
                    break;

                case AoEShapeType.player: //X
                    // Single-target shape: the player's tile counts only when its distance lies
                    // between minRange and maxRange and the line check, given maxRange, passes.
                    Actor player = getPlayer();
                    if (player != null)
                        if (player.positionTC.distanceInTiles(origin) <= maxRange && player.positionTC.distanceInTiles(origin) >= aoe.minRange)
                            if (checkLineOfSightOrEffect(origin, player.positionTC, aoe.needsLoS, aoe.needsLoE, false, false, maxRange, aoe.arc, aoe.airborne))
                                validTC.Add(player.positionTC);
                    break;

                case AoEShapeType.playerParty:
                    // Party members come from the game state's party list, not from z.actors, and
                    // each must meet the same distance and line rules as the player shape.
                    foreach (Actor a in Game1.currentGameState.partyActors)
                    {
                        if (a.positionTC.distanceInTiles(origin) <= maxRange && a.positionTC.distanceInTiles(origin) >= aoe.minRange)
                            if (checkLineOfSightOrEffect(origin, a.positionTC, aoe.needsLoS, aoe.needsLoE, false, false, maxRange, aoe.arc, aoe.airborne))
                                validTC.Add(a.positionTC);
                    }
                    break;

                case AoEShapeType.allButPlayerParty:
                    foreach (Actor a in z.actors.Values)
                    {
                        // Party members are skipped; the shape in this case is never allActors, so
                        // the check below leaves out every incapacitated actor as well.
                        if (Game1.currentGameState.partyActors.Contains(a))
                            continue;

                        if (a.positionTC.distanceInTiles(origin) <= maxRange && a.positionTC.distanceInTiles(origin) >= aoe.minRange)
                            if (checkLineOfSightOrEffect(origin, a.positionTC, aoe.needsLoS, aoe.needsLoE, false, false, maxRange, aoe.arc, aoe.airborne))
                            { 
                                if (aoe.shape == AoEShapeType.allActors || !a.incapacitated)
                                    validTC.Add(a.positionTC);
                            }
                    }
                    break;

                case AoEShapeType.allActors:
                case AoEShapeType.allActors_nonIncapped:
                    // Both shapes take every actor in the zone within range and line rules;
                    // allActors keeps incapacitated actors, the _nonIncapped shape drops them.
                    foreach (Actor a in z.actors.Values)
                        if (a.positionTC.distanceInTiles(origin) <= maxRange && a.positionTC.distanceInTiles(origin) >= aoe.minRange)
                            if (checkLineOfSightOrEffect(origin, a.positionTC, aoe.needsLoS, aoe.needsLoE, false, false, maxRange, aoe.arc, aoe.airborne))
                                if (aoe.shape == AoEShapeType.allActors || !a.incapacitated)
                                    validTC.Add(a.positionTC);
                    break;

                case AoEShapeType.allTiles:
                    // Every coordinate in the zone is added with no range or line checks here; the
                    // filters after the switch still apply.
                    for (int x = 0; x < z.sizeX; x++)
                        for (int y = 0; y < z.sizeY; y++)
                            validTC.Add(new TileCoord(x, y));
                    break;

                case AoEShapeType.castersNextDelayedSpell:
                    List<TileCoordAndRot> empty = new List<TileCoordAndRot>();
                    // When the caster has a pending ActTimer, each target tile of its queued
                    // action adds its highlighted tiles into validTC through the ref argument;
                    // with no timer the shape yields no tiles.
                    ActTimer at = z.getActTimerWithCasterID(casterID);
                    if (at != null)
                    {
                        foreach (TileCoord tc in at.actionToBeExecuted.target)
                        {
                            //this is EXTREMELY inefficient and confusing to pass in empty lists, but in this situation it will do just fine
                            InputManager.I.highlightAvAffecters(ref validTC, ref empty, ref empty, casterID, at.actionToBeExecuted.action, tc, false, -360,
                            null);
                        }
                    }
                    break;

            }

            //remove unwanted tilecoords
            foreach (TileCoord tc in ignoreTiles)
                validTC.Remove(tc);


            // Duplicates are removed through a HashSet, which depends on TileCoord equality and
            // hashing; after this the list order follows the set's enumeration, not the order the
            // shape built it in.
            HashSet<TileCoord> setOfTC = new HashSet<TileCoord>();
            setOfTC.UnionWith(validTC);
            validTC.Clear();
            validTC.AddRange(setOfTC);

            //check min range and occupiable move cost
            for (int i=0; i<validTC.Count; i++)
            {
                // Minimum range is only applied here when it is above 1; removing at i and
                // stepping i back keeps the loop from skipping the element that slides into that
                // slot.
                if (aoe.minRange > 1)
                    if (validTC[i].distanceInTiles(origin) < aoe.minRange)
                    {
                        validTC.RemoveAt(i);
                        i--;
                        continue;
                    }
                
                // A maxMoveCostOccupiable of 99 or more means no move-cost limit; below that, a
                // tile whose move cost is higher than the limit is dropped.
                if (aoe.maxMoveCostOccupiable < 99)
                    if (aoe.maxMoveCostOccupiable < getTile(validTC[i]).getMoveCost())
                    {
                        validTC.RemoveAt(i);
                        i--;
                    }
            }

            // A forcedRot other than -1 replaces the given rotation for the cone and
            // exclusion-cone steps below.
            if (aoe.forcedRot != -1)
                originRotation = aoe.forcedRot;

            // The caster is found by ID, or else taken to be whoever stands on the origin; it is
            // passed to the fReq formula as the first actor.
            Actor c = getActor(casterID);
            if (c == null)
                c = getActorAt(origin, true);

            // The per-tile loop is skipped only when no cone applies (angle 360 or more, or no
            // rotation given), allies, enemies and actors are all selectable, the zone is not
            // peaceful and there is no fReq; otherwise every check below runs on every tile.
            if (!(aoe.coneAngle < 360 && originRotation != -360) &&
                (aoe.canSelectActors && aoe.canSelectAllies && aoe.canSelectEnemies && !z.peaceful)
                && aoe.fReq == null)
            { }
            else //ok, do the cone calculation
            {
                for (int i = 0; i < validTC.Count; i++)
                {
                    // Checks run in order and the first failure removes the tile: occupied tiles
                    // when actors may not be picked, tiles outside the cone, then the faction and
                    // formula tests.
                    if (!aoe.canSelectActors)
                        if (isTileOccupied(validTC[i]))
                        {
                            validTC.RemoveAt(i);
                            i--;
                            continue;
                        }

                    if (!checkTileCoordWithinAngleCone(origin, validTC[i], aoe.coneAngle, originRotation))
                    {
                        validTC.RemoveAt(i);
                        i--;
                        continue;
                    }
                    if (!aoe.canSelectAllies)
                    {
                        // An ally is an actor whose faction equals aoe.faction, which the actor
                        // overload fills in from the caster when ally or enemy filtering is
                        // needed.
                        if (!string.IsNullOrEmpty(getActorIDAt(validTC[i])))
                            if (getActorAt(validTC[i]).faction == aoe.faction)
                            {
                                validTC.RemoveAt(i);
                                i--;
                                continue;
                            }
                    }
                    if (!aoe.canSelectEnemies)
                    {
                        if (!string.IsNullOrEmpty(getActorIDAt(validTC[i])))
                            if (getActorAt(validTC[i]).faction != aoe.faction && aoe.faction!="")
                            {
                                validTC.RemoveAt(i);
                                i--;
                                continue;
                            }
                    }
                    // In peaceful zones a tile that isTileOccupied reports as occupied with these
                    // arguments is dropped unless its actor's faction is "dummy".
                    if (z.peaceful)
                    {
                        if (isTileOccupied(validTC[i], false, "player"))
                            if (getActorAt(validTC[i], false).faction != "dummy")
                            {
                                validTC.RemoveAt(i);
                                i--;
                                continue;
                            }
                    }

                    if (aoe.fReq != null)
                    {
                        // A tile stays only if fReq, given the caster, the actor on the tile, the
                        // tile and the origin, returns more than 0.
                        if (aoe.fReq.calculate(c, getActorAt(validTC[i]), 0, false, 0, validTC[i], origin)<=0)
                        {
                            validTC.RemoveAt(i);
                            i--;
                            continue;
                        }
                    }
                }
            }

            // The exclusion pass is skipped only when there is no usable exclusion cone and all
            // three selection flags are on; otherwise it runs even when both exclusion angles are
            // 0, in which case it removes nothing.
            if ((!(aoe.coneAngle_exclude1 > 0 || aoe.coneAngle_exclude2 > 0) || originRotation == -360)
                && aoe.canSelectActors && aoe.canSelectAllies && aoe.canSelectEnemies)
            { }
            else
            {
                //add the origin back in, if it shouldn't be taken out.
                bool addOriginLater = !aoe.coneAngle_exclude_canExcludeOrigin;
                if (addOriginLater)
                    if (!validTC.Contains(origin))
                        addOriginLater = false;

                for (int i = 0; i < validTC.Count; i++)
                {
                    if (aoe.coneAngle_exclude1 > 0)
                        if (checkTileCoordWithinAngleCone(origin, validTC[i], aoe.coneAngle_exclude1, originRotation + aoe.coneAngle_exclude1_offset))
                        {
                            validTC.RemoveAt(i);
                            i--;
                            continue;
                        }
                    if (aoe.coneAngle_exclude2 > 0)
                    {
                        if (checkTileCoordWithinAngleCone(origin, validTC[i], aoe.coneAngle_exclude2, originRotation + aoe.coneAngle_exclude2_offset))
                        {
                            validTC.RemoveAt(i);
                            i--;
                            continue;
                        }
                    }
                }

                if (addOriginLater && !validTC.Contains(origin))
                    validTC.Insert(0, origin);
            }


            // Only straight-flying airborne effects are checked here; arcing ones are left as they
            // are.
            if (aoe.airborne && !aoe.arc)
            {
                for (int i = 0; i < validTC.Count; i++)
                {
                    if (!isTileReachableViaAirborneNonArcingProjectile(origin, validTC[i]))
                    {
                        validTC.RemoveAt(i);
                        i--;
                    }
                }
            }


            if (aoe.furthestPossibleOnly)
            {
                // The search starts at minRange, so only tiles at the largest distance found are
                // kept: distances 1, 2, 3, 3 with minRange 0 leave the two tiles at 3; if no tile
                // is beyond minRange, only tiles exactly at minRange remain.
                float furthest = aoe.minRange;

                foreach (TileCoord tc in validTC)
                    if (tc.distanceInTiles(origin) > furthest)
                        furthest = tc.distanceInTiles(origin);

                List<TileCoord> validTC3 = new List<TileCoord>();

                foreach (TileCoord tc in validTC)
                    if (tc.distanceInTiles(origin) == furthest)
                        validTC3.Add(tc);

                validTC.Clear();
                validTC.AddRange(validTC3);
            }

            //bandaid fix for an aoe that can select unoccupied tiles and wants dark tiles without being glitched to have it set to non occupiable only. could cause unexpected behavior
            if (aoe.darkOnly)
            {
                // Darkness is asked of the camera, not the zone, so the result depends on what
                // Game1.camera reports for each tile.
                List<TileCoord> darktc = new List<TileCoord>();
                foreach (TileCoord tc in validTC)
                    if (Game1.camera.checkIfDarkAtTC(tc))
                        darktc.Add(tc);
                validTC.Clear();
                validTC.AddRange(darktc);
            }

            //we do this after all the other stuff so that we can make sure the filter is acting correctly.
            if (!aoe.canSelectStackedActors)
            {
                for (int i = 0; i < validTC.Count; i++)
                    if (getActorIDsAt(validTC[i]).Count > 1)
                    {
                        validTC.RemoveAt(i);
                        i--;
                    }
            }

            if (!aoe.ignoreCannotTarget) //ex. traps
            {
                for (int i = 0; i < validTC.Count; i++)
                {
                    // Tiles holding an item with the cannotTarget property are always removed
                    // here, and in peaceful zones so are tiles holding the peaceful-zone variant.
                    Tile t = z.getTileAt(validTC[i]);
                    if (t.hasAnyItemsWithProperty(ItemType.specialProperty.cannotTarget) || (z.peaceful && t.hasAnyItemsWithProperty(ItemType.specialProperty.cannotTargetInPeacefulZones)))
                    {
                        validTC.RemoveAt(i);
                        i--;
                    }
                }
            }

            if (aoe.sortTileOrderByDistanceToOrigin)
                validTC.Sort((tc1, tc2) => tc1.distanceInTiles(origin).CompareTo(tc2.distanceInTiles(origin)));
            // Applied after the sort, so with both flags set the furthest tiles come first.
            if (aoe.reverseTileOrder)
                validTC.Reverse(0, validTC.Count);

            possibleActorsWithinAoE.Clear(); //clear the list of stored possible actors within aoe. it has done its job.
            // Puts back the value saved at entry, undoing any override made for this call.
            aoe.ignoreMovementCost = savedIgnoreMovementCost;

            return validTC;
        }


        /// <summary>
        /// returns a list of valid TileCoords depending on aoe settings. explicit zone.
        /// </summary>
        /// <param name="aoe"></param>
        /// <param name="originTC"></param>
        /// <param name="originRotation"></param>
        /// <returns></returns>
        public List<TileCoord> getTilesInAoE(AreaOfEffect aoe, TileCoord origin, float originRotation = -360, float maxRangeOverride = -1, List<TileCoord> excludeTiles = null, string casterID = "")
        {
            // Forwards to the main overload with casterID defaulting to an empty string rather
            // than null and with no movement-cost override, working on the current z.
            return getTilesInAoE(ref aoe, origin, originRotation, maxRangeOverride, excludeTiles, casterID);
        }

        /// <summary>
        /// returns a list of valid TileCoords depending on aoe settings. autofill with actor traits etc
        /// </summary>
        /// <param name="aoe"></param>
        /// <param name="originTC"></param>
        /// <param name="originRotation"></param>
        /// <returns></returns>
        public List<TileCoord> getTilesInAoE(string actorID, AreaOfEffect aoe, TileCoord origin, float originRotation = -360, string action = "", float maxRangeOverride = -1)
        {
            // A non-empty action replaces any given override with the range the aoe computes for
            // this actor and action.
            if (action != "")
                maxRangeOverride = aoe.calculateMaxRange(actorID, action);

            bool isBlind = false;

            Actor a = getActor(actorID);
            // The distance from caster to origin, scaled by the optional formula, is added to the
            // range and stored in Globals.tilesDistanceFromCaster: maxRange 2, distance 4 and
            // factor 0.5 give a range of 4.
            if (aoe.maxRangeAddDistanceFromCaster)
                if (actorID != "" && a != null)
                {
                    float mult = 1;
                    if (aoe.maxRangeAddDistanceFromCasterMult != null)
                        mult = aoe.maxRangeAddDistanceFromCasterMult.calculate(a, null,
                            a.getActorValue(action), false, 0, origin, origin);

                    float dist = a.positionTC.distanceInTiles(origin);
                    Globals.tilesDistanceFromCaster = dist * mult;

                    if (maxRangeOverride == -1)
                        maxRangeOverride = aoe.maxRange;
                    maxRangeOverride += dist * mult;
                }

            // With no actor there is no caster ID, blind flag or weapon AoE; the aoe is used as
            // given.
            if (actorID == "" || a == null)
            {
                return getTilesInAoE(ref aoe, origin, originRotation, maxRangeOverride);
            }
            else
            {
                // Blindness caps the range at 1: an override of 4 becomes 1, 0.5 stays 0.5, and a
                // missing override (-1) becomes 1; isBlind is then passed on as the movement-cost
                // override.
                if (!aoe.ignoreBlind)
                    if (a.getActorValue(Data.avIndex_blind) > 0)
                    {
                        if (maxRangeOverride >= 0)
                            maxRangeOverride = Math.Min(maxRangeOverride, 1);
                        else
                            maxRangeOverride = 1;

                        isBlind = true;
                    }

                // When the aoe is the actor's own movement AoE and the actor is mounted, the range
                // is set to 1 and movement cost is ignored in the same way as blindness.
                if (a.movementAoE == aoe)
                    if (a.mountedOn != "")
                    {
                        maxRangeOverride = 1;
                        isBlind = true;
                    }

                // An actor that cannot move gets an empty movement area, but its other AoEs are
                // still worked out.
                if (!a.isAbleToMove() && a.movementAoE == aoe)
                    return new List<TileCoord>();
                else
                {
                    // The caster's faction is written into the aoe object itself so the ally and
                    // enemy tests have something to compare against.
                    if (!aoe.canSelectAllies || !aoe.canSelectEnemies)
                        aoe.faction = a.faction;

                    if (action != "")
                    {
                        if (aoe.shape == AoEShapeType.useWeaponAoE)
                        {
                            // The weapon's AoE for the action's required element takes over this
                            // aoe's non-default settings and is used in its place; on this path
                            // isBlind is not passed on.
                            AreaOfEffect weaponAoE = a.getWeaponAoE(Data.actions[action].requiredWeaponElement);

                            weaponAoE.cloneOverNonDefaultProperties(aoe);

                            // When the weapon AoE centres on its caster, the caster's tile
                            // replaces the given origin.
                            if (weaponAoE.aoeCasterAsOrigin)
                                origin = a.positionTC;

                            List<TileCoord> weaponAoETiles = getTilesInAoE(ref weaponAoE, origin, originRotation, maxRangeOverride, null, a.ID);

                            return weaponAoETiles;
                        }
                        else if (aoe.shape == AoEShapeType.useWeaponAVAoE)
                        {
                            AreaOfEffect weaponAoE = a.getWeaponAVAoE(Data.actions[action].requiredWeaponElement);

                            weaponAoE.cloneOverNonDefaultProperties(aoe);

                            if (weaponAoE.aoeCasterAsOrigin)
                                origin = a.positionTC;
                            return getTilesInAoE(ref weaponAoE, origin, originRotation, maxRangeOverride, null, a.ID);
                        }
                    }

                    // Same origin swap for ordinary AoEs before the final call, which passes the
                    // caster ID and the blind flag.
                    if (aoe.aoeCasterAsOrigin)
                        origin = a.positionTC;

                    return getTilesInAoE(ref aoe, origin, originRotation, maxRangeOverride, null, actorID, isBlind);
                }
            }
        }


        /// <summary>
        /// returns a list of valid TileCoords depending on an AoE. Explicit input arguments for zone.
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="aoe"></param>
        /// <param name="origin"></param>
        /// <param name="originRotation"></param>
        /// <returns></returns>
        public List<TileCoord> getTilesInAoE(ref Zone zone, AreaOfEffect aoe, TileCoord origin, float originRotation = -360, float maxRangeOverride = -1, List<TileCoord> excludeTiles = null)
        {
            // The current zone is kept, z is pointed at the given one for the call and then set
            // back, so the helpers read the given zone's tiles and actors meanwhile.
            Zone temp = z;
            z = zone;

            List<TileCoord> output = getTilesInAoE(ref aoe, origin, originRotation, maxRangeOverride, excludeTiles, null);

            z = temp;

            return output;
        }

        /// <summary>
        /// Works out the AoE normally, then keeps only tiles also in the given list, in the AoE's
        /// own order.
        /// </summary>
        public List<TileCoord> getTilesInAoEWithinListOfTileCoords(List<TileCoord> tiles, ref AreaOfEffect aoe, TileCoord origin, float originRotation = -360)
        {
            List<TileCoord> tilesInAoE = getTilesInAoE(ref aoe, origin, originRotation);
            for (int i = 0; i < tilesInAoE.Count; i++)
            {
                if (!tiles.Contains(tilesInAoE[i]))
                {
                    tilesInAoE.RemoveAt(i);
                    i--;
                }
            }

            return tilesInAoE;
        }

        //private actual meat of the method, check similar methods below for further understanding
        List<TileCoord> getTilesInPlusAoE_old(ref AreaOfEffect aoe, TileCoord origin, float maxRangeOverride = -1, List<TileCoord> excludeTiles = null)
        {
            // Older plus builder: it walks four arms out from the origin, and from each arm tile
            // it casts a perpendicular line through getTilesInLineAoE.
            List<TileCoord> validTC = new List<TileCoord>();

            float minRange = aoe.minRange;
            float maxRange = aoe.maxRange;

            if (maxRangeOverride != -1)
                maxRange = maxRangeOverride;

            // With a fractional range tc becomes 0, so every side line keeps the full
            // (int)maxRange length and the shape fills a square; with a whole range of 3, the side
            // lines at steps 1, 2 and 3 are 2, 1 and 0 long, which gives a diamond.
            bool truncated = false;
            if (maxRange % 1 != 0) //This kind of enforces half of cells that would be in a readable area
                truncated = true;

            //Add self if minRange is zero
            if (aoe.minRange == 0 && isTileOccupiable(ref aoe, origin, origin, true, 10))
            {
                validTC.Add(origin);
                minRange = 1;
            }

            // If the origin itself cannot be passed through, only the origin (when added) is
            // returned.
            if (!isTileBypassable(ref aoe, origin, origin, true, 10)) return validTC;

            int tc = 1;
            if (truncated)
                tc = 0;
            for (int x = 1; x <= maxRange; x++)
            {
                TileCoord newTCr = new TileCoord(origin.X + x, origin.Y);

                // An arm stops at the first excluded tile, and also after a tile that cannot be
                // passed through, though that tile and its side lines are still collected.
                if (excludeTiles != null)
                    if (excludeTiles.Contains(newTCr))
                    {
                        break;
                    }

                if (isTileOccupiable(ref aoe, origin, newTCr, true, 10))
                    validTC.Add(newTCr);

                // The side lines start one step away and, when the range is whole, also continue
                // in the arm's own direction.
                List<TileCoord> lineTC = getTilesInLineAoE(ref aoe, newTCr, -1, 1, (int)maxRange - x * tc, false, !truncated, true, true, excludeTiles);
                validTC.AddRange(lineTC);

                if (!isTileBypassable(ref aoe, origin, newTCr, true, 10))
                {
                    break;
                }
            }

            for (int x = 1; x <= maxRange; x++)
            {
                TileCoord newTCl = new TileCoord(origin.X - x, origin.Y);

                if (excludeTiles != null)
                    if (excludeTiles.Contains(newTCl))
                    {
                        break;
                    }

                if (isTileOccupiable(ref aoe, origin, newTCl, true, 10))
                    validTC.Add(newTCl);

                List<TileCoord> lineTC = getTilesInLineAoE(ref aoe, newTCl, -1, 1, (int)maxRange - x * tc, !truncated, false, true, true, excludeTiles);
                validTC.AddRange(lineTC);

                if (!isTileBypassable(ref aoe, origin, newTCl, true, 10))
                {
                    break;
                }
            }

            for (int y = 1; y <= maxRange; y++)
            {
                TileCoord newTCu = new TileCoord(origin.X, origin.Y - y);


                if (excludeTiles != null)
                    if (excludeTiles.Contains(newTCu))
                    {
                        break;
                    }

                if (isTileOccupiable(ref aoe, origin, newTCu, true, 10))
                    validTC.Add(newTCu);

                List<TileCoord> lineTC = getTilesInLineAoE(ref aoe, newTCu, -1, 1, (int)maxRange - y * tc, true, true, !truncated, false, excludeTiles);
                validTC.AddRange(lineTC);

                if (!isTileBypassable(ref aoe, origin, newTCu, true, 10))
                {
                    break;
                }
            }

            for (int y = 1; y <= maxRange; y++)
            {
                TileCoord newTCd = new TileCoord(origin.X, origin.Y + y);


                if (excludeTiles != null)
                    if (excludeTiles.Contains(newTCd))
                    {
                        break;
                    }

                if (isTileOccupiable(ref aoe, origin, newTCd, true, 10))
                    validTC.Add(newTCd);

                List<TileCoord> lineTC = getTilesInLineAoE(ref aoe, newTCd, -1, 1, (int)maxRange - y * tc, true, true, false, !truncated, excludeTiles);
                validTC.AddRange(lineTC);

                if (!isTileBypassable(ref aoe, origin, newTCd, true, 10))
                {
                    break;
                }
            }

            return validTC;
        }


        //This works like EDA XIV's manual, VERY FAST
        List<TileCoord> getTilesInPlusAoE(ref AreaOfEffect aoe, TileCoord origin, float maxRangeOverride = -1, List<TileCoord> excludeTiles = null)
        {


            // Scans the whole square around the origin instead of walking arms; a tile is kept if
            // it is within range, occupiable and passes the sight or effect check.
            List<TileCoord> validTC = new List<TileCoord>();

            float minRange = aoe.minRange;
            float maxRange = aoe.maxRange;

            if (maxRangeOverride != -1)
                maxRange = maxRangeOverride;

            bool truncated = false;
            // A fractional range is rounded down and marks the shape as truncated: 2.5 becomes 2
            // and every tile of the 5x5 square becomes eligible, corners included, because the
            // distance test is then skipped.
            if (maxRange % 1 != 0) //This kind of enforces half of cells that would be in a readable area
            {
                truncated = true;
                maxRange -= maxRange % 1;
            }

            //Add self if minRange is zero
            if (aoe.minRange == 0 && isTileOccupiable(ref aoe, origin, origin, true, 10))
            {
                validTC.Add(origin);
                // Raising minRange to 1 keeps the scan below from adding the origin a second time.
                minRange = 1;
            }

            if (!isTileBypassable(ref aoe, origin, origin, true, 10)) return validTC;



            // For origin (5,5) and range 2 the scan covers x and y from 3 to 7, 25 candidate
            // tiles.
            int rangeSmallestX = (int)(origin.X - maxRange);
            int rangeSmallestY = (int)(origin.Y - maxRange);
            int rangeLargestX = (int)(origin.X + maxRange);
            int rangeLargestY = (int)(origin.Y + maxRange);


            // Airborne and swim-only AoEs skip the effect-line part of the line check.
            bool checkEffectLine = !aoe.airborne;
            if (aoe.swimOnly)
                checkEffectLine = false;

            for (int i = rangeSmallestX; i <= rangeLargestX; i++)
            {

                for (int j = rangeSmallestY; j <= rangeLargestY; j++)
                {
                    TileCoord thisTC = new TileCoord(i, j);
                    float distance = thisTC.distanceInTiles(origin);
                    // Excluded tiles are skipped one by one, without stopping the scan as the arm
                    // builders do.
                    if (excludeTiles != null)
                        if (excludeTiles.Contains(thisTC))
                        {
                            continue;
                        }

                    if (distance >= minRange)
                        if (truncated || distance <= maxRange)
                            if (isTileOccupiable(ref aoe, origin, new TileCoord(i, j), true, 10))
                                if (checkLineOfSightOrEffect(origin, thisTC, aoe.needsLoS, aoe.needsLoE, checkEffectLine, false, -1, aoe.arc, aoe.airborne))
                                    validTC.Add(thisTC);

                }

            }

            return validTC;
        }

        /// <summary>
        /// CHECK THE OTHER OVERRIDDEN FUNCTIONS
        /// </summary>
        /// <param name="aoe"></param>
        /// <param name="origin"></param>
        /// <param name="horizMax"></param>
        /// <param name="minRangeOverride"></param>
        /// <param name="maxRangeOverride"></param>
        /// <param name="checkLeft"></param>
        /// <param name="checkRight"></param>
        /// <param name="checkUp"></param>
        /// <param name="checkDown"></param>
        /// <returns></returns>
        List<TileCoord> getTilesInLineAoE(ref AreaOfEffect aoe, TileCoord origin, int horizMax = -1, int minRangeOverride = -1, int maxRangeOverride = -1,
            bool checkLeft = true, bool checkRight = true, bool checkUp = true, bool checkDown = true, List<TileCoord> excludeTiles = null)
        {
            // Casts up to four straight rays from the origin, each with its own move budget; a
            // direction flag set to false skips that ray.
            List<TileCoord> validTC = new List<TileCoord>();

            int minRange = aoe.minRange;
            float maxRange = aoe.maxRange;

            // Override values of -1 keep the aoe's own ranges; minRange is an int here, so a
            // fractional aoe range is never involved.
            if (minRangeOverride != -1)
                minRange = minRangeOverride;

            if (maxRangeOverride != -1)
                maxRange = maxRangeOverride;

            //Add self if minRange is zero
            if (minRange == 0 && isTileOccupiable(ref aoe, origin, origin, true, 10))
            {
                validTC.Add(origin);
                minRange = 1;
            }

            if (!isTileBypassable(ref aoe, origin, origin, true, 10)) return validTC;

            // Each ray starts with a budget of maxRange plus a tiny epsilon, which keeps it just
            // above an exact sum of costs, and every tile added takes its move cost from the
            // budget: range 3 with cost-1 tiles gives budgets of 3.000001, 2.000001 and 1.000001
            // for the first three tiles.
            float addedMoveCost = maxRange + 0.000001f;

            if (checkRight)
            {
                for (int x = minRange; x <= maxRange; x++)
                {
                    TileCoord newTCr = new TileCoord(origin.X + x, origin.Y);

                    // The tile is passed by ref to checkForZoneBounds before any other check, so
                    // the tests below use the value it leaves.
                    checkForZoneBounds(ref newTCr);

                    if (excludeTiles != null)
                        if (excludeTiles.Contains(newTCr))
                        {
                            break;
                        }

                    // A tile that cannot be occupied is skipped without spending budget, and the
                    // ray goes on unless the tile also cannot be passed through.
                    if (isTileOccupiable(ref aoe, origin, newTCr, true, addedMoveCost))
                    {
                        validTC.Add(newTCr);
                        float newMoveCost = z.getTileAt(newTCr).getMoveCost(aoe);
                        addedMoveCost -= newMoveCost;
                    }

                    if (!isTileBypassable(ref aoe, origin, newTCr, true, 10))
                    {
                        break;
                    }
                }
            }
            // The budget is reset before each direction, so rays never share movement cost.
            addedMoveCost = maxRange + 0.000001f;
            if (checkLeft)
            {
                for (int x = minRange; x <= maxRange; x++)
                {
                    TileCoord newTCl = new TileCoord(origin.X - x, origin.Y);

                    checkForZoneBounds(ref newTCl);

                    if (excludeTiles != null)
                        if (excludeTiles.Contains(newTCl))
                        {
                            break;
                        }

                    if (isTileOccupiable(ref aoe, origin, newTCl, true, addedMoveCost))
                    {
                        validTC.Add(newTCl);
                        float newMoveCost = z.getTileAt(newTCl).getMoveCost(aoe);
                        addedMoveCost -= newMoveCost;
                    }

                    if (!isTileBypassable(ref aoe, origin, newTCl, true, 10))
                    {
                        break;
                    }
                }
            }
            addedMoveCost = maxRange + 0.000001f;
            if (checkUp)
            {
                for (int y = minRange; y <= maxRange; y++)
                {
                    TileCoord newTCu = new TileCoord(origin.X, origin.Y - y);

                    checkForZoneBounds(ref newTCu);

                    if (excludeTiles != null)
                        if (excludeTiles.Contains(newTCu))
                        {
                            break;
                        }

                    if (isTileOccupiable(ref aoe, origin, newTCu, true, addedMoveCost))
                    {
                        validTC.Add(newTCu);
                        float newMoveCost = z.getTileAt(newTCu).getMoveCost(aoe);
                        addedMoveCost -= newMoveCost;
                    }

                    if (!isTileBypassable(ref aoe, origin, newTCu, true, 10))
                    {
                        break;
                    }
                }
            }
            addedMoveCost = maxRange + 0.000001f;
            if (checkDown)
            {
                for (int y = minRange; y <= maxRange; y++)
                {
                    TileCoord newTCd = new TileCoord(origin.X, origin.Y + y);

                    checkForZoneBounds(ref newTCd);

                    if (excludeTiles != null)
                        if (excludeTiles.Contains(newTCd))
                        {
                            break;
                        }

                    if (isTileOccupiable(ref aoe, origin, newTCd, true, addedMoveCost))
                    {
                        float newMoveCost = z.getTileAt(newTCd).getMoveCost(aoe);
                        validTC.Add(newTCd);
                        addedMoveCost -= newMoveCost;
                    }

                    if (!isTileBypassable(ref aoe, origin, newTCd, true, 10))
                    {
                        break;
                    }
                }
            }
            return validTC;
        }


        /// <summary>
        /// Collects the four diagonal rays (+1,+1), (+1,-1), (-1,+1) and (-1,-1) from the origin.
        /// </summary>
        List<TileCoord> getTilesInDiagonalXAoE(ref AreaOfEffect aoe, TileCoord origin, float maxRangeOverride = -1)
        {
            List<TileCoord> validTC = new List<TileCoord>();

            float minRange = aoe.minRange;
            // An origin that cannot be passed through yields no tiles, and the origin itself is
            // not added either.
            if (!isTileBypassable(ref aoe, origin, origin, true, 10)) return validTC;

            float maxRange = aoe.maxRange;

            if (maxRangeOverride != -1)
                maxRange = maxRangeOverride;

            validTC.AddRange(getTilesInDiagonalLine(ref aoe, origin, minRange, maxRange, new TileCoord(1, 1)));
            validTC.AddRange(getTilesInDiagonalLine(ref aoe, origin, minRange, maxRange, new TileCoord(1, -1)));
            validTC.AddRange(getTilesInDiagonalLine(ref aoe, origin, minRange, maxRange, new TileCoord(-1, 1)));
            validTC.AddRange(getTilesInDiagonalLine(ref aoe, origin, minRange, maxRange, new TileCoord(-1, -1)));

            return validTC;
        }

        List<TileCoord> getTilesInDiagonalLine(ref AreaOfEffect aoe, TileCoord origin, float minRange, float maxRange, TileCoord directionMult)
        {
            List<TileCoord> validTC = new List<TileCoord>();
            bool checkEffectLine = !aoe.airborne;
            if (aoe.swimOnly)
                checkEffectLine = false;

            // Range is counted in diagonal steps, not geometric distance: step 3 is origin +
            // (3,3), and with minRange 0 step 0 is the origin, which each of the four rays can
            // add.
            for (int y = (int)minRange; y <= maxRange; y++)
            {
                TileCoord thisTC = origin + new TileCoord(y * directionMult.X, y * directionMult.Y);

                float distance = y;
                if (distance >= minRange)
                    if (distance <= maxRange)
                        if (isTileOccupiable(ref aoe, origin, thisTC, true, 10))
                            if (checkLineOfSightOrEffect(origin, thisTC, aoe.needsLoS, aoe.needsLoE, checkEffectLine, false, -1, aoe.arc, aoe.airborne))
                                validTC.Add(thisTC);
            }
            return validTC;
        }
        /// <summary>
        /// Get tilecoords of where an actor is allowed to walk from it's actual location
        /// </summary>
        /// <param name="actorID"></param>
        /// <returns></returns>
        public List<TileCoord> getActorMovementTC(string actorID, float maxRangeOverride = -1)
        {
            // Looks the actor up by ID; if getActor returns null, the next overload reads
            // actor.position on null and throws.
            return getActorMovementTC(getActor(actorID), maxRangeOverride);
        }

        /// <summary>
        /// Get tilecoords of where an actor is allowed to walk from it's actual location
        /// </summary>
        /// <param name="actorID"></param>
        /// <returns></returns>
        public List<TileCoord> getActorMovementTC(Actor actor, float maxRangeOverride = -1)
        {
            // Uses the actor's own movement AoE, tile and facing, with no action, so blindness,
            // mounting and immobility are applied through the actor overload.
            List<TileCoord> output = new List<TileCoord>();

            // The actor's position is captured before the call and written back afterwards, so
            // whatever the computation does to it, the actor ends at its earlier position.
            Vector2 oldPos = actor.position;

            output = I.getTilesInAoE(actor.ID, actor.movementAoE, actor.positionTC, actor.facingRot, "", maxRangeOverride);

            actor.position = oldPos;

            return output;
        }

        /// <summary>
        /// Gathers the actors on every listed tile in list order; a tile listed twice adds its
        /// actors twice.
        /// </summary>
        public List<Actor> getActorsFromTileCoords(List<TileCoord> tC)
        {
            List<Actor> outt = new List<Actor>();

            foreach (TileCoord t in tC)
            {
                // Each coordinate is first passed to checkForBounds with the zone's size before
                // its actors are looked up.
                t.checkForBounds(z.sizeX, z.sizeY);

                outt.AddRange(getActorsAt(t));
            }
            return outt;
        }
    }
}
