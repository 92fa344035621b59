/*
 * Answers movement and targeting questions on the zone's tile grid: whether an AreaOfEffect may
 * end on a tile or pass through it, whether a tile holds an actor now or after current movement,
 * whether a straight line between tiles is clear, and how to path between tiles. The occupiability
 * and bypass checks end by calling checkLineOfSightOrEffect, which steps one unit at a time from
 * tile centre to tile centre and tests blockers, occupants and height. The occupancy checks fill
 * the shared possibleActorsWithinAoE list with every zone actor ID when it is empty and read it
 * otherwise. The findPath overloads clear and reuse the shared openSpotList, closedSpotHashSet and
 * counters, so searches on one instance cannot overlap.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tactics
{
	public sealed partial class ZoneManager
	{
		/// <summary>
		/// Runs early rejections in a fixed order (bounds, element restriction, height gap,
		/// blocking occupant, swim rule, fReq formula), then tile blockers, move cost and a final
		/// line check. remainingMovement must be strictly greater than the tile's move cost, so
		/// with the default 10 a tile costing 10 is refused.
		/// </summary>
		public bool isTileOccupiable(AreaOfEffect aoe, TileCoord origin, TileCoord pos, bool checkAsIfAdjacent = true, float remainingMovement = 10f, string actorID = "")
		{
			// A true result means pos is off the zone; pos goes by ref and is read for the tile
			// lookup below.
			if (this.checkForZoneBounds(ref pos))
			{
				return false;
			}
			Actor actor = this.getActor(actorID, false, false, false, false);
			Actor actorAt = this.getActorAt(pos, true, actorID, true);
			// Only the bounds check comes before this, so an actor whose ignoreCollisionsTimer is
			// above zero may occupy any in-zone tile.
			if (actor != null && actor.ignoreCollisionsTimer > 0f)
				return true;
			Tile tile = this.z.tiles[pos.X, pos.Y];
			if (aoe.restrictedToTerrainElement != Element.none)
			{
				if (tile.getBlockedBy(origin, aoe.restrictedToTerrainElement))
				{
					return false;
				}
			}

			// Ground-level, non-arcing effects that need LoE fail across a height gap of 9 or more
			// either way. Origin 3 and target 12 fail the first test; origin 20 and target 11 give
			// a gap of 9 and fail the second.
			if (aoe.airborne == false && aoe.arc == false && aoe.needsLoE)
			{
				int originHeight = this.z.getTileAt(origin).getEffectiveHeight(false);
				int targetHeight = tile.getEffectiveHeight(false);

				if (originHeight <= targetHeight - 9)
					return false;
				else if (Math.Abs(originHeight - targetHeight) >= 9)
					return false;
			}

			// The actor riding the mover does not block the mover.
			if (actorAt != null && actor != null && actor.mountedBy == actorAt.ID)
				actorAt = null;

			// An unmounted mover is not blocked by a mountable actor of the effect's faction that
			// has no rider, so it can step onto it.
			if (actorAt != null && actor != null && aoe.faction == actorAt.faction && actor.mountedOn == "" && Data.actorTypes_array[actorAt.actorTypeIDnum].canBeMounted && actorAt.mountedBy == "")
				actorAt = null;

			if (actorAt != null && actorAt.intangible == true)
				actorAt = null;

			// ignore boat collisions if on overworld
			if (this.z.boatZone && this.z.overworld)
			{
				actorAt = null;
			}

			// Incapacitated enemies never block here, even with blockedByEnemies set.
			if (actorAt != null && ((aoe.blockedByAllies && actorAt.faction == aoe.faction) || (aoe.blockedByEnemies && actorAt.faction != aoe.faction && !actorAt.incapacitated)))
			{
				return false;
			}
			// Swim-only effects need swimmable terrain with no item carrying
			// overrideTerrainCollisions.
			if (aoe.swimOnly && (!Data.terrainTypes_array[tile.terrainTypeIDnum].canSwimIn || tile.hasAnyItemsWithProperty(ItemType.specialProperty.overrideTerrainCollisions, null, true)))
				return false;
			// The formula is evaluated with the actor as both user and target; zero or below
			// rejects. With no actor it is skipped.
			if (actor != null && aoe.fReq != null && aoe.fReq.calculate(actor, actor, 0f, false, 0f, pos, origin, false) <= 0f)
				return false;
			// occupyAll skips tile blockers, move cost, remaining movement and the line check.
			if (aoe.occupyAll)
				return true;
			bool passableCorpse = false;
			if (actorAt != null)
			{
				// Corpses are passable only in combat mode and only for actor types not flagged
				// unbypassableCorpse.
				passableCorpse = (actorAt.incapacitated && this.combatMode && !Data.actorTypes_array[actorAt.actorTypeIDnum].unbypassableCorpse);
			}
			// Any one of these conditions tolerates the occupant; otherwise control falls through
			// to the final false.
			if (actorAt == null || actorAt.state.canSwap || aoe.canSelectActors || actorAt.faction == aoe.faction || passableCorpse || Data.actorTypes_array[actorAt.actorTypeIDnum].doesNotBlockLoE)
			{
				bool canFloatOver = aoe.canFloatMidair && aoe.airborne && Data.terrainTypes_array[tile.terrainTypeIDnum].canFlyOver && !tile.getBlockedBy(origin, aoe.needsLoS, aoe.needsLoE, false, false, false, false, null);
				// Swimmers test only the items on the tile, since the terrain itself is swimmable.
				bool canSwimThrough = aoe.canSwim && Data.terrainTypes_array[tile.terrainTypeIDnum].canSwimIn && !tile.getBlockedBy_items(origin, false, false, true, false, false, null);
				// The third flag is dropped when the tile can be floated or swum over, so terrain
				// that those movers cross does not block them here.
				if (tile.getBlockedBy(origin, aoe.needsLoS, aoe.needsLoE, !canFloatOver && !canSwimThrough, canFloatOver, false, aoe.canFloatMidair, null))
				{
					return false;
				}
				float moveCost = tile.getMoveCost(aoe);
				// A cost equal to maxMoveCostOccupiable is still allowed.
				if (aoe.maxMoveCostOccupiable < moveCost)
				{
					return false;
				}
				if ((!tile.getBlockedBy(origin, false, false, !aoe.canFloatMidair, aoe.canFloatMidair, false, false, null) || canFloatOver || canSwimThrough) && remainingMovement > moveCost)
				{
					bool canEnter;
					if (!aoe.bypassAll)
					{
						// Terrain blocking is forgiven when the terrain type allows this effect's
						// swimming, flying or teleporting.
						canEnter = !tile.getBlockedBy(origin, false, false, true, false, false, false, null)
							|| (aoe.canSwim && Data.terrainTypes_array[tile.terrainTypeIDnum].canSwimIn)
							|| (aoe.airborne && Data.terrainTypes_array[tile.terrainTypeIDnum].canFlyOver)
							|| (aoe.teleporting && Data.terrainTypes_array[tile.terrainTypeIDnum].canTeleportOver);
					}
					else
					{
						canEnter = true;
					}
					// Occupants of the effect's own faction are ignored along the line.
					if (canEnter && this.checkLineOfSightOrEffect(origin, pos, aoe.needsLoS, aoe.needsLoE, false, false, -1f, aoe.arc, aoe.airborne, Element.none, Element.none, aoe.faction))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Intangible actors return true before any check, even bounds. With ignoreLoSLoE the
		/// origin becomes pos, so the height gap is zero and the line check starts on its own
		/// target and passes.
		/// </summary>
		public bool isTileOccupiable(Actor actor, TileCoord pos, bool ignoreLoSLoE = false)
		{
			if (actor.intangible)
				return true;
			TileCoord origin = actor.positionTC;
			if (ignoreLoSLoE)
				origin = pos;

			return this.isTileOccupiable(actor.movementAoE, origin, pos, true, 10f, actor.ID);
		}

		/// <summary>
		/// Returns on the first matching actor. The list is not cleared here, so if other code has
		/// filled possibleActorsWithinAoE only those IDs are searched.
		/// </summary>
		public bool isTileOccupied(TileCoord pos, bool excludeIncapacitated = false, string ignoreFaction = "", string forAvAffecter = "", bool ignoreActorsThatDoNotBlockLoE = false)
		{
			if (this.possibleActorsWithinAoE.Count == 0)
				this.possibleActorsWithinAoE.AddRange(this.z.actors.Keys);
			foreach (string id in this.possibleActorsWithinAoE)
			{
				Actor actor = this.getActor(id, false, false, false, false);
				if (actor == null)
				{
					continue;
				}
				if (ignoreActorsThatDoNotBlockLoE)
				{
					if (Data.actorTypes_array[actor.actorTypeIDnum].doesNotBlockLoE)
					{
						continue;
					}
				}
				// When forAvAffecter is set and the body structure protects some parts, an actor
				// standing on pos skips this branch and, if multiPartCollisions is set, is tested
				// through isBodyInTile with forAvAffecter instead.
				if (actor.positionTC == pos && (forAvAffecter == "" || Data.bodyStructures[Data.actorTypes_array[actor.actorTypeIDnum].bodyStructure].bodyPartsProtectedFromAvs.Count == 0))
				{
					if (ignoreFaction == "" || actor.faction != ignoreFaction)
					{
						if (!excludeIncapacitated || !actor.incapacitated)
						{
							return true;
						}
					}
				}
				else if (Data.actorTypes_array[actor.actorTypeIDnum].multiPartCollisions)
				{
					if (!excludeIncapacitated || !actor.incapacitated)
					{
						if (ignoreFaction == "" || actor.faction != ignoreFaction)
						{
							if (actor.isBodyInTile(pos, forAvAffecter))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same search as the overload above, but skips ignoreActor and any actor mounted on it,
		/// and never filters by protected body parts.
		/// </summary>
		public bool isTileOccupied(TileCoord pos, string ignoreActor, bool excludeIncapacitated = false, string ignoreFaction = "")
		{
			if (this.possibleActorsWithinAoE.Count == 0)
				this.possibleActorsWithinAoE.AddRange(this.z.actors.Keys);
			foreach (string id in this.possibleActorsWithinAoE)
			{
				Actor actor = this.getActor(id, false, false, false, false);
				if (actor == null)
				{
					continue;
				}
				if (ignoreActor != "" && (id == ignoreActor || actor.mountedOn == ignoreActor))
				{
					continue;
				}
				if (actor.positionTC == pos)
				{
					if (ignoreFaction == "" || actor.faction != ignoreFaction)
					{
						if (!excludeIncapacitated || !actor.incapacitated)
						{
							return true;
						}
					}
				}
				else if (Data.actorTypes_array[actor.actorTypeIDnum].multiPartCollisions)
				{
					if (ignoreFaction == "" || actor.faction != ignoreFaction)
					{
						if (!excludeIncapacitated || !actor.incapacitated)
						{
							if (actor.isBodyInTile(pos, ""))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tests where each actor will be after adding its movement to its position, converted to a
		/// tile, rather than its current tile.
		/// </summary>
		public bool isTileOccupiedPredictive(TileCoord pos, string ignoreActor = "", bool excludeIncapacitated = false, bool excludeNonMoving = false, string ignoreFaction = "")
		{
			if (this.possibleActorsWithinAoE.Count == 0)
				this.possibleActorsWithinAoE.AddRange(this.z.actors.Keys);
			foreach (string id in this.possibleActorsWithinAoE)
			{
				Actor actor = this.getActor(id, false, false, false, false);
				if (actor == null)
				{
					continue;
				}
				// excludeNonMoving skips actors whose movementInputs are zero.
				if (excludeNonMoving && actor.movementInputs == Vector2.Zero)
				{
					continue;
				}
				// Both the rider and the mount of ignoreActor are skipped.
				if (ignoreActor != "" && (id == ignoreActor || actor.mountedOn == ignoreActor || actor.mountedBy == ignoreActor))
				{
					continue;
				}
				if (new TileCoord(actor.position + actor.movement, true, false) == pos && (ignoreFaction == "" || actor.faction != ignoreFaction))
				{
					if (!excludeIncapacitated || !actor.incapacitated)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Decides whether the effect may pass through pos on its way, as
		/// getNearestReachableTileCoord uses it. A true result needs an element-restriction pass,
		/// an allowed move cost, passable occupants, a way in (walk, jump, fly or teleport) and a
		/// clear line.
		/// </summary>
		public bool isTileBypassable(ref AreaOfEffect aoe, TileCoord origin, TileCoord pos, bool checkAsIfAdjacent = true, float remainingMovement = 10f)
		{
			if (this.checkForZoneBounds(ref pos))
			{
				return false;
			}
			Tile tile = this.z.tiles[pos.X, pos.Y];
			// canBypassElementRestriction lets the effect skip the element rejection.
			if (aoe.restrictedToTerrainElement != Element.none && !aoe.canBypassElementRestriction && tile.getBlockedBy(origin, aoe.restrictedToTerrainElement))
			{
				return false;
			}
			float moveCost = tile.getMoveCost(aoe);
			// Move cost limits the bypass only when horizMax is 1.
			if (aoe.horizMax == 1 && moveCost > aoe.maxMoveCostOccupiable)
			{
				return false;
			}
			// bypassAll effects need only the line check, with no faction ignored.
			if (aoe.bypassAll)
			{
				if (this.checkLineOfSightOrEffect(origin, pos, aoe.needsLoS, aoe.needsLoE, false, false, -1f, aoe.arc, aoe.airborne, Element.none, Element.none, ""))
				{
					return true;
				}
			}
			else
			{
				// The origin tile can always be bypassed.
				if (pos == origin)
				{
					return true;
				}
				// blocked and blockedForJumping pass different flags to getBlockedBy; the first
				// feeds walking, the second jumping.
				bool blocked = tile.getBlockedBy(origin, false, false, true, aoe.airborne, false, false, null);
				bool blockedForJumping = tile.getBlockedBy(origin, false, false, false, true, false, false, null);
				// Swimmers in swimmable terrain are blocked only by items.
				if (aoe.canSwim && Data.terrainTypes_array[tile.terrainTypeIDnum].canSwimIn)
				{
					blocked = tile.getBlockedBy_items(origin, false, false, true, aoe.airborne, false, null);
				}
				if (aoe.swimOnly && (!Data.terrainTypes_array[tile.terrainTypeIDnum].canSwimIn || tile.hasAnyItemsWithProperty(ItemType.specialProperty.overrideTerrainCollisions, null, true)))
					blocked = true;
				// When the tile is not blocked by the restricting element, both walking and
				// jumping blocks are cleared.
				if (aoe.restrictedToTerrainElement != Element.none && !tile.getBlockedBy(origin, aoe.restrictedToTerrainElement))
				{
					blocked = false;
					blockedForJumping = false;
				}
				List<string> actorIDsAt = this.getActorIDsAt(pos, "", "", true, false);
				bool actorsPassable = false;

				// ignore boat collisions if on overworld
				if (this.z.boatZone && this.z.overworld)
				{
					actorIDsAt.Clear();
				}

				// Occupants are ignored for arcs, for effects that do not need LoE, and on empty
				// tiles.
				if (aoe.arc || !aoe.needsLoE || actorIDsAt.Count == 0)
				{
					actorsPassable = true;
				}
				else
				{
					// One passable actor makes the whole tile passable, even if others on it would
					// block.
					foreach (string key in actorIDsAt)
					{
						Actor actor = this.getActor(key, false, false, false, false);
						if (actor.state.canSwap || actor.faction == aoe.faction || actor.incapacitated || Data.actorTypes_array[actor.actorTypeIDnum].doesNotBlockLoE)
						{
							actorsPassable = true;
						}
					}
				}
				if (actorsPassable)
				{
					// Walking in needs checkAsIfAdjacent and remaining movement strictly above the
					// move cost.
					bool canWalkIn = remainingMovement > moveCost && ((checkAsIfAdjacent && !blocked) || (checkAsIfAdjacent && aoe.canSwim && Data.terrainTypes_array[tile.terrainTypeIDnum].canSwimIn));
					// With horizMax 3, a tile 1 away that is not blockedForJumping can be jumped
					// over; canFloatMidair allows it regardless.
					bool canJumpOver = aoe.canFloatMidair || (aoe.horizMax > origin.distanceInTiles(pos) && !blockedForJumping);
					if (aoe.horizMax > origin.distanceInTiles(pos) || !blockedForJumping)
					{
						// Terrain listing canJumpOverFromAngle allows jumps only from those
						// angles, overriding canFloatMidair; the angle from pos to origin is
						// truncated to an int before the lookup.
						if (Data.terrainTypes_array[tile.terrainTypeIDnum].canJumpOverFromAngle.Count > 0)
						{
							canJumpOver = false;
							int angle = (int)getAngleBetweenVector2s(pos.ToVector2(), origin.ToVector2(), true);
							if (aoe.horizMax > origin.distanceInTiles(pos) && Data.terrainTypes_array[tile.terrainTypeIDnum].canJumpOverFromAngle.Contains(angle))
							{
								canJumpOver = true;
							}
						}
					}
					bool canEnter = canWalkIn || canJumpOver
						|| (aoe.airborne && Data.terrainTypes_array[tile.terrainTypeIDnum].canFlyOver)
						|| (aoe.teleporting && Data.terrainTypes_array[tile.terrainTypeIDnum].canTeleportOver);
					if (canEnter && this.checkLineOfSightOrEffect(origin, pos, aoe.needsLoS, aoe.needsLoE, false, false, -1f, aoe.arc, aoe.airborne, Element.none, Element.none, aoe.faction))
					{
						return true;
					}
				}
				// Reached when occupants block or no way in or line exists.
				return false;
			}
			return false;
		}

		/// <summary>
		/// origin is the tile that projects LoS,
		/// target is the tile to whether Los Exists bewteen origin and target.
		/// </summary>
		/// <returns></returns>
		public bool checkLineOfSightOrEffect(TileCoord origin, TileCoord target, bool checkSight = false, bool checkEffect = true, bool checkWalking = false, bool checkJumping = false, float maxDist = -1f, bool arc = false, bool airborne = false, Element elementRestriction = Element.none, Element elementBypass = Element.none, string ignoreFaction = "")
		{
			// maxDist of -1 means no distance limit.
			if (maxDist != -1f && (float)origin.distance(target) > maxDist)
			{
				return false;
			}
			// With nothing to test the line is clear.
			if (checkSight == false && checkEffect == false && checkWalking == false && checkJumping == false && elementRestriction == Element.none)
				return true;
			// Both ends are tile centres, so the line runs centre to centre.
			Vector2 start = new Vector2((float)origin.X + 0.5f, (float)origin.Y + 0.5f);

			Vector2 end = new Vector2((float)target.X + 0.5f, (float)target.Y + 0.5f);
			this.z.checkForZoneBounds(ref origin);
			Tile tile = this.z.tiles[origin.X, origin.Y];
			// Heights along the line are compared against the origin's effective height.
			int originHeight = tile.getEffectiveHeight(false);
			Vector2 direction = end - start;
			direction.Normalize();

			// Items on the origin tile can forbid jumping out in a direction; north is negative Y.
			// Only the first blockJumpingRot item's rotation counts: 0 blocks west, 90 north, 180
			// east, 270 south. A direction of (0.6, -0.8) with north blocked fails.
			if (checkJumping == true)
			{
				bool blockedE = false;
				bool blockedW = false;
				bool blockedN = false;
				bool blockedS = false;
				if (tile.hasAnyItemsWithProperty(ItemType.specialProperty.blockJumping_E, null, false))
				{
					blockedE = true;
				}
				if (tile.hasAnyItemsWithProperty(ItemType.specialProperty.blockJumping_W, null, false))
				{
					blockedW = true;
				}
				if (tile.hasAnyItemsWithProperty(ItemType.specialProperty.blockJumping_N, null, false))
				{
					blockedN = true;
				}
				if (tile.hasAnyItemsWithProperty(ItemType.specialProperty.blockJumping_S, null, false))
				{
					blockedS = true;
				}
				if (tile.hasAnyItemsWithProperty(ItemType.specialProperty.blockJumpingRot, null, false))
				{
					float trueRotation = tile.getAllItemsWithProperty(ItemType.specialProperty.blockJumpingRot, false)[0].getTrueRotation();
					if (trueRotation == 0f)
					{
						blockedW = true;
					}
					if (trueRotation == 90f)
					{
						blockedN = true;
					}
					if (trueRotation == 180f)
					{
						blockedE = true;
					}
					if (trueRotation == 270f)
					{
						blockedS = true;
					}
				}
				if (direction.X > 0f && blockedE == true)
					return false;
				if (direction.X < 0f && blockedW == true)
					return false;
				if (direction.Y < 0f && blockedN == true)
					return false;
				if (direction.Y > 0f && blockedS == true)
					return false;
			}

			Vector2 current = start;
			// With a unit-length direction this rejects only a maxDist below 1.
			if (maxDist != -1f && direction.Length() > maxDist)
			{
				return false;
			}
			// At most 50 samples, or maxDist + 1 when limited; maxDist 4.5 gives 5. Running out of
			// steps still returns true.
			int steps = 50;
			if (maxDist != -1f)
			{
				steps = (int)maxDist + 1;
			}
			// The loop ends on reaching the target tile, so the target tile itself is never
			// tested.
			for (TileCoord currentTC = new TileCoord(current); currentTC != target && steps > 0; currentTC = new TileCoord(current))
			{
				steps--;
				if (this.checkForZoneBounds(ref currentTC))
				{
					return false;
				}
				if (this.z.tiles[(int)current.X, (int)current.Y].getBlockedBy_eR(origin, checkSight, checkEffect, checkWalking, checkJumping, elementRestriction, elementBypass, airborne) == true)
				{
					return false;
				}
				// Occupants are tested only for effects and not for arcs, excluding the origin,
				// incapacitated actors, the ignored faction and types that do not block LoE.
				if (checkEffect && currentTC != origin && this.isTileOccupied(currentTC, true, ignoreFaction, "", true) && !arc)
				{
					List<Actor> actorsAt = this.getActorsAt(currentTC, "", "", false);
					foreach (Actor occupant in actorsAt)
					{
						// Any bigCollisions actor on the tile blocks, whatever its faction.
						if (Data.actorTypes_array[occupant.actorTypeIDnum].bigCollisions)
						{
							return false;
						}
					}
					// Otherwise an occupied tile blocks only when the sample point, or half a step
					// ahead or behind, lies within 0.2 of the tile centre on both axes. A sample
					// at (3.6, 2.55) is 0.1 and 0.05 from centre and blocks; a line grazing a
					// corner passes.
					if (Math.Abs(current.X % 1f - 0.5f) <= 0.2f && Math.Abs(current.Y % 1f - 0.5f) <= 0.2f)
					{
						return false;
					}
					Vector2 offset = current + direction / 2f;
					if (Math.Abs(offset.X % 1f - 0.5f) <= 0.2f && Math.Abs(offset.Y % 1f - 0.5f) <= 0.2f)
					{
						return false;
					}
					offset = current - direction / 2f;
					if (Math.Abs(offset.X % 1f - 0.5f) <= 0.2f && Math.Abs(offset.Y % 1f - 0.5f) <= 0.2f)
					{
						return false;
					}
				}
				// The same 9-height gap rule as isTileOccupiable, skipped for arcs, airborne lines
				// and sight-only checks.
				if (!arc && (checkEffect || checkWalking))
				{
					int currentHeight = this.z.getTileAt(new TileCoord(current)).getEffectiveHeight(false);
					if (!airborne)
					{
						if (originHeight <= currentHeight - 9)
						{
							return false;
						}
						if (Math.Abs(originHeight - currentHeight) >= 9)
						{
							return false;
						}
					}
				}
				current.X += direction.X;
				current.Y += direction.Y;
			}
			return true;
		}

		/// <summary>
		/// Los means whether origin reaches target.
		/// </summary>
		/// <param name="origin">the tile in question</param>
		/// <param name="target">the tile you can see</param>
		/// <returns></returns>
		public bool checkLoS(TileCoord origin, TileCoord target)
		{
			// Only sight is checked, so occupants and the height rule are not consulted, only tile
			// blockers.
			return this.checkLineOfSightOrEffect(origin, target, true, false, false, false, -1f, false, false, Element.none, Element.none, "");
		}

		/// <summary>
		/// Loe means whether origin reaches target.
		/// </summary>
		/// <param name="origin">the tile in question</param>
		/// <param name="target">the tile you can see</param>
		/// <returns></returns>
		public bool checkLoE(TileCoord origin, TileCoord target, bool arc = false)
		{
			// Effect checks include occupants and the height rule unless arc is set.
			return this.checkLineOfSightOrEffect(origin, target, false, true, false, false, -1f, arc, false, Element.none, Element.none, "");
		}

		/// <summary>
		/// Uses raw tile heights and a clearance of 6. Any crossed tile higher than both origin + 6
		/// and target + 6 fails at once; after the march the tallest crossed tile, with ties going
		/// to the later one, decides.
		/// </summary>
		public bool isTileReachableViaAirborneNonArcingProjectile(TileCoord origin, TileCoord target)
		{
			if (origin == target)
			{
				return true;
			}
			Vector2 start = new Vector2((float)origin.X + 0.5f, (float)origin.Y + 0.5f);
			Vector2 end = new Vector2((float)target.X + 0.5f, (float)target.Y + 0.5f);
			int originHeight = this.z.getTileAt(origin).height;
			int targetHeight = this.z.getTileAt(target).height;
			int highest = -100;
			int highestStep = 0;
			Vector2 direction = end - start;
			direction.Normalize();
			Vector2 current = start;
			int clearance = 6;
			int step = 0;
			int stepsLeft = 50;
			// Sampling starts one step out, so the origin tile is never tested.
			current.X += direction.X;
			current.Y += direction.Y;
			TileCoord currentTC = new TileCoord(current);
			while (currentTC != target && stepsLeft > 0)
			{
				stepsLeft--;
				step++;

				if (this.checkForZoneBounds(ref currentTC))
				{
					return false;
				}

				int height = this.z.getTileAt(new TileCoord(current)).height;
				if (height >= highest)
				{
					highest = height;
					highestStep = step;
				}
				if (originHeight + clearance < height && height > targetHeight + clearance)
				{
					return false;
				}
				current.X += direction.X;
				current.Y += direction.Y;
				currentTC = new TileCoord(current);
			}
			// Counts the target as one more step. With heights origin 0, step 1 at 5, step 2 at 0,
			// target 0: highest 5 at step 1, step becomes 3, stepsAfterHighest 2; 5 is not above
			// 6, and 1 <= 2 returns true.
			step++;
			int stepsAfterHighest = step - highestStep;
			// For an adjacent target the loop never runs and highest stays -100, so this returns
			// true when the target is higher than that.
			if (highest < targetHeight)
			{
				return true;
			}
			if (highest > originHeight + clearance)
			{
				return false;
			}
			// A peak in the first half of the flight passes; a later peak passes only within
			// target + 6 + stepsAfterHighest + 2.
			return highestStep <= stepsAfterHighest || highest <= targetHeight + clearance + stepsAfterHighest + 2;
		}

		/// <summary>
		/// Returns the tile where the line from originV along targetDirection stops: a blocker, an
		/// occupant (for effects, not arcs), or for sight a tile the fog of war marks unknown.
		/// Leaving the zone returns the start tile; using up the steps returns the tile after the
		/// last step.
		/// </summary>
		public TileCoord searchLineOfSightOrEffect(Vector2 originV, Vector2 targetDirection, bool checkSight, bool checkEffect = false, bool checkWalking = false, bool checkJumping = false, float maxDist = -1f, bool arc = false, bool ignoreOrigin = false)
		{
			if (!checkSight && !checkEffect && !checkWalking && !checkJumping)
			{
				return new TileCoord(originV);
			}
			Vector2 origin = new Vector2(originV.X + 0.5f, originV.Y + 0.5f);
			TileCoord originTC = new TileCoord(origin);
			Vector2 direction = targetDirection;
			direction.Normalize();
			Vector2 current = origin;
			if (maxDist != -1f && direction.Length() > maxDist)
			{
				return new TileCoord(originV);
			}
			int steps = 50;
			if (maxDist != -1f)
			{
				steps = (int)maxDist + 1;
			}
			TileCoord currentTC = new TileCoord(current);
			TileCoord startTC = currentTC;
			// The fog-of-war grid for the current zone must exist in the current game state.
			GameState.TileMemory[,] fogOfWar = Game1.currentGameState.zoneFogOfWar[Game1.currentGameState.currentZoneName];
			while (steps > 0)
			{
				steps--;

				if (this.checkForZoneBounds(ref currentTC))
				{
					return startTC;
				}

				// With ignoreOrigin, the origin tile is not tested, so a line can leave an
				// occupied or blocked start.
				if (!ignoreOrigin || currentTC != originTC)
				{
					if (this.z.tiles[(int)current.X, (int)current.Y].getBlockedBy_eR(originTC, checkSight, checkEffect, checkWalking, checkJumping, Element.none, Element.none, false) || (checkEffect && currentTC != originTC && (this.isTileOccupied(currentTC, true, "", "", false) && !arc)))
					{
						return currentTC;
					}
					if (checkSight)
					{
						if (!fogOfWar[currentTC.X, currentTC.Y].known)
						{
							return currentTC;
						}
					}
				}
				current.X += direction.X;
				current.Y += direction.Y;
				currentTC = new TileCoord(current);
			}
			return currentTC;
		}

		/// <summary>
		/// Steps from origin toward target and returns the first tile that isBypassable refuses;
		/// the origin itself is not tested. If the 50-step cap runs out first, target is returned.
		/// </summary>
		public TileCoord getNearestReachableTileCoord(ref AreaOfEffect aoe, TileCoord origin, TileCoord target)
		{
			if (aoe.bypassAll)
			{
				return target;
			}
			Vector2 start = new Vector2((float)origin.X + 0.5f, (float)origin.Y + 0.5f);
			Vector2 end = new Vector2((float)target.X + 0.5f, (float)target.Y + 0.5f);
			Vector2 direction = end - start;
			direction.Normalize();
			Vector2 current = start;
			int steps = 50;
			while (new TileCoord(current) != target && steps > 0)
			{
				steps--;
				current.X += direction.X;
				current.Y += direction.Y;
				if (!this.isTileBypassable(ref aoe, origin, new TileCoord(current), true, 10f))
				{
					return new TileCoord(current);
				}
			}
			return target;
		}

		/// <summary>
		/// Returns origin for an empty list; on equal distances the earliest candidate is kept.
		/// </summary>
		public TileCoord getNearestTileCoord(List<TileCoord> tc, TileCoord origin)
		{
			if (tc.Count <= 0)
			{
				return origin;
			}
			float nearestDist = 9.999999E+06f;
			TileCoord result = tc[0];
			foreach (TileCoord candidate in tc)
			{
				float dist = (float)candidate.distance(origin);
				if (dist < nearestDist)
				{
					nearestDist = dist;
					result = candidate;
				}
			}
			return result;
		}

		public int getHeightDiff(TileCoord t, TileCoord dir)
		{
			// Positive when t stands higher than its neighbour in direction dir.
			return this.z.getTileAt(t).height - this.z.getTileAt(t + dir).height;
		}

		public List<TileCoord> findPath(TileCoord startPosition, TileCoord goalPosition, ref AreaOfEffect aoe, float maxRangeOverride = -1f, string actorID = "")
		{
			float consumed = 0f;
			return this.findPath(startPosition, goalPosition, ref aoe, ref consumed, maxRangeOverride, actorID, false);
		}

		public List<TileCoord> findPath_byWaypoint(TileCoord startPosition, TileCoord goalPosition)
		{
			// Waypoint searches use a fixed default effect and lift the attempt cap.
			AreaOfEffect aoE = new AreaOfEffect(false, false, 1f, 0, false, false, false, false, false, true, AoEShapeType.plus, 1, 360f);
			float consumed = 0f;
			List<TileCoord> pathPositions = this.findPath(startPosition, goalPosition, ref aoE, ref consumed, -1f, "", true);
			return pathPositions;
		}

		/// <summary>
		/// Best-first search with priority distToGoal plus movementConsumed, neighbours coming from
		/// findAllValidSpots or findConnectedWaypoints. goalSpot starts as a sentinel with cost
		/// 100000000 and no previous, so if no goal spot is ever closed the returned list is empty.
		/// The returned list runs from the goal back toward the start.
		/// </summary>
		public List<TileCoord> findPath(TileCoord startPosition, TileCoord goalPosition, ref AreaOfEffect aoe, ref float movementConsumed, float maxRangeOverride = -1f, string actorID = "", bool findWaypointPath = false)
		{
			this.openSpotList.Clear();
			this.closedSpotHashSet.Clear();
			this.pathfindAttempts = 0;
			this.pathsFound = 0;
			int maxAttempts = this.maxPathfindAttempts;
			if (findWaypointPath)
				maxAttempts = 999999;
			List<TileCoord> path = new List<TileCoord>();
			Spot startSpot = new Spot(startPosition, Math.Abs((new Vector2((float)startPosition.X, (float)startPosition.Y) - new Vector2((float)goalPosition.X, (float)goalPosition.Y)).Length()), 0f, -360f, null);
			Spot goalSpot = new Spot(goalPosition, 0f, 100000000f, -360f, null);
			// Facing defaults to -360, then takes the actor's facing, then a TileCoordAndRot
			// start's own rotation, matched by exact type.
			float facingRot = -360f;
			if (this.getActor(actorID, false, false, false, false) != null)
				facingRot = this.getActor(actorID, false, false, false, false).facingRot;
			if (startPosition.GetType() == typeof(TileCoordAndRot))
				facingRot = ((TileCoordAndRot)startPosition).rot;
			startSpot.facingRot = facingRot;

			// The start is closed before expansion.
			this.closedSpotHashSet.Add(startSpot);
			if (findWaypointPath == false)
			{
				foreach (Spot neighbour in this.findAllValidSpots(startSpot, 0f, startPosition, goalPosition, ref aoe, maxRangeOverride, "", actorID))
				{
					this.openSpotList.Enqueue(neighbour, neighbour.distToGoal + neighbour.movementConsumed);
				}
			}
			else
			{
				foreach (Spot neighbour in this.findConnectedWaypoints(startSpot, goalPosition, 0f))
				{
					this.openSpotList.Enqueue(neighbour, neighbour.distToGoal + neighbour.movementConsumed);
				}
			}
			while (this.openSpotList.Count > 0 && this.pathfindAttempts < maxAttempts)
			{
				Spot nextSpot = this.openSpotList.Dequeue();
				this.closedSpotHashSet.Add(nextSpot);
				if (findWaypointPath == false)
				{
					foreach (Spot neighbour in this.findAllValidSpots(nextSpot, nextSpot.movementConsumed, startPosition, goalPosition, ref aoe, maxRangeOverride, "", actorID))
					{
						this.openSpotList.Enqueue(neighbour, neighbour.distToGoal + neighbour.movementConsumed);
					}
				}
				else
				{
					foreach (Spot neighbour in this.findConnectedWaypoints(nextSpot, goalPosition, nextSpot.movementConsumed))
					{
						this.openSpotList.Enqueue(neighbour, neighbour.distToGoal + neighbour.movementConsumed);
					}
				}
				this.pathfindAttempts++;
				bool done = false;
				// This scan runs after every expansion, so a goal spot closed earlier adds to
				// pathsFound again on each later pass. A goal reached for a cost of 1 or less ends
				// the search at once.
				foreach (Spot closedSpot in this.closedSpotHashSet)
				{
					if (closedSpot.position == goalSpot.position)
					{
						this.pathsFound++;
						if (closedSpot.movementConsumed < goalSpot.movementConsumed)
						{
							goalSpot = closedSpot;
						}
						if (this.pathsFound >= this.minPathsToCheck || closedSpot.movementConsumed <= 1f)
						{
							// The cost of the spot that ended the search is added to the caller's
							// value rather than replacing it.
							movementConsumed += closedSpot.movementConsumed;
							done = true;
							break;
						}
					}
				}
				if (done)
				{
					break;
				}
			}
			// Each previous holds only a position, so the chain is rebuilt by finding the first
			// closed spot with that position.
			if (goalSpot.previous != null)
			{
				Spot pathSpot = goalSpot;
				path.Add(new TileCoordAndRot(pathSpot.position, pathSpot.facingRot));
				while (pathSpot.previous != null)
				{
					foreach (Spot closedSpot in this.closedSpotHashSet)
					{
						if (closedSpot.position == pathSpot.previous)
						{
							pathSpot = closedSpot;
							break;
						}
					}
					path.Add(new TileCoordAndRot(pathSpot.position, pathSpot.facingRot));
				}
			}
			// Drops the first entry equal to startPosition.
			path.Remove(startPosition);
			return path;
		}

		public List<TileCoord> findPath(float requiredFacingRot, TileCoord startPosition, TileCoord goalPosition, ref AreaOfEffect aoe, float maxRangeOverride = -1f, string actorID = "")
		{
			float consumed = 0f;
			return this.findPath(requiredFacingRot, startPosition, goalPosition, ref aoe, ref consumed, maxRangeOverride, actorID);
		}

		/// <summary>
		/// Same search, but a goal spot counts only when its facing, normalised into 0 to 360,
		/// exactly equals requiredFacingRot normalised the same way. findAllValidSpots is given
		/// startPosition in the goal slot.
		/// </summary>
		public List<TileCoord> findPath(float requiredFacingRot, TileCoord startPosition, TileCoord goalPosition, ref AreaOfEffect aoe, ref float movementConsumed, float maxRangeOverride = -1f, string actorID = "")
		{
			this.openSpotList.Clear();
			this.closedSpotHashSet.Clear();
			this.pathfindAttempts = 0;
			this.pathsFound = 0;
			int maxAttempts = this.maxPathfindAttempts;
			List<TileCoord> path = new List<TileCoord>();
			Spot startSpot = new Spot(startPosition, Math.Abs((new Vector2((float)startPosition.X, (float)startPosition.Y) - new Vector2((float)goalPosition.X, (float)goalPosition.Y)).Length()), 0f, -360f, null);
			Spot goalSpot = new Spot(goalPosition, 0f, 100000000f, -360f, null);
			float facingRot = -1f;
			if (this.getActor(actorID, false, false, false, false) != null)
				facingRot = this.getActor(actorID, false, false, false, false).facingRot;
			if (startPosition.GetType() == typeof(TileCoordAndRot))
				facingRot = ((TileCoordAndRot)startPosition).rot;
			startSpot.facingRot = facingRot;

			// Normalisation turns -90 into 270 and 450 into 90.
			goalSpot.facingRot = (requiredFacingRot + 360f) % 360f;
			this.closedSpotHashSet.Add(startSpot);
			foreach (Spot neighbour in this.findAllValidSpots(startSpot, 0f, startPosition, startPosition, ref aoe, maxRangeOverride, "", actorID))
			{
				this.openSpotList.Enqueue(neighbour, neighbour.distToGoal + neighbour.movementConsumed);
			}
			while (this.openSpotList.Count > 0 && this.pathfindAttempts < maxAttempts)
			{
				Spot nextSpot = this.openSpotList.Dequeue();
				this.closedSpotHashSet.Add(nextSpot);
				foreach (Spot neighbour in this.findAllValidSpots(nextSpot, nextSpot.movementConsumed, startPosition, startPosition, ref aoe, maxRangeOverride, "", actorID))
				{
					this.openSpotList.Enqueue(neighbour, neighbour.distToGoal + neighbour.movementConsumed);
				}
				this.pathfindAttempts++;
				bool done = false;
				foreach (Spot closedSpot in this.closedSpotHashSet)
				{
					if (closedSpot.position == goalSpot.position && (closedSpot.facingRot + 360f) % 360f == goalSpot.facingRot)
					{
						this.pathsFound++;
						if (closedSpot.movementConsumed < goalSpot.movementConsumed)
						{
							goalSpot = closedSpot;
						}
						if (this.pathsFound >= this.minPathsToCheck || closedSpot.movementConsumed <= 1f)
						{
							movementConsumed += closedSpot.movementConsumed;
							done = true;
							break;
						}
					}
				}
				if (done)
				{
					break;
				}
			}
			if (goalSpot.previous != null)
			{
				Spot pathSpot = goalSpot;
				path.Add(new TileCoordAndRot(pathSpot.position, pathSpot.facingRot));
				while (pathSpot.previous != null)
				{
					foreach (Spot closedSpot in this.closedSpotHashSet)
					{
						if (closedSpot.position == pathSpot.previous)
						{
							pathSpot = closedSpot;
							break;
						}
					}
					path.Add(new TileCoordAndRot(pathSpot.position, pathSpot.facingRot));
				}
			}
			path.Remove(startPosition);
			return path;
		}
	}
}
