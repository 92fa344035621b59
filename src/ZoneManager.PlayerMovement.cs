/*
 * Moves the player and nearby actors through a zone's tile grid outside turn-based combat, and
 * advances the world after each player step. Player input and AI paths both end up in
 * actor.movementInputs, which the movement routines turn into actor.movement. When a straight move
 * is blocked they fall back to the jump helpers, and they clear the inputs once consumed.
 * playerActor_updateMovement reveals fog of war and locations for the tile being reached, then
 * either returns early for the alternate player mover or chains another grid step onto one already
 * under way. nonCombat_playerActedOrMoved then applies regeneration and status ticks, drains
 * timers, reveals fog and fires area triggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Tactics.UI;



namespace Tactics
{
        public sealed partial class ZoneManager
        {
            /// <summary>
            /// Hitbox mover for the player: the player is a square of half-width PLAYER_RADIUS
            /// centred half a tile from actor.position, and each corner maps to the tile it falls
            /// in. It returns true only when the actor was standing still with pending inputs; it
            /// then plans one frame of motion and clears the inputs. Otherwise it returns false and
            /// leaves the inputs alone. The move cost that sets speed comes from the originTile
            /// argument, not actor.positionTC.
            /// </summary>
            private bool specialPlayerOnly_MoveGrid(Actor actor, TileCoord originTile, float elapsedTime)
            {
                // Half-width of the player's square hitbox, in tiles.
                float PLAYER_RADIUS = Globals.PLAYER_SPECIAL_MOVE_COLLISION_RADIUS;

                //local Player-specific variables, to make things easier to read:
                Vector2 centerOffset = (Vector2.One * 0.5f);
                // Corner offsets relative to actor.position; if the radius were 0.3, topLeft would
                // be (0.2, 0.2) and bottomRight (0.8, 0.8).
                Vector2 topLeft = centerOffset + (Vector2.One * -PLAYER_RADIUS);
                Vector2 topRight = centerOffset + (new Vector2(PLAYER_RADIUS,-PLAYER_RADIUS));
                Vector2 bottomLeft = centerOffset + (new Vector2(-PLAYER_RADIUS, PLAYER_RADIUS));
                Vector2 bottomRight = centerOffset + (Vector2.One * PLAYER_RADIUS);
                // Tiles under the current corners, used only to find actors overlapping the player
                // before it moves.
                TileCoord TL = new TileCoord(actor.position + topLeft);
                TileCoord TR = new TileCoord(actor.position + topRight);
                TileCoord BL = new TileCoord(actor.position + bottomLeft);
                TileCoord BR = new TileCoord(actor.position + bottomRight);
                bool entered_new_tile = false;
                //-------------------------------------------------------------

                if (!combatMode && actor.ignoreCollisionsTimer <= 0)
                if (actor.movement == Vector2.Zero) //prevent relocating actors while that actor is in the process of moving. (it happens)
                {
                    // Only the first corner, in the order TL, TR, BL, BR, that isTileOccupied
                    // reports as taken is handled, so at most one overlapping actor is pushed
                    // aside per call. Both the player and that actor must be stationary and past
                    // their ignoreCollisionsTimer.
                    if (isTileOccupied(TL, false, "player", "", false)) 
                    {
                        // Passing actor.ID keeps the player itself from being returned for its own
                        // corner tile; a null result skips the relocation.
                        Actor otherActor = getActorAt(TL, true, actor.ID, true);
                        if (otherActor != null)
                        {
                            if (otherActor.movement == Vector2.Zero) //(it happens)
                            if (otherActor.ignoreCollisionsTimer <= 0)
                            {
                                // The overlapped actor, not the player, is the one relocated.
                                forceRelocateActor_playerTravel(otherActor, false, false, false);
                            }
                        }
                    }
                    else if (isTileOccupied(TR, false, "player", "", false))
                    {
                        // Reached only when the TL corner tile was not reported as taken; the
                        // handling is the same.
                        Actor otherActor = getActorAt(TR, true, actor.ID, true);
                        if (otherActor != null)
                        {
                            if (otherActor.movement == Vector2.Zero) //(it happens)
                            if (otherActor.ignoreCollisionsTimer <= 0)
                            {
                                forceRelocateActor_playerTravel(otherActor, false, false, false);
                            }
                        }
                    }
                    else if (isTileOccupied(BL, false, "player", "", false))
                    {
                        Actor otherActor = getActorAt(BL, true, actor.ID, true);
                        if (otherActor != null)
                        {
                            if (otherActor.movement == Vector2.Zero) //(it happens)
                            if (otherActor.ignoreCollisionsTimer <= 0)
                            {
                                forceRelocateActor_playerTravel(otherActor, false, false, false);
                            }
                        }
                    }
                    else if (isTileOccupied(BR, false, "player", "", false))
                    {
                        Actor otherActor = getActorAt(BR, true, actor.ID, true);
                        if (otherActor != null)
                        {
                            if (otherActor.movement == Vector2.Zero) //(it happens)
                            if (otherActor.ignoreCollisionsTimer <= 0)
                            {
                                forceRelocateActor_playerTravel(otherActor, false, false, false);
                            }
                        }
                    }
                }

                // A new frame of motion is planned only while no earlier movement is still
                // pending. A non-zero actor.movement makes the call fall through to return false
                // with the inputs untouched.
                if (actor.movement == Vector2.Zero && actor.movementInputs != Vector2.Zero)
                {
                    // currentTile is the height baseline for the cliff test on the next-step
                    // corners.
                    TileCoord originTileCoord = actor.positionTC;
                    Tile currentTile = getTile(originTileCoord);

                    // Delta is in tiles for this frame: at speed 4 and 0.016 s, an input of (1, 1)
                    // normalizes to about (0.707, 0.707) and gives a delta near (0.045, 0.045).
                    float speed = actor.getCurrentMoveSpeed(getTile(originTile).getMoveCost(actor.movementAoE));

                    // Normalizing keeps a diagonal input as fast as a straight one; movementInputs
                    // is non-zero here, so Normalize never sees a zero vector.
                    Vector2 movementInput_normalized = actor.movementInputs;
                    movementInput_normalized.Normalize();
                    Vector2 movementDelta = (movementInput_normalized) * elapsedTime * speed;

                    bool shimmyIfDiagonallyImpeded = true;
                    // Diagonal input tries each axis alone. If sliding along X alone would put any
                    // hitbox corner on an unoccupiable tile, X is dropped; otherwise, if Y alone
                    // would, Y is dropped. Only one axis is dropped, so the input stays non-zero.
                    if (actor.movementInputs.X != 0 && actor.movementInputs.Y != 0)
                    {
                        TileCoord playerTL1 = new TileCoord(actor.position + new Vector2(movementDelta.X, 0) + topRight);
                        TileCoord playerTL2 = new TileCoord(actor.position + new Vector2(movementDelta.X, 0) + bottomLeft);
                        TileCoord playerTL3 = new TileCoord(actor.position + new Vector2(movementDelta.X, 0) + bottomRight);
                        TileCoord playerTL4 = new TileCoord(actor.position + new Vector2(movementDelta.X, 0) + topLeft);
                        TileCoord playerBL1 = new TileCoord(actor.position + new Vector2(0, movementDelta.Y) + topRight);
                        TileCoord playerBL2 = new TileCoord(actor.position + new Vector2(0, movementDelta.Y) + bottomLeft);
                        TileCoord playerBL3 = new TileCoord(actor.position + new Vector2(0, movementDelta.Y) + bottomRight);
                        TileCoord playerBL4 = new TileCoord(actor.position + new Vector2(0, movementDelta.Y) + topLeft);
                        if (!isTileOccupiable(actor, playerTL1, false) || !isTileOccupiable(actor, playerTL2, false) || !isTileOccupiable(actor, playerTL3, false) || !isTileOccupiable(actor, playerTL4, false))
                            actor.movementInputs.X = 0;
                        else if (!isTileOccupiable(actor, playerBL1, false) || !isTileOccupiable(actor, playerBL2, false) || !isTileOccupiable(actor, playerBL3, false) || !isTileOccupiable(actor, playerBL4, false))
                            actor.movementInputs.Y = 0;
                        else
                        {
                            // Both axes are clear alone, but the full diagonal may still clip a
                            // corner tile. In that case the facing decides: a facing vector with X
                            // of 0 keeps the Y input, and any other facing keeps X.
                            TileCoord corner1 = new TileCoord(actor.position + movementDelta + centerOffset + new Vector2(PLAYER_RADIUS, -PLAYER_RADIUS));
                            TileCoord corner2 = new TileCoord(actor.position + movementDelta + centerOffset + new Vector2(-PLAYER_RADIUS, PLAYER_RADIUS));
                            TileCoord corner3 = new TileCoord(actor.position + movementDelta + centerOffset + (Vector2.One * PLAYER_RADIUS));
                            TileCoord corner4 = new TileCoord(actor.position + movementDelta + centerOffset + (Vector2.One * -PLAYER_RADIUS));
                            if (!isTileOccupiable(actor, corner1, false) || !isTileOccupiable(actor, corner2, false) || !isTileOccupiable(actor, corner3, false) || !isTileOccupiable(actor, corner4, false))
                            {
                                if (actor.getFacingDirection_Vector2().X == 0)
                                    actor.movementInputs.X = 0;
                                else
                                    actor.movementInputs.Y = 0;
                            }
                        }

                        // The delta is rebuilt from the possibly reduced input, so a clipped
                        // diagonal becomes a full-speed straight move; (1, 1) with X dropped
                        // becomes (0, 1) times elapsedTime times speed.
                        movementInput_normalized = actor.movementInputs;
                        movementInput_normalized.Normalize();
                        movementDelta = (movementInput_normalized) * elapsedTime * speed;
                    }

                    //If the player is trying to move at a diagonal angle, the player will need to shimmy to avoid corners, if they're not directly on the path
                    TileCoord playerNextTL = new TileCoord(actor.position + movementDelta + centerOffset + new Vector2(PLAYER_RADIUS, -PLAYER_RADIUS));
                    TileCoord playerNextBL = new TileCoord(actor.position + movementDelta + centerOffset + new Vector2(-PLAYER_RADIUS, PLAYER_RADIUS));
                    TileCoord playerNextTR = new TileCoord(actor.position + movementDelta + centerOffset + (Vector2.One * PLAYER_RADIUS));
                    TileCoord playerNextBR = new TileCoord(actor.position + movementDelta + centerOffset + (Vector2.One * -PLAYER_RADIUS));
                    // The flags keep the names used here. playerNextTL samples offset (+r, -r),
                    // playerNextBL (-r, +r), playerNextTR (+r, +r) and playerNextBR (-r, -r). The
                    // straight-move overrides below rely on exactly these offsets.
                    bool TL_passable = isTileOccupiable(actor, playerNextTL, false);
                    bool BL_passable = isTileOccupiable(actor, playerNextBL, false);
                    bool TR_passable = isTileOccupiable(actor, playerNextTR, false);
                    bool BR_passable = isTileOccupiable(actor, playerNextBR, false);

                    // A corner is also refused when its tile's effective height differs from
                    // currentTile's by more than 8; a difference of exactly 8 still passes.
                    if (TL_passable) if (!(Math.Abs(currentTile.getEffectiveHeight() - getTile(playerNextTL).getEffectiveHeight()) <= 8)) TL_passable = false;
                    if (BL_passable) if (!(Math.Abs(currentTile.getEffectiveHeight() - getTile(playerNextBL).getEffectiveHeight()) <= 8)) BL_passable = false;
                    if (TR_passable) if (!(Math.Abs(currentTile.getEffectiveHeight() - getTile(playerNextTR).getEffectiveHeight()) <= 8)) TR_passable = false;
                    if (BR_passable) if (!(Math.Abs(currentTile.getEffectiveHeight() - getTile(playerNextBR).getEffectiveHeight()) <= 8)) BR_passable = false;

                    //test for preserving Vertical velocity:
                    if (movementDelta.Y > 0 && movementDelta.X == 0)
                    {
                        // For a straight move, the two corners on the trailing side are forced
                        // passable so that only the two leading corners decide. Moving with
                        // positive Y leaves BL (-r, +r) and TR (+r, +r) to be checked, so a
                        // blocked or steep tile behind the player cannot stall a move away from
                        // it.
                        TL_passable = true;
                        BR_passable = true;
                    }
                    if (movementDelta.Y < 0 && movementDelta.X == 0)
                    {
                        // Moving with negative Y, the leading corners are TL and BR, both at -r on
                        // Y.
                        BL_passable = true;
                        TR_passable = true;
                    }
                    //test for preserving Horizontal velocity:
                    if (movementDelta.X > 0 && movementDelta.Y == 0)
                    {
                        // Moving with positive X, TL and TR, both at +r on X, lead.
                        BL_passable = true;
                        BR_passable = true;
                    }
                    if (movementDelta.X < 0 && movementDelta.Y == 0)
                    {
                        // Moving with negative X, BL and BR, both at -r on X, lead. Diagonal
                        // deltas get no override, so all four corners must pass.
                        TL_passable = true;
                        TR_passable = true;
                    }

                    if (TL_passable && BL_passable && TR_passable && BR_passable)
                    {
                        // All corners clear: the delta becomes actor.movement, and
                        // actor_updateTile and actor_onTile run at once within this call.
                        actor.movement = movementDelta;
                        actor_updateTile(actor, elapsedTime);
                        actor_onTile(actor);
                        if (originTileCoord != actor.positionTC)
                        {
                            entered_new_tile = true;
                        }
                    }
                    else
                    {
                        // Blocked: a jump is tried first. A successful jump adds to actor.movement
                        // itself, so no shimmy follows.
                        if (!actorMove_tryJumping_specialPlayer(actor, PLAYER_RADIUS, centerOffset))
                        {
                            //make the player shimmy to a 45 degree angle aligned to the center of a nearby tile.
                            //this is very much wasted code because I am describing an extremely specific scenario.

                            Vector2 nextPosition = actor.position;

                            // A shimmy happens only when exactly one corner is blocked. Each of
                            // the four tests needs the other three passable, so at most one of
                            // them matches.
                            if ((TL_passable && TR_passable && BL_passable) && !(BR_passable))
                            {
                                // The threshold 1.93 lies between 1 and 2. With squared tile
                                // distances, a blocked corner in an orthogonal neighbour (1)
                                // causes no shimmy, while a diagonal neighbour (2) or anything
                                // farther sets the target to the actor's own tile coordinate.
                                if (actor.positionTC.distanceSquared(playerNextBR) > 1.93)
                                    nextPosition = actor.positionTC.ToVector2();
                            }
                            if ((TL_passable && BL_passable) && (!TR_passable && BR_passable))
                            {
                                if (actor.positionTC.distanceSquared(playerNextTR) > 1.93)
                                    nextPosition = actor.positionTC.ToVector2();
                            }
                            if ((TL_passable && !BL_passable) && (TR_passable && BR_passable))
                            {
                                if (actor.positionTC.distanceSquared(playerNextBL) > 1.93)
                                    nextPosition = actor.positionTC.ToVector2();
                            }
                            if (!(TL_passable) && (TR_passable && BL_passable && BR_passable))
                            {
                                if (actor.positionTC.distanceSquared(playerNextTL) > 1.93)
                                    nextPosition = actor.positionTC.ToVector2();
                            }

                            // A target was chosen only when nextPosition differs from
                            // actor.position. The step is the normalized direction times
                            // elapsedTime and speed, written straight into actor.position rather
                            // than actor.movement, so actor_updateTile does not run for it. From
                            // (3.3, 5.2) toward (3, 5), the direction is about (-0.83, -0.55); at
                            // speed 4 over 0.016 s the player slides about 0.064 tiles.
                            if (nextPosition != actor.position)
                            {
                                nextPosition -= actor.position;
                                nextPosition.Normalize();
                                actor.position += nextPosition * elapsedTime * speed;
                            }
                        }
                    }

                // Inputs are consumed whenever a frame of motion is planned, whether the player
                // moved, jumped, shimmied or stayed put, so the next frame needs fresh input.
                actor.movementInputs = Vector2.Zero; //zero this out forcibly 
                return true;
                }

                return false;
            }

        /// <summary>
        /// Called with the tile being entered. It acts only for the controllable player actor, or
        /// for any actor in overseer mode. It also requires the current zone to have a location
        /// table and dest to hold a location-property item that resolves to an enterable Location.
        /// </summary>
        public void actorMove_tryEnteringLocation(Actor actor, TileCoord dest)
        {
            bool skipRelocationCheck = true;
            //check to see if the Player has entered a town:
            if ((actor.controllable && Game1.currentGameState.playerActorID == actor.ID) || InputManager.I.currentMode == InputManager.gameMode.overseer)
            {
                if(!Game1.currentGameState.locations.ContainsKey(z.ID)) return;
                if (getTile(dest).hasAnyItemsWithProperty(ItemType.specialProperty.location))
                {
                    if (Game1.currentGameState.getLocation(z.ID, dest, 0f) != null)
                    {
                        bool allowEntry = true;

                        Location loc = Game1.currentGameState.getLocation(z.ID, dest, 0f);
                        if (!loc.enterable)
                            return;

                        // Entry is refused when the faction's favor global variable is below -40;
                        // exactly -40 is still allowed.
                        if (Game1.currentGameState.getGlobalVar("favor_"+loc.getFactionID()) < -40)
                            allowEntry = false;

                        if (allowEntry)
                        {
                            // The location ID is stored in the global variable tryEnterLoc before
                            // any dialog route runs.
                            Game1.currentGameState.setGlobalVar("tryEnterLoc", loc.ID);
                            // A location with its own dialogNodeID opens that node. Otherwise a
                            // node named tryEnterLoc is tried, and only when tryDialog returns
                            // false does the zone change happen at once. Whenever dialog opens,
                            // the player's movement and inputs are zeroed and input is cleared, so
                            // the step that reached the tile goes no further.
                            if (loc.dialogNodeID != "") //custom entry dialog
                            {
                                InputManager.I.talkToNoOne(loc.dialogNodeID);
                                getPlayer().movement = Vector2.Zero;
                                getPlayer().movementInputs = Vector2.Zero;
                                InputManager.I.clearInputs();
                            }
                            else if (InputManager.I.tryDialog("tryEnterLoc")) //try specific node
                            {
                                getPlayer().movement = Vector2.Zero;
                                getPlayer().movementInputs = Vector2.Zero;
                                InputManager.I.clearInputs();
                            }
                            else
                            {
                                enterLocation(loc);
                            }
                        }
                        else
                        {
                            // A refused entry opens dialog with the actor named by the firstmate
                            // global variable at node enterPort_hated, and stops the player the
                            // same way.
                            InputManager.I.talkToActor(Game1.currentGameState.getGlobalVar_string("firstmate"), false, "enterPort_hated", true);
                            getPlayer().movement = Vector2.Zero;
                            getPlayer().movementInputs = Vector2.Zero;
                            InputManager.I.clearInputs();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fades to the location's own zone at its enterOnTravelPointNum travel point, hides its
        /// text overlay, and, for locations flagged useWorldtimeZoneDarkness, tints the new zone.
        /// </summary>
        public void enterLocation(Location loc)
        {
            string newZoneID = loc.getZoneID();
            Game1.currentGameState.travelToZone_actualFade(newZoneID, loc.enterOnTravelPointNum);
            loc.showTextOverlay(false);

            if (loc.useWorldtimeZoneDarkness)
            {
                // The outdoor darkness colour, shifted by the location's per-channel adjustments,
                // is stored as a string in the first effect of global trigger tSetZoneDarkness. A
                // UI timer fires that trigger by name after 0.05 s, so the colour reaches it only
                // through that sValue.
                Color col = Game1.currentGameState.getOutdoorZoneDarknessColor(loc, loc.port);
                col = Data.addToColor(col, loc.adjustDarknessR, loc.adjustDarknessG, loc.adjustDarknessB);
                Data.globalTriggers["tSetZoneDarkness"].triggerEffects[0].sValue = Data.colorToString(col);
                UIManager.I.timer(0.05f, "trigger", "tSetZoneDarkness", -1);
            }
        }
        

            /// <summary>
            /// Grid jump: returns false when the actor already stands on dest or
            /// movementAoE.horizMax is 1 or less. Otherwise, if dest is bypassable, it walks
            /// outward along movementInputs and lands on the first occupiable tile within horizMax
            /// steps. For example, with horizMax 3 and input (1, 0), tile +1 bypassable but not
            /// occupiable and tile +2 occupiable, movement grows by (2, 0) and true is returned.
            /// </summary>
            private bool actorMove_tryJumping(Actor actor, TileCoord dest)
            {
                if (actor.positionTC == dest) //actor has already moved off the tile; it's no longer there to block movement, so return false without jumping.
                    return false;
                else if (actor.movementAoE.horizMax <= 1)
                    return false;
                
                bool move_success = false;
                if(isTileBypassable(ref actor.movementAoE, actor.positionTC, dest, true, 10f))
                {
                    // An actor mounted on an existing actor never jumps; the empty branch leaves
                    // move_success false.
                    if (actor.mountedOn != "" && getActor(actor.mountedOn, false) != null)
                    { }
                    else
                    for (int i = 1; i <= actor.movementAoE.horizMax; i += 1)
                    {
                        if (isTileOccupiable(ref actor.movementAoE, actor.positionTC, new TileCoord(actor.position + (actor.movementInputs * i)), false, 10f, ""))
                        {
                            move_success = true;
                            actor.movement += (actor.movementInputs * i);
                            break;
                        }
                        // A tile that is neither occupiable nor bypassable ends the search, so a
                        // jump never passes over it. The loop also ends after horizMax steps
                        // without landing.
                        if (!(isTileBypassable(ref actor.movementAoE, actor.positionTC, new TileCoord(actor.position + (actor.movementInputs * i)), false, 10f)))
                        {
                            break;
                        }
                    }
                }
                return move_success;
            }

            /// <summary>
            /// Hitbox version of the jump for the special player mover. playerRadius and
            /// playerCenter are the half-width and half-tile offset used there, and a landing needs
            /// all four shifted corners to be reachable, on level enough ground and occupiable.
            /// </summary>
            private bool actorMove_tryJumping_specialPlayer(Actor actor, float playerRadius, Vector2 playerCenter)
            {
                // dest is one input step away. If that still resolves to the actor's own tile, one
                // more step is added; if it still matches, the jump is refused.
                TileCoord dest = new TileCoord(actor.position + actor.movementInputs, true, false);
                if (actor.positionTC == dest) //actor has already moved off the tile; it's no longer there to block movement, so look one step further.
                    dest += actor.movementInputs;
                if (actor.positionTC == dest)  //actor has moved off the tile even further somehow (?)
                    return false;

                // Heights below are compared against the tile under actor.positionTC, not each
                // corner's own starting tile.
                Tile orig = getTile(actor.positionTC);
                bool move_success = false;


                if (isTileBypassable(ref actor.movementAoE, actor.positionTC, dest, true, 10f))
                {
                    if (actor.mountedOn != "" && getActor(actor.mountedOn, false) != null)
                    { }
                    else
                    for (int i = 1; i <= actor.movementAoE.horizMax; i += 1)
                    {
                        // Each candidate offset is the input times i. Unlike actorMove_tryJumping,
                        // there is no per-step bypass test. The search stops at the first step
                        // where a corner's line check fails or a corner lands more than 8 height
                        // units from the origin tile, and otherwise continues past unoccupiable
                        // steps.
                        TileCoord TL = new TileCoord(actor.position + (actor.movementInputs * i) + playerCenter + new Vector2(playerRadius, -playerRadius));
                        TileCoord BL = new TileCoord(actor.position + (actor.movementInputs * i) + playerCenter + new Vector2(-playerRadius, playerRadius));
                        TileCoord TR = new TileCoord(actor.position + (actor.movementInputs * i) + playerCenter + (Vector2.One * playerRadius));
                        TileCoord BR = new TileCoord(actor.position + (actor.movementInputs * i) + playerCenter + (Vector2.One * -playerRadius));

                        // The _unneg corners are the current, unshifted hitbox corners that start
                        // each corner's line check; they do not depend on i.
                        TileCoord TL_unneg = new TileCoord(actor.position + playerCenter + new Vector2(playerRadius, -playerRadius));
                        TileCoord BL_unneg = new TileCoord(actor.position + playerCenter + new Vector2(-playerRadius, playerRadius));
                        TileCoord TR_unneg = new TileCoord(actor.position + playerCenter + (Vector2.One * playerRadius));
                        TileCoord BR_unneg = new TileCoord(actor.position + playerCenter + (Vector2.One * -playerRadius));


                        if (checkLineOfSightOrEffect(TL_unneg, TL, false, true, false, true, -1f, false, actor.movementAoE.airborne) == false 
                            || checkLineOfSightOrEffect(BL_unneg, BL, false, true, false, true, -1f, false, actor.movementAoE.airborne) == false
                            || checkLineOfSightOrEffect(TR_unneg, TR, false, true, false, true, -1f, false, actor.movementAoE.airborne) == false
                            || checkLineOfSightOrEffect(BR_unneg, BR, false, true, false, true, -1f, false, actor.movementAoE.airborne) == false) 
                            break;

                        if (Math.Abs(orig.getEffectiveHeight() - getTile(TL).getEffectiveHeight()) > 8) //too tall a cliff
                            break;
                        if (Math.Abs(orig.getEffectiveHeight() - getTile(BL).getEffectiveHeight()) > 8) 
                            break;
                        if (Math.Abs(orig.getEffectiveHeight() - getTile(TR).getEffectiveHeight()) > 8) 
                            break;
                        if (Math.Abs(orig.getEffectiveHeight() - getTile(BR).getEffectiveHeight()) > 8) 
                            break;

                        // The landing offset is added to actor.movement; with input (0, 1) and i =
                        // 2, the player is sent two tiles along +Y in one move.
                        if (isTileOccupiable(actor, TL, true) && isTileOccupiable(actor, BL, true) && isTileOccupiable(actor, TR, true) && isTileOccupiable(actor, BR, true) )
                        {
                            move_success = true;
                            actor.movement += (actor.movementInputs * i);
                            break;
                        }
                    }
                }
               return move_success;
            }


            /// <summary>
            /// Per-frame decision step for one actor: it refreshes AI readiness, fires a queued
            /// action when the delay allows, or turns a path into movementInputs. expectedCutoff is
            /// the budget of AI refreshes, the larger of 2 and the zone's actor count, so with 5
            /// actors the &lt;= test admits up to 6.
            /// </summary>
            private void updateActor_Behavior(Actor actor)
            {
                float expectedCutoff = Math.Max(2f, z.actors.Count * 1f);
                if (cutsceneMode)
                {
                    // In a cutscene, every actor except the player is readied, and so is the
                    // player while delay_preventInteraction is positive. Each is sent move() once
                    // idle and stationary.
                    if (actor.ID != Game1.currentGameState.playerActorID || InputManager.I.delay_preventInteraction > 0)
                    {
                        actor.setAIToReady();
                        if (actor.state.busyTimer <= 0 && actor.movement == Vector2.Zero)
                            actor.move();
                    }
                }
                
                // Outside combat, a non-player actor is readied while updatedAI is false, and each
                // readying counts against the budget. This is separate from the cutscene branch,
                // so a cutscene actor can be readied twice.
                if (!combatMode && actorAIsUpdatedThisFrame <= expectedCutoff && actor.ID != Game1.currentGameState.playerActorID)
                {
                    if (!actor.updatedAI)
                    {
                        actor.setAIToReady();
                        actorAIsUpdatedThisFrame += 1;
                    }
                }

                {
                    // A busy actor does nothing more this frame, not even its queued action.
                    if (actor.state.busyTimer > 0)
                        return;

                    if (actor.state.nextAction != null && delayUntilNextAction <= 0)
                    {
                        string nextAction = "";
                        bool nextActionQueued = false;
                        // Picks the first follow-up in queueAnotherAction for which I.tryAction
                        // returns true and whose fReq_queueAnotherAction formula at that index, if
                        // one exists, evaluates above 0 against the first target. IndexOf returns
                        // the first match, so a duplicated follow-up name always uses the
                        // requirement at its first position.
                        foreach (string s in Data.actions[actor.state.nextAction.action].queueAnotherAction)
                        {
                            int index = Data.actions[actor.state.nextAction.action].queueAnotherAction.IndexOf(s);
                            if (I.tryAction(actor, s, actor.state.nextAction.itemToUse))
                                if (Data.actions[actor.state.nextAction.action].fReq_queueAnotherAction.Count <= index
                                    || Data.actions[actor.state.nextAction.action].fReq_queueAnotherAction[index].calculate(actor, getActorAt(actor.state.nextAction.target[0]), actor.getActorValue(s), false, 0, actor.state.nextAction.target[0]) > 0)
                                {
                                    nextAction = s;
                                    nextActionQueued = true;
                                    break;
                                }
                        }

                        ActionExecution another = null;
                        if (nextActionQueued)
                        {
                            // The follow-up is built from the pending execution before castAction
                            // runs and before the slot is cleared, so it keeps the targets. Its
                            // animation override is cleared, and for actions that check a weapon
                            // value, the favored-hand weapon matching requiredWeaponElement is
                            // assigned.
                            another = new ActionExecution(actor.state.nextAction);
                            another.animationOverride = "";
                            if (Data.actions[nextAction].checkForWeaponAvAffecter())
                            {
                                int wIndex = actor.favoredHand;
                                another.assignItemToUse(actor.getWeapon(ref wIndex, Data.actions[nextAction].requiredWeaponElement));
                            }
                        }

                        // The pending action is cast and the slot emptied before the follow-up is
                        // queued with its action name switched to the chosen one.
                        castAction(actor.state.nextAction, false);

                        actor.state.nextAction = null;

                        if (nextActionQueued)
                        {
                            another.action = nextAction;
                            queueNextAction(another);
                        }

                        // When the player acts during the non-combat player turn, NPCs are flagged
                        // to take their turn as soon as possible.
                        if (PCTurn_nonCombat && actor.ID == Game1.currentGameState.playerActorID)
                            NPCTurn_ASAP_nonCombat = true;
                    }
                    else
                    {
                        // With no action ready, non-party actors outside combat go to AIManager
                        // tracking; party actors, and everyone in combat, follow destinations and
                        // paths instead.
                        if (!combatMode && !Game1.currentGameState.partyActors.Contains(actor))
                        {
                            AIManager.I.trackingAI(actor);
                        }
                        else
                        {
                            // -Vector2.One is the no-destination sentinel. Reaching the
                            // destination exactly resets it, so the next path step can be taken.
                            if (actor.position == actor.destination)
                                actor.destination = -Vector2.One;
                            if (combatMode || (actor.ID == Game1.currentGameState.playerActorID))
                            {
                                // state.path is consumed from its end, so its last element is the
                                // next tile. A TileCoordAndRot entry also sets facingRot unless
                                // turnPerMove is -360.
                                if (actor.destination == -Vector2.One)
                                    if (actor.state.path.Count > 0)
                                    {
                                        actor.destinationTC = actor.state.path[actor.state.path.Count - 1];
                                        if (actor.movementAoE.turnPerMove != -360)
                                            if (actor.state.path[actor.state.path.Count - 1].GetType() == typeof(TileCoordAndRot))
                                                actor.facingRot = ((TileCoordAndRot)actor.state.path[actor.state.path.Count - 1]).rot;
                                        actor.state.path.RemoveAt(actor.state.path.Count - 1);
                                    }

                                if (actor.destination != -Vector2.One)
                                {
                                    // movementInputs gets the raw offset to the destination, not a
                                    // unit vector: from (2, 3) to (3, 3) it is (1, 0). Party
                                    // actors other than the player get no inputs here outside
                                    // combat.
                                    Vector2 movementToMake = actor.destination - actor.position;
                                    actor.movementInputs = movementToMake;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Grid-mode player movement per frame. Fog and locations are refreshed when the tile
            /// reached by the pending movement differs from actor.positionTC, or when the current
            /// tile is still unknown. The fog table is indexed only after checkForZoneBounds
            /// returns false for that tile.
            /// </summary>
            private void playerActor_updateMovement(Actor actor, float elapsedTime)
            {
                TileCoord tUnderPlayer = actor.positionTC;
                if (!checkForZoneBounds(ref tUnderPlayer))
                    if (new TileCoord(actor.position + actor.movement) != actor.positionTC || !Game1.currentGameState.zoneFogOfWar[Game1.currentGameState.currentZoneName][actor.positionTC.X, actor.positionTC.Y].known)
                    {
                        playerActor_discoverFogOfWar(actor);
                        playerActor_discoverLocations(actor);
                    }

                // When shouldIUseSpecialPlayerOnlyMovementSystem returns true, nothing below runs
                // for this actor in this call.
                if (shouldIUseSpecialPlayerOnlyMovementSystem(actor))
                    return;


                // originTile is where the pending movement ends, dir is the input as a tile step,
                // and dest and dest2 are one and two steps beyond it.
                TileCoord originTile = new TileCoord(actor.position + actor.movement, true, false);
                TileCoord dir = new TileCoord(actor.movementInputs);
                TileCoord dest = originTile + dir;
                TileCoord dest2 = originTile + (dir * 2);


                bool go = true;

                // Outside combat, a held input chains another step onto one already in motion. It
                // needs non-zero inputs, no mount, no busy timer or action delay, and a movement
                // vector that is non-zero yet under 0.5 on both axes.
                if (!combatMode)
                {


                    //If the player is trying to move:
                    if (actor.movementInputs != Vector2.Zero && 
                        actor.mountedOn == "" &&
                        actor.state.busyTimer <= 0 && delayUntilNextAction <= 0 &&
                        ((actor.movement.X != 0 || actor.movement.Y != 0) && Math.Abs(actor.movement.X) < 0.5f && Math.Abs(actor.movement.Y) < 0.5f))
                    {
                        Vector2 originalMovement = actor.movement;

                        //if diagonal, make sure it won't result in a corner cuddle:
                        if (dir.X != 0 && dir.Y != 0)
                        {
                            // A diagonal step ends the call unless both orthogonal neighbours of
                            // originTile are occupiable, so the actor cannot slip between two
                            // blocked tiles touching at a corner. The early return also skips the
                            // boat-zone check below.
                            TileCoord TestTile1 = originTile + new TileCoord(dir.X, 0);
                            TileCoord TestTile2 = originTile + new TileCoord(0, dir.Y);
                            if (!(isTileOccupiable(ref actor.movementAoE, originTile, TestTile1, true, 10f, ""))) return;
                            if (!(isTileOccupiable(ref actor.movementAoE, originTile, TestTile2, true, 10f, ""))) return;
                        }

                        // dest must be occupiable, and dest2 is tested too with a different flag,
                        // before dir is added. Movement (0.3, 0) with input (1, 0) becomes (1.3,
                        // 0).
                        if (isTileOccupiable(ref actor.movementAoE, originTile, dest, true, 10f, "") && isTileOccupiable(ref actor.movementAoE, originTile, dest2, false, 10f, ""))
                        {
                            
                            actor.movement += dir.ToVector2();
                        }
                    }

                }

                // In a boat zone outside combat, an idle, stationary player on a tile it cannot
                // occupy is relocated once delayUntilNextAction is -4 or lower. Resetting it to -1
                // keeps this check off until the value is back at -4 or below.
                if (!combatMode)
                    if (z.boatZone)
                        if (actor.movement == Vector2.Zero)
                            if (actor.state.busyTimer <= 0)
                                if (delayUntilNextAction <= -4)
                                    if (!isTileOccupiable(actor, actor.positionTC, true))
                                    {
                                        forceRelocateActor(actor, false, false, false);
                                        delayUntilNextAction = -1;
                                    }

            }

            /// <summary>
            /// This function makes the PC discover fog of war around an actor or a given position.
            /// </summary>
            public void playerActor_discoverFogOfWar(Actor actor = null, TileCoord posOverride = null, float anglePerLookOverride = 0f, float bonusMaxRange = 0, bool displayRevealFX = true)
            {
                // Reveals fog around actor.position, or posOverride when given, by casting rays
                // all round. It does nothing when the zone has no fog, when neither position
                // source is given, or when the current zone has no fog memory table.
                if (!z.fogOfWar)
                    return;

                // posOverride wins over the actor's position when both are given.
                Vector2 pos = Vector2.Zero;
                if (actor != null)
                    pos = actor.position;
                if (posOverride != null)
                    pos = posOverride.ToVector2();
                if (actor == null && posOverride == null)
                    return;

                if (!Game1.currentGameState.zoneFogOfWar.ContainsKey(Game1.currentGameState.currentZoneName))
                    return;

                bool discoveredANewTile = false;

                // The start point passes through checkForZoneBounds by reference before being cast
                // to int for indexing, and its own tile is marked known.
                checkForZoneBounds(ref pos);
                Game1.currentGameState.zoneFogOfWar[Game1.currentGameState.currentZoneName][(int)pos.X, (int)pos.Y].known = true;

                float maxRange = Globals.MAX_TILE_RANGE_TO_REVEAL_FOG + bonusMaxRange;
                // Rays are 45 degrees apart by default (8 rays),
                // PLAYER_ANGLE_PER_REVEAL_FOG_DEGREES apart for the player actor, and
                // anglePerLookOverride apart whenever that is non-zero. An override of 30 gives 12
                // rays, at 0, 30, and so on up to 330.
                float anglePerLook = 45;
                if (actor != null)
                    if (actor.ID == Game1.currentGameState.playerActorID)
                        anglePerLook = Globals.PLAYER_ANGLE_PER_REVEAL_FOG_DEGREES;
                if (anglePerLookOverride != 0)
                    anglePerLook = anglePerLookOverride;

                GameState.TileMemory[,] mem = Game1.currentGameState.zoneFogOfWar[Game1.currentGameState.currentZoneName];

                for (float angle = 0; angle < 360; angle += anglePerLook)
                {
                    Vector2 adir = Vector2.Zero;
                    adir.X = (float)Math.Cos((double)MathHelper.ToRadians(angle));
                    adir.Y = (float) Math.Sin((double)MathHelper.ToRadians(angle));

                    // Each ray marks only the single tile that searchLineOfSightOrEffect returns
                    // for that direction, with maxRange as its range, not every tile crossed. A
                    // tile becoming known for the first time sets newFogOfWarDiscovered and, when
                    // displayRevealFX is set and the zone shows fog, queues a fade effect there.
                    TileCoord tempTarget = searchLineOfSightOrEffect(pos, adir, true, false, false, false, maxRange, false, true);
                    if (!checkForZoneBounds(ref tempTarget))
                    {
                        {
                            if (!mem[tempTarget.X, tempTarget.Y].known)
                            {
                                InputManager.I.newFogOfWarDiscovered = true;
                                if(displayRevealFX)
                                if (z.showFogOfWar)
                                    Camera.addFXtoQueue("fx_darkenedTileFade", tempTarget.ToVector2(), "White");
                            }

                            mem[tempTarget.X, tempTarget.Y].known = true;
                        }
                    }
                }
            }



            /// <summary>
            /// Re-evaluates every location in the current zone against the actor.
            /// distanceFactorsIntoPositionFReq ends true when the location should be hidden. A
            /// location stays or becomes discovered only if it is already discovered, or
            /// discoverable within distAllowance tiles, and its fReq formula also evaluates above
            /// 0.
            /// </summary>
            private void playerActor_discoverLocations(Actor actor)
            {
                if (!Game1.currentGameState.locations.ContainsKey(z.ID))
                    return;

                foreach (Location l in Game1.currentGameState.locations[z.ID].Values)
                {
                    bool distanceFactorsIntoPositionFReq = true;
                    if (l.discovered)
                        distanceFactorsIntoPositionFReq = false;
                    // distAllowance is 99 tiles, or 103 for ports; a discoverable port 101 tiles
                    // away whose fReq gives 1 is discovered.
                    float distAllowance = 99; //this distance will always be revealed from a substantial range anyway, or ignored in the discovery process
                    if (l.port)
                        distAllowance += 4;
                    if (l.xy.distanceInTiles(actor.positionTC) <= distAllowance && l.discoverable)
                    {
                        distanceFactorsIntoPositionFReq = false;
                    }

                    if (!distanceFactorsIntoPositionFReq)
                        if (l.fReq.calculate(actor, actor, 0, false, 0, l.xy) <= 0)
                            distanceFactorsIntoPositionFReq = true;

                    // First discovery grants explore fame from discoveryFameMod truncated to int,
                    // bumps the grove and port counters by tag and port flag, and unburies the
                    // location-property items on its tile.
                    if (!distanceFactorsIntoPositionFReq)
                    if(!l.discovered)
                    {
                        l.discovered = true;
                        Game1.currentGameState.modFame("explore", (int) (0 + l.discoveryFameMod), true);
                        if (l.tags.Contains("grove"))
                            Game1.currentGameState.modGlobalVar("grovesDiscovered", 1);
                        if (l.port)
                            Game1.currentGameState.modGlobalVar("portsDiscovered", 1);

                        foreach(Item item in getTile(l.xy).getAllItemsWithProperty(ItemType.specialProperty.location))
                            item.buried = false;
                    }

                    // A location failing the test is marked undiscovered even if it was discovered
                    // before. When it lies within 50 tiles of the actor, its location-property
                    // items are buried again.
                    if (distanceFactorsIntoPositionFReq)
                        {
                            l.discovered = false;
                            if (l.xy.distanceInTiles(actor.positionTC) < 50)
                                foreach (Item item in getTile(l.xy).getAllItemsWithProperty(ItemType.specialProperty.location))
                                    item.buried = true;
                        }
                }
            }



            /// <summary>
            /// Advances the world one step after the player acts or moves outside combat. It
            /// returns early on game over, with no player, or while delayUntilNextAction is
            /// positive; in combat, only the actors' updated flags are reset.
            /// </summary>
            public void nonCombat_playerActedOrMoved(bool playerMoved_override = false)
            {
                if(checkForGameOver() || getPlayer() == null)
                    return;

                if (delayUntilNextAction > 0)
                    return;

                bool realtimeMode = Game1.currentGameState.isItRealtimeMode();

                foreach (Actor actor in z.actors.Values)
                    actor.updated = false;

                if (!combatMode)
                {
                    //Actors between the player and here may have noticed the player's movement at the end of the last frame. If they haven't yet started moving, the player is allowed to adjust
                    //their destination while these actors are "thinking", so that they can walk towards the destination by the time that the player should be in combat mode, if they walk into aggro range.
                    NPCTurn_ASAP_nonCombat = true;

                    // playerMoved is true when the player's movement is zero and no override is
                    // passed; it selects 30 rather than 10 as each actor's effect tick below.
                    bool playerMoved = getPlayer().movement == Vector2.Zero && !playerMoved_override;

                    if (!realtimeMode)
                    {
                        // Turn-based mode: actors that are not incapacitated regenerate and take
                        // status ticks, and incapacitated party members may be revived.
                        foreach (Actor actor in z.actors.Values)
                        {
                            if (!actor.incapacitated)
                            {
                                actor.updatedAI = false;

                                if (!z.boatZone)
                                {
                                    // Passive regeneration of 0.5 HP and 0.25 MP needs the actor
                                    // idle and free of stun, poison and burn, and skips boat actor
                                    // types. Regen and warmth add 1 HP and 1 MP on top under the
                                    // same idle and status conditions.
                                    if (actor.state.busyTimer <= 0)
                                        if (actor.getActorValue("stun") <= 0 && actor.getActorValue("poison") <= 0 && actor.getActorValue("burn") <= 0)
                                        {
                                            if (!Data.actorTypes_array[actor.actorTypeIDnum].iAmABoat)
                                            {
                                                actor.modifyAV("HP", 0.5f);
                                                actor.modifyAV("MP", 0.25f);
                                            }

                                            if (actor.getActorValue("regen") > 0)
                                                actor.modifyAV("HP", 1);
                                            if (actor.getActorValue("warmth") > 0)
                                                actor.modifyAV("MP", 1);
                                        }

                                    // Poison and burn each remove 0.5 HP only while HP is above 2,
                                    // so they stop once HP is 2 or less; decay removes 8
                                    // regardless.
                                    if (actor.getActorValue("HP") > 2)
                                    {
                                        if (actor.getActorValue("poison") > 0)
                                            actor.modifyAV("HP", -0.5f);
                                        if (actor.getActorValue("burn") > 0)
                                            actor.modifyAV("HP", -0.5f);
                                    }
                                    if (actor.getActorValue("decay") > 0)                                    
                                        actor.modifyAV("HP", -8);
                                }

                                // Pressure-reacting items on the actor's tile react when
                                // canCausePressureReactions allows it, in boat zones too.
                                List<Item> itemsHere = z.getTileAt(actor.ID).getAllItemsWithProperty(ItemType.specialProperty.reactsToPressure);
                                if (actor.canCausePressureReactions())
                                {
                                    foreach (Item item in itemsHere)
                                        item.react(Element.pressureMoveAcross, (int)actor.position.X, (int)actor.position.Y);
                                }
                            }
                            else if (Game1.currentGameState.partyActors.Contains(actor))
                            {
                                // An incapacitated party member that is stationary, and whose
                                // animator reports it may attack, is revived when within 2 tiles
                                // of the player or holding preserve. Without preserve it then gets
                                // the stun effect with arguments 1 and 40; with preserve, the
                                // preserve effect is spent instead.
                                if (actor.movement == Vector2.Zero)
                                    if (actor.animator.isItTimeToAttackYet())
                                        if (actor.positionTC.distanceInTiles(getPlayer().positionTC) <= 2 || actor.getActorValue("preserve") > 0)
                                        {
                                            actor.applyAVEffect(new ActorValueEffect("", "revive", 1, -2));
                                            if (actor.getActorValue("preserve") <= 0)
                                                actor.applyAVEffect("stun", 1, 40);
                                            else
                                                actor.removeAVEffect("", false, "preserve");

                                        }
                            }

                            // Runs for every actor in the zone, incapacitated or not.
                            if(playerMoved)
                                actor.updateActiveEffects(30);
                            else
                                actor.updateActiveEffects(10);
                        }


                        // In a boat zone, the player's fleet is ticked as well. Non-player boats
                        // update effects, regen heals a boat by 1 HP, and each crew member is
                        // revived if down, regains 0.5 HP and 0.25 MP, ticks effects and receives
                        // cure.
                        if (z.boatZone)
                        {
                            if (FleetManager.I.getPlayerFleet() != null)
                            {
                                foreach (Actor boat in FleetManager.I.getPlayerFleet().getBoats())
                                {
                                    if (boat.ID != Game1.currentGameState.playerActorID)
                                        boat.updateActiveEffects(10);

                                    if (boat.getActorValue("regen") > 0)
                                        boat.modifyAV("HP", 1);

                                    foreach(Actor crew in boat.crew)
                                    {
                                        if (crew.incapacitated)
                                            crew.applyAVEffect("revive", 1);
                                        crew.modifyAV("HP", 0.5f);

                                        crew.modifyAV("MP", 0.25f);
                                        crew.updateActiveEffects(10);
                                        crew.applyAVEffect("cure", 1);
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // Realtime mode skips regeneration and status ticks and only revives
                        // nearby incapacitated party members, using 2 instead of 40 for the stun.
                        foreach (Actor actor in Game1.currentGameState.partyActors)
                        {
                            if (actor.incapacitated)
                                if (actor.movement == Vector2.Zero)
                                    if (actor.animator.isItTimeToAttackYet())
                                        if (actor.positionTC.distanceInTiles(getPlayer().positionTC) <= 2 || actor.getActorValue("preserve") > 0)
                                        {
                                            actor.applyAVEffect(new ActorValueEffect("", "revive", 1, -2));
                                            if (actor.getActorValue("preserve") <= 0)
                                                actor.applyAVEffect("stun", 1, 2);
                                            else
                                                actor.removeAVEffect("", false, "preserve");

                                        }
                        }
                    }
                    // Clears the reactions recorded for the previous turn.
                    actorReactionsThisTurn.Clear();


                    if (InputManager.I.currentMode == InputManager.gameMode.travel)
                    {
                        Game1.currentGameState.returnMissingPartyMembers(1, false);
                    }

                    // Inside this non-combat branch the condition reduces to turn-based mode,
                    // which advances timers by 10 once. Then advanceToNextTimer(0, -1, false)
                    // repeats until it returns false.
                    if (!realtimeMode || combatMode)
                    {
                        advanceToNextTimer(10, 10, true);
                    }

                    while (advanceToNextTimer(0, -1, false))
                    {

                    }

                        safe = false;

                        // Fog is revealed around the player, then the zone's area triggers are
                        // checked. A trigger runs when the player is moving, or on every step if
                        // flagged triggerForEveryStepInArea, provided checkIfActorTriggers accepts
                        // the player. The index loop rereads z.triggers.Count, so triggers added
                        // during execution are checked in the same pass.
                        if (Game1.currentGameState.playerActorID != "" && z.actors.ContainsKey(Game1.currentGameState.playerActorID))
                        {
                            playerActor_discoverFogOfWar(z.actors[Game1.currentGameState.playerActorID]);
                            for(int i = 0; i < z.triggers.Count; i++) //location triggering triggers
                            {
                                Trigger t = z.triggers[i];

                                if (z.actors[Game1.currentGameState.playerActorID].movement != Vector2.Zero || t.triggerForEveryStepInArea)
                                    if (t.checkIfActorTriggers(z.actors[Game1.currentGameState.playerActorID]))
                                        t.executeTrigger(z.actors[Game1.currentGameState.playerActorID]);
                            }

                        }

                        bool updateCamera = true;
                        // On the boat overworld, the global tOverworldEveryTile trigger runs on
                        // each step where its requirement formula evaluates above 0 for the
                        // player.
                        if(z.boatZone)
                            if(z.overworld)
                            if (Data.globalTriggers["tOverworldEveryTile"].reqFormula.calculate(getPlayer(), getPlayer()) > 0)
                                Data.globalTriggers["tOverworldEveryTile"].executeTrigger(getPlayer());

                        // The help gem cooldown counts down by 10 on each non-combat step.
                        Game1.currentGameState.ticsUntilHelpGemIsUsable -= 10;
                }
            }
        }
}
