/*
 * Answers spatial questions about the zone held in z: which actors stand on or overlap a tile, box
 * or radius; which actor is nearest or visible to another for AI targeting; which candidate tile
 * best suits a goal; whether an angle falls inside a cone; which terrain sprite a tile draws; and
 * whether resting is allowed. Many actor lookups pass through getActorIDAt or getActorIDsAt. Both
 * search the shared possibleActorsWithinAoE list and refill it with every actor ID only when it is
 * empty or the caller opts out, so a non-empty list left by earlier code narrows every later
 * lookup until it is cleared. The field t is reused as a scratch coordinate by the box and radius
 * scans and by getTileSpriteID. The tile-picking helpers compare squared distances and fall back
 * to origin or tC[0].
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tactics
{
    public sealed partial class ZoneManager
    {
        #region primary methods
        /// <summary>
        /// Scans the inclusive box from topLeft to btmRight and takes at most one actor per tile,
        /// the one getActorIDAt prefers there. Pass an empty faction to match any faction. The list
        /// is not deduplicated, so an actor whose multi-part body covers several tiles in the box
        /// appears once per covered tile. Corners given in reverse order make the loops run zero
        /// times and give an empty list.
        /// </summary>
        public List<Actor> getActorsFromTileCoords(TileCoord topLeft, TileCoord btmRight, string faction = "")
        {
            List<Actor> actors = new List<Actor>();
            for (int x = topLeft.X; x <= btmRight.X; x++)
            {
                for (int y = topLeft.Y; y <= btmRight.Y; y++)
                {
                    // This overwrites the shared field t rather than a local, so t holds the last
                    // scanned coordinate after the call.
                    t = new TileCoord(x, y);
                    // Coordinates outside the zone are skipped, so no edge tile is read twice.
                    if (t.checkForBounds(z.sizeX, z.sizeY)) continue;
                    if (!String.IsNullOrEmpty(getActorIDAt(t)))
                    {
                        // getActorAt repeats the getActorIDAt search with the same defaults, so
                        // each occupied tile is searched three times in all. It resolves to the
                        // same actor that the emptiness check found.
                        if (faction == "" || getActorAt(t).faction == faction)
                            actors.Add(getActorAt(t));
                    }
                }
            }
            return actors;
        }
        /// <summary>
        /// Unlike the box overload, this one takes every ID that getActorIDsAt lists for a tile.
        /// That includes incapacitated and intangible actors and several actors stacked on one
        /// tile. The scan covers a square of side 2 * radius + 1 centred on tc. For example, radius
        /// 1 around (5,5) visits (4,4) through (6,6) before the distance filter.
        /// </summary>
        public List<Actor> getActorsFromTileCoords(TileCoord tc, int radius, string faction = "")
        {
            List<Actor> actors = new List<Actor>();
            for (int x = tc.X - radius; x <= tc.X + radius; x++)
            {
                for (int y = tc.Y - radius; y <= tc.Y + radius; y++)
                {
                    t = new TileCoord(x, y);
                    if (t.checkForBounds(z.sizeX, z.sizeY)) continue;
                    // The square loop is trimmed to the radius by tile distance. Coordinates
                    // outside the zone are skipped, so border actors are not repeated.
                    if (t.distanceInTiles(tc) <= radius)
                    {
                        List<string> actorIDsAt = getActorIDsAt(t);
                        foreach (string actorID in actorIDsAt)
                        {
                            if (!String.IsNullOrEmpty(actorID))
                            if (faction == "" || getActor(actorID).faction == faction)
                                actors.Add(getActor(actorID));
                        }
                    }
                }
            }
            return actors;
        }

        /// <summary>
        /// Returns true at the first tile whose ID list contains actor.ID, and false for an empty
        /// list. The match is by ID, so the lookup follows the shared candidate list that
        /// getActorIDsAt uses.
        /// </summary>
        public bool isActorInTileCoords(List<TileCoord> tC, Actor actor)
        {
            foreach (TileCoord tc in tC)
            {
                if (getActorIDsAt(tc).Contains(actor.ID))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Flood fill over actors that touch each other. Every actor within radius 1 of tc is added
        /// and then used as a new centre, so chains of adjacent actors are collected transitively.
        /// actorlist is both the result and the visited set: an actor already in it is not expanded
        /// again, which stops the recursion. Recursion depth grows with the length of the chain.
        /// The same list instance is returned.
        /// </summary>
        public List<Actor> getActors_viral(TileCoord tc, ref List<Actor> actorlist)
        {
            foreach (Actor actor in getActorsFromTileCoords(tc, 1))
            {
                if (!actorlist.Contains(actor))
                {
                    actorlist.Add(actor);
                    getActors_viral(actor.positionTC, ref actorlist);
                }
            }
            return actorlist;
        }
        /// <summary>
        /// Finds a single actor for a tile, scanning the candidate list in order. An upright actor
        /// standing on pos returns at once, so the first match in list order wins. An incapacitated
        /// one is only remembered as a fallback when prioritizeNonIncapped is set, and a later one
        /// replaces an earlier one. Actors whose multi-part body overlaps pos count as well. A body
        /// match, or a fallback found only at the end, returns the actor's rider (mountedBy) if it
        /// has one. getMountIfPossible affects only direct position matches and returns the mount
        /// (mountedOn) instead.
        /// </summary>
        public string getActorIDAt(TileCoord pos, bool prioritizeNonIncapped = true, string excludeThisActor = "", bool usePossibleActorsWithinAoE = true, bool getMountIfPossible = false)
        {
            string returnID = "";
            // Opting out empties the shared list so that the next line refills it with every actor
            // ID. Otherwise a non-empty list left from earlier calls is searched as it stands, and
            // actors missing from it cannot be found.
            if (!usePossibleActorsWithinAoE) possibleActorsWithinAoE.Clear();
            if (possibleActorsWithinAoE.Count == 0) possibleActorsWithinAoE.AddRange(z.actors.Keys);
            foreach (string id in possibleActorsWithinAoE)
            {
                if (id != excludeThisActor)
                {
                    Actor a;
                    // The cached list can hold IDs that are no longer in z.actors. TryGetValue
                    // skips those, and intangible actors never occupy a tile here.
                    if (!z.actors.TryGetValue(id, out a) || a.intangible) continue;
                    // Excluding a mount also excludes whoever rides it, so a rider is not reported
                    // on its own mount's tile.
                    if (excludeThisActor != "" && a.mountedOn == excludeThisActor) continue;
                    if (a.positionTC == pos)
                    {
                        if (prioritizeNonIncapped && a.incapacitated)
                            returnID = id;
                        else
                        {
                            if (getMountIfPossible) if (a.mountedOn != "") return a.mountedOn;
                            return id;
                        }
                    }
                    else if (Data.actorTypes_array[a.actorTypeIDnum].multiPartCollisions)
                    {
                        if (a.isBodyInTile(pos))
                        {
                            if (prioritizeNonIncapped && a.incapacitated)
                                returnID = id;
                            else
                            {
                                if (a.mountedBy != "") return a.mountedBy;
                                return id;
                            }
                        }
                    }
                }
            }

            // Reached only when every match was an incapacitated actor under
            // prioritizeNonIncapped. The last one seen is returned, or its rider if it has one.
            if (returnID != "")
            {
                if (z.actors[returnID].mountedBy != "") return z.actors[returnID].mountedBy;
                else return returnID;
            }
            else return "";
        }
        /// <summary>
        /// Returns null when the ID from getActorIDAt is not a key of z.actors. getMountIfPossible
        /// is not forwarded, so a mount is not substituted here.
        /// </summary>
        public Actor getActorAt(TileCoord pos, bool prioritizeNonIncapped = true, string excludeThisActor = "", bool usePossibleActorsWithinAoE = true)
        {
            string actorID = getActorIDAt(pos, prioritizeNonIncapped, excludeThisActor, usePossibleActorsWithinAoE);
            Actor a;
            if (z.actors.TryGetValue(actorID, out a))
                return a;
            else return null;
        }
        /// <summary>
        /// Lists every actor on pos instead of picking one. It applies no incapacitation priority,
        /// does not skip intangible actors and does not substitute mounts or riders. Because the
        /// branches are else-if, an actor is added at most once. When includeActorsMovingIntoPos is
        /// set, an actor whose position plus movement converts to pos counts as well. forAvAffecter
        /// is passed through to the multi-part body test.
        /// </summary>
        public List<string> getActorIDsAt(TileCoord pos, string excludeThisActor = "", string forAvAffecter = "", bool usePossibleActorsWithinAoE = true, bool includeActorsMovingIntoPos = false)
        {
            List<string> returnIDs = new List<string>();
            if (!usePossibleActorsWithinAoE) possibleActorsWithinAoE.Clear();
            if (possibleActorsWithinAoE.Count == 0) possibleActorsWithinAoE.AddRange(z.actors.Keys);
            foreach (string id in possibleActorsWithinAoE)
              if (id != excludeThisActor)
              {
                  if (!z.actors.ContainsKey(id))
                      continue;
                  Actor a = z.actors[id];
                    if (excludeThisActor != "" && a.mountedOn == excludeThisActor) continue;
                    if (a.positionTC == pos)
                    {
                        returnIDs.Add(id);
                    }
                    else if (includeActorsMovingIntoPos && new TileCoord(a.position + a.movement) == pos)
                    {
                        returnIDs.Add(id);
                    }
                    else if (Data.actorTypes_array[a.actorTypeIDnum].multiPartCollisions)
                    {
                        if (a.isBodyInTile(pos, forAvAffecter))
                        {
                            returnIDs.Add(id);
                        }
                    }
                }
            return returnIDs;
        }
        /// <summary>
        /// Always searches the shared candidate list as it stands, since true is passed for
        /// usePossibleActorsWithinAoE. The indexer is reached only for IDs that getActorIDsAt has
        /// just checked with ContainsKey.
        /// </summary>
        public List<Actor> getActorsAt(TileCoord pos, string excludeThisActor = "", string forAvAffecter = "", bool includeActorsMovingIntoPos = false)
        {
            List<Actor> returnIDs = new List<Actor>();

            List<string> ids = getActorIDsAt(pos, excludeThisActor, forAvAffecter, true, includeActorsMovingIntoPos);
            foreach (string id in ids)
                returnIDs.Add(z.actors[id]);
            return returnIDs;
        }
        /// <summary>
        /// An empty formula returns the same list instance that was passed in, not a copy.
        /// Otherwise a new list holds each actor for which the formula, evaluated with that actor
        /// as both arguments and its own tile as the position, gives a result above zero. Zero and
        /// negative results drop the actor.
        /// </summary>
        public List<Actor> getActorsUsingFormula(List<Actor> actorsToSelectFrom, string formula)
        {
            if (formula == "") return actorsToSelectFrom;
            List<Actor> actors = new List<Actor>();
            Formula f = new Formula(formula);
            foreach (Actor a in actorsToSelectFrom)
            {
                if (f.calculate(a, a, 0, false, 0, a.positionTC) > 0)
                {
                    actors.Add(a);
                }
            }
            return actors;
        }
        public List<Actor> getActorsUsingFormula(string formula)
        {
            // The actor values are copied into a new list, so an empty formula returns this copy
            // and not z.actors itself.
            List<Actor> actors = new List<Actor>(z.actors.Values);
            return getActorsUsingFormula(actors, formula);
        }
        /// <summary>
        /// Picks the tile nearest to goal by squared distance, breaking ties by nearness to origin.
        /// An empty list returns origin. Tiles at or within dontGetCloserThanThis of goal are
        /// ignored, and if every tile is ignored tC[0] is returned. For example, with goal (0,0),
        /// origin (0,5) and candidates (3,0) and (0,3), both lie 9 from goal, and (0,3) wins
        /// because it lies 4 from origin against 34. With dontGetCloserThanThis 3 the limit is 9,
        /// and since 9 &gt; 9 is false both are ignored.
        /// </summary>
        public static TileCoord getClosestTCtoGoal(List<TileCoord> tC, TileCoord origin, TileCoord goal, float dontGetCloserThanThis = 0)
        {
            if (tC.Count == 0) return origin;
            TileCoord returnTC = tC[0];
            // The starting best of 9999 also caps the search: a tile whose squared distance to
            // goal is 9999 or more, about 100 tiles away, is never chosen, and the result stays
            // tC[0].
            float shortestDist = 9999;
            float shortestDistFromOrigin = 9999;
            float dontGetCloser = dontGetCloserThanThis * dontGetCloserThanThis;
            Vector2 g = new Vector2(goal.X, goal.Y);
            Vector2 o = new Vector2(origin.X, origin.Y);
            foreach (TileCoord tc in tC)
            {
                float thisDist = (new Vector2(tc.X, tc.Y) - g).LengthSquared();
                if (thisDist < shortestDist && thisDist > dontGetCloser)
                {
                    returnTC = tc;
                    shortestDist = thisDist;
                    shortestDistFromOrigin = (new Vector2(tc.X, tc.Y) - o).LengthSquared();
                }
                else if (thisDist == shortestDist && thisDist > dontGetCloser)
                    if ((new Vector2(tc.X, tc.Y) - o).LengthSquared() < shortestDistFromOrigin)
                    {
                        returnTC = tc;
                        shortestDist = thisDist;
                        shortestDistFromOrigin = (new Vector2(tc.X, tc.Y) - o).LengthSquared();
                    }
            }

            return returnTC;
        }
        /// <summary>
        /// Scores each tile as its squared distance from origin minus its squared distance to goal
        /// divided by goalDistPriorityMult, and keeps the highest score. This favours tiles that
        /// advance far from origin while staying near goal. For example, with origin (0,0), goal
        /// (10,0) and multiplier 1, tile (5,0) scores 25 - 25 = 0 and tile (8,0) scores 64 - 4 =
        /// 60, so (8,0) wins. A larger multiplier weakens the pull of goal. An empty list returns
        /// origin.
        /// </summary>
        public static TileCoord getOptimalMidpointTCToGoal(List<TileCoord> tC, TileCoord origin, TileCoord goal, float dontGetCloserThanThis = 0, float goalDistPriorityMult = 1, float acceptAnyResultThisCloseToGoal = -1, TileCoord ultimateGoal = null)
        {
            if (tC.Count == 0) return origin;
            if (ultimateGoal == null) ultimateGoal = goal;
            TileCoord returnTC = tC[0];
            float optimalDist = -9999;
            float dontGetCloser = dontGetCloserThanThis * dontGetCloserThanThis;
            // The value is squared, so the default of -1 becomes 1. A tile at squared distance 1
            // from ultimateGoal still triggers the early return when dontGetCloserThanThis is
            // below 1.
            float accept = acceptAnyResultThisCloseToGoal * acceptAnyResultThisCloseToGoal;
            Vector2 g = new Vector2(goal.X, goal.Y);
            Vector2 o = new Vector2(origin.X, origin.Y);
            Vector2 u = new Vector2(ultimateGoal.X, ultimateGoal.Y);
            foreach (TileCoord tc in tC)
            {
                float thisDist = (new Vector2(tc.X, tc.Y) - g).LengthSquared() / goalDistPriorityMult;
                float distFromOrigin = (new Vector2(tc.X, tc.Y) - o).LengthSquared();
                if (distFromOrigin - thisDist > optimalDist && thisDist > dontGetCloser)
                {
                    returnTC = tc;
                    optimalDist = distFromOrigin - thisDist;
                }
                float distFromUltimateGoal = (new Vector2(tc.X, tc.Y) - u).LengthSquared();
                // This check runs after each tile is scored and returns that tile at once. The
                // first tile in list order close enough to ultimateGoal wins even if a later tile
                // would score better. ultimateGoal defaults to goal when null.
                if (distFromUltimateGoal > dontGetCloser && distFromUltimateGoal <= accept)
                {
                    return tc;
                }

            }

            return returnTC;
        }
        /// <summary>
        /// The mirror of getClosestTCtoGoal. It keeps the tile with the largest squared distance
        /// from goal and breaks ties by greater distance from origin. An empty list returns origin,
        /// and if every tile lies on goal itself, tC[0] is returned.
        /// </summary>
        public static TileCoord getFarthestTCFromGoal(List<TileCoord> tC, TileCoord origin, TileCoord goal)
        {
            if (tC.Count == 0) return origin;
            TileCoord returnTC = tC[0];
            float farthestDist = 0;
            float farthestDistFromOrigin = 0;
            Vector2 g = new Vector2(goal.X, goal.Y);
            Vector2 o = new Vector2(origin.X, origin.Y);
            foreach (TileCoord tc in tC)
            {
                float thisDist = (new Vector2(tc.X, tc.Y) - g).LengthSquared();
                if (thisDist > farthestDist)
                {
                    returnTC = tc;
                    farthestDist = thisDist;
                    farthestDistFromOrigin = (new Vector2(tc.X, tc.Y) - o).LengthSquared();
                }
                else if (thisDist == farthestDist)
                    if ((new Vector2(tc.X, tc.Y) - o).LengthSquared() > farthestDistFromOrigin)
                    {
                        returnTC = tc;
                        farthestDist = thisDist;
                        farthestDistFromOrigin = (new Vector2(tc.X, tc.Y) - o).LengthSquared();
                    }
            }

            return returnTC;
        }
        /// <summary>
        /// Returns a one-step direction whose components are each -1, 0 or 1, taken from the sign
        /// of goal minus origin. A null argument gives TileCoord.Zero. With onlyXorYNotBoth, a
        /// diagonal is reduced to one axis: if rotBias is given, its facing decides (a facing with
        /// any Y part keeps Y); otherwise the larger delta is kept. For example, origin (2,2) and
        /// goal (5,-1) give the delta (3,-3), a tie that keeps X, so the result is (1,0).
        /// </summary>
        public static TileCoord getDirectionToTC(TileCoord origin, TileCoord goal, bool onlyXorYNotBoth = false, float rotBias = -360)
        {
            if (origin == null || goal == null) return TileCoord.Zero;
            TileCoord returnTC = new TileCoord(goal.X - origin.X, goal.Y - origin.Y);
            if (onlyXorYNotBoth && returnTC.X != 0 && returnTC.Y != 0)
            {
                if (rotBias != -360)
                {
                    TileCoord biasTC = TileCoord.getFacingDirectionOfRot(rotBias);
                    if (Math.Abs(biasTC.Y) > 0) returnTC.X = 0;
                    else returnTC.Y = 0;
                }
                else if (Math.Abs(returnTC.X) < Math.Abs(returnTC.Y)) returnTC.X = 0;
                else returnTC.Y = 0;
            }
            returnTC.X = Math.Sign(returnTC.X);
            returnTC.Y = Math.Sign(returnTC.Y);
            return returnTC;
        }
        public static TileCoord getClosestTCInStraightLine(TileCoord origin, TileCoord goal, int numTilesFromStraightLineAllowed = 0)
        {
            // A copy of origin is returned, so the caller's origin is left as it was.
            TileCoord returnTC = new TileCoord(origin);
            // If origin is off goal's column by no more than the allowance and that offset is
            // smaller than the row offset, the copy moves to goal's row. For example, origin
            // (3,10), goal (4,2) and allowance 1 give (3,2). Otherwise, if the row offset is
            // within the allowance, the copy moves to goal's column. If neither holds, origin's
            // coordinates come back unchanged.
            if (Math.Abs(origin.X - goal.X) < Math.Abs(origin.Y - goal.Y) &&
                Math.Abs(origin.X - goal.X) <= numTilesFromStraightLineAllowed)
            {
                returnTC.Y = goal.Y;
            }
            else if (Math.Abs(origin.Y - goal.Y) <= numTilesFromStraightLineAllowed)
            {
                returnTC.X = goal.X;
            }

            return returnTC;
        }
        /// <summary>
        /// Returns 9999 for an empty list, which the rest check in isItSafeToRest treats as far
        /// away.
        /// </summary>
        public static float getMinDistanceOfTCs(List<TileCoord> tC, TileCoord distanceTo)
        {
            float returnFloat = 9999;
            foreach (TileCoord tc in tC)
            {
                if (tc.distance(distanceTo) < returnFloat)
                    returnFloat = tc.distance(distanceTo);
            }
            return returnFloat;
        }
        /// <summary>
        /// maxRange is squared here and compared to squared distances between Vector2 positions.
        /// The running best starts at 1000, so only actors whose squared distance is under 1000 can
        /// be chosen whatever maxRange is. The line-of-sight or line-of-effect test runs only for
        /// an actor that would improve the best. For example, maxRange 5 rejects any result whose
        /// squared distance exceeds 25.
        /// </summary>
        public string getNearestActorID(Vector2 pos, float maxRange, string originActor = "", string ignoreActor2 = "", bool requiresLoS = false, bool requiresLoE = false, string ofType = "", bool ignoreIncapped = false)
        {
            string actorID = "";
            float minDistFloat = 1000f;
            maxRange *= maxRange;
            foreach (string id in z.actors.Keys)
                if (id != originActor && id != ignoreActor2 && (ofType == "" || z.actors[id].actorTypeID == ofType))
                {
                    if (ignoreIncapped && z.actors[id].incapacitated) continue;
                    float dist = (pos - z.actors[id].position).LengthSquared();
                    if (dist < minDistFloat)
                    {
                        if (checkLineOfSightOrEffect(new TileCoord(pos), z.actors[id].positionTC, requiresLoS, requiresLoE))
                        {
                            minDistFloat = dist;
                            actorID = id;
                        }
                    }
                }
            if (minDistFloat > maxRange) return "";
            else return actorID;
        }
        /// <summary>
        /// Unlike getNearestActorID, this measures distanceInTiles and compares it to maxRange
        /// without squaring. It skips the origin, incapacitated actors, actors of ignoreFaction,
        /// types outside ofType and, with differentHostileOnly, actors whose hostility matches the
        /// origin's. Looking up originActor in z.actors is required up front.
        /// </summary>
        public string getNearestVisibleActorID(string originActor, float maxRange, bool requiresLoS = false, bool requiresLoE = false, float visionConeSize = -1, bool differentHostileOnly = false, string ignoreFaction = "", List<string> ofType = null)
        {
            Vector2 pos = z.actors[originActor].position;
            string actorID = "";
            float minDistFloat = 1000f;
            foreach (Actor a in z.actors.Values)
                if (a.ID != originActor && (ofType == null || ofType.Contains(a.actorTypeID)))
                {
                    if (a.incapacitated) continue;
                    if (a.faction == ignoreFaction) continue;
                    if (differentHostileOnly)
                        if (a.isHostile() == z.actors[originActor].isHostile()) continue;
                    Vector2 actorPos = a.position;
                    float dist = new TileCoord(pos).distanceInTiles(new TileCoord(actorPos));
                    if (dist < minDistFloat)
                    {
                        // With visionConeSize at -1 or below, the line-of-sight, line-of-effect,
                        // vision cone and invisibility checks are all bypassed, so requiresLoS and
                        // requiresLoE have no effect.
                        if (visionConeSize <= -1)
                        {
                            minDistFloat = dist;
                            actorID = a.ID;
                        }
                        else
                        {
                            if (checkLineOfSightOrEffect(new TileCoord(pos), a.positionTC, requiresLoS, requiresLoE))
                            {
                                if (checkActorWithinVisionCone(originActor, a.ID, visionConeSize))
                                {
                                    // Actors with a positive invisible value are skipped only on
                                    // the cone path.
                                    if (a.getActorValue(Data.avIndex_invisible) <= 0)
                                    {
                                        minDistFloat = dist;
                                        actorID = a.ID;
                                    }
                                }
                            }
                        }
                    }
                }
            if (minDistFloat > maxRange) return "";
            else return actorID;
        }
        /// <summary>
        /// this method should not clear ais memory if it doesn't find a target, nor should it set the ais memory to null.
        /// </summary>
        public bool seekNearestEnemyActor(string detectingActor, float maxRange, bool requiresLoS = false, float visionConeSize = -1)
        {
            // Only hostility-differing targets are sought, and line of effect is not required.
            // Because visionConeSize defaults to -1, requiresLoS is ignored unless a cone size is
            // given.
            string groupTarget = getNearestVisibleActorID(detectingActor, maxRange, requiresLoS, false, visionConeSize, true);
            if (groupTarget != "")
            {
                z.actors[detectingActor].aiTarget = groupTarget;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Finds a hostile target for an AI actor through its detection area of effect. It returns
        /// false at once when there is no player, or when the seeker is more than its detect range
        /// plus 2 tiles from the player. A simple low-intelligence path covers plain plus-shaped
        /// areas. Everything else collects the actors on the area's tiles, keeps those whose
        /// hostility differs from the seeker's, and targets the one nearest the seeker. aiTarget is
        /// written only on success and only when setAiTarget is set.
        /// </summary>
        public bool seekNearestEnemyActorUsingAoE(string detectingActor, bool setAiTarget = true, float maxRangeOverride = -1)
        {
            if (getPlayer() == null) return false;
            Actor seekingActor = z.actors[detectingActor];
            AreaOfEffect detectAoE = Data.AoE[seekingActor.detectAoE];
            float detectRange = detectAoE.maxRange;
            // -1 means no override, so the detection area's own maxRange is used.
            if (maxRangeOverride != -1) detectRange = maxRangeOverride;

            if (Game1.currentGameState.playerActorID == "") return false;
            if (seekingActor.positionTC.distanceInTiles(z.actors[Game1.currentGameState.playerActorID].positionTC) > detectRange + 2)
                return false;
            // Actors with intelligence below 1 and an area that is unrestricted by terrain,
            // plus-shaped and reaching down to range 1 use the nearest-visible search instead of
            // expanding the area. If that finds an actor with the same hostility, control falls
            // through to the full area scan rather than returning false.
            if (seekingActor.intelligence < 1)
                if (detectAoE.restrictedToTerrainElement == Element.none && detectAoE.shape == AoEShapeType.plus && detectAoE.minRange <= 1)
                {
                    string groupTarget = getNearestVisibleActorID(detectingActor, detectRange, detectAoE.needsLoS, detectAoE.needsLoE, detectAoE.coneAngle, false, seekingActor.faction);
                    if (!String.IsNullOrEmpty(groupTarget))
                    {
                        if (z.actors[groupTarget].isHostile() != seekingActor.isHostile())
                        {
                            if (setAiTarget) seekingActor.aiTarget = groupTarget;
                            return true;
                        }
                    }
                    else return false;
                }
            List<Actor> actors = getActorsFromTileCoords(getTilesInAoE(ref detectAoE, seekingActor.positionTC, seekingActor.facingRot));
            if (actors.Count <= 0) return false;
            List<TileCoord> eligibleTargetActors = new List<TileCoord>();
            foreach (Actor tileOccupier in actors)
            {
                if (seekingActor.isHostile() != tileOccupier.isHostile())
                    eligibleTargetActors.Add(tileOccupier.positionTC);
            }
            if (eligibleTargetActors.Count <= 0) return false;
            // Passing the seeker's tile as both origin and goal picks the eligible actor nearest
            // the seeker. Equal distances keep the earlier entry.
            TileCoord targetTC = getClosestTCtoGoal(eligibleTargetActors, seekingActor.positionTC, seekingActor.positionTC);

            if (targetTC != null)
            {
                // The target ID is read back from the tile, so getActorIDAt's priority rules
                // decide which actor on that tile is stored. The seeker itself is excluded.
                if (setAiTarget) seekingActor.aiTarget = getActorIDAt(targetTC, true, detectingActor);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Tests whether the target's tile lies within visionConeSize degrees centred on the
        /// viewer's facingRot. The bounds and the angle are shifted into 0 to 360. When the cone
        /// crosses 0, the right bound gets another 360, and both the angle and the angle plus 360
        /// are tried. For example, facing 350 with cone 40 gives bounds 330 and 10, and 10 becomes
        /// 370. A target at 5 then matches through 365.
        /// </summary>
        bool checkActorWithinVisionCone(string viewerActor, string targetActor, float visionConeSize)
        {
            // A full cone must return early: its bounds land on the same value after the modulo,
            // which would match only one exact angle.
            if (visionConeSize >= 360) return true;
            float actorAngle = getAngleBetweenVector2s(
                z.actors[targetActor].positionTC.ToVector2(),
                z.actors[viewerActor].position);
            if (actorAngle <= -180) actorAngle += 360;
            float facingRot = z.actors[viewerActor].facingRot;
            float visionRotationLeftBound = facingRot - visionConeSize / 2f;
            float visionRotationRightBound = facingRot + visionConeSize / 2f;
            visionRotationLeftBound += 360; visionRotationRightBound += 360; actorAngle += 360;
            visionRotationLeftBound %= 360; visionRotationRightBound %= 360; actorAngle %= 360;
            if (visionRotationRightBound < visionRotationLeftBound) visionRotationRightBound += 360;

            if ((actorAngle >= visionRotationLeftBound && actorAngle <= visionRotationRightBound) ||
                (actorAngle + 360 >= visionRotationLeftBound && actorAngle + 360 <= visionRotationRightBound))
            {
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Same cone test as checkActorWithinVisionCone, but with an explicit origin tile and
        /// rotation instead of an actor. A target on the origin tile counts as inside, since it has
        /// no angle.
        /// </summary>
        bool checkTileCoordWithinAngleCone(TileCoord origin, TileCoord target, float angleConeSize, float originRotation)
        {
            if (angleConeSize >= 360) return true;
            if (origin == target) return true;
            float targetAngle = getAngleBetweenVector2s(target.ToVector2(), origin.ToVector2());
            if (targetAngle <= -180) targetAngle += 360;
            float visionRotationLeftBound = originRotation - angleConeSize / 2f;
            float visionRotationRightBound = originRotation + angleConeSize / 2f;
            visionRotationLeftBound += 360; visionRotationRightBound += 360; targetAngle += 360;
            visionRotationLeftBound %= 360; visionRotationRightBound %= 360; targetAngle %= 360;
            if (visionRotationRightBound < visionRotationLeftBound) visionRotationRightBound += 360;

            if ((targetAngle >= visionRotationLeftBound && targetAngle <= visionRotationRightBound) ||
                (targetAngle + 360 >= visionRotationLeftBound && targetAngle + 360 <= visionRotationRightBound))
            {
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Returns pos itself when no actor qualifies, so a caller cannot tell "none found" apart
        /// from an actor standing exactly at pos.
        /// </summary>
        public Vector2 getNearestActorPos(Vector2 pos, float maxRange, string originActor = "", bool requiresLoS = false, bool requiresLoE = false, string ofType = "")
        {
            string id = getNearestActorID(pos, maxRange, originActor, "", requiresLoS, requiresLoE, ofType);
            if (id != "") return z.actors[id].position;
            else return pos;
        }
        /// <summary>
        /// An unknown ID gives 99999, while the tile-count version below gives 9999. Both are large
        /// enough to fail ordinary range checks.
        /// </summary>
        public float getActorsDistance(string a1, string a2)
        {
            if (z.actors.ContainsKey(a1) && z.actors.ContainsKey(a2))
                return z.actors[a1].positionTC.distance(z.actors[a2].positionTC);
            else return 99999;
        }
        public float getActorsDistanceInTiles(string a1, string a2)
        {
            if (z.actors.ContainsKey(a1) && z.actors.ContainsKey(a2))
                return z.actors[a1].positionTC.distanceInTiles(z.actors[a2].positionTC);
            else return 9999;
        }
        /// <summary>
        /// Returns the direction from b to a in degrees, from atan2 of the Y and X differences,
        /// normalized into 0 to 360. Rounding to 90 happens before normalization. For example, a
        /// (0,-1) and b (0,0) give -90, which becomes 270.
        /// </summary>
        public float getAngleBetweenVector2s(Vector2 a, Vector2 b, bool roundToNearest90Deg = false)
        {
            float rise = a.Y - b.Y;
            float run = a.X - b.X;
            float angle = (float)(Math.Atan2(rise, run) * 180 / Math.PI);
            if (roundToNearest90Deg)
            {
                angle = Data.getNearestRot(angle, 90);
            }
            angle += 360;
            angle %= 360;
            return angle;
        }
        /// <summary>
        /// The angle is measured from target toward caster and the target's facing is subtracted.
        /// The result is where the caster lies relative to the way the target faces: 0 when the
        /// caster is straight ahead, 180 when directly behind. For example, caster at 270 from a
        /// target facing 90 gives 180. A null caster gives 0, and target must be non-null. The
        /// facing is snapped to 90 when the target's type has no 45 degree stance or when rounding
        /// is requested.
        /// </summary>
        public float getFacingDifferenceBetweenActors(Actor caster, Actor target, bool roundToNearest90Deg = true)
        {
            if (caster == null) return 0;
            float angle = I.getAngleBetweenVector2s(caster.position, target.position, roundToNearest90Deg);
            float facingRot = target.facingRot;
            if (!Data.actorTypes_array[target.actorTypeIDnum].include45DegStance)
                facingRot = Data.getNearestRot(target.facingRot, 90);
            if (roundToNearest90Deg)
                facingRot = Data.getNearestRot(target.facingRot, 90);
            angle = ((angle + 360) % 360) - ((facingRot + 360) % 360);

            angle += 360;
            angle %= 360;
            return angle;
        }
        /// <summary>
        /// checkForZoneBounds takes tc by ref. A null result afterwards returns null, and otherwise
        /// the tile at the possibly adjusted coordinates is read from z.
        /// </summary>
        public Tile getTile(TileCoord tc)
        {
            checkForZoneBounds(ref tc);
            if (tc == null) return null;
            return z.tiles[tc.X, tc.Y];
        }
        /// <summary>
        /// Computes the sprite index for the terrain at (x,y) in zone. The random offset draws from
        /// min to max inclusive (hence the +1) and is scaled by the multiplier; for example, min 0,
        /// max 2 and mult 3 give 0, 3 or 6. Game1.random is consumed on every call, so the result
        /// can change between calls for the same tile. wallsetKey is set to -1 unless the terrain
        /// has a dynamic wall set style, in which case it receives the 48-set match. This call
        /// writes the shared field t.
        /// </summary>
        public int getTileSpriteID(int x, int y, ref int wallsetKey, ref Zone zone)
        {
            t.X = x; t.Y = y;
            int tID = zone.tiles[t.X, t.Y].terrainTypeIDnum;

            string tGroup1 = Data.terrainTypes_array[tID].terrainGroup;
            List<string> tGroups = Data.terrainTypes_array[tID].treatAsSameGroup;
            int rand = Game1.random.Next(Data.terrainTypes_array[tID].spriteOffsetRandomMin, 
                Data.terrainTypes_array[tID].spriteOffsetRandomMax+1) *
                Data.terrainTypes_array[tID].spriteOffsetRandomMult;
            int tileOffset = rand;
            wallSetKey wstk = new wallSetKey(t, ref zone, tGroup1, ref tGroups);
            wallsetKey = -1;
            if (Data.terrainTypes_array[tID].dynamicWallSetStyle != 0)
                wallsetKey = wstk.getNearestMatch(Data.wallSet48SpriteOffset);
            switch (Data.terrainTypes_array[tID].spriteType)
            {
                case TerrainType.SpriteType.wallSet48:
                case TerrainType.SpriteType.wallSet48_noScaleY_96down:
                    return (wstk.getNearestMatch(Data.wallSet48SpriteOffset)) + tileOffset;
                // This variant does not add tileOffset, unlike the 16-tile random variant below.
                // Only one specific match index is randomly swapped, with a 50 percent chance.
                case TerrainType.SpriteType.wallSet48_random2:
                    int thisSpriteID = (wstk.getNearestMatch(Data.wallSet48SpriteOffset));
                    if (thisSpriteID == 2 + Data.terrainTextureColumns)
                        thisSpriteID += Game1.random.Next(0,2) * (Data.terrainTextureColumns+13);
                    return thisSpriteID;

                case TerrainType.SpriteType.wallSet16:
                    return (wstk.getNearestMatch(Data.wallSet16SpriteOffset)) + tileOffset;
                case TerrainType.SpriteType.wallSet16_random2:
                    int thisSpriteID16 = (wstk.getNearestMatch(Data.wallSet16SpriteOffset));
                    if (thisSpriteID16 == 1 + Data.terrainTextureColumns)
                        thisSpriteID16 += Game1.random.Next(0, 2) * 4;
                    return thisSpriteID16 + tileOffset;

                case TerrainType.SpriteType.wallSet20:
                    return (wstk.getNearestMatch(Data.wallSet20SpriteOffset)) + tileOffset;

                case TerrainType.SpriteType.wallSet3:
                    return (wstk.getNearestMatch(Data.wallSet3SpriteOffset)) + tileOffset;
                case TerrainType.SpriteType.wallSet3NS:
                    return (wstk.getNearestMatch(Data.wallSet3NSSpriteOffset)) + tileOffset;
                case TerrainType.SpriteType.ledgeSet_North:
                    return (wstk.getNearestMatch(Data.ledgeSet_North_SpriteOffset)) + tileOffset;
                case TerrainType.SpriteType.ledgeSet_South:
                    return (wstk.getNearestMatch(Data.ledgeSet_South_SpriteOffset)) + tileOffset;
                case TerrainType.SpriteType.ledgeSet_East:
                    return (wstk.getNearestMatch(Data.ledgeSet_East_SpriteOffset)) + tileOffset;
                case TerrainType.SpriteType.ledgeSet_West:
                    return (wstk.getNearestMatch(Data.ledgeSet_West_SpriteOffset)) + tileOffset;
                // Picture terrain is drawn as a block, so the tile's position inside its
                // same-terrain region decides the sprite. The loop walks up the starting column
                // while tiles match, then walks left along the starting row. For example, in a 2x2
                // block spanning (4,6) to (5,7), tile (5,7) finds the top-left at (4,6), so xx = 1
                // and yy = 1 and the sprite is 1 + 1 * terrainTextureColumns. Neighbours are read
                // through getTile.
                case TerrainType.SpriteType.picture:
                case TerrainType.SpriteType.picture2x2:
                case TerrainType.SpriteType.picture2x2_animated8:
                case TerrainType.SpriteType.picture3x3:
                    TileCoord topLeftTile = new TileCoord(x, y);
                    bool go = true;
                    bool goDownFirst = true;
                    for (int x2 = x; x2 != -1; x2--) //go horizontal first, then in a single opposite vertical. this will work for 2x2.
                    {
                        if (go == false)
                            break;
                        if (goDownFirst)
                        {
                            for (int y2 = y; y2 != -1; y2--) //go horizontal first, then in a single opposite vertical. this will work for 2x2.
                            {
                                if (getTile(new TileCoord(x2, y2)).terrainTypeIDnum == Data.terrainTypes_array[tID].IDnum)
                                    topLeftTile = new TileCoord(x2, y2);
                                else
                                {
                                    goDownFirst = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (getTile(new TileCoord(x2, y)).terrainTypeIDnum == Data.terrainTypes_array[tID].IDnum)
                                topLeftTile = new TileCoord(x2, topLeftTile.Y);
                            else
                                go = false;
                        }
                    }
                    int xx = x - topLeftTile.X;
                    int yy = y - topLeftTile.Y;
                    // The modulo repeats a 2x2 or 3x3 picture across larger regions. These
                    // variants add no tileOffset, while the plain picture below does.
                    if (Data.terrainTypes_array[tID].spriteType == TerrainType.SpriteType.picture2x2) return (xx % 2 + (yy % 2 * (Data.terrainTextureColumns)));
                    if (Data.terrainTypes_array[tID].spriteType == TerrainType.SpriteType.picture2x2_animated8) return (xx % 2 + (yy % 2 * (Data.terrainTextureColumns))); //animation occurs elsewhere
                    if (Data.terrainTypes_array[tID].spriteType == TerrainType.SpriteType.picture3x3) return (xx % 3 + (yy % 3 * (Data.terrainTextureColumns)));
                    return xx + (yy * (Data.terrainTextureColumns)) + tileOffset;
            }
            // Sprite types without a case of their own use only the random offset.
            return tileOffset;
        }
        /// <summary>
        /// Uses the manager's current zone z.
        /// </summary>
        public int getTileSpriteID(int x, int y, ref int wallsetkey)
        {
            return getTileSpriteID(x, y, ref wallsetkey, ref z);
        }
        /// <summary>
        /// Decides whether neighbour t should count as a different terrain when choosing wall
        /// sprites for originTC. It returns false when checkForZoneBounds reports true or the tile
        /// is null. It also returns false when the neighbour's terrain draws offset toward the
        /// origin's side (for example, an X draw offset of 1 with the origin to its right). A
        /// height difference counts as different. A different terrain group counts as different
        /// unless the group is listed in tGroups; an empty tGroups gives true.
        /// </summary>
        public bool checkForDifferentTerrainGroup(TileCoord t, string tGroup1, ref List<string> tGroups, TileCoord originTC, ref Zone zone)
        {

            if (!checkForZoneBounds(ref t, ref zone))
            {
                Tile tile = zone.tiles[t.X, t.Y];
                if (tile == null) return false;
                if (Data.terrainTypes_array[tile.terrainTypeIDnum].drawOffsetTileUnderThisTileX == 1 && originTC.X > t.X
                    || Data.terrainTypes_array[tile.terrainTypeIDnum].drawOffsetTileUnderThisTileX == -1 && originTC.X < t.X
                    || Data.terrainTypes_array[tile.terrainTypeIDnum].drawOffsetTileUnderThisTileY == 1 && originTC.Y > t.Y
                    || Data.terrainTypes_array[tile.terrainTypeIDnum].drawOffsetTileUnderThisTileY == -1 && originTC.Y < t.Y
                    ) return false;

                //otherwise, up the walled pillar, you land in the terrain behind it and walls draw over you.
                if (tile.height != zone.tiles[originTC.X, originTC.Y].height) return true;
                if (Data.terrainTypes_array[tile.terrainTypeIDnum].terrainGroup != tGroup1)
                {
                    if (tGroups.Count == 0) return true;
                    if (tGroups.Contains(Data.terrainTypes_array[tile.terrainTypeIDnum].terrainGroup)) return false;
                    else return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Resting is refused when any hostile, non-incapacitated actor is within 15 tiles of the
        /// player. It is also refused when a timer with under 400 left will run a harmful action
        /// whose nearest target tile is within 8 of the player, or will trigger a harmful timerUp
        /// reaction of an item within 8. getPlayer() must return an actor for these checks.
        /// </summary>
        public bool isItSafeToRest()
        {
            foreach (Actor u in z.actors.Values)
            {
                if (u.isHostile() && !u.incapacitated && u.positionTC.distanceInTiles(getPlayer().positionTC) <= 15)
                    return false;
            }
            List<ActTimer> at = z.actTimers;
            foreach (ActTimer a in at)
            {
                if (a.getTimeLeft() < 400)
                {
                    if (a.actionToBeExecuted != null)
                    {
                        // Action timers and item timers are checked on separate branches. An item
                        // timer is examined only when the timer has no action attached.
                        if (Data.actions[a.actionToBeExecuted.action].harmful)
                            if (getMinDistanceOfTCs(a.actionToBeExecuted.target, getPlayer().positionTC) < 8)
                                return false;
                    }
                    else if (a.itemTimed != null)
                        if (a.itemTimed.getReactionTo(Element.timerUp).action != "")
                                if (Data.actions.ContainsKey(a.itemTimed.getReactionTo(Element.timerUp).action))
                                    if (Data.actions[a.itemTimed.getReactionTo(Element.timerUp).action].harmful)
                                    if (a.itemTC.distance(getPlayer().positionTC) < 8)
                                        return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Returns the tiles of the inclusive box, listed column by column, that actor a may occupy
        /// and that are not occupied. When excludeTilesWithPressureReactions is set, tiles with any
        /// pressure reaction are dropped too. Reversed corners make the length negative, so the
        /// loops do not run and the list is empty.
        /// </summary>
        public List<TileCoord> getOccupiableTCWithin(TileCoord topLeft, TileCoord btmRight, Actor a, bool excludeTilesWithPressureReactions = false)
        {
            List<TileCoord> tC = new List<TileCoord>();
            int xLength = btmRight.X - topLeft.X;
            int yLength = btmRight.Y - topLeft.Y;
            for (int x = 0; x < xLength + 1; x++)
                for (int y = 0; y < yLength + 1; y++)
                {
                    TileCoord tc = topLeft + new TileCoord(x, y);
                    if (isTileOccupiable(a, tc, true))
                    if (!isTileOccupied(tc))
                        if (!excludeTilesWithPressureReactions || !(z.tiles[tc.X, tc.Y].getAllReactions(Element.pressureMoveAcross).Count > 0))
                            tC.Add(tc);
                }
            return tC;
        }
        /// <summary>
        /// Builds a plus-shaped area of effect from radius and lets getTilesInAoE expand it around
        /// origin. The result follows that method's rules rather than a plain distance test.
        /// </summary>
        public List<TileCoord> getTCWithin(TileCoord origin, float radius)
        {
            AreaOfEffect aoe = new AreaOfEffect(false, false, radius, 0, true, true, true, true, true, true, AoEShapeType.plus);
            List<TileCoord> tC = getTilesInAoE(ref aoe, origin);
            return tC;
        }
        /// <summary>
        /// Lists every tile of the inclusive box with no zone bounds check, so coordinates outside
        /// the zone can appear. For example, (2,3) to (3,4) gives (2,3), (2,4), (3,3) and (3,4).
        /// </summary>
        public List<TileCoord> getTCWithin(TileCoord topLeft, TileCoord btmRight)
        {
            List<TileCoord> tC = new List<TileCoord>();
            int xLength = btmRight.X - topLeft.X;
            int yLength = btmRight.Y - topLeft.Y;
            for (int x = 0; x < xLength + 1; x++)
                for (int y = 0; y < yLength + 1; y++)
                {
                    TileCoord tc = topLeft + new TileCoord(x, y);
                    tC.Add(tc);
                }
            return tC;
        }
        /// <summary>
        /// Returns TileCoord.Zero for an empty list. Otherwise it picks uniformly with
        /// Game1.random.
        /// </summary>
        public TileCoord chooseRandomTC(List<TileCoord> tc)
        {
            if (tc.Count <= 0) return TileCoord.Zero;
            return tc[Game1.random.Next(tc.Count)];
        }
        /// <summary>
        /// Builds the same inclusive box list as getTCWithin and picks from it, so reversed corners
        /// yield TileCoord.Zero.
        /// </summary>
        public TileCoord chooseRandomTC(TileCoord topLeft, TileCoord btmRight)
        {
            List<TileCoord> tC = new List<TileCoord>();
            int xLength = btmRight.X - topLeft.X;
            int yLength = btmRight.Y - topLeft.Y;
            for (int x = 0; x < xLength + 1; x++)
                for (int y = 0; y < yLength + 1; y++)
                {
                    TileCoord tc = topLeft + new TileCoord(x, y);
                    tC.Add(tc);
                }
            return chooseRandomTC(tC);
        }

        /// <summary>
        /// Sums getPowerLevel(false) over every actor of the member's faction within 14 tiles,
        /// including the member itself and incapacitated actors. The total is halved when some
        /// nearby actor carries a combat label but none with the member's label color is an upright
        /// "1". For example, powers 10, 20 and 30 with one same-colored "2" label and no "1" give
        /// 60 * 0.5 = 30. hasLeader is set by a label of any color.
        /// </summary>
        public float getPowerLevelOfActorCombatGroup(string groupMemberID)
        {
            List<Actor> actorsWithinRange = I.getActorsFromTileCoords(
                I.getActor(groupMemberID).positionTC, 14, I.getActor(groupMemberID).faction);
            float theirPowerLevel = 0;
            bool foundActiveGroupLeader = false;
            bool hasLeader = false;
            foreach (Actor a in actorsWithinRange)
            {
                if (!String.IsNullOrEmpty(a.combatLabel))
                {
                    hasLeader = true;
                    if (a.combatLabel_color == I.getActor(groupMemberID).combatLabel_color)
                    {
                        if (a.combatLabel == "1" && !a.incapacitated) foundActiveGroupLeader = true;
                    }
                }
                theirPowerLevel += a.getPowerLevel(false);
            }
            if (hasLeader && !foundActiveGroupLeader) theirPowerLevel *= .5f;
            return theirPowerLevel;

        }
        #endregion
    }

}
