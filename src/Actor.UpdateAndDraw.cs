/*
 * Runs an actor's per-frame update and queues its sprites for drawing. Update counts down timers
 * and keeps a rider on its mount. It moves the actor along its remaining `movement` vector, never
 * past it, snaps the position when the move ends, and drives the lua and path AI. It then applies
 * HP, stun and immobility, hides party members stacked on one spot, and advances the animator.
 * Draw picks the sheet row, frame, flip and palettes, then queues the body sprite, a shadow and
 * each body part through DrawBodyPart. DrawBodyPart stores each part's position, rotation and
 * depth on the part, and parts connected to it read those stored values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
namespace Tactics
    {
    public partial class Actor
        {
        #region UPDATES AND DRAWS

        /// <summary>
        /// elapsedTime is in seconds. moveCost only reaches getCurrentMoveSpeed, and only while the
        /// actor is not jumping.
        /// </summary>
        public void Update(float elapsedTime, float moveCost)
            {
            // These countdowns run before the enabled check, so they keep expiring while the actor
            // is disabled; they go below zero and are tested against zero elsewhere.
            this.invisibleTimer -= elapsedTime;
            this.highlightTimer -= elapsedTime;
            this.ignoreCollisionsTimer -= elapsedTime;
            this.dontUpdateTimer -= elapsedTime;
            this.dontInterruptAnimationWithAnimateIdle_timer -= elapsedTime;
            this.keepWeaponsUnsheathedTimer -= elapsedTime;
            this.keepWeaponsSheathedTimer -= elapsedTime;
            this.showHPTimer -= elapsedTime;
            this.drawLightsEvenWhenInvisibleTimer -= elapsedTime;
            // Unlike the timers above, the lua wait timer counts up.
            this.luaWaitTimer += elapsedTime;

            // Facing is snapped to a multiple of 90 every update, even when the actor is disabled;
            // Draw repeats the same snap.
            if (Data.actorTypes_array[actorTypeIDnum].alwaysRoundFacingTo90) facingRot = Data.getNearestRot(facingRot, 90, -360);

            // A disabled actor stops here, so nothing below runs for it.
            if (!enabled) return;
            if (debugging) { Game1.debug_drawString(ID, this.ToString("[Actor]")); }
            // Realtime effects run before the `updated` guard, so they advance on every call,
            // including repeat calls.
            updateActiveEffects_realtime(elapsedTime);
            // Only the first call while `updated` is clear gets past this line and sets the flag;
            // later calls return here.
            if (updated) return; else updated = true;
            // Visibility is reset every pass. The party-stacking block below and Draw can set it
            // false again.
            if (!this.visible) this.visible = true; 

            bool realtimeMode = Game1.currentGameState.isItRealtimeMode();

            // A crewless actor of a type that dies when crewless is incapacitated, with its
            // current incapacitated state passed through.
            if (Data.actorTypes_array[actorTypeIDnum].dieWhenCrewless)
                if (this.getActorValue(Data.avIndex_crewless) > 0) this.becomeIncapped(this.incapacitated);

            // mountedOn holds the mount's ID; an empty string means the actor is not mounted. A
            // mount the zone cannot find is ignored.
            if (mountedOn != "")
                {
                Actor mountedOnActor = ZoneManager.I.getActor(mountedOn);
                if (mountedOnActor != null)
                    {
                    // The rider copies the mount's position each update, and the mount's movement
                    // area takes the rider's faction.
                    position = mountedOnActor.position;
                    mountedOnActor.movementAoE.faction = faction;
                    // The rider turns with the mount only while one of them is moving and it is
                    // neither charging nor casting, so a charging or casting rider keeps its own
                    // aim.
                    if (getActorValue(Data.avIndex_charging) <= 0 && getActorValue(Data.avIndex_casting) <= 0)
                        if (movement != Vector2.Zero || mountedOnActor.movement != Vector2.Zero)
                            facingRot = mountedOnActor.facingRot;
                    }
                }

            #region Reacting

            // The reacting flag stays set until the zone's delay before the next action has run
            // out.
            if (reacting)
                if (ZoneManager.I.delayUntilNextAction <= 0f)
                    {
                    reacting = false;
                    }
            #endregion
            #region flicker (to signify image is corrupted)
            // Only animations marked flicker blink: at least 0.15 s off, then about 0.07 s on.
            // While flickering is set, Draw draws only the item lights and returns.
            if (flickering)
                {
                flickerTimer += elapsedTime;
                if (flickerTimer > 0.07f) { flickering = false; flickerTimer = 0f; }
                }
            else
                {
                // The timer keeps counting while the animation has no flicker flag, so a newly
                // started flicker animation can blink at once.
                flickerTimer += elapsedTime;
                if (flickerTimer > 0.15f)
                    if (Data.animations[animator.animationName].flicker)
                        { flickering = true; flickerTimer = 0f; }
                }
            #endregion
            canTriggerAnotherPressureMoveActionTimer -= elapsedTime;
            doNotCheckForStuckInWallTimer -= elapsedTime;
            ignoreMoveCostSpeedChangeTimer -= elapsedTime;
            // When the palette override timer runs out, the override is cleared; Draw can set the
            // override again from status values.
            paletteOverrideTimer -= elapsedTime; if (paletteOverrideTimer < 0) paletteOverride = "";

            if (animator.keyframe != null)
                {
                // Keyframe flags let an animation pull the body toward its tail, or pull the
                // trailing parts inward.
                if (animator.keyframe.retractIntoTail)
                    moveTowardTail();
                if (animator.keyframe.retractTail)
                    bringTrailingPartsInward(elapsedTime);
                }
            #region movement and ai
            // `movement` is the displacement still left to travel. Position is in tile units: it
            // is rounded to whole numbers and compared as a TileCoord.
            if (movement != Vector2.Zero)
                {
                turnsSpentUnableToMove = 0;

                //movement stuff
                Vector2 norm = this.movement;
                norm.Normalize();

                float speed = movementSpeed;
                // Speed comes from the move cost when walking, or from the jump speed when
                // jumping.
                if (!isJumping()) speed = getCurrentMoveSpeed(moveCost);
                else speed = getCurrentJumpSpeed();
                Vector2 moveThisFrame = norm * elapsedTime * speed;
                excessMovement = Vector2.Zero;

                // Each axis is clamped so the step never passes the remaining movement, and the
                // overshoot goes to excessMovement. Example: movement (0.1, 0), speed 4, elapsed
                // 0.05 gives a step of 0.2, an excess of 0.1 and a clamped step of 0.1.
                if (moveThisFrame.X != 0f && Math.Abs(moveThisFrame.X) > Math.Abs(movement.X))
                    {
                    excessMovement.X = Math.Abs(moveThisFrame.X) - Math.Abs(movement.X);
                    excessMovement.X *= Math.Sign(moveThisFrame.X);
                    }
                if (moveThisFrame.Y != 0f && Math.Abs(moveThisFrame.Y) > Math.Abs(movement.Y))
                    {
                    excessMovement.Y = Math.Abs(moveThisFrame.Y) - Math.Abs(movement.Y);
                    excessMovement.Y *= Math.Sign(moveThisFrame.Y);
                    }
                moveThisFrame -= excessMovement;
                // Dividing by speed turns the leftover distance into leftover time; in the
                // example, 0.1 / 4 = 0.025 s.
                excessMovement /= speed;

                // When no step is taken, including when speed is zero, the leftover is zeroed so
                // no stale or undefined value remains.
                if (moveThisFrame == Vector2.Zero) excessMovement = Vector2.Zero;
                else
                    {
                    // Any real step cancels actions that end when the actor moves.
                    this.cancelOnMoveActions();
                    }

                // The tile is compared before and after the step, so the zone is told only when
                // the actor has crossed into another tile.
                TileCoord original = positionTC;

                position += moveThisFrame; movement -= moveThisFrame;
                TileCoord after = positionTC;
                if (original != after)
                    ZoneManager.I.actor_leaveTile(this, original);
                
                // Trailing parts are shifted by the same step that moved the body.
                updateTrailingParts(moveThisFrame);

                // The nested ifs skip this snap only for the travel-mode player when it is not a
                // boat. They also skip it while retracting into a tail part, and until the
                // movement is used up (a float leftover that is dropped below counts as used up).
                if (Data.actorTypes_array[actorTypeIDnum].iAmABoat || ID != Game1.currentGameState.playerActorID || InputManager.I.currentMode != InputManager.gameMode.travel)
                if (moveInwardToTailPart == -1)
                if (movement.LengthSquared() < 0.001f)
                {
                    // Once the move is finished, the actor sits on whole-number coordinates and
                    // its held input is cleared. An AI actor with a path left gets its next step
                    // and is set ready.
                    position = new Vector2((float)Math.Round(position.X), (float)Math.Round(position.Y));
                    movementInputs = Vector2.Zero;

                    if (!isControllable())
                        {
                        if (state.path.Count > 0)
                            {
                            AIManager.I.assignNextStepTowardPath(this);
                            setAIToReady();
                            }
                        }
                }
                #region cancel small movement, since it causes slow-mo problems.
                // A tiny leftover is dropped so the next update does not keep crawling by
                // fractions.
                if (movement.LengthSquared() < 0.001f) movement = Vector2.Zero;
                #endregion
                // Types marked intangible while moving become intangible here, and the branch for
                // a stopped actor turns it off again.
                if (Data.actorTypes_array[actorTypeIDnum].intangibleWhileMoving) intangible = true;
            }
            else
                {
                // With a path still queued but no movement, turnsSpentUnableToMove keeps its
                // count, so a blocked pathing actor is still counted.
                if (!(state.path.Count > 0)) turnsSpentUnableToMove = 0;

                if (ID == Game1.currentGameState.playerActorID && !Data.actorTypes_array[actorTypeIDnum].iAmABoat)
                    {
                    // The non-boat player is snapped to the nearest 1/tileSize step, one pixel.
                    // Example with tileSize 16: roundTo is 0.0625, X = 3.04 leaves 0.04 > 0.03125,
                    // so X rises to 3.0625.
                    float roundTo = 1f / Game1.tileSize;
                    if (position.X % roundTo > roundTo/2) position.X += roundTo - (position.X % roundTo);
                    else position.X -= position.X % roundTo;
                    if (position.Y % roundTo > roundTo/2) position.Y += roundTo - (position.Y % roundTo);
                    else position.Y -= position.Y % roundTo;
                    }
                else if (!controllable && Data.actorTypes_array[actorTypeIDnum].iAmABoat)
                    {
                    // A non-controllable boat is put back on its tile coordinate whenever it is
                    // still.
                    position = positionTC.ToVector2();
                    }
                // A stopped actor carries no leftover time, and any temporary speed is cleared.
                excessMovement = Vector2.Zero;
                if (intangible)
                    {
                    intangible = false;
                    }
                if (tempMovementSpeed != 0)
                    {
                    this.tempMovementSpeed = 0f;
                    }
                }
            #endregion




            

            #region lua
            // The actor's lua script runs only outside combat, and only when one is assigned.
            if (!ZoneManager.I.combatMode) if (ai_lua.script != "")
                    ai_lua.Update(elapsedTime); 
            #endregion
            #region busy



            // The busy timer counts down every update; the stun block below pushes it back up.
            state.busyTimer -= elapsedTime; if (realtimeMode) state.busyTimer -= elapsedTime * 0f;
            #endregion

            //combat stuff

            if (getActorValue(Data.avIndex_HP) < 1)
                {
                // The first time HP drops below 1, the actor is incapacitated with false. An actor
                // already incapacitated whose type disappears on death gets becomeIncapped(true)
                // on each later update.
                if (!incapacitated)
                    this.becomeIncapped(false);
                else if (Data.actorTypes_array[actorTypeIDnum].disappearOnDeath)
                    this.becomeIncapped(true);
                }

            // While stunned, every update replays the stun animation (the critical one when
            // critical), keeps the actor busy for 0.5 s, and clears its target, queued action and
            // charging or casting.
            if (getActorValue("stun") >= 1)
                {
                if (isCritical()) animator.Animate(getAnim("critical"), 1f, 0, false, false, -1, true);
                else animator.Animate(getAnim("stun"), 1f, 0, false, false, -1, true);
                state.busyTimer = .5f;
                this.aiTarget = "";
                this.state.nextAction = null;
                cancelChargingAndCasting(true);
                }

            // Immobility clears only the held input; movement already in `movement` is not
            // touched.
            if (getActorValue("immob") >= 1)
                {
                movementInputs = Vector2.Zero;
                }

            #region idle blinks
            // Outside combat, a controllable non-player party member that shares an exact position
            // with another member is hidden if that other member comes earlier in partyActors.
            // Otherwise it idles, if able to act. Example: with party [P, A, B] and A and B on one
            // spot, A idles and B is hidden.
            if (!ZoneManager.I.combatMode) 
              if (controllable && Game1.currentGameState.partyActors.Contains(this) && !Data.actorTypes_array[actorTypeIDnum].iAmABoat)
                  if (Game1.currentGameState.playerActorID != this.ID)
                      foreach (Actor a in Game1.currentGameState.partyActors)
                          if (a.ID != this.ID && a.position == this.position)
                              if (this.mountedBy == "") // <-- mounts are never on the same tile as the rider.
                                  {
                                  if (mountedOn == "") //<-- mounts can't split
                                      if (Game1.currentGameState.partyActors.IndexOf(a) < Game1.currentGameState.partyActors.IndexOf(this)) this.visible = false;
                                      else if (this.isAbleToAct())
                                          {
                                          // Setting a small minimum busy time holds the actor
                                          // while its idle animation starts.
                                          state.busyTimer = Math.Max(state.busyTimer, .01f);
                                          animateIdle();
                                          }
                                  break; //we only care if another is at our position
                                  }
            #endregion


            //animator
            bool animSpeedAlwaysAsIfFullTurns = true;
            // The animation-speed flag is true by default. Outside combat and cutscenes with no
            // pending delay, it is false for controllable actors other than the player.
            if (!ZoneManager.I.combatMode &&!ZoneManager.I.cutsceneMode && ZoneManager.I.delayUntilNextAction <= 0f)
                {
                animSpeedAlwaysAsIfFullTurns = !this.controllable;
                if (ID == Game1.currentGameState.playerActorID) animSpeedAlwaysAsIfFullTurns = true;
                }

            // An actor with a running invisible timer never animates as if on full turns.
            if (invisibleTimer > 0f) animSpeedAlwaysAsIfFullTurns = false;
            float modElapsedTime = elapsedTime;
            if (realtimeMode)
                {
                if (!isControllable())
                    modElapsedTime *= 1f;
                else modElapsedTime *= 1f;
                 }

            Vector2 modPosition = position;
            // The tile's draw-point adjustment is in pixels and is divided by tileSize to match
            // tile-unit positions. The animator and the spawned effects both use this adjusted
            // point.
            modPosition.Y += ZoneManager.I.getTile(positionTC).getActorDrawPtMod(1f) / Game1.tileSize;
            animator.Update(modElapsedTime, modPosition, ID, animSpeedAlwaysAsIfFullTurns);


            // The frame-4 and frame-100 effect flags are static ItemType fields, read right after
            // animator.Update; effects spawn only when the flag computed above is true.
            if (animSpeedAlwaysAsIfFullTurns)
                {
                if (ItemType.emitParticleFrame4Now)
                    {
                    foreach (string fx in Data.actorTypes_array[actorTypeIDnum].spawnFX_frame4)
                        Camera.addFXtoQueue(fx, "White", modPosition, 0, 1, Vector2.Zero, Vector2.Zero, 1, 0f, 0f, 0f, 0f, 0f, 0f, 1, 1, ID);
                    }
                if (ItemType.emitParticleFrame100Now)
                    {
                    foreach (string fx in Data.actorTypes_array[actorTypeIDnum].spawnFX_frame100)
                        Camera.addFXtoQueue(fx, "White", modPosition, 0, 1, Vector2.Zero, Vector2.Zero, 1, 0f, 0f, 0f, 0f, 0f, 0f, 1, 1, ID);
                    }
                }
            }




        /// <summary>
        /// facingOverride of -360 means no override, and the status effects are drawn only in that
        /// case. For the body, only an explicit true in forceIgnoreDarkness changes anything; body
        /// parts get the value passed through, where false also overrides.
        /// </summary>
        public void Draw(Vector2 drawPt, Color color, float scale, float depth, Tile tileActorIsAt, float facingOverride = -360f, bool allowOffset = true, bool? forceIgnoreDarkness = null, bool showStatus = true)
            {

            // Item lights are still drawn during a flicker, and while the actor is hidden but its
            // keep-lights timer runs.
            if (flickering || (!visible && drawLightsEvenWhenInvisibleTimer > 0f))
                {
                DrawItemLight(drawPt, Vector2.Zero, 0, scale, facingRot);
                DrawItemLight(drawPt, Vector2.Zero, 1, scale, facingRot);
                }

            if (flickering) return;

            // Outside build mode, a non-controllable actor that is invisible, or whose mount is
            // invisible, is hidden here; Update turns it visible again on its next pass.
            if (this.getActorValue(Data.avIndex_invisible) > 0) if (InputManager.I.currentMode != InputManager.gameMode.build) if (!this.controllable) this.visible = false;
            if (mountedOn != "")
                {
                Actor mountedOnActor = ZoneManager.I.getActor(mountedOn);
                if (mountedOnActor != null)
                    if (mountedOnActor.getActorValue(Data.avIndex_invisible) > 0) if (InputManager.I.currentMode != InputManager.gameMode.build) if (!this.controllable) this.visible = false;

                }

            // The draw is forced to ignore darkness only when the caller passed true. A forced
            // draw is shown even when hidden, and it skips the depth offsets, the shadow and the
            // incapacitated depth shift.
            bool forcedIgnoreDarkness = false;
            if (forceIgnoreDarkness != null) if (forceIgnoreDarkness == true) forcedIgnoreDarkness = true;

            if (!visible && !forcedIgnoreDarkness) return;
            if (invisibleTimer > 0f && !forcedIgnoreDarkness) return;

            ActorType draw_type = Data.actorTypes_array[actorTypeIDnum];
            string draw_sprite = sprite;

            if (draw_type.alwaysRoundFacingTo90) facingRot = Data.getNearestRot(facingRot, 90, -360);

            // A non-controllable boat outside the overworld and boat zones shows no status
            // palettes or status effects.
            if (draw_type.iAmABoat)
                if (ZoneManager.I.z != null)
                    if (!ZoneManager.I.z.overworld && !ZoneManager.I.z.boatZone)
                        if (!controllable) showStatus = false;

            if (showStatus)
                {
                // Each active status value that has a palette sets the override in turn, so a
                // later one replaces an earlier one. A status that skips the actor's turn ends the
                // loop and keeps its palette. The field persists until the timer in Update clears
                // it.
                foreach (int i in Data.avsWithPaletteOverrides)
                    if (getActorValue(i) > 0)
                        {
                        this.paletteOverride = Data.avs_array[i].paletteOverride;
                        if (Data.avs_array[i].skipActorTurn)
                            {
                            break;
                            }
                        }
                }
            if (showStatus)
            {
                // The dead and crewless palettes apply only when no status palette was chosen
                // above.
                if (getActorValue(Data.avIndex_dead) > 0)
                    if (paletteOverride == "") paletteOverride = "pDead";
                if (getActorValue(Data.avIndex_crewless) > 0)
                    if (draw_type.dieWhenCrewless == false)
                        if (paletteOverride == "") paletteOverride = "pCrewless";
            }

            // The sentinel is reset each draw, so the first trailing part is never mistaken for a
            // duplicate of one drawn before.
            previousTrailPartDrawnOffset = (-Vector2.One) * 9999f;
            drawPt -= new Vector2(0f, scale);

            //mounted offset
            getDrawPtMountAdjust(ref drawPt, ref depth, scale);

            // A larger depthMod gives a smaller depth. Forced draws keep the caller's depth
            // unchanged.
            if (!forcedIgnoreDarkness)
                {
                depth += draw_type.depthMod * -0.000001f;
                depth += this.depthMod * -0.000001f;
                }

            int spriteExtraHeight = draw_type.baseSpriteExtraHeight;
            int spriteExtraWidth = draw_type.baseSpriteExtraWidth;

            this.offset = Vector2.Zero;

            float drawRot = this.facingRot;
            if (facingOverride != -360) drawRot = facingOverride;

            Vector2 rotationOffset = Vector2.Zero;

            // The animator fills the offset, rotation and rotation offset by ref and returns the
            // frame column.
            int animFrame = animator.getDrawData(ref this.offset, ref drawRot, ref rotationOffset);
            int drawWidth = (int)(spriteExtraWidth + Game1.tileSize);
            int drawHeight = (int)(spriteExtraHeight + Game1.tileSize);

            string draw_armorPalette = _armorPalette;
            string draw_skinPalette = skinPalette;
            string draw_clothPalette = clothPalette;

            // The animation can replace the sprite, all three palettes and the frame size. The
            // actor's own paletteOverride is applied after that, so it wins over the animation's
            // palette.
            Animation anim_struct = Data.animations[animator.animationName];
            if (anim_struct.spriteOverride != "") draw_sprite = anim_struct.spriteOverride;

            if (anim_struct.paletteOverride != "")
                {
                draw_armorPalette = anim_struct.paletteOverride;
                draw_skinPalette = anim_struct.paletteOverride;
                draw_clothPalette = anim_struct.paletteOverride;
                }

            if (anim_struct.spriteWidthOverride != 0) drawWidth = anim_struct.spriteWidthOverride;
            if (anim_struct.spriteHeightOverride != 0) drawHeight = anim_struct.spriteHeightOverride;

            if (paletteOverride != "")
                {
                draw_armorPalette = paletteOverride;
                draw_skinPalette = paletteOverride;
                draw_clothPalette = paletteOverride;
                }

            int texID;
            // A sprite name with no loaded texture ends the draw, so no shadow, body part or
            // combat label is drawn either.
            if (!Game1.textures_IDs.TryGetValue(draw_sprite, out texID))
                return;
            
            TileCoord drawPosTC = new TileCoord((int)(position.X + 0.5f), (int)(position.Y + 0.5f));
            int drawHeight_y = 0;
            SpriteEffects effect = SpriteEffects.None;
            // Only the 90-degree check below returns a row, and the sheet row depends on the
            // type's layout. Types with a single row flip horizontally when the rotation, rounded
            // in steps of 180, is 135 or more.
            if (draw_type.noFacingRotRows)
                {
                drawHeight_y = 0;
                if (Data.getNearestRot(drawRot, 180, -360) >= 135f) effect = SpriteEffects.FlipHorizontally;
                }
            else if (draw_type.include45DegStance)
                {
                // Eight-way rows: 90 uses row 0, 0 and 180 use row 1, 270 uses row 2, 45 and 135
                // use row 3, and 315 and 225 use row 4. 180, 135 and 225 are flipped. Any other
                // value keeps row 0 with no flip.
                drawRot = Data.getNearestRot(drawRot, 45, -360);
                switch ((int)drawRot)
                    {
                    case 0: drawHeight_y = 1; break;
                    case 90: drawHeight_y = 0; break;
                    case 180: drawHeight_y = 1; effect = SpriteEffects.FlipHorizontally; break;
                    case 270: drawHeight_y = 2; break;
                    case 45: drawHeight_y = 3; break;
                    case 135: drawHeight_y = 3; effect = SpriteEffects.FlipHorizontally; break;
                    case 225: drawHeight_y = 4; effect = SpriteEffects.FlipHorizontally; break;
                    case 315: drawHeight_y = 4; break;
                    }
                }
            else
                {
                // Four-way rows default to row 0. Example: 90 gives row 0, -90 gives row 2, and
                // 180 gives row 1, flipped because abs(180) >= 135.
                if ((Math.Abs(drawRot) < 45 && Math.Abs(drawRot) >= 0) || (Math.Abs(drawRot) > 135 || drawRot == -135) || drawRot == 45) drawHeight_y = 1;
                //^  draw up pose
                if (drawRot > -135 && drawRot <= -45) drawHeight_y = 2; //draw down-facing pose
                if (Math.Abs(drawRot) >= 135) effect = SpriteEffects.FlipHorizontally;
                }

            // A frame past the sheet width wraps onto the next row. Example: a 64-px sheet with
            // 16-px frames holds 4 per row, so frame 5 becomes frame 1 one row lower.
            if (draw_sprite != "")
                while ((animFrame + 0) * drawWidth >= Game1.textures_array[texID].Width)
                    {
                    animFrame = animFrame - (Game1.textures_array[texID].Width / drawWidth);
                    drawHeight_y++;
                    }

            // The source rectangle is stored on the actor, not only used locally.
            this.sourceRect = new Rectangle(animFrame * drawWidth, drawHeight_y * drawHeight, drawWidth, drawHeight);
            // Without allowOffset, only the animator's offset is dropped; the animation's sprite
            // offset and the type's adjustment still apply.
            if (!allowOffset) this.offset = Vector2.Zero;

            Vector2 trueDrawPt = drawPt + this.offset * scale;
            trueDrawPt += anim_struct.spriteOffset * scale;
            trueDrawPt.X += draw_type.adjustSpriteX * scale;
            trueDrawPt.Y += draw_type.adjustSpriteY * scale;
            if (incapacitated && !forcedIgnoreDarkness) depth += .000002f;

            // An actor is highlighted by its own flag, by the global flag or by a running
            // highlight timer.
            bool highlighted = (this.highlight || Globals.highlightAllActors) || this.highlightTimer > 0f;

            if (showStatus)  if (facingOverride == -360) DrawStatusEffects(trueDrawPt, scale, depth, forcedIgnoreDarkness);

            float drawActualRot = this.actualRot;
            // Types that use facing as real rotation spin the sprite by the facing angle instead
            // of flipping it. A keyframe flip then inverts whatever flip is left.
            if (draw_type.facingRotIsActualRot)
                {
                drawActualRot += this.facingRot;
                effect = SpriteEffects.None;
                }
            if (draw_type.doNotFlipBasedOnFacingRot) effect = SpriteEffects.None;

            if (animator.keyframe.flip)
                {
                if (effect == SpriteEffects.FlipHorizontally) effect = SpriteEffects.None;
                else effect = SpriteEffects.FlipHorizontally;
                }
            if (draw_sprite != "")
                {
                // The origin is the centre of the frame. The type and keyframe depth offsets nudge
                // the sprite's depth in small steps.
                Vector2 origin = new Vector2((float)this.sourceRect.Width, (float)this.sourceRect.Height) / 2.0f;
                float mod = draw_type.spriteDepthOffset * -0.0000001f + animator.keyframe.depthMod * -0.0000001f;

                bool ignoreDarkness = Data.actorTypes_array[actorTypeIDnum].spriteIgnoreDarkness;
                if (forceIgnoreDarkness != null) if (forceIgnoreDarkness ==true) ignoreDarkness = true;

                Game1.addToDrawQueue(new drawOrderTexture(texID, trueDrawPt, this.sourceRect, color, drawActualRot, origin, scale, effect, depth + mod, draw_armorPalette, draw_skinPalette, draw_clothPalette, highlighted), false, ignoreDarkness);
                }

            //shadow for some actors
            if (!incapacitated && !forcedIgnoreDarkness)
                if (draw_type.humanoid || draw_type.drawShadow)
                    if (ZoneManager.I.z.paletteOverride == "")
                        if (!isClimbing())
                            if (Data.animations[animator.animationName].drawShadow)
                            {
                            // A shadow needs a live, non-forced draw, a humanoid or shadow-drawing
                            // type, no zone palette override, no climbing and an animation that
                            // allows shadows. It is drawn on a missing tile or on terrain without
                            // a shown background.
                            bool hasBackground = tileActorIsAt == null || !Data.terrainTypes_array[tileActorIsAt.terrainTypeIDnum].showBackground;
                            if (hasBackground)
                                {
                                // With a zero origin, the shadow is placed from its top-left
                                // corner, moved left by half a tile plus 2 and down by half a tile
                                // minus 2, and raised by the animator's vertical rotation offset.
                                Vector2 pt_SHADOW = trueDrawPt + draw_type.drawShadowOffset * scale + new Vector2(-Game1.tileSize / 2f + 2, Game1.tileSize / 2f - 2 - rotationOffset.Y) * scale;
                                Game1.addToDrawQueue(new drawOrderTexture("actor_shadow_flat", pt_SHADOW, null, Globals.ActorShadowColor, drawActualRot, Vector2.Zero, scale, effect, depth + 0.000002f, "", "", ""));
                                }
                            //shadow end
                            }            

            //body parts (draw things like weapons, armor and their outsets
            foreach (BodyPart part in bodyParts.Values)
                {
                // Parts with no connection take their offsets from the body structure. Connected
                // parts are placed relative to the stored position and rotation of the part they
                // connect to.
                if (part.connectedTo == "")
                    this.DrawBodyPart(part.partID, drawRot, drawActualRot, trueDrawPt, color, scale, depth, forceIgnoreDarkness, highlighted);
                else
                    this.DrawBodyPart(part.partID, part.connectedTo, drawRot, drawActualRot, trueDrawPt, color, scale, depth, forceIgnoreDarkness, highlighted);
                }

            // The combat label is drawn only in combat mode and only when one is set.
            if (combatLabel != "")
            if (ZoneManager.I.combatMode)
                DrawCombatLabel(combatLabel, combatLabel_color, drawPt, depth);
            }
        /// <summary>
        /// Connected parts build on whatever was last stored on the part they connect to, so that
        /// part must already have stored values.
        /// </summary>
        private void DrawBodyPart(string part, string connectedTo, float base_facingRot, float actualRot, Vector2 drawPt, Color color, float scale, float depth, bool? forceIgnoreDarkness = null, bool highlighted = false)
            {
            //swap if instructed
            if (part == "item0")
                {
                // When the animation swaps items, slot 0 draws item1 and slot 1 draws item0; the
                // slot number is passed on separately.
                if (Data.animations[animator.animationName].swapItems0And1) this.DrawBodyPartItem("item1", 0, connectedTo, base_facingRot, actualRot, drawPt, color, scale, depth, forceIgnoreDarkness, highlighted);
                else this.DrawBodyPartItem(part, 0, connectedTo, base_facingRot, actualRot, drawPt, color, scale, depth, forceIgnoreDarkness, highlighted);
                }
            else if (part == "item1")
                {
                if (Data.animations[animator.animationName].swapItems0And1) this.DrawBodyPartItem("item0", 1, connectedTo, base_facingRot, actualRot, drawPt, color, scale, depth, forceIgnoreDarkness, highlighted);
                else this.DrawBodyPartItem(part, 1, connectedTo, base_facingRot, actualRot, drawPt, color, scale, depth, forceIgnoreDarkness, highlighted);
                }
            else
                {
                BodyPart this_part = this.bodyParts[part];

                BodyPart part_attached_to_this = this.bodyParts[connectedTo];

                // The fReq gate uses the cached result fReq_lastCalc, and the actor-value gate
                // needs that value above zero; a part that fails either gate returns without
                // storing new values.
                if (this_part.fReq != null)
                    if (!this_part.fReq_lastCalc)
                        return;

                if (this_part.avIndexReq != -1)
                    if (getActorValue(this_part.avIndexReq) <= 0) return;

                // An animation alias lets a part reuse another part's keyframes; the depth lookup
                // below still uses the real part name.
                string partID_forAnim = part;
                if (this_part.partID_animAlias != "") partID_forAnim = this_part.partID_animAlias;

                // Big-head mode doubles the scale for the head and face, and shifts them by the
                // camera scale.
                if (Globals.bigHeadMode) { if (part == "head" || part == "face") { scale = scale * 2f; drawPt.Y += 1 * Game1.camera.scale; } }

                Vector2 offset = Vector2.Zero;
                float drawRot = base_facingRot;

                // The rest rotation, flip and offset come from Data. The animator then changes the
                // offset, rotation, depth and flip by ref and returns the frame.
                float bodyPartRotOffset = Data.getBodyPartRotOffset(this.actorTypeIDnum, partID_forAnim, ref bodyParts);
                SpriteEffects sprEffect = Data.getBodyPartConnectionFlip(this.actorTypeIDnum, partID_forAnim, ref bodyParts);
                int frame = animator.getBodyPartDrawData(partID_forAnim, ref offset, ref drawRot, ref bodyPartRotOffset, ref depth, ref sprEffect, scale);
                this_part.frame = frame;

                Vector2 bodyPartConnectionOffset = Data.getBodyPartConnectionOffset(this.actorTypeIDnum, partID_forAnim, ref bodyParts);
                offset += bodyPartConnectionOffset * scale;


                // The offset is relative to the parent: the parent's stored position is added, and
                // its rotation too when the part rotates with it.
                offset += part_attached_to_this.position;

                if (this_part.rotateWithConnectedTo)
                    bodyPartRotOffset += part_attached_to_this.rotation;

                this_part.position = offset;
                this_part.facingRot = drawRot;
                this_part.rotation = bodyPartRotOffset;

                // The stored position is rotated about the parent's position by the parent's
                // rotation plus the actor's rotation. Parts connected to this one read these
                // stored values.
                this_part.position = Data.RotateVector2(this_part.position, part_attached_to_this.rotation + actualRot, part_attached_to_this.position);

                depth += Data.getBodyPartDepthMod(this.actorTypeIDnum, part, ref bodyParts) * -0.0000001f;
                this_part.depth = depth;
                this_part.sprEffect = sprEffect;

                // A part with no sprite queues nothing, but its position and rotation are already
                // stored, so parts connected to it still attach correctly.
                if (this_part.spriteIDnum == 0) return;
                // Parts use the actor's own palette fields, not the palettes Draw chose.
                // ignorePalettes blanks them, and the part's own override replaces all three.
                string partPalette = _armorPalette;
                string partSkinPalette = _skinPalette;
                string partClothPalette = _clothPalette;

                if (this_part.ignorePalettes)
                    {
                    partPalette = "";
                    partSkinPalette = "";
                    partClothPalette = "";
                    }
                if (this_part.paletteOverride != "")
                    {
                    partPalette = this_part.paletteOverride;
                    partSkinPalette = this_part.paletteOverride;
                    partClothPalette = this_part.paletteOverride;
                    }

                // Any non-null forceIgnoreDarkness, false included, replaces the part's own
                // setting.
                bool ignoreDarkness = this_part.ignoreDarkness;
                if (forceIgnoreDarkness != null)
                    ignoreDarkness = (bool)forceIgnoreDarkness;

                // Parts that ignore darkness get a new entry in a separate list, skipped when the
                // examine glass is within squared distance 2000. Other parts reuse the part's
                // stored dT object, which is updated in place and then queued.
                if (ignoreDarkness)
                    {
                    drawOrderTexture dO = new drawOrderTexture(this_part.spriteIDnum, drawPt + this_part.position, this_part.getSourceRect(16 + Data.actorTypes_array[actorTypeIDnum].baseSpriteExtraWidth, 16 + Data.actorTypes_array[actorTypeIDnum].baseSpriteExtraHeight, frame, drawRot), color, this_part.rotation + actualRot, this_part.origin, scale, sprEffect, depth, partPalette, partSkinPalette, partClothPalette, highlighted);
                    if (InputManager.I.examineMode)
                        if ((InputManager.I.drawExamineGlassAt - (drawPt + this_part.position)).LengthSquared() < 2000)
                            return; //we don't draw items arond the actor, the player gets distracted.
                    Game1.drawQueueIgnoreDarkness.Add(dO);
                    }
                else this_part.dT.change_drawOrderTexture(this_part.spriteIDnum, drawPt + this_part.position, this_part.getSourceRect(16 + Data.actorTypes_array[actorTypeIDnum].baseSpriteExtraWidth, 16 + Data.actorTypes_array[actorTypeIDnum].baseSpriteExtraHeight, frame, drawRot), color, this_part.rotation + actualRot, this_part.origin, scale, sprEffect, depth, partPalette, partSkinPalette, partClothPalette, highlighted);

                if (!ignoreDarkness)
                    Game1.addToDrawQueue(this_part.dT);
                }
            }
        /// <summary>
        /// Root parts are drawn only when they exist in bodyParts and pass the same fReq and
        /// actor-value gates as connected parts.
        /// </summary>
        public void DrawBodyPart(string part, float base_facingRot, float actualRot, Vector2 drawPt, Color color, float scale, float depth, bool? forceIgnoreDarkness = null, bool highlighted = false)
            {
            if (!bodyParts.ContainsKey(part)) return;

            BodyPart this_part = this.bodyParts[part];

            if (this_part.fReq != null)
                if (!this_part.fReq_lastCalc)
                    return;

            if (this_part.avIndexReq != -1)
                if (getActorValue(this_part.avIndexReq) <= 0) return;

            if (part == "item0")
                {
                if (Data.animations[animator.animationName].swapItems0And1) this.DrawBodyPartItem("item1", 0, "", base_facingRot, actualRot, drawPt, color, scale, depth, forceIgnoreDarkness, highlighted);
                else this.DrawBodyPartItem(part, 0, "", base_facingRot, actualRot, drawPt, color, scale, depth, forceIgnoreDarkness, highlighted);
                }
            else if (part == "item1")
                {
                if (Data.animations[animator.animationName].swapItems0And1) this.DrawBodyPartItem("item0", 1, "", base_facingRot, actualRot, drawPt, color, scale, depth, forceIgnoreDarkness, highlighted);
                else this.DrawBodyPartItem(part, 1, "", base_facingRot, actualRot, drawPt, color, scale, depth, forceIgnoreDarkness, highlighted);
                }
            else
                {
                Vector2 offset = Vector2.Zero;
                float drawRot = base_facingRot;

                // Rest rotation, offset and flip come from the body structure's connection for
                // this part, with first argument 0 and the current draw rotation.
                float bodyPartRotOffset = Data.bodyStructures[Data.actorTypes_array[actorTypeIDnum].bodyStructure].BodyPartConnections[part].getRotOffset(0, 0);
                offset += Data.bodyStructures[Data.actorTypes_array[actorTypeIDnum].bodyStructure].BodyPartConnections[part].getOffset(0, drawRot);
                SpriteEffects sprEffect = Data.bodyStructures[Data.actorTypes_array[actorTypeIDnum].bodyStructure].BodyPartConnections[part].getFlip(0, drawRot);
                int frame = animator.getBodyPartDrawData(part, ref offset, ref drawRot, ref bodyPartRotOffset, ref depth, ref sprEffect, scale);

                // A trailing part has the body's animation offset taken out, so the body's bobbing
                // does not move it.
                if (this_part.trailBehind != -1)
                    {
                    Vector2 _offset = Vector2.Zero;
                    float _rot = this.facingRot;
                    animator.getDrawData(ref _offset, ref _rot);
                    offset -= _offset;
                    }

                this_part.position = offset * scale;
                this_part.facingRot = drawRot;
                this_part.frame = frame;

                if (this_part.trailBehind != -1)
                    {
                    // A trailing part with a zero offset, or with the same offset as the trailing
                    // part drawn just before it, is skipped. Otherwise it is moved by its offset
                    // in tiles and given a depth from its screen position, plus a small step for
                    // each trailBehind index.
                    if (this_part.offset == this.previousTrailPartDrawnOffset || this_part.offset == Vector2.Zero) return;
                    previousTrailPartDrawnOffset = this_part.offset;
                    this_part.position += this_part.offset * scale * Game1.tileSize;
                    depth = Game1.camera.getDepthAtScreenPosition(drawPt + this_part.position);
                    depth += 0.00000006f * this_part.trailBehind;
                    }
                else
                    {
                    // Only non-trailing parts take the animated rotation; trailing parts keep the
                    // rotation they already have.
                    this_part.rotation = bodyPartRotOffset;
                    }

                depth += Data.bodyStructures[Data.actorTypes_array[actorTypeIDnum].bodyStructure].BodyPartConnections[part].getDepthMod(0, drawRot) * -0.0000001f;

                Vector2 rect_dim = new Vector2((float)(16 + Data.actorTypes_array[actorTypeIDnum].baseSpriteExtraWidth), (float)(16 + Data.actorTypes_array[actorTypeIDnum].baseSpriteExtraHeight));

                // Root parts are rotated about the actor's origin by the actor's rotation alone.
                this_part.position = Data.RotateVector2(this_part.position, actualRot, Vector2.Zero);
                this_part.depth = depth;
                this_part.sprEffect = sprEffect;

                if (this_part.spriteIDnum == 0) return;

                bool ignoreDarkness = this_part.ignoreDarkness;
                if (forceIgnoreDarkness != null)
                    ignoreDarkness = (bool)forceIgnoreDarkness;

                // Parts that ignore darkness are queued separately, unless the examine glass is
                // close. Other parts reuse their stored dT entry, updated in place and queued like
                // the connected parts.
                if (ignoreDarkness)
                    {
                    drawOrderTexture dO = new drawOrderTexture(this_part.spriteIDnum, drawPt + this_part.position, this_part.getSourceRect((int)rect_dim.X, (int)rect_dim.Y, frame, drawRot), color, this_part.rotation + actualRot, rect_dim / 2f, scale, sprEffect, depth, _armorPalette, _skinPalette, _clothPalette, highlighted);
                    if (InputManager.I.examineMode)
                        if ((InputManager.I.drawExamineGlassAt - (drawPt + this_part.position)).LengthSquared() < 2000)
                            return; //we don't draw items arond the actor, the player gets distracted.
                    Game1.drawQueueIgnoreDarkness.Add(dO);
                    }
                else this_part.dT.change_drawOrderTexture(this_part.spriteIDnum, drawPt + this_part.position, this_part.getSourceRect((int)rect_dim.X, (int)rect_dim.Y, frame, drawRot), color, this_part.rotation + actualRot, rect_dim / 2f, scale, sprEffect, depth, _armorPalette, _skinPalette, _clothPalette, highlighted);

                if (!ignoreDarkness)
                    Game1.addToDrawQueue(this_part.dT);
                }
            }
        #endregion
        }
    }
