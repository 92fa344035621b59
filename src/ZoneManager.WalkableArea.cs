/*
 * Works out every tile an area of effect can reach from a start tile. It is a best-first flood
 * fill that uses a priority queue of open spots and a closed set, both kept as ZoneManager fields.
 * findWalkableArea seeds the search and keeps taking the cheapest spot. It expands each one
 * through findAllValidSpots, which casts rays along the four axes and asks checkTile about each
 * tile on them. At the end it keeps only the closed spots within the movement and distance limits.
 * The queue, the closed set, validSpots and nextTerrain are shared fields that each call clears or
 * overwrites, so two searches must not run interleaved. The file also holds the Spot record and a
 * few small timer and special-zone records.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Tactics
{
    public sealed partial class ZoneManager
    {
        /// <summary>
        /// Returns the reachable tiles, each stored as a TileCoordAndRot that carries the facing
        /// the search reached it with. maxRangeOverride of -1 and originRotation of -360 both mean
        /// "not given".
        /// </summary>
        public List<TileCoord> findWalkableArea(TileCoord startPosition, ref AreaOfEffect aoe, float maxRangeOverride = -1f, string actorID = "", float originRotation = -360f)
        {
            openSpotList.Clear();
            closedSpotHashSet.Clear();
            pathfindAttempts = 0;
            float maxRange = aoe.maxRange;

            float pathMod = 0.001f; //	Just to be safe that pathfinding works on objects set at max range.
            // With an override, maxRange becomes the override plus pathMod, and the override
            // handed on to checkTile also gets pathMod. Without one, -1 is handed on, so checkTile
            // falls back to aoe.maxRange.
            if (maxRangeOverride != -1f)
            {
                maxRange = maxRangeOverride;
                maxRangeOverride += pathMod;
            }
            maxRange += pathMod;

            List<TileCoord> l = new List<TileCoord>();
            // The facing starts at -1, is replaced by the actor's facing if the actor exists, and
            // is replaced again by originRotation, snapped to a multiple of turnPerMove, when that
            // is given.
            float originFacingRot = -1;
            if (I.getActor(actorID) != null)
                originFacingRot = I.getActor(actorID).facingRot;
            if (originRotation != -360)
                originFacingRot = Data.getNearestRot(originRotation, aoe.turnPerMove);

            // The start spot goes into the closed set at cost 0. That makes any later candidate on
            // the same tile cost at least as much, so findAllValidSpots always drops it and the
            // start is never queued again.
            Spot startingSpot = new Spot(startPosition, 0, 0, originFacingRot); // start Array being made
            closedSpotHashSet.Add(startingSpot);
            // The goal passed on is the start itself, so the priority is the straight-line
            // distance from the start plus the movement spent. For example, a tile two steps east
            // with cost 1.999999 gets priority 3.999999.
            foreach (Spot s in findAllValidSpots(startingSpot, 0, startPosition, startPosition, ref aoe, maxRangeOverride, "", actorID))
                openSpotList.Enqueue(s, s.distToGoal + s.movementConsumed);

            while (openSpotList.Count > 0 && pathfindAttempts < maxPathfindAttempts) //	Pathfind. Will stop if it goes outside the max allowed steps.
            {
                Spot current = openSpotList.Dequeue();
                // Spots beyond maxRange are skipped while more than one remains, but the last one
                // taken can still be closed here. Such spots are filtered out in the collection
                // step below.
                while (current.movementConsumed > maxRange && openSpotList.Count > 1)
                    current = openSpotList.Dequeue(); //	Cycle to a different spot, do not waste time

                closedSpotHashSet.Add(current);
                foreach (Spot s in findAllValidSpots(current, current.movementConsumed, startPosition, startPosition, ref aoe, maxRangeOverride, "", actorID))
                    openSpotList.Enqueue(s, s.distToGoal + s.movementConsumed);

                pathfindAttempts++; //	Add one attempt, so it doesn't go carrying on forever.
            }

            // Collection needs both the path cost and the Manhattan distance from the start to lie
            // within range, and the distance must also reach minRange.
            foreach (Spot s in closedSpotHashSet)
            {
                float dist = Math.Abs(startPosition.X - s.position.X) + Math.Abs(startPosition.Y - s.position.Y);
                if (s.movementConsumed <= maxRange && dist <= maxRange && dist >= aoe.minRange)
                    l.Add(new TileCoordAndRot(s.position, s.facingRot));
            }
            l = Data.removeDuplicateTileCoords(l);
            // When a minimum range applies, the start tile with its origin facing is taken out of
            // the result.
            if (aoe.minRange > 0)
                l.Remove(new TileCoordAndRot(startingSpot.position, startingSpot.facingRot));

            return l;
        }
        /// <summary>
        /// Gathers the tiles reachable in one move from currentSpot and returns them. The list it
        /// returns is the shared validSpots field, so the caller must use it before the next call.
        /// findWalkableArea enqueues each spot straight away.
        /// </summary>
        public List<Spot> findAllValidSpots(Spot currentSpot, float movementConsumed, TileCoord startPosition, TileCoord goalPosition, ref AreaOfEffect aoe, float maxRangeOverride = -1, string actorFaction = "", string actorID = "")
        {
            validSpots.Clear();
            TileCoord currentPosition = currentSpot.position;
            float maxHoriz = aoe.horizMax;

            // Each axis direction is tried only if turning is unlimited (-360), the spot has no
            // facing, or the neighbouring tile in that direction lies inside the turning cone
            // around the current facing.
            if (aoe.maxTurningRadius == -360 || currentSpot.facingRot == -360f || checkTileCoordWithinAngleCone(currentSpot.position, new TileCoord(currentSpot.position.X + 1, currentSpot.position.Y), aoe.maxTurningRadius, currentSpot.facingRot))
                for (float i = 1f; i <= maxHoriz; i++)
                    if (!checkTile(ref validSpots, i, 0, currentPosition, currentSpot, movementConsumed, startPosition, goalPosition, ref aoe, maxRangeOverride, actorFaction, actorID))
                        break;

            if (aoe.maxTurningRadius == -360 || currentSpot.facingRot == -360f || checkTileCoordWithinAngleCone(currentSpot.position, new TileCoord(currentSpot.position.X, currentSpot.position.Y + 1), aoe.maxTurningRadius, currentSpot.facingRot))
                for (float i = 1f; i <= maxHoriz; i++)
                    if (!checkTile(ref validSpots, 0, i, currentPosition, currentSpot, movementConsumed, startPosition, goalPosition, ref aoe, maxRangeOverride, actorFaction, actorID))
                        break;

            if (aoe.maxTurningRadius == -360 || currentSpot.facingRot == -360f || checkTileCoordWithinAngleCone(currentSpot.position, new TileCoord(currentSpot.position.X - 1, currentSpot.position.Y), aoe.maxTurningRadius, currentSpot.facingRot))
                for (float i = -1f; i >= -maxHoriz; i--)
                    if (!checkTile(ref validSpots, i, 0, currentPosition, currentSpot, movementConsumed, startPosition, goalPosition, ref aoe, maxRangeOverride, actorFaction, actorID))
                        break;

            if (aoe.maxTurningRadius == -360 || currentSpot.facingRot == -360f || checkTileCoordWithinAngleCone(currentSpot.position, new TileCoord(currentSpot.position.X, currentSpot.position.Y - 1), aoe.maxTurningRadius, currentSpot.facingRot))
                for (float i = -1f; i >= -maxHoriz; i--)
                    if (!checkTile(ref validSpots, 0, i, currentPosition, currentSpot, movementConsumed, startPosition, goalPosition, ref aoe, maxRangeOverride, actorFaction, actorID))
                        break;
            // Each candidate is compared with the closed spots on the same tile. If a closed spot
            // there cost no more, the candidate is dropped. If the closed spot cost more, it is
            // removed from the closed set, so that tile can be reached again by the cheaper route.
            for (int e = 0; e < validSpots.Count; e++)
            {
                HashSet<Spot> removeSpot = new HashSet<Spot>();
                foreach (Spot spot in closedSpotHashSet)
                {
                    if (spot.position.X == validSpots[e].position.X && spot.position.Y == validSpots[e].position.Y)
                    {
                        if (spot.movementConsumed <= validSpots[e].movementConsumed)
                        {
                            // The e-- keeps the next candidate from being skipped after the
                            // removal. The break below stops the inner scan once the index has
                            // dropped below zero.
                            validSpots.RemoveAt(e);
                            e--;
                        }
                        else
                            removeSpot.Add(spot);
                    }
                    if (e < 0)
                        break;
                }
                foreach (Spot s in removeSpot)
                    closedSpotHashSet.Remove(s);
            }
            return validSpots;
        }
        /// <summary>
        /// Expands a spot across the zone's waypoint graph instead of across tiles. Each connected
        /// waypoint becomes a spot whose cost is the current cost plus the stored link distance.
        /// </summary>
        public List<Spot> findConnectedWaypoints(Spot currentSpot, TileCoord goalPosition, float movementConsumed)
        {
            List<Spot> spots = new List<Spot>();
            // Spot is a struct passed by value, so this looked-up index is only kept for the rest
            // of this call.
            if (currentSpot.waypointIndex == -1)
                currentSpot.waypointIndex = AIManager.I.getNearestWaypointIndex(z.ID, currentSpot.position);
            AIManager.Waypoint currentWay = AIManager.I.getWaypoint(z.ID, currentSpot.waypointIndex);
            if (currentWay == null)
                return spots;
            for (int t = 0; t < currentWay.connectedWaypoints.Count; t++)
            {
                // distToGoal is measured from the current waypoint, not from the connected one, so
                // all spots made in this loop share it.
                float dist = currentWay.tc.distanceInTiles(goalPosition);
                Spot spot = new Spot(currentWay.connectedWaypoints[t].tc, dist, movementConsumed + currentWay.connectedWaypoints_distance[t], 0f, currentSpot.position);
                spot.previous = currentSpot.position;
                // alreadyExists stays true only when no closed spot shares the position, and only
                // then is the spot returned.
                bool alreadyExists = true;
                foreach (Spot s in closedSpotHashSet)
                    if (s.position == spot.position)
                    {
                        alreadyExists = false;
                        break;
                    }
                if (alreadyExists)
                    spots.Add(spot);
            }
            return spots;
        }
        public struct Spot
        {
            public TileCoord position;
            /// <summary>
            /// A facingRot of -360 means the spot has no facing, and the turning-cone checks are
            /// then skipped.
            /// </summary>
            public float facingRot;
            public float distToGoal;
            public float movementConsumed;
            public TileCoord previous;
            /// <summary>
            /// -1 means no waypoint has been resolved yet for this spot.
            /// </summary>
            public int waypointIndex;
            public Spot(TileCoord position, float distToGoal, float movementConsumed, float facingRot, TileCoord previous = null) 
            {
                this.position = position;
                this.distToGoal = distToGoal;
                this.previous = previous;
                this.movementConsumed = movementConsumed;
                this.waypointIndex = -1;
                this.facingRot = facingRot;
            }
        }
        /// <summary>
        /// Checks the tile at offset (Xi, Yi) from currentPosition and adds it to validSpots if it
        /// can be stood on. It returns whether the ray should carry on past it: false at the zone
        /// edge, when it is beyond the budget toward a separate goal, on a cheap stop, or when the
        /// tile blocks passage or sight.
        /// </summary>
        public bool checkTile(ref List<Spot> validSpots, float Xi, float Yi, TileCoord currentPosition, Spot currentSpot, float movementConsumed, TileCoord startPosition, TileCoord goalPosition, ref AreaOfEffect aoe, float maxRangeOverride = -1, string actorFaction = "", string actorID = "")
        {
            bool goFurther = true;
            // nextTerrain is a shared field, and checkForZoneBounds takes it by ref.
            nextTerrain = new TileCoord(currentPosition.X + (int)Xi, currentPosition.Y + (int)Yi);
            if (checkForZoneBounds(ref nextTerrain))
                return false;

            // maxMove is the budget left after this spot's movement. The override already includes
            // pathMod, while the fallback adds a smaller margin of its own.
            float maxMove;
            if (maxRangeOverride != -1)
                maxMove = maxRangeOverride - currentSpot.movementConsumed;
            else
                maxMove = aoe.maxRange + 0.0001f - currentSpot.movementConsumed;

            if (goalPosition != startPosition && nextTerrain.distanceInTiles(goalPosition) > maxMove)
                return false;

            bool occupiable = false;
            // Only one of Xi and Yi is ever non-zero, so this is the number of tiles stepped along
            // the ray.
            float moveCost = Math.Abs(Xi + Yi);
            occupiable = isTileOccupiable(ref aoe, currentPosition, nextTerrain, moveCost == 1, maxMove, actorID);
            if (occupiable)
            {
                float terrainCost = z.tiles[nextTerrain.X, nextTerrain.Y].getMoveCost(aoe);
                // The variable named turningRadius holds the facing. It moves one turnPerMove step
                // toward the direction of travel, or two steps when the ray jumped more than one
                // tile.
                float turningRadius = currentSpot.facingRot;
                float facingRot = Data.getFacingRot(new Vector2(nextTerrain.X - currentSpot.position.X, nextTerrain.Y - currentSpot.position.Y), turningRadius);
                if (Data.AngleDifference(turningRadius, facingRot) > 0)
                    turningRadius += aoe.turnPerMove;
                else if (Data.AngleDifference(turningRadius, facingRot) < 0)
                    turningRadius -= aoe.turnPerMove;
                if (moveCost > 1) //	The AngleDifference check is here, because if dir required is 0 this will be closed off (unless oddly being located on a diagonal). This what we want, because the actor moved one time in one direction (set rotation at origin position), and so again is not allowed to turn.
                {
                    if (Data.AngleDifference(turningRadius, facingRot) > 0)
                        turningRadius += aoe.turnPerMove;
                    else if (Data.AngleDifference(turningRadius, facingRot) < 0)
                        turningRadius -= aoe.turnPerMove;
                }
                turningRadius %= 360;
                // With wind in the zone, a turning-limited area of range above 1 pays 0.15 extra
                // when its facing is exactly the wind rotation plus 180.
                if (z.wind)
                    if (aoe.turnPerMove != -360 && aoe.maxRange > 1)
                        if (turningRadius == (Game1.currentGameState.windRot + 180) % 360)
                            terrainCost += 0.15f;
                // Step cost is the tiles stepped plus terrain cost minus 1.000001. One tile on
                // terrain cost 1 costs 0.999999, and two tiles on terrain cost 1 cost 1.999999.
                validSpots.Add(new Spot(nextTerrain, Math.Abs((new Vector2(nextTerrain.X, nextTerrain.Y) - new Vector2(goalPosition.X, goalPosition.Y)).Length()), movementConsumed + ((Math.Abs(Xi + Yi) + terrainCost) - 1.000001f), turningRadius, currentSpot.position));
                // A step costing at most 1 ends the ray, because the tiles beyond it are reached
                // later by expanding this spot. Dearer steps let the ray go on, so the next tile
                // is costed from currentSpot directly.
                if (Math.Abs(Xi + Yi) + terrainCost - 1.000001f <= 1f)
                    goFurther = false;
            }
            
            // An unoccupiable tile keeps goFurther true, so the ray can pass over it if it is
            // bypassable and does not block line of sight or effect.
            if (goFurther)
            {
                if (!isTileBypassable(ref aoe, currentPosition, nextTerrain, Math.Abs(Xi + Yi) <= 1, aoe.maxRange - currentSpot.movementConsumed))
                    goFurther = false;
                else if (!checkLineOfSightOrEffect(currentPosition, nextTerrain, aoe.needsLoS, aoe.needsLoE, false, true, -1f, false, false, Element.none, Element.none, ""))
                    goFurther = false;
            }
            return goFurther;
        }

        /// <summary>
        /// Holds an item, the element it reacts to and a reaction time. The timer starts at zero.
        /// </summary>
        public class ItemReactTimer
        {
            public Item item;
            public Element element;
            public float reactTime, timer;
            public string carriedByActor = "";
            public ItemReactTimer(Item item, Element element, float reactTime, string carriedByActor = "")
            {
                this.item = item;
                this.element = element;
                this.reactTime = reactTime;
                this.timer = 0;
                this.carriedByActor = carriedByActor;
            }
        }
        /// <summary>
        /// Holds one pending value effect on tile t, with the caster, rank, origin and origin
        /// facing.
        /// </summary>
        public class TileAffecterTimer
        {
            public TileCoord origin;
            public TileCoord t;
            public ActorValueAffecter avAffecter;
            public Actor caster;
            public float rank;
            public float reactTime, timer;
            public float chanceRandom;
            public float originRot = -360;
            public TileAffecterTimer(TileCoord t, ActorValueAffecter avAffecter, float reactTime, Actor caster = null, float rank = 0, TileCoord origin = null, float chanceRandom = -1, float originRot = -360)
            {
                this.t = t;
                this.avAffecter = avAffecter;
                this.reactTime = reactTime;
                this.caster = caster;
                this.rank = rank;
                this.timer = 0;
                this.origin = origin;
                this.originRot = originRot;
                // When no chance is given, it is rolled once here, so later checks on this timer
                // all see the same roll.
                if (chanceRandom == -1)
                    this.chanceRandom = Data.rollRandomChance();
                else
                    this.chanceRandom = chanceRandom;
            }
        }
        public class TriggerEffectTimer
        {
            public TriggerEffect tE;
            TileCoord topLeftTC, btmRightTC;
            string actorID;
            public float timer;
            public TriggerEffectTimer(TriggerEffect tE, TileCoord topLeftTC, TileCoord btmRightTC, string actorID)
            {
                this.tE = tE;
                this.topLeftTC = topLeftTC;
                this.btmRightTC = btmRightTC;
                this.actorID = actorID;
                // The timer starts at the trigger effect's delay.
                this.timer = tE.delay;
            }
            public void execute()
            {
                // When the effect was tied to an actor who is no longer in the zone, it does
                // nothing. With an empty actorID it runs without that check.
                if (actorID != "" && ZoneManager.I.getActor(actorID) == null)
                    return;
                tE.executeTriggerEffect(topLeftTC, btmRightTC, ZoneManager.I.getActor(actorID), true);
            }
        }
        /// <summary>
        /// A zone drawn as a moving, scaling overlay with its own drawing flags. targetPositionYoyo
        /// starts at -Vector2.One, and depthMod starts at 9000.
        /// </summary>
        public class SpecialZone
        {
            public Zone zone;
            public Vector2 position;
            public Vector2 targetPosition;
            public Vector2 targetPositionYoyo = -Vector2.One;
            public float speed = 10;
            public float scale = 1, targetScale = 1, scaleSpeed = 10;
            public bool easingMovement = false;
            public float depthMod = 9000;

            public bool shouldFlicker = false;
            public bool flicker = false;
            public bool drawOnlyWhenDrawingRoofs = false;

            public bool? forceIgnoreDarkness;
            public bool draw = true;
            public SpecialZone(Zone zone)
            {
                this.zone = zone;
            }
        }
    }
}
