/*
 * Answers tile queries for the zone held in z and advances its per-frame timed queues. It sums an
 * element's strength over a plus-shaped area, optionally queuing geomancy effects, and raises a
 * position by its tile's height. It finds travel-point items by set letter and index through
 * repeated getNearestItem searches from TileCoord.One, flood-fills connected tiles that carry an
 * item property, and picks neighbour tiles an actor can stand on. updateActions casts or executes
 * queued actions once delayUntilNextAction runs out, and fires tile-affecter and item-react timers
 * after their reactTime, removing each entry it finishes.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using System.Linq;

namespace Tactics
{
	public sealed partial class ZoneManager
	{
		#region Elemental Geomancy
		/// <summary>
		/// Returns the sum of getElementalStrength(e) over every tile in a plus-shaped area of the
		/// given radius around origin; zero if no tile there holds the element.
		/// </summary>
		public float getElementalStrengthOfArea(Element e, TileCoord origin, float radius, bool showVisualEffects = true)
		{
			float totElemPresent = 0;
			// The AoE is passed by ref to getTilesInAoE, so it must be a local variable rather
			// than an inline constructor call.
			AreaOfEffect aoe = new AreaOfEffect(false, false, radius, 0, true, true, true, true, true, true, AoEShapeType.plus, 1, 360);
			List<TileCoord> tilesAffected = getTilesInAoE(ref aoe, origin);
			foreach(TileCoord tc in tilesAffected)
			{
				float elemStrength = z.tiles[tc.X, tc.Y].getElementalStrength(e);
				totElemPresent += elemStrength;
				// The two ifs are nested, so an effect is drawn only for a tile with positive
				// strength and only when showVisualEffects is set; the sum above includes every
				// tile either way.
				if(elemStrength > 0)
				if(showVisualEffects)
				{
					// Elements without a branch below keep White.
					String color = "White";
					if (e == Element.fire)
						color = "MediumVioletRed";
					else if (e == Element.ice)
						color = "SkyBlue";
					else if (e == Element.water)
						color = "Blue";
					else if (e == Element.elec)
						color = "Yellow";
					else if (e == Element.ruin)
						color = "Purple";
					else if (e == Element.life)
						color = "Pink";

					// The effect is queued only while AIManager.I.currentlyWorkingOnActor is an
					// empty string; otherwise the strength is still counted but nothing is drawn.
					if (AIManager.I.currentlyWorkingOnActor == "")
						Camera.addFXtoQueue("geomancyFX", color, origin.ToVector2(), tc.ToVector2(), 0f, 0f, 1f, Vector2.Zero, Vector2.Zero, 1, 0, 0, 0, 0, 0, 0, 1, 1);
				}
			}
			return totElemPresent;
		}
		#endregion
		#region VisualCues
		/// <summary>
		/// t goes by ref to checkForZoneBounds before conversion, so any change that call makes to
		/// t is what gets height-adjusted.
		/// </summary>
		public Vector2 adjForHeight(TileCoord t)
		{
			checkForZoneBounds(ref t);

			Vector2 v = t.ToVector2();
			return adjForHeight(v);
		}
		public Vector2 adjForHeight(Vector2 v)
		{
			// Height is scaled by 1/tileSize before it is subtracted from Y. For example, a tile
			// height of 16 with a tileSize of 32 moves the point up by 0.5.
			v.Y -= z.getTileAt(new TileCoord(v)).height*(1f/Game1.tileSize);
			return v;
		}
		#endregion

		#region queries

		#region travel point stuff
		/// <summary>
		/// The item index searched is pointNum + 1, so the default -2 searches index -1 and
		/// pointNum 0 searches index 1.
		/// </summary>
		public TileCoordAndRot getTravelPoint(ItemType.specialProperty spec, int pointNum = -2)
		{
            // If no matching item is found, the result is (0,0,0) rather than null, so callers
            // cannot tell a missing point from one at the origin.
            if (getNearestItem(TileCoord.One, 999, "", spec, pointNum + 1) == null) return new TileCoordAndRot(0,0,0);

			// Searches twice more with the same arguments, taking the tile from getNearestItem_tc
			// and the rotation from the item that getNearestItem returns.
			TileCoordAndRot pos = new TileCoordAndRot(getNearestItem_tc(TileCoord.One, 999, "", spec, pointNum + 1), getNearestItem(TileCoord.One, 999, "", spec, pointNum + 1).rot);
			return pos;
		}
		public TileCoordAndRot getTravelPoint(int pointNum, int setNum)
		{
			// ItemType.getTravelPoint turns the set number into the property to search for;
			// pointNum is passed on unchanged and then gets its +1 in the overload above.
			ItemType.specialProperty spec = ItemType.getTravelPoint(pointNum, setNum);
			return getTravelPoint(spec, pointNum);
		}

		public TileCoordAndRot getTravelPoint(String pointString)
		{
			// The first character is the set letter and the rest is the number, so "B3" gives
			// pointNum 3 and set 1. A non-numeric remainder makes int.Parse throw.
			int pointNum = int.Parse(pointString.Remove(0, 1));
			int set = 0;
			if(pointString.Length > 0)
			{
				String setString = pointString.Remove(1);
				// A letter other than A to D leaves set at 0.
				switch (setString)
				{
					case "A":
						set = 0;
						break;
					case "B":
						set = 1;
						break;
					case "C":
						set = 2;
						break;
					case "D":
						set = 3;
						break;
				}
			}

			return getTravelPoint(pointNum, set);
		}

		/// <summary>
		/// Collects up to ten travel points of one set from the given zone by searching indices 1
		/// to 10 in order. Any other property value matches no case and yields an empty list.
		/// </summary>
		public List<TileCoordAndRot> getTravelPointSet(ItemType.specialProperty special, Zone zone)
		{
			List<TileCoordAndRot> travelPoints = new List<TileCoordAndRot>();
			List<TileCoord> tiles = new List<TileCoord>();
			List<float> rots= new List<float>();
			switch(special)
			{
				case ItemType.specialProperty.travel_pointA:
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointA, 1);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointA, 2);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointA, 3);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointA, 4);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointA, 5);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointA, 6);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointA, 7);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointA, 8);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointA, 9);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointA, 10);
					break;
				case ItemType.specialProperty.travel_pointB:
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointB, 1);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointB, 2);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointB, 3);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointB, 4);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointB, 5);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointB, 6);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointB, 7);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointB, 8);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointB, 9);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointB, 10);
					break;
				case ItemType.specialProperty.travel_pointC:
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointC, 1);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointC, 2);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointC, 3);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointC, 4);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointC, 5);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointC, 6);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointC, 7);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointC, 8);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointC, 9);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointC, 10);
					break;
				case ItemType.specialProperty.travel_pointD:
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointD, 1);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointD, 2);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointD, 3);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointD, 4);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointD, 5);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointD, 6);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointD, 7);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointD, 8);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointD, 9);
					getNearestItem(TileCoord.One, ref tiles, ref rots, ref zone, 999, "", ItemType.specialProperty.travel_pointD, 10);
					break;
			}
			// tiles and rots are filled together by each getNearestItem call, so rots[i] is the
			// rotation for tiles[i]; the two lists must stay the same length.
			for(int i=0; i<tiles.Count; i++)
			{
				travelPoints.Add(new TileCoordAndRot(tiles[i].X, tiles[i].Y, rots[i]));
			}
			return travelPoints;
		}
		#endregion

		#region special tile item stuff
		/// <summary>
		/// Flood-fills from tc across up/down/left/right neighbours whose items have special or
		/// special2, and returns every tile reached.
		/// </summary>
		public List<TileCoord> getTilesWithItemProperty(TileCoord tc, ItemType.specialProperty special, ItemType.specialProperty special2 = ItemType.specialProperty.none)
		{
			List<TileCoord> tilesReturned = new List<TileCoord>();
			List<TileCoord> tilesOpen = new List<TileCoord>();
			HashSet<TileCoord> tilesClosed = new HashSet<TileCoord>();

			// The start tile goes into the closed set without any property check, so it is always
			// part of the result.
			tilesClosed.Add(tc);
			tilesOpen.AddRange(getAdjacentTilesWithItemProperty(tc, special, ref tilesOpen, ref tilesClosed, special2));

			float maxTilesToConsider = 2000;
			float tilesConsidered = 0;
			// Stops after 2000 tiles have been expanded, even if neighbours are still waiting in
			// tilesOpen.
			while (tilesOpen.Count > 0 && tilesConsidered < maxTilesToConsider)
			{
				tilesConsidered++;
				TileCoord q = tilesOpen[0];
				tilesClosed.Add(q);
				tilesOpen.AddRange(getAdjacentTilesWithItemProperty(q, special, ref tilesOpen, ref tilesClosed, special2));
				// q is removed only after its neighbours are added, so the helper's
				// tilesOpen.Contains check still sees q while they are being tested.
				tilesOpen.Remove(q);
			}

			// The result follows HashSet enumeration order, not discovery order, and leaves out
			// tiles still in tilesOpen when the cap stops the loop.
			tilesReturned.AddRange(tilesClosed);
			return tilesReturned;
		}

		/// <summary>
		/// Returns the neighbours of tc, in the order up, down, right, left, that are in neither
		/// collection and have an item with special or special2. It does not add them to tilesOpen;
		/// the caller does.
		/// </summary>
		public List<TileCoord> getAdjacentTilesWithItemProperty(TileCoord tc, ItemType.specialProperty special, ref List<TileCoord> tilesOpen, ref HashSet<TileCoord> tilesClosed, ItemType.specialProperty special2 = ItemType.specialProperty.none)
		{
			List<TileCoord> adjacentTiles = new List<TileCoord>();

			TileCoord up = new TileCoord(tc.X, tc.Y - 1);
			TileCoord down = new TileCoord(tc.X, tc.Y + 1);
			TileCoord right = new TileCoord(tc.X + 1, tc.Y);
			TileCoord left = new TileCoord(tc.X - 1, tc.Y);


			if (!tilesClosed.Contains(up) && !tilesOpen.Contains(up))
				if (ZoneManager.I.z.getTileAt(up).hasAnyItemsWithProperty(special) || ZoneManager.I.z.getTileAt(up).hasAnyItemsWithProperty(special2))
					adjacentTiles.Add(up);

			if (!tilesClosed.Contains(down) && !tilesOpen.Contains(down))
				if (ZoneManager.I.z.getTileAt(down).hasAnyItemsWithProperty(special) || ZoneManager.I.z.getTileAt(down).hasAnyItemsWithProperty(special2))
					adjacentTiles.Add(down);

			if (!tilesClosed.Contains(right) && !tilesOpen.Contains(right))
				if (ZoneManager.I.z.getTileAt(right).hasAnyItemsWithProperty(special) || ZoneManager.I.z.getTileAt(right).hasAnyItemsWithProperty(special2))
					adjacentTiles.Add(right);

			if (!tilesClosed.Contains(left) && !tilesOpen.Contains(left))
				if (ZoneManager.I.z.getTileAt(left).hasAnyItemsWithProperty(special) || ZoneManager.I.z.getTileAt(left).hasAnyItemsWithProperty(special2))
					adjacentTiles.Add(left);

			return adjacentTiles;
		}
		#endregion
		#region tiles related to actors
		/// <summary>
		/// Tries the tiles in front of, behind, right of and left of the actor's facing, in that
		/// order, and returns the first that is occupiable and, when unoccupiedOnly is set,
		/// unoccupied.
		/// </summary>
		public TileCoord getAdjacentOccupiableTile(TileCoord tc, Actor actor, bool unoccupiedOnly = true)
		{
			//get tile facing first
			TileCoord front = tc + actor.getFacingDirection(0);

			if (!isTileOccupiable(actor, front)
				|| (unoccupiedOnly && isTileOccupied(front, false)))
			{
				TileCoord back = tc + actor.getFacingDirection(180);
				if (!isTileOccupiable(actor, back)
					|| (unoccupiedOnly && isTileOccupied(back, false)))
				{
					TileCoord right = tc + actor.getFacingDirection(90);
					if (!isTileOccupiable(actor, right)
						|| (unoccupiedOnly && isTileOccupied(right, false)))
					{
						TileCoord left = tc + actor.getFacingDirection(270);
						if (!isTileOccupiable(actor, left)
							|| (unoccupiedOnly && isTileOccupied(left, false)))
							return tc;
						else
							return left;
					}
					else
						return right;
				}
				else
					return back;
			}
			else
				return front;
		}

		/// <summary>
		/// Returns every qualifying neighbour of tc, possibly none. Unlike
		/// getAdjacentOccupiableTile, these directions are fixed grid offsets, not relative to the
		/// actor's facing.
		/// </summary>
		public List<TileCoord> getAdjacentOccupiableTiles(TileCoord tc, Actor actor, bool unoccupiedOnly = true)
		{
			List<TileCoord> tiles = new List<TileCoord>();

			TileCoord front = tc + new TileCoord(0, 1);
			TileCoord back = tc + new TileCoord(0, -1);
			TileCoord right = tc + new TileCoord(1, 0);
			TileCoord left = tc + new TileCoord(-1, 0);

			if (isTileOccupiable(actor, front)
				&& (!unoccupiedOnly || !isTileOccupied(front, false)))
				tiles.Add(front);

			if (isTileOccupiable(actor, back)
				&& (!unoccupiedOnly || !isTileOccupied(back, false)))
				tiles.Add(back);

			if (isTileOccupiable(actor, right)
				&& (!unoccupiedOnly || !isTileOccupied(right, false)))
				tiles.Add(right);

			if (isTileOccupiable(actor, left)
				&& (!unoccupiedOnly || !isTileOccupied(left, false)))
				tiles.Add(left);

			return tiles;
		}
		#endregion

		#region time passing things
		void updateActions(float elapsedTime)
		{
			bool realtimeMode = Game1.currentGameState.isItRealtimeMode();
			// In realtime mode outside combat the delay is zeroed every call, so queued actions
			// are never held back by it.
			if (realtimeMode && !combatMode)
				delayUntilNextAction = 0;

			delayUntilNextAction -= elapsedTime;

			for (int i = 0; i < actionsToBeExecuted.Count; i++)
			{
				if (actionsToBeExecuted.Count > 0 && delayUntilNextAction <= 0)
				{
					Action a = Data.actions[actionsToBeExecuted[i].action];

					int chargeTime = (int)a.chargeTime.calculate(actionsToBeExecuted[i].caster, null, actionsToBeExecuted[i].rank);
					// The incapacity checks apply unless the action has a positive charge time
					// without requiresCasting; requiresCharging puts it back under the checks.
					if (!(chargeTime > 0 && !a.special.Contains(Action.specialProperty.requiresCasting)) || a.special.Contains(Action.specialProperty.requiresCharging))
					{
						if (actionsToBeExecuted[i].caster != null && !actionsToBeExecuted[i].caster.isAbleToAct())
						{
							actionsToBeExecuted.RemoveAt(i);
							i--;
							continue;
						}
						// Checks both the caster object stored in the queue entry and the actor
						// currently registered under its ID; if either cannot act, the entry is
						// dropped.
						if (actionsToBeExecuted[i].caster != null && getActor(actionsToBeExecuted[i].caster.ID) != null && !getActor(actionsToBeExecuted[i].caster.ID).isAbleToAct())
						{
							actionsToBeExecuted.RemoveAt(i);
							i--;
							continue;
						}
					}

					if (actionsToBeExecuted[i].stillNeedsToBeCast) //if the actions to be executed still need to be 'cast'
					{
						castAction(actionsToBeExecuted[i], false);
						// Removal here does not step i back, so the entry that moves into this
						// slot is handled on a later call.
						actionsToBeExecuted.Remove(actionsToBeExecuted[i]);
					}
					else   //if the actions to be executed are already cast
					{
						// Executes when there is no caster, the caster is no longer in the zone,
						// or its animator reports the attack moment. A positive charge time with
						// neither requiresCasting nor requiresCharging also executes without
						// waiting for the animation.
						if (!(actionsToBeExecuted[i].caster != null && getActor(actionsToBeExecuted[i].caster.ID) != null && !getActor(actionsToBeExecuted[i].caster.ID).animator.isItTimeToAttackYet())
							|| (chargeTime > 0 && !a.special.Contains(Action.specialProperty.requiresCasting) && !a.special.Contains(Action.specialProperty.requiresCharging)))
						{
							executeAction(actionsToBeExecuted[i]);
							actionsToBeExecuted.Remove(actionsToBeExecuted[i]);
						}
						else if (actionsToBeExecuted[i].caster != null && !combatMode && actionsToBeExecuted[i].caster.animator.animationName == actionsToBeExecuted[i].caster.getAnim("pain"))
						{
							// Outside combat, an already-cast action whose caster is playing its
							// "pain" animation is discarded without executing; any other waiting
							// entry stays queued.
							actionsToBeExecuted.Remove(actionsToBeExecuted[i]);
						}
					}
				}

				// Outside realtime and combat only one entry is handled per call. A `continue`
				// after dropping an incapacitated caster's entry skips this break, so the loop
				// moves on to the next entry.
				if (!realtimeMode && !combatMode)
				{
					break;
				}
			}
			for (int i = 0; i < tileAffecterTimers.Count; i++)
			{
				tileAffecterTimers[i].timer += elapsedTime;
				if (tileAffecterTimers[i].timer >= tileAffecterTimers[i].reactTime)
				{
					// The affecter's ID is passed to both the occupancy test and getActorsAt, so
					// the two agree on which actors count.
					bool tileIsOccupied = isTileOccupied(tileAffecterTimers[i].t, false, "", tileAffecterTimers[i].avAffecter.ID);
					if (tileIsOccupied)
					{
						foreach (Actor actor in getActorsAt(tileAffecterTimers[i].t, "", tileAffecterTimers[i].avAffecter.ID))
						{
							tileAffecterTimers[i].avAffecter.executeOnTileActor(tileAffecterTimers[i].caster, actor, true, 0, tileAffecterTimers[i].rank, tileAffecterTimers[i].t, tileAffecterTimers[i].origin,
								tileAffecterTimers[i].chanceRandom, tileAffecterTimers[i].originRot);
						}
					}
					// Takes the index i, so it must run before the timer is removed below.
					executeTileAffecterEffect(i, tileIsOccupied);
					if (tileAffecterTimers[i].avAffecter.applyElementToTile)
						z.tiles[tileAffecterTimers[i].t.X, tileAffecterTimers[i].t.Y].react(ref tileAffecterTimers[i].avAffecter.element, tileIsOccupied, tileAffecterTimers[i].avAffecter.actorValue);
					// Stepping i back keeps the entry that shifts into this slot from being
					// skipped.
					tileAffecterTimers.Remove(tileAffecterTimers[i]);
					i--;
				}
			}

			for (int i = 0; i < itemReactTimers.Count; i++)
			{
				itemReactTimers[i].timer += elapsedTime;
				if (itemReactTimers[i].timer >= itemReactTimers[i].reactTime)
				{
					// The position stays (-1,-1) when the carrying actor cannot be found in the
					// zone, and react receives those coordinates.
					TileCoord c = new TileCoord(-1, -1);
					if (ZoneManager.I.getActor(itemReactTimers[i].carriedByActor) != null)
						c = ZoneManager.I.getActor(itemReactTimers[i].carriedByActor).positionTC;
					itemReactTimers[i].item.react(itemReactTimers[i].element, c.X, c.Y, false, itemReactTimers[i].carriedByActor);
					itemReactTimers.Remove(itemReactTimers[i]);
					i--;
				}
			}


		}
		#endregion

		#endregion

	}
}
