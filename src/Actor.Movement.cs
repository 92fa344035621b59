#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion



namespace Tactics
{
    /// <summary>
    /// A data type representing all data and logic pertninent to a creature/character in the game.
    /// </summary>
    public partial class Actor
    {
        public float boat_getMoveSpeed(Vector2 movementToCompare, float moveCost, float crewMorale, float windRot, bool checkFleet, float bonusSpeedMod = 0f)
        {
            float initial_speed = 0, bonusSpeed = 0;
            if (getActorValue("crewless", true) > 0) //if boat is crewless, it will go super slow
                return 0.8f;
            if (!ZoneManager.I.z.wind)
                windRot = -360;
            float sailLevel = getActorValue("moveDistance"); //0 to 3, ex 0=no sail, 1 = partial,etc
            float downwindBonus = getActorValue("downwind");
            float upwindBonus = getActorValue("upwind");
            initial_speed = 1 + sailLevel * 0.2f; // 1.0 - 1.4, i.e 0%-40% faster at sail full
            bonusSpeed = (bonusSpeedMod + getActorValue("bonusSpeed")) * 0.2f;
            initial_speed += bonusSpeed; // 1.6 max regular
            float beamWindRot = Data.getNearestRot(Data.Vector2ToAngle(movementToCompare), 45, -360);
            float currentWindAngle = System.Math.Abs(Data.AngleDifference(beamWindRot, windRot));
            float sailRotModifier = 0;
            if (windRot != -360) // no wind
            {
                float dBonus = (1 + downwindBonus) / 10; // 0-50% bonus as string
                float uBonus = (0 + upwindBonus) / 10;  // 0-50% as string
                if (currentWindAngle == 0) //downwind
                    sailRotModifier += dBonus * 2.45f;
                else if (currentWindAngle == 45) //downwind
                    sailRotModifier += dBonus * 1.95f;
                else if (currentWindAngle == 90) //90 deg from wind
                    sailRotModifier += dBonus * 1.0f;
                else if (currentWindAngle == 135) // into the 'back doors' effectively
                    sailRotModifier += dBonus * 0.75f;
                else if (currentWindAngle == 180) //directly facing wind
                    sailRotModifier += dBonus * 0f;
                if (currentWindAngle == 0)
                    sailRotModifier += uBonus * 0f;
                if (currentWindAngle == 45)
                    sailRotModifier += uBonus * .5f;
                else if (currentWindAngle == 90)
                    sailRotModifier += uBonus * 1f;
                else if (currentWindAngle == 135)
                    sailRotModifier += uBonus * 1.5f;
                else if (currentWindAngle == 180) //directly facing wind
                    sailRotModifier += uBonus * 2f;
                if (currentWindAngle == 180)
                    sailRotModifier += -.25f * (1 - uBonus); // slow progress into the wind according to upwind string, from 0 to -25%
            }
            if (Game1.currentGameState.currentWeather != WeatherType.none)
                sailRotModifier += -0.10f;

            initial_speed *= 1 + (crewMorale / 100) * 0.25f; //crew morale raises sail efficiency from 0 to 25% according to crew morale (0.75 min) from 0 to 100
            initial_speed += sailRotModifier;

            if (!controllable)
                if (Data.actorTypes_array[actorTypeIDnum].movementType != "deepwater_boat")
                    initial_speed += -0.5f; //move with tide
            if (moveCost > 1)
                initial_speed *= 0.5f; //moving through storm = 50% slower.
            if (checkFleet) //now we deal with fleets moving together. If the fleet is moving straight, it's fine. If boats are turning toward wind, they slow down what their making into.
            {
                if (FleetManager.I.getFleet(this) != null)
                {
                    foreach (Actor boat in FleetManager.I.getFleet(this).getBoats())
                    {
                        if (ID == boat.ID) { /*When we grab a boat in a fleet, the fleet feeds it all of it's boats and this runs. So don't do anything if 'ID' is actually itself.*/ }
                        else
                        {
                            boat.removeAVEffect("", false, "bonusSpeed"); //Make sure this variable is null so this doesnt compound itself fast.
                            float boatSpeed = boat.boat_getMoveSpeed(movementToCompare, moveCost, crewMorale, windRot, false, bonusSpeedMod + getActorValue("bonusSpeed"));
                            if (boatSpeed < initial_speed)
                                initial_speed = boatSpeed;
                        }
                    }
                }
            }
            return initial_speed;
        }

        /// <summary>
        /// Gets a final computed Movement Speed value, taking into account specific speed boosters allowed for
        /// combat only, regular movement, etc, depending on usage.
        /// </summary>
        public float getCurrentMoveSpeed(float moveCost)
        {
            bool realtimeMode = Game1.currentGameState.isItRealtimeMode();
            float bonusMoveSpeed = getActorValue("bonusSpeed", false);
            float actualSpeed = movementSpeed + bonusMoveSpeed;
            if (bonusMoveSpeed > 0)
                if (movement.X != 0 && movement.Y != 0)
                    actualSpeed *= 0.9f; // No free diagonal movement for 'Dash' effect status.

            if (ZoneManager.I.combatMode && !movementAoE.teleporting) // combat speed boosters, at least for non-boats
                actualSpeed = 6f;
            if (ignoreMoveCostSpeedChangeTimer <= 0f)
            {
                if (moveCost > 1 && animator.animationName != "jump" && !movementAoE.teleporting && !movementAoE.airborne)
                    actualSpeed = System.Math.Max(0.1f, actualSpeed - moveCost * Globals.MOVE_COST_MOVEMENT_SPEED_MULT); // lose out on a decent chunk of speed if you're in a storm. Bad?
                // Jump Actor (40 actual speed) = (40 - moveCost * 0.7) = 39.126 when you're going through a storm. I think it looks sort of strange.
                if (isClimbing() == true)
                    actualSpeed = System.Math.Max(0.1f, actualSpeed - 1f);
            }

            if (!ZoneManager.I.combatMode && Data.actorTypes_array[actorTypeIDnum].iAmABoat)
            {
                if (controllable)
                    actualSpeed = boat_getMoveSpeed(movement, moveCost, Game1.currentGameState.crewMorale, Game1.currentGameState.windRot, checkFleet: true);
                else
                    actualSpeed = boat_getMoveSpeed(movement, moveCost, 75, Game1.currentGameState.windRot, checkFleet: false); //Computer controlled boats, both outside combat combat modes, can't have much morale. Beings works for them.
            }
            if (this.tempMovementSpeed != 0)
                actualSpeed = tempMovementSpeed;
            if (realtimeMode)
                if (!controllable)
                    actualSpeed *= 1f; // After playtesting the speed slow down on boats, most 'AI boats', or policy boats, still felt too slow. Could change depending on remaining gameplay.
            return actualSpeed;
        }

        public float getCurrentJumpSpeed()
        {
            bool realtimeMode = Game1.currentGameState.isItRealtimeMode();
            float actualSpeed = movementSpeed + getActorValue("bonusSpeed", false);
            if (realtimeMode)
                if (!controllable)
                    actualSpeed *= 1f; // After playtesting the speed slow down on boats, most 'AI boats', or policy boats, still felt too slow. Could change depending on remaining gameplay.
            if (this.tempMovementSpeed != 0)
                actualSpeed = tempMovementSpeed;
            return actualSpeed;
        }

        public void setTempMovementSpeed(float setTo)
        {
            this.tempMovementSpeed = setTo;
        }

        public void animateMovement()
        {
            #region ADDITIONAL ANIMATION REQUIREMENTS COME HERE
            // The dead animation plays once and holds its end (loops 0, no idle after), so it
            // stays past its attack keyframe: combat waits on a fallen actor only while it falls.
            if (incapacitated)
                animator.Animate(getAnim("dead"), 1, 0, false, false, 0, false);
            #endregion

            if (state.busyTimer > 0) //Cutscene anim
            {
                if (movement == Vector2.Zero)
                    if (animator.animationName == getAnim("walk"))
                        animateIdle();
                return;
            }
            if (this.mountedOn != "")
            {
                Actor mountedOnActor = ZoneManager.I.getActor(mountedOn);
                if (mountedOnActor != null)
                {
                    int mountedOnActorTypeIDnum = mountedOnActor.actorTypeIDnum;
                    if (Data.actorTypes_array[mountedOnActorTypeIDnum].mountedAlwaysShareFacingRot)
                        this.facingRot = mountedOnActor.facingRot;
                    if (Data.actorTypes_array[mountedOnActorTypeIDnum].mountedForceAnim != "")
                        if (Data.getNearestRot(mountedOnActor.facingRot, 90) == Data.getNearestRot(this.facingRot, 90))
                        {
                            animator.Animate(Data.actorTypes_array[mountedOnActorTypeIDnum].mountedForceAnim, 1f, 0, false, false, -1, true);
                            return;
                        }
                }
            }
            if (getActorValue(Data.avIndex_drowning) > 0 && getAnim("drowning") != "")
            {
                animator.Animate(getAnim("drowning"), 1f, 0, false, false, -1, true); animator.stopAtNearestStoppableKeyframe("");
            }
            else if (getActorValue("sleep") > 0)
            {
                animator.Animate(getAnim("sleep"), 1f, 0, false, false, -1, true); animator.stopAtNearestStoppableKeyframe("");
            }
            else if (getActorValue("frozen") > 0 && getAnim("frozen") != "")
            {
                animator.Animate(getAnim("frozen"), 1f, 0, false, false, -1, true); animator.stopAtNearestStoppableKeyframe("");
            }
            else if (getActorValue("stun") > 0 && getAnim("stun") != "")
            {
                animator.Animate(getAnim("stun"), 1f, 0, false, false, -1, true); animator.stopAtNearestStoppableKeyframe("");
            }
            else if (movement != Vector2.Zero)
            {
                animator.tryStoppingAnimation = false;
                if (isBeingPushed())
                {
                    if (!isControllable() || (ZoneManager.I.combatMode && ZoneManager.I.currentTurn != ID))
                    {
                        animator.Animate(getAnim("pain"), 1f, 0, true, false, -1, true); state.busyTimer = .2f;
                    }
                    else animator.tryStoppingAnimation = true;
                }
                else
                {
                    if (System.Math.Abs(movement.X) >= 2 || System.Math.Abs(movement.Y) >= 2)
                    {
                        float theMove = movement.Length();
                        float speed = getCurrentJumpSpeed();
                        animator.Animate(getAnim("jump"), speed / theMove / 3, 0, true, false, 0, true); state.busyTimer = theMove / speed + .15f;
                        if (speed > 30)
                            state.busyTimer = 0;
                        facingRot = this.getDirectionToFace(movement);
                    }

                    else if (isClimbing())
                    {
                        if (getAnim("climb") != "")
                            animator.Animate(getAnim("climb"), 1, 0, false, false, -1, true);
                        else
                            animator.Animate(getAnim("walk"), 1, 0, false, false, -1, true);
                        facingRot = 270;
                    }

                    else if (animator.animationName != getAnim("pain"))
                    {
                        animator.Animate(getAnim("walk"), 1f, 0, false, false, -1, true);
                        if (mountedOn != "")
                        {
                            Actor mountedOnActor = ZoneManager.I.getActor(mountedOn);
                            if (mountedOnActor != null)
                                facingRot = mountedOnActor.facingRot;
                        }
                        else if (!Data.actorTypes_array[actorTypeIDnum].restrictedTurningInCombat || !ZoneManager.I.combatMode)
                        {
                            if (!Data.actorTypes_array[actorTypeIDnum].iAmABoat || movement.LengthSquared() > 0.2f) // Experimental attempt to fix camera reveal issue w/ up angles.
                                facingRot = getDirectionToFace(movement);
                        }
                        else
                        {
                            float n = getDirectionToFace(movement);
                            if (movement == Vector2.Zero)
                                n = this.getDirectionToFace(movementInputs);
                            float ang = Data.AngleDifference(this.facingRot, n);
                        }
                    }
                }
            }
            else
            { // no movement, so, we are in idle mode
                if (state.facingRotAfterFinishedMoving != -360)
                {
                    this.facingRot = state.facingRotAfterFinishedMoving;
                    state.facingRotAfterFinishedMoving = -360;
                }
                if (getActorValue(Data.avIndex_charging) > 0)
                    animator.Animate(getAnim("charge"), 1f, 0, false, false, -1, true);
                else if (getActorValue(Data.avIndex_casting) > 0)
                    animator.Animate(getAnim("cast"), 1f, 0, false, false, -1, true);
                else if (isIdleAnimating() == true && isCritical() && state.busyTimer <= 0)
                    animator.Animate(getAnim("critical"), 1f, 0, false, false, -1, true); // crit loop
                animator.stopAtNearestStoppableKeyframe(getAnim("pain"), true);
                if (dontInterruptAnimationWithAnimateIdle_timer <= 0)
                    animator.stopAtNearestStoppableKeyframe("");
            }
            if (Globals.platformerMode)
                if (!ZoneManager.I.getTile(positionTC).hasAnyItemsWithProperty(ItemType.specialProperty.climbAnim,null))
                    if (!isOnGround())
                        if (this.pform_veloc.X > 0)
                            this.facingRot = 0;
                        else if (this.pform_veloc.X < 0)
                            this.facingRot = 180;
        }

        public void cancelOnMoveActions()
        {
            if (getActorValue(Data.avIndex_charging) > 0 || getActorValue(Data.avIndex_casting) > 0)
                if (ZoneManager.I.z.clearChargingActTimers(this.ID))
                {
                    this.removeAVEffect("", false, "charging");
                    this.removeAVEffect("", false, "casting");
                    if (ZoneManager.I.combatMode)
                        Tactics.UI.UIManager.I.addDamageNumber("Canceled!", position);
                }
            if (this.mountedBy != "")
            {
                Actor mountedByActor = ZoneManager.I.getActor(this.mountedBy);
                if (mountedByActor != null)
                    mountedByActor.cancelOnMoveActions();
            }
        }
        /// <summary>
        /// This function deals with the 'destination' variable. Destination can theoretically be any tile which is a nested a value NOT -1,-1 in the Actor class.
        /// Mostly, to be used for actual movement using a input variable 'movement'. Occasionally, this demands regular use per Actor, in which case the destination
        /// would be mostly undone in this function after reaching the intended movement input or tile. This engine does not incorporate a true "Pathfinding" process to move
        /// via tile then defined tile at a time in realtime, but it could be theoretically used with the AI to create a papery-process wait and move system.
        /// </summary>
        public void move()
        {
            if (destination != -Vector2.One)
            {
                TileCoord newDest = ZoneManager.getDirectionToTC(positionTC, destinationTC);
                movementInputs = newDest.ToVector2();
                if ((aiTarget != ID && aiTarget != "") || position + movementInputs == destination)
                    destination = -Vector2.One;

                if (!ZoneManager.I.isTileOccupiable(this, positionTC + movementInputs))
                { // try x
                    movementInputs.X = 0;
                    if (!ZoneManager.I.isTileOccupiable(this, positionTC + movementInputs))
                    { // try y
                        movementInputs = newDest.ToVector2();
                        movementInputs.Y = 0;
                        if (!ZoneManager.I.isTileOccupiable(this, positionTC + movementInputs))
                        { // nothin works; stop
                            movementInputs = Vector2.Zero;
                            turnsSpentUnableToMove++;
                        }
                    }
                }
            }
            else
                movementInputs = Vector2.Zero;
        }

        public void move(float x, float y)
        {
            destination = position + new Vector2(x, y);
            move();
        }

        public void walkForward(float maxDist)
        {
            walkNow(getFacingDirection_Vector2(), maxDist);
        }

        public void walkNow(Vector2 dir, float maxDist)
        {
            TileCoord walkTo = ZoneManager.I.searchLineOfSightOrEffect(position, dir, true, true, true, false, maxDist);
            walkTo -= dir;
            if (ZoneManager.I.isTileOccupiable(this, walkTo, true))
                movement = walkTo.ToVector2() - position;
        }

        public bool canMove(int x, int y)
        {
            if (ZoneManager.I.isTileOccupiable(this, positionTC + new TileCoord(x, y)))
                return true;
            return false;
        }

        public bool canMove(Vector2 v)
        {
            return canMove((int)v.X, (int)v.Y);
        }

        public bool canMoveForward()
        {
            return canMove(getFacingDirection_Vector2());
        }

        public bool setPosition(TileCoord xy, bool onlyIfOccupiable = true, bool adjustTailParts = false)
        {
            return setPosition((float)xy.X, (float)xy.Y, onlyIfOccupiable, adjustTailParts);
        }

        public bool setPosition(float x = -1, float y = -1, bool onlyIfOccupiable = true, bool adjustTailParts = false)
        {
            if (x == -1)
                x = position.X;
            if (y == -1)
                y = position.Y;
            bool b = true;
            if (onlyIfOccupiable)
                if (!ZoneManager.I.isTileOccupiable(this, new TileCoord((int)x, (int)y)))
                    b = false;
            if (b)
            {
                Vector2 difference = new Vector2(x, y) - position;
                position += difference;
                if (adjustTailParts)
                {
                    foreach (string key in bodyParts.Keys)
                        if (bodyParts[key].trailBehind != -1)
                            bodyParts[key].offset += difference;
                }
            }
            return b;
        }

        public void moveRandom(float chance, bool dontMoveIntoRoughTerrain = true, int XYleashDist = -1) // only works on X,Y atm w/ leash
        {
            if (Game1.random.Next(100) < chance * 100f)
            {
                float x = 0;
                float y = 0;
                float a = 1; if (Game1.random.NextDouble() < .5) a = -1; // neg vs pos chance
                if (Game1.random.NextDouble() < 0.5) x = a; else y = a;
                destination = position + new Vector2(x, y);
                if (XYleashDist > 0)
                {
                    if (aiVarX <= 0 && aiVarY <= 0) // not assigned yet, use Origin
                    {
                        aiVarX = position.X;
                        aiVarY = position.Y;
                    }
                    if (destinationTC.distanceInTiles(new TileCoord(aiVarX, aiVarY)) > XYleashDist)
                        destination = position;
                }
                if (destination != position)
                    if (dontMoveIntoRoughTerrain)
                    {
                        if (ZoneManager.I.z.getTileAt(destination).getMoveCost() > 1)
                            destination = position + new Vector2(-x, -y);
                        if (ZoneManager.I.z.getTileAt(destination).getMoveCost() > 1)
                            destination = position + new Vector2(y, x);
                        if (ZoneManager.I.z.getTileAt(destination).getMoveCost() > 1)
                            destination = position + new Vector2(-y, -x);
                        if (ZoneManager.I.z.getTileAt(destination).getMoveCost() > 1)
                            destination = position;
                    }
            }
            move();
        }

        public void faceRandom() { facingRot = Game1.random.Next(360); }

        public void move(Vector2 v) { destination = position + v; move(); }

        /// <summary>
        /// Returns proper facing rotation, unless no movement is specifee, in which case it returns original facingRot.
        /// include45DegStance includes 45 degree options (not really used?) which account for a sprite staying in the 90 degree angle versus swaying, and looking up and down.
        /// </summary>
        public float getDirectionToFace(Vector2 v)
        {
            float resultFacingRot = Data.getFacingRot(v, this.facingRot, Data.actorTypes_array[actorTypeIDnum].include45DegStance);
            if (resultFacingRot == -360)
                return this.facingRot;
            else
                return resultFacingRot;
        }

        public float getDirectionToFace(float x, float y) { return getDirectionToFace(new Vector2(x, y)); }
        /// <summary>
        /// A per rotation check which converts the facingRot variable into a valid unit direction. If an entity is facing 20 degrees, we can only
        /// go to 0 degrees from there. It can produce a variable for diagonals.
        /// </summary>
        /// <param name="facingRotMod">How much to modify the (new) direction per-check.</param>
        /// <param name="mult">How much the end result of passing facingRot through should be multiplied ultimately. Generally used in code to make the direction near an Actor on a flat grid 
        /// (which is all the 2d game is, but with effectively 2.69999 dimensions) a set amount of spaces (based on mult) out.</param>
        /// <param name="includeDiagonals">Whether this function can output values such as up/left, down/right by allowing two non-zero values for X,Y.</param>
        public Vector2 getFacingDirection_Vector2(float facingRotMod = 0, float mult = 1, bool includeDiagonals = false)
        {
            Vector2 facingDir = new Vector2(0, 0);
            float f = facingRot + facingRotMod;
            f += 360;
            f %= 360;
            if (includeDiagonals)
            {
                if (f > 315 || f <= 45) facingDir.X = 1;
                if (f > 225 && f <= 315) facingDir.Y = -1;
                if (f > 45 && f <= 135) facingDir.Y = 1;
                if (f > 135 && f <= 225) facingDir.X = -1;
                return facingDir * mult;
            }
            else
            {
                if (f > 315 || f <= 45) facingDir.X = 1;
                else if (f > 225 && f <= 315) facingDir.Y = -1;
                else if (f > 45 && f <= 135) facingDir.Y = 1;
                else facingDir.X = -1;
                return facingDir * mult;
            }
        }

        public Vector2 getFacingDirection_Vector2_override(float facingRotOverride = 0, float mult = 1)
        {

            Vector2 facingDir = new Vector2(0, 0);
            float f = facingRotOverride;
            f += 360;
            f %= 360;
            if (f > 315 || f <= 45) facingDir.X = 1;
            else if (f > 225 && f <= 315) facingDir.Y = -1;
            else if (f > 45 && f <= 135) facingDir.Y = 1;
            else facingDir.X = -1;
            return facingDir * mult;

        }

        public TileCoord getFacingDirection(float facingRotMod = 0)
        {
            Vector2 ret = new Vector2(0, 0);
            float f = facingRot + facingRotMod;
            f += 360;
            f %= 360;
            if (f > 315 || f <= 45) ret.X = 1;
            else if (f > 225 && f <= 315) ret.Y = -1;
            else if (f > 45 && f <= 135) ret.Y = 1;
            else ret.X = -1;
            return new TileCoord(ret);
        }

        private void updateTrailingParts(Vector2 movementThisUpdate)
        {
            List<string> trailPartKeys = new List<string>();
            bool isPart1 = true;
            int numOfTrailParts = 0;
            foreach (string key in bodyParts.Keys)
                if (bodyParts[key].trailBehind != -1)
                {
                    bodyParts[key].offset -= movementThisUpdate;
                    trailPartKeys.Add(key);
                    if (isPart1)
                    {
                        bodyParts[key].offset = Vector2.Zero;
                        isPart1 = false;
                    }
                    numOfTrailParts++;
                }
            if (trailPartKeys.Count == 0)
                return;
            float lengthVector = movementThisUpdate.Length();

            Vector2 vectorProjection = movementThisUpdate; // vector to use for circular mathematic arc
            for (int i = 0; i < trailPartKeys.Count; i++)
            {
                string key = trailPartKeys[i];
                Vector2 liedTo = Vector2.Zero;
                if (i != 0) // bring all into 'bodyParts.trailBehind' order in array (parts trailing) [0..1..2..3]...
                {
                    // we need to find the previous and next offset that's NOT this parts offset (because this part might be in spot 2 that's actually a part that caught up)
                    // i.e find trailing part index 0, 2 until 2 becomes 0, determined by index in list trailPartKeys.
                    int indexNotEqualToUp = i + 1; // part index, not trailPartKeys index
                    int indexNotEqualToDown = i - 1; // same
                    for (int j = i + 1; j < trailPartKeys.Count; j++)
                    {
                        if (bodyParts[trailPartKeys[j]].offset != bodyParts[key].offset) // if this part reaches 0 and overlaps with others partially, this may fix that memphis-negative
                        {
                            indexNotEqualToUp = j;
                            break;
                        }
                    }
                    for (int j = i - 1; j > 0; j--)
                    {
                        if (bodyParts[trailPartKeys[j]].offset != bodyParts[key].offset)
                        {
                            indexNotEqualToDown = j;
                            break;
                        }
                    }
                    liedTo = bodyParts[trailPartKeys[indexNotEqualToDown]].offset;
                    if (bodyParts[key].rotateWithConnectedTo)
                        if (i < trailPartKeys.Count - 1) // 1 past last
                            bodyParts[key].rotation = Data.Vector2ToAngle(liedTo - bodyParts[trailPartKeys[indexNotEqualToUp]].offset);
                        else // last trail part
                            bodyParts[key].rotation = Data.Vector2ToAngle(liedTo - bodyParts[key].offset);
                }
                else // isPart1 // revert to parent body part to simplify offset for most cirtical math
                {
                    if (bodyParts[key].rotateWithConnectedTo)
                    {
                        // we need to find the previous and next offset that's NOT this parts offset (because this part might be in spot 2 that's actually a part that caught up)
                        // i.e find trailing part index 0, 2 until 2 becomes 0, determined by index in list trailPartKeys.
                        int indexNotEqualToUp = i + 1; // part index, not trailPartKeys index //0
                        for (int j = i + 1; j < trailPartKeys.Count; j++)
                        {
                            if (bodyParts[trailPartKeys[j]].offset != bodyParts[key].offset) // if this part reaches 0 and overlaps with others partially, this may fix that memphis-negative
                            {
                                indexNotEqualToUp = j;
                                break;
                            }
                        }
                        if (i < trailPartKeys.Count - 1) // 1 past last
                            bodyParts[key].rotation = Data.Vector2ToAngle(bodyParts[key].offset - bodyParts[trailPartKeys[indexNotEqualToUp]].offset);
                        else // last trail part
                            bodyParts[key].rotation = Data.Vector2ToAngle(-bodyParts[key].offset);
                    }
                }
                if ((liedTo - bodyParts[key].offset).LengthSquared() >= Data.actorTypes_array[actorTypeIDnum].distBetweenTailParts)
                {
                    if (Data.actorTypes_array[this.actorTypeIDnum].tailPartsRespectGrid)
                    {
                        Vector2 goTo = liedTo - bodyParts[key].offset;
                        Vector2 offset_prePush = bodyParts[key].offset;
                        if (Math.Abs(goTo.X) < 0.01f || Math.Abs(goTo.Y) < 0.01f) { }
                        else
                        {
                            if (vectorProjection.X == 0 && vectorProjection.Y != 0)
                            {
                                goTo.Y = 0; lengthVector *= 2f;
                            }
                            else if (vectorProjection.Y == 0 && vectorProjection.X != 0)
                            {
                                goTo.X = 0; lengthVector *= 2f;
                            }
                        }
                        goTo.Normalize();
                        vectorProjection = goTo * lengthVector;
                        bodyParts[key].offset += vectorProjection;
                        lengthVector = vectorProjection.Length();
                        if ((offset_prePush.Y < liedTo.Y && bodyParts[key].offset.Y > liedTo.Y) || (offset_prePush.Y > liedTo.Y && bodyParts[key].offset.Y < liedTo.Y))
                            bodyParts[key].offset.Y = liedTo.Y;
                        if ((offset_prePush.X < liedTo.X && bodyParts[key].offset.X > liedTo.X) || (offset_prePush.X > liedTo.X && bodyParts[key].offset.X < liedTo.X))
                            bodyParts[key].offset.X = liedTo.X;
                    }
                    else // doesnt respect grid, simple geometry
                    {
                        Vector2 vectorProjection2 = liedTo - bodyParts[key].offset;
                        vectorProjection2.Normalize();
                        bodyParts[key].offset += vectorProjection2 * lengthVector;
                    }

                }
            }
            if (moveInwardToTailPart != -1)
                moveTowardTail();
        }

        /// <summary>
        /// Returns true if all body parts have reached the end of their trailing 'distance'.
        /// </summary>
        public bool bringTrailingPartsInward(float elapsedTime)
        {
            List<string> trailPartKeys = new List<string>();
            foreach (string key in bodyParts.Keys)
                if (bodyParts[key].trailBehind != -1)
                {
                    trailPartKeys.Add(key);
                }
            if (trailPartKeys.Count == 0)
                return false;
            float distToTravel = elapsedTime * movementSpeed;
            for (int i = 0; i < trailPartKeys.Count; i++) // trail index 0-end
            {
                string key = trailPartKeys[i];
                Vector2 leaderOffset = Vector2.Zero;
                if (i != 0)
                    leaderOffset = bodyParts[trailPartKeys[i - 1]].offset;
                Vector2 toLeader = leaderOffset - bodyParts[key].offset;
                Vector2 moveTowardsVector = toLeader;
                if (moveTowardsVector != Vector2.Zero) moveTowardsVector.Normalize();
                moveTowardsVector *= distToTravel;
                if (moveTowardsVector.Length() > toLeader.Length()) moveTowardsVector = toLeader;
                if (moveTowardsVector == Vector2.Zero && toLeader != Vector2.Zero || moveTowardsVector == toLeader)
                {
                    // reached end or unmovieResult (0), so force exact same position for last loose segment since it will pop in and out like a loose corn start
                    bodyParts[key].offset = Vector2.Zero;
                    // last trail part at last trail parent
                    if (i == trailPartKeys.Count - 1)
                        return true;
                }
                else
                    bodyParts[key].offset += moveTowardsVector;
            }
            return false;
        }

        public bool moveToTail() // post tail position
        {
            List<string> trailPartKeys = new List<string>();
            foreach (string key in bodyParts.Keys)
                if (bodyParts[key].trailBehind != -1)
                {
                    trailPartKeys.Add(key);
                }
            if (trailPartKeys.Count == 0)
                return false;
            if (bodyParts[trailPartKeys[trailPartKeys.Count - 1]].offset != Vector2.Zero)
            {
                this.movement = bodyParts[trailPartKeys[trailPartKeys.Count - 1]].offset;
                return false;
            }
            return true;
        }

        public bool moveTowardTail() // in game attempt to compound in and out tails each frame
        {
            List<string> trailPartKeys = new List<string>();
            foreach (string key in bodyParts.Keys)
                if (bodyParts[key].trailBehind != -1)
                {
                    trailPartKeys.Add(key);
                }
            if (trailPartKeys.Count == 0)
                return false;
            if (moveInwardToTailPart == -1)
                moveInwardToTailPart = 0;
            if (bodyParts[trailPartKeys[moveInwardToTailPart]].offset != Vector2.Zero)
                this.movement = bodyParts[trailPartKeys[moveInwardToTailPart]].offset;
            else
                moveInwardToTailPart++;
            for (int i = moveInwardToTailPart - 1; i > 0; i--) // trail index 0-end
            {
                if (i == 0)
                    bodyParts[trailPartKeys[i]].offset = Vector2.Zero;
                else
                {
                    if (moveInwardToTailPart < trailPartKeys.Count)
                        bodyParts[trailPartKeys[i]].offset = bodyParts[trailPartKeys[moveInwardToTailPart]].offset;
                }
            }
            if (bodyParts[trailPartKeys[trailPartKeys.Count - 1]].offset == Vector2.Zero)
            {
                moveInwardToTailPart = -1;
                return true;
            }
            return false;
        }

        public TileCoord getTailTC(int numPartsAwayFromTail = 0)
        {
            List<string> trailPartKeys = new List<string>();
            foreach (string key in bodyParts.Keys)
                if (bodyParts[key].trailBehind != -1)
                {
                    trailPartKeys.Add(key);
                }
            if (trailPartKeys.Count == 0)
                return this.positionTC;
            return new TileCoord(bodyParts[trailPartKeys[trailPartKeys.Count - 1 - numPartsAwayFromTail]].offset + position);
        }

        public void setTrailPartsPos(Vector2 pos, int startAtNumPart = 0)
        {
            List<string> trailPartKeys = new List<string>();
            foreach (string key in bodyParts.Keys)
                if (bodyParts[key].trailBehind != -1)
                {
                    trailPartKeys.Add(key);
                }
            if (trailPartKeys.Count == 0)
                return;
            for (int i = startAtNumPart; i < trailPartKeys.Count; i++) // trail index 0-end
            {
                string key = trailPartKeys[i];
                bodyParts[key].offset = pos;

            }
            updateTrailingParts(Vector2.Zero);
        }

        public void extendTailBackward(bool aestheticTailsOnly = true)
        {
            if (numOfTrailParts() > 0)
                if (!Data.actorTypes_array[actorTypeIDnum].multiPartCollisions || !aestheticTailsOnly)
                {
                    for (int i = 0; i < numOfTrailParts(); i++)
                        setTrailPartsPos(-getFacingDirection_Vector2(0, Data.actorTypes_array[this.actorTypeIDnum].distBetweenTailParts * (float)i * 2f), i); //Mult by 2 to prevent drawing collision issues. Tails don't have collisions.
                }
        }

        public int numOfTrailParts()
        {
            List<string> trailPartKeys = new List<string>();
            foreach (string key in bodyParts.Keys)
                if (bodyParts[key].trailBehind != -1)
                {
                    trailPartKeys.Add(key);
                }
            return trailPartKeys.Count;
        }

    }
}
