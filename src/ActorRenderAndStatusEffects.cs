/*
 * Builds queued draw commands for an actor's held and sheathed items, item lights, combat labels,
 * status icons, HP bar and mount offset, and adds them to Game1's normal or darkness-ignoring draw
 * queues. DrawBodyPartItem asks shouldItemBeSheathed which animator entry to use. It combines
 * animator data with joint offsets, writes the result back into the BodyPart, queues the sprite,
 * and then calls DrawItemLight. DrawStatusEffects reads actor values and the static frame and
 * display timers. Those timers are advanced by UpdateStatusEffectAnimations, which is static, so
 * every actor shares the same icon cycle and animation frame. getDrawPtMountAdjust moves a rider's
 * draw point and depth onto its mount.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tactics
{
    //Draw
    public partial class Actor
    {
        // I am being asked to draw an item on a body part:

        // 1) Get animator's position data for the item
        //  If staff2 of priest is sheathed... get position for staff2_sheathed instead!
        // 2) Calculate new position if this item is connected to another body part

        public void DrawBodyPartItem(string part, int slot, string connectedTo, float base_facingRot, float actualRot, Vector2 drawPt, Color color, float scale, float depth, bool? forceIgnoreDarkness = null, bool highlighted = false)
        {
            // An empty inventory or slot returns before anything is queued, so the BodyPart keeps
            // the values from its last draw.
            if (inventory == null) return;
            if (inventory.items[slot] == null) return;
            Vector2 position = Vector2.Zero;
            // This is only a starting rotation; getItemDrawData below can overwrite it through its
            // ref parameter.
            float rotation = Data.getBodyPartFacingRotOffset(actorTypeIDnum, part, ref bodyParts);

            BodyPart left = bodyParts[part];
            BodyPart right = null;
            // An empty connectedTo means the item is placed around the actor's origin rather than
            // relative to another part.
            if (connectedTo != "") right = bodyParts[connectedTo];

            // A sheathed item reads all data under a suffixed key, so "staff2" becomes
            // "staff2_sheathed".
            string part2 = part;
            bool sheath = false;
            if (shouldItemBeSheathed(slot))
                sheath = true;
            if (sheath)
                part2 = part + "_sheathed";
            // Offset and flip must be read after part2 is settled, so that a sheathed item gets
            // the sheath joint and not the hand joint.
            Vector2 jointAdjustReset = Data.getBodyPartConnectionOffset(actorTypeIDnum, part2, ref bodyParts);
            SpriteEffects jointFlip = Data.getBodyPartConnectionFlip(actorTypeIDnum, part2, ref bodyParts);
            bool overrideFlip = false;
            // The animator fills position and may change the facing rotation, the rotation and the
            // depth, or request a flip; the scale is passed in.
            animator.getItemDrawData(part2, ref position, ref base_facingRot, ref rotation, ref depth, ref overrideFlip, scale);
            if (overrideFlip)
            {
                // Only None and FlipHorizontally are toggled; any other SpriteEffects value is
                // left as it is.
                if (jointFlip == SpriteEffects.None) jointFlip = SpriteEffects.FlipHorizontally;
                else if (jointFlip == SpriteEffects.FlipHorizontally) jointFlip = SpriteEffects.None;
            }
            if (sheath)
            {
                // A sheathed item ignores the animator's rotation and takes the actor's rotation.
                // The flags below then add quarter turns, with the sign reversed when mirrored so
                // the visual turn matches. The flags add up, so rotate90 plus rotate180 gives
                // +270, or -270 when flipped.
                rotation = actualRot;
                if (inventory.items[slot].hasSpecialProperty(ItemType.specialProperty.rotate90WhenSheathed))
                {
                    if (jointFlip == SpriteEffects.FlipHorizontally)
                        rotation -= 90f;
                    else
                        rotation += 90f;
                }
                if (inventory.items[slot].hasSpecialProperty(ItemType.specialProperty.rotate180WhenSheathed))
                {
                    if (jointFlip == SpriteEffects.FlipHorizontally)
                        rotation -= 180f;
                    else
                        rotation += 180f;
                }
                if (inventory.items[slot].hasSpecialProperty(ItemType.specialProperty.rotate270WhenSheathed))
                {
                    if (jointFlip == SpriteEffects.FlipHorizontally)
                        rotation -= 270f;
                    else
                        rotation += 270f;
                }
            }

            // Double-width sprites pull the joint back along the item's rotated X axis. Sheathed
            // and not overridden pulls half a tile; sheathed and overridden pushes a full tile the
            // other way; held and flipped does not move; held and unflipped pulls a full tile.
            if (Data.itemTypes_array[inventory.items[slot].IDnum].spriteScaleMult.X == 2f)
            {
                float xx = Game1.tileSize;
                if (sheath) {
                    if (!overrideFlip)
                        xx = xx / 2f;
                    else
                        xx = xx * -1f;
                }
                else if (jointFlip == SpriteEffects.FlipHorizontally) xx = 0;
                jointAdjustReset -= Data.RotateVector2(new Vector2(xx, 0f), rotation, Vector2.Zero);
            }
            // Double-height sprites, and items flagged for double height while held (only when not
            // sheathed), pull back a tile along the rotated Y axis. The pull is 4 pixels less when
            // sheathed. This applies only when the flip is None or FlipHorizontally.
            if ((jointFlip == SpriteEffects.None || jointFlip == SpriteEffects.FlipHorizontally) && (Data.itemTypes_array[inventory.items[slot].IDnum].spriteScaleMult.Y == 2f ||
                (inventory.items[slot].hasSpecialProperty(ItemType.specialProperty.sprite2xHeightWhenHeld) && !sheath)))
            {
                float xx = Game1.tileSize;
                if (sheath) xx = xx - 4;
                jointAdjustReset -= Data.RotateVector2(new Vector2(0f, xx), rotation, Vector2.Zero);
            }
            // The joint offset is scaled, and the parent's position is added before the rotation
            // below, so the parent's position becomes the pivot.
            position = position + (jointAdjustReset * scale);
            if (right != null)
                position = position + right.position;
            // A larger depth modifier lowers the depth by 0.0000001 per unit, a nudge small enough
            // to order the parts within one actor.
            depth = depth + (Data.getBodyPartDepthMod(actorTypeIDnum, part2, ref bodyParts) * -0.0000001f);

            // These values are stored so that parts connected to this one can read them. The
            // position is then rotated around the parent's position by the parent's rotation plus
            // actualRot, or around the origin by actualRot alone.
            left.position = position;
            left.facingRot = base_facingRot;
            left.rotation = rotation;
            //if connected to...
            if (right != null)
                left.position = Data.RotateVector2(left.position, right.rotation + actualRot, right.position);
            else
                left.position = Data.RotateVector2(left.position, actualRot, Vector2.Zero);

            // The parent's rotation is added only to the drawn rotation. left.rotation above keeps
            // the value without it.
            if (right != null)
                if (left.rotateWithConnectedTo)
                    rotation = rotation + right.rotation;

            left.depth = depth;
            left.sprEffect = jointFlip;

            // Item types that name no texture draw from the shared "items" sheet.
            string textureToUse = "items";
            if (!string.IsNullOrEmpty(Data.itemTypes_array[inventory.items[slot].IDnum].texture))
                textureToUse = Data.itemTypes_array[inventory.items[slot].IDnum].texture;

            // The source rectangle depends on whether the item is held (not sheathed) and on its
            // quantity. The item type's palette is passed first, but the item instance's palette
            // replaces it on the next three lines.
            drawOrderTexture DO = new drawOrderTexture(textureToUse, drawPt + left.position, Data.itemTypes_array[inventory.items[slot].IDnum].getSourceRect(!sheath, false, inventory.items[slot].quantity),
                color, rotation + actualRot, left.origin, scale, jointFlip, depth, Data.itemTypes_array[inventory.items[slot].IDnum].pR, Data.itemTypes_array[inventory.items[slot].IDnum].pG, Data.itemTypes_array[inventory.items[slot].IDnum].pB, highlighted);
            DO.pR = inventory.items[slot].getpR();
            DO.pG = inventory.items[slot].getpG();
            DO.pB = inventory.items[slot].getpB();
            // A non-empty actor paletteOverride replaces all three palette channels at once.
            if (paletteOverride != "")
            {
                DO.pR = paletteOverride;
                DO.pG = paletteOverride;
                DO.pB = paletteOverride;
            }

            // A null forceIgnoreDarkness keeps the body part's own setting. Items that ignore
            // darkness go to the separate queue and skip DrawItemLight.
            bool ignoreDarkness = left.ignoreDarkness;
            if (forceIgnoreDarkness.HasValue) ignoreDarkness = forceIgnoreDarkness.Value;
            if (ignoreDarkness)
                Game1.drawQueueIgnoreDarkness.Add(DO);
            else
                Game1.addToDrawQueue(DO);

            //ItemType_Light
            if (!ignoreDarkness)
                DrawItemLight(drawPt, left.position, slot, scale, base_facingRot);
        }

        /// <summary>
        /// The label is drawn as an outline in the fill font. With a step of 3, a white copy sits
        /// at (-6,0) and black copies sit at (-9,0), (-3,0), (-6,-3) and (-6,3). The coloured text
        /// font is drawn last at offset zero with the smallest depth. Every piece goes to the queue
        /// that ignores darkness.
        /// </summary>
        public void DrawCombatLabel(string label, Color labelColor, Vector2 drawPt, float depth)
        {
            Vector2 labelAdjust = new Vector2(-13, -25);
            string labelImage = "thickIcons3BGFill";
            string textImage = "thickIcons3";
            float xx = 3f;
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(labelImage, label, drawPt + new Vector2(-(xx*2f), 0 ) - Game1.tileCenter + labelAdjust
                , Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, depth + 0.00000012f));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(labelImage, label, drawPt + new Vector2(-(xx*3f), 0 ) - Game1.tileCenter + labelAdjust
                , Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, depth + 0.00000018f));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(labelImage, label, drawPt + new Vector2(-(xx*1f), 0 ) - Game1.tileCenter + labelAdjust
                , Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, depth + 0.00000018f));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(labelImage, label, drawPt + new Vector2(-(xx*2f), -1*xx) - Game1.tileCenter + labelAdjust
                , Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, depth + 0.00000018f));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(labelImage, label, drawPt + new Vector2(-(xx*2f), +1*xx) - Game1.tileCenter + labelAdjust
                , Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, depth + 0.00000018f));
            Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(textImage, label, drawPt - Game1.tileCenter + labelAdjust
                , labelColor, 0, Vector2.Zero, 1f, SpriteEffects.None, depth - 0.00000006f));
        }

        public void DrawItemLight(Vector2 drawPt, Vector2 bodyPartPosition, int slot, float scale, float base_facingRot)
        {
            // Lights are queued only in dark zones while the camera is drawing lights.
            if (ZoneManager.I.z.dark && Game1.camera.drawLights)
            {
                if (inventory.items[slot] != null)
                {
                    while (base_facingRot < 0) base_facingRot += 360;
                    // Facing is brought into [0,360): for example, -450 becomes -90 after one
                    // pass, 270 after the next, and the modulo leaves it at 270.
                    base_facingRot %= 360;

                    // Any invisible value of zero or less counts as visible.
                    bool visible = getActorValue(Data.avIndex_invisible, true) <= 0f;

                    Vector2 lightDrawPt = drawPt + bodyPartPosition;
                    // X is clamped to within 0.4 tile times scale of the actor's draw point, so a
                    // light held at arm's length stays near the body; Y is not clamped.
                    lightDrawPt.X = Math.Max(drawPt.X - (Game1.tileSize * scale * 0.4f), lightDrawPt.X);
                    lightDrawPt.X = Math.Min(drawPt.X + (Game1.tileSize * scale * 0.4f), lightDrawPt.X);

                    //don't light the body part if this actor isn't supposed to have visible lighting.
                    if (visible)
                    {
                        // Every light defined on the item type is drawn from the same clamped
                        // point.
                        foreach (Light L in Data.itemTypes_array[inventory.items[slot].IDnum].light)
                            L.Draw(lightDrawPt, scale, base_facingRot, 1f);
                    }
                }
            }
        }
        
        /// <summary>
        /// Checks run in priority order. Any unsheathe rule wins, including the unsheathe timer
        /// over the sheathe timer. Empty slots, non-weapons and items flagged cannotBeSheathed are
        /// never sheathed.
        /// </summary>
        public bool shouldItemBeSheathed(int slot)
        {
            if (inventory.items[slot] == null) return false;
            if (ZoneManager.I.z.alwaysKeepWeaponsUnsheathed) return false;
            if (Game1.currentGameState.getGlobalVar("alwaysKeepWeaponsUnsheathed") > 0) return false;
            if (keepWeaponsUnsheathedTimer > 0f) return false;
            if (!inventory.items[slot].isOfCategory(ItemType.ItemCategory.weapon) || inventory.items[slot].hasSpecialProperty(ItemType.specialProperty.cannotBeSheathed))
                return false;
            
            // The sheathe timer or a keyframe flagged sheatheWeapon forces sheathing even in
            // combat.
            if (keepWeaponsSheathedTimer > 0f) return true;
            else if (animator.keyframe.sheatheWeapon) return true;
            else
            {
                // Otherwise an item is sheathed only out of combat, for a non-hostile actor whose
                // busyTimer is at -1 or below. In addition, either no cast may be pending or the
                // pending cast must belong to another actor.
                if (!ZoneManager.I.combatMode && !hostile && state.busyTimer <= -1f && (InputManager.I.actionToCast == "" || ZoneManager.I.getCurrentActor() != this))
                    return true;
            }
            return false;
        }

        public void DrawStatusEffects(Vector2 drawPt, float scale, float depth, bool actorIgnoreDarkness)
        {
            // A riding actor whose type hides stats skips all icons, bars and effects below.
            if (Data.actorTypes_array[actorTypeIDnum].hideStatsWhileRiding) if (mountedOn != "") return;
            // In realtime mode, bubble icons still show while the actor moves.
            bool doNotStopTimeRealtime = Game1.currentGameState.isItRealtimeMode();
            // Frames are 16-pixel cells in a horizontal strip. The fast counter cycles 0 to 5 and
            // the slow counter cycles 0 to 4, as set in UpdateStatusEffectAnimations.
            Rectangle statusSpriteRect = new Rectangle(statusEffectAnimFrame * 16, 0, 16, 16);
            Rectangle statusSpriteRectSlow = new Rectangle(statusEffectSlowAnimFrame * 16, 0, 16, 16);
            Vector2 statusPt = drawPt;
            Vector2 statusEffectDrawPt = drawPt + (scale * Data.actorTypes_array[actorTypeIDnum].statusEffectAdjust);
            if (bodyParts.ContainsKey("torso")) statusEffectDrawPt.Y = statusEffectDrawPt.Y + bodyParts["torso"].position.Y;
            Vector2 statusEffectDrawPtAbove = drawPt + (scale * Data.actorTypes_array[actorTypeIDnum].statusEffectAboveAdjust);
            // In examine mode, everything is hidden when the glass is within about 52.9 pixels
            // (the square root of 2800) of the status point shifted right by 8.
            if (InputManager.I.examineMode) if ((InputManager.I.drawExamineGlassAt - (statusEffectDrawPt + new Vector2(8f, 0))).LengthSquared() < 2800) return;

            bool thinkAnimDrawn = false;
            // The thinking icon shows only on a non-controllable actor's own combat turn, after
            // the AI timer passes 1.5. Subtracting a negative number raises the depth by 0.000001.
            // thinkAnimDrawn later suppresses the bubble icons.
            if (ZoneManager.I.combatMode && ZoneManager.I.currentTurn == ID && !isControllable() && !Globals.highlightAllActors && AIManager.I.timeSpentAnalyzingTimer > 1.5f)
            {
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("thinkingAI", statusEffectDrawPtAbove, statusSpriteRectSlow, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, depth - (-0.000001f)));
                thinkAnimDrawn = true;
            }

            //if hp not full, and if still in combat mode, and if actor can still take damage
            bool drawHPbarOver = true;
            // The HP bar is skipped for actors drawn ignoring darkness, for incapacitated actors
            // and for the "dummy" faction. It also needs both HP timers running and the global HP
            // bar setting on.
            if (!actorIgnoreDarkness)
                if (showHPTimer > 0f && !incapacitated && lastHPDamageTaken_timer > 0f && Globals.showHPBars && faction != "dummy")
                {
                    {
                        //draw HP bar!
                        Color HP_BL_DarkColor = Globals.color_HP;
                        Color HP_BL_LightColor = Color.Green;
                        Color HP_BL_BGColor = Globals.color_HP_dark;
                        if (Data.actorTypes_array[actorTypeIDnum].iAmABoat) HP_BL_DarkColor = Globals.color_HP_boat;
                        float curVal = getActorValue(Data.avIndex_HP);
                        float maxVal = getActorValue(Data.avIndex_HPMax);
                        Vector2 adjust = new Vector2(-6, 0);
                        Vector2 adjust2 = new Vector2(-3, -11);
                        // The full bar width is (tileSize-2)*scale-6. vec2 is the current-HP share
                        // of that width. vec3 adds lastHPDamageTaken_timer to the HP and shrinks
                        // as showHPTimer runs down. For example, with HP 10 of 20, a timer of 4
                        // and showHPTimer at half of setHPTimerTo, vec2 is 0.5 of the width and
                        // vec3 is 0.35.
                        Vector2 pt1 = statusEffectDrawPt + (-adjust + adjust2);
                        Vector2 vec1 = new Vector2((Game1.tileSize - 2) * scale, 0) + adjust;
                        Vector2 vec2 = new Vector2(vec1.X * (curVal / maxVal), 0);
                        Vector2 vec3 = new Vector2(vec1.X * ((curVal + lastHPDamageTaken_timer) / maxVal), 0);
                        vec3.X = vec3.X * (showHPTimer / setHPTimerTo);
                        if (lastHPDamageTaken_timer > 0f)
                        {
                            HP_BL_LightColor = Color.LightGoldenrodYellow;
                            if (vec3.X > vec2.X)
                            {
                                // The bar shakes only while the trailing segment is longer than
                                // the current one, and it shakes twice as far while
                                // lastHPDamageTaken_timer is above 5.
                                if (lastHPDamageTaken_timer > 5f) pt1 = pt1 + (Game1.jostle * scale);
                                pt1 = pt1 + (Game1.jostle * scale);
                            }
                            // With intense effects on, the trailing segment turns red on even fast
                            // animation frames.
                            if (Globals.IntenseVisualEffectsEnabled && ItemType.itemAnimFastFrame % 2 == 0) HP_BL_LightColor = Color.Red;
                        }
                        // The start point is cut to whole pixels so the bar edges stay sharp.
                        pt1.X = (int)pt1.X;
                        pt1.Y = (int)pt1.Y;

                        // Actors at 0 HP, and those with a maximum of 1 or less, get no bar.
                        if (curVal >= 1 && maxVal > 1)
                        {
                            // The layers use fixed depths near 0.05, regardless of the actor's
                            // depth: a white border 2 pixels larger on each side, then the dark
                            // background, then the trailing segment, then the current-HP fill in
                            // front.
                            Rectangle r2 = new Rectangle((int)(pt1.X - 2), (int)(pt1.Y - 2), (int)(vec1.X + 7), (int)((2f * scale)+4));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("pixel", r2, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.05000006f));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(pt1, pt1 + vec1, 2f * scale, HP_BL_BGColor, 0.05f, -1f));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderLine(pt1, pt1 + vec3, 2f * scale, HP_BL_LightColor, 0.04999994f, -1f));

                            Rectangle r = new Rectangle((int)pt1.X, (int)pt1.Y, (int)vec2.X, (int)(2f * scale));
                            Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("ui_barFill", r, null, HP_BL_DarkColor, 0, Vector2.Zero, SpriteEffects.None, 0.04999988f)); //draw a bit behind the other bar
                        }
                    }
                }
            // The negate icon uses the fast animation frame and the normal darkness-aware queue.
            if (getActorValue(Data.avIndex_negate) > 0f)
                Game1.addToDrawQueue(new drawOrderTexture("negateStatus", statusEffectDrawPt, statusSpriteRect, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, depth - 0.000001f));

            // The drowning overlay is a single image with no source rectangle, shifted up and left
            // by 12.
            if (getActorValue(Data.avIndex_drowning) > 0f)
            {
                Game1.addToDrawQueue(new drawOrderTexture("goopStatus", statusEffectDrawPt + new Vector2(-12f, -12f), null, Color.White, 0, Vector2.Zero, scale,
                    SpriteEffects.None, depth - 0.000001f));
            }

            // Particles are emitted only on frames where emitParticleFrame4Now is set, at the
            // actor's position field rather than at drawPt.
            foreach (int ii in Data.avsWithFX)
            {
                if (getActorValue(ii) > 0)
                {
                    if (ItemType.emitParticleFrame4Now) Camera.addFXtoQueue(Data.avs_array[ii].fxEvery4Frames, position, "White");
                }
            }
            if (!incapacitated)
            {
                // Empty and unknown ability keys are skipped. An ability's effects play only while
                // the actor is still, unless the ability allows them while moving.
                foreach (string s in supportAbilities)
                {
                    if (s != "")
                    {
                        if (!Data.supportAbilities.ContainsKey(s)) { }
                        else
                        {
                            foreach (string s2 in Data.supportAbilities[s].fxEvery4Frames)
                            {
                                if (ItemType.emitParticleFrame4Now) if (movement == Vector2.Zero || Data.supportAbilities[s].emitFxWhileMoving) Camera.addFXtoQueue(s2, position, "White");
                            }
                        }
                    }
                }
            }
            // A loot sparkle marks a non-controllable, lootable corpse outside combat whose
            // inventory value is at least 30. Dead party members are excluded.
            if (incapacitated && canManipCorpse && canLootCorpse && !controllable && !Game1.currentGameState.partyActors_dead.Contains(this) && inventory.getTotalValue() >= 30 && !ZoneManager.I.combatMode)
                if (ItemType.emitParticleFrame4Now) Camera.addFXtoQueue("lootRemaining", position, "White");
            // From here on, drawPt is the bubble position: a tile plus 2 above the actor,
            // following the slow bob.
            drawPt.Y = drawPt.Y - ((Game1.tileSize + 2) * scale);
            drawPt.Y = drawPt.Y - (Game1.slowBobAnim_mod * scale);

            depth = depth - 0.00000006f;
            // These lists are indexed together by ind below; each entry pairs an icon name with
            // the actor value index used for its duration.
            List<string> subIcons = new List<string>();
            List<int> subIconsAvIndices = new List<int>();
            // Sleep is added before the stillness checks, so its icon can show even while other
            // bubbles are held back.
            if (getActorValue(Data.avIndex_sleep) > 0)
            {
                subIcons.Add(Data.avs_array[Data.avIndex_sleep].bubbleIcon);
                subIconsAvIndices.Add(Data.avIndex_sleep);
            }
            // The other bubbles, act circles, morale and dying overlay appear only when the actor
            // is still (or in realtime mode) and no action delay, pause or interaction delay is
            // active.
            if ((movement == Vector2.Zero || doNotStopTimeRealtime) && ZoneManager.I.delayUntilNextAction <= 0f && !ZoneManager.I.actorsAndActions_paused && InputManager.I.delay_preventInteraction <= 0f)
            {
                foreach (int i in Data.avsWithBubbleIcons)
                {
                    if (getActorValue(i) > 0f)
                    {
                        if (!Data.avs_array[i].drawBubbleIconWhileMounted && mountedOn != "") continue;
                        if (!Data.avs_array[i].drawBubbleIconWhileIncapped && incapacitated) continue;
                        if (!Data.avs_array[i].drawBubbleIconWhileCurrentTurn && ZoneManager.I.currentTurn == ID) continue;
                        
                        // A rank-2 effect with a value above 1 uses the icon name with "2"
                        // appended.
                        if (Data.avs_array[i].bubbleIconRank2 && getActorValue(i) > 1f)
                            subIcons.Add(Data.avs_array[i].bubbleIcon + "2");
                        else
                            subIcons.Add(Data.avs_array[i].bubbleIcon);
                        subIconsAvIndices.Add(i);
                    }
                }

                // On its turn, a controllable combat actor gets a solid circle. An actor the
                // player can swap to gets a thin circle at 40 percent alpha. The offset is scaled
                // by the camera scale rather than by scale.
                if (ZoneManager.I.combatMode && isControllable())
                {
                    if (ZoneManager.I.currentTurn == ID)
                    {
                        Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("act_Circle", statusPt + (new Vector2(-10f, (float)(-(float)(Data.actorTypes_array[actorTypeIDnum].adjustSpriteY - 4))) * Game1.camera.scale), 
                            Color.White, scale, depth));
                    }
                    else if (InputManager.I.canCombatSwapToActor(this)) Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture("act_Circle_thin", statusPt + (new Vector2(-10f, (float)(-(float)(Data.actorTypes_array[actorTypeIDnum].adjustSpriteY - 4))) * Game1.camera.scale),
                            Color.White * 0.4f, scale, depth));
                }
                if (!incapacitated && getActorValue(Data.avIndex_crewless) <= 0f)
                {
                    // Morale values -2, -1, +1 and +2 map to the terror, fear, determined and
                    // confident icons.
                    float moral = getActorValue(Data.avIndex_morale);
                    if (moral != 0f)
                    {
                        subIconsAvIndices.Add(Data.avIndex_morale);
                        if (moral == -2) subIcons.Add("terrorStatus");
                        else if (moral == -1) subIcons.Add("fearStatus");
                        else if (moral == +1) subIcons.Add("determinedStatus");
                        else if (moral == +2) subIcons.Add("confidentStatus");
                    }
                }

                bool highlight = ControlsManager.I.commandHeld["highlightAll"] > 0;
                // While highlightAll is held, a dying actor's other icons are cleared. That leaves
                // the dying icon and its number as the only bubble, and the cycling block below is
                // skipped.
                if (incapacitated && getActorValue("dying") > 0 && highlight)
                {
                    Vector2 iconDrawPt = drawPt;
                    subIcons.Clear();
                    subIconsAvIndices.Clear();
                    iconDrawPt.X -= (7f * scale);
                    iconDrawPt.Y += (7f * scale);
                    string pre = "";
                    Vector2 vec = new Vector2(6f, -1f);
                    string iconDyingImg = "dyingStatus";
                    float iconAV = getDurationOfActorValueEffect("dying", "");
                    // The icon stage follows the remaining duration: above 58, above 28, or lower.
                    // The number is floor(duration/30), so 75 shows the first stage with "2" and
                    // 59 shows it with "1".
                    if (iconAV > 58f) iconDyingImg = "dyingStatus";
                    else if (iconAV > 28f) iconDyingImg = "dyingStatus1";
                    else iconDyingImg = "dyingStatus2";
                    iconAV = (float)Math.Floor(iconAV / 30f);
                    string valToDrawOnIcon = pre + iconAV.ToString();
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(iconDyingImg, iconDrawPt, statusSpriteRect,
                            Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, depth));
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(valToDrawOnIcon, iconDrawPt + (vec * scale), Color.White, depth - 0.00000012f,
                        "thickIcons3"));
                }
            }

            if (subIcons.Count > 0 && !thinkAnimDrawn && !Globals.highlightAllActors)
            {
                // This is floor(timer mod count), written as the modulo minus the fractional part.
                // For timer 5.7 and 3 icons, 2.7-0.7 gives index 2. As the shared timer grows, the
                // icons take turns.
                int ind = (int)((statusEffectDisplayTimer % (subIcons.Count)) - (statusEffectDisplayTimer % 1f));
                Game1.drawQueueIgnoreDarkness.Add(new drawOrderTexture(subIcons[ind], drawPt, Color.White, scale, depth));
                if (Data.avs_array[subIconsAvIndices[ind]].drawDurationRemaining)
                {
                    Vector2 vec = new Vector2(5, -2);
                    Vector2 iconDrawPt = drawPt;
                    float iconAV = getDurationOfActorValueEffect(Data.avs_array[subIconsAvIndices[ind]].ID);
                    // The remaining duration is rounded up in units of 30, so 31 shows "2" and 30
                    // shows "1".
                    iconAV = (float)Math.Ceiling(iconAV / 30f);
                    string valToDrawOnIcon = iconAV.ToString();
                    Game1.drawQueueIgnoreDarkness.Add(new drawOrderString(valToDrawOnIcon, iconDrawPt + (vec * scale), Data.avs_array[subIconsAvIndices[ind]].drawDurationRemainingTextColor, depth - 0.00000012f,
                        "thickIcons3"));
                }
            }

            bool fxEnergyDrawn = false;
            
            if (!incapacitated && supportAbilities.Contains("c_vixling"))
            {
                // The vixling companion has three cases. It sits after 9 into an idle animation or
                // after one loop. It slides in by 2 per unit of time after 6. Otherwise it flies
                // beside the actor, trailing against movementInputs and mirrored while facing is
                // between 135 and 315. The first two cases need a humanoid actor.
                if (isIdleAnimating(false) && (animator.timeInAnim() > 9 || animator.numTimesLooped() >= 1) && Data.actorTypes_array[actorTypeIDnum].humanoid)
                    Game1.addToDrawQueue(new drawOrderTexture("fx_vixling_sit", statusEffectDrawPtAbove + new Vector2(-scale * 4f, scale * 8f), 
                        new Rectangle(0, 0, 10, 10), Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, depth - (-0.0000003f)));
                else if (isIdleAnimating(false) && animator.timeInAnim() > 6 && Data.actorTypes_array[actorTypeIDnum].humanoid)
                    Game1.addToDrawQueue(new drawOrderTexture("fx_vixling", statusEffectDrawPtAbove + new Vector2(-scale * 23f + (scale * animator.timeInAnim() * 2), scale * 6f), 
                        new Rectangle(ItemType.itemAnimFrame * 10, 0, 10, 10), Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, depth));
                else
                {
                    // The flying sprite takes its frame from the first constant animator, so its
                    // animation runs on independently of this actor's animator.
                    SpriteEffects fly = SpriteEffects.None;
                    if (facingRot + 0 > 135 && facingRot + 0 < 315) fly = SpriteEffects.FlipHorizontally;
                    Game1.addToDrawQueue(new drawOrderTexture("fx_vixling", statusEffectDrawPtAbove + new Vector2(-scale * 11f, scale * 4f) - (movementInputs*scale*1f), 
                        new Rectangle(Data.constantAnimators[0].keyframe.frame * 10, 0, 10, 10), Color.White, 0, Vector2.Zero, scale, fly, depth));
                }
            }
        }

        public void getDrawPtMountAdjust(ref Vector2 drawPt, ref float depth, float scale)
        {
            // A rider whose mount ID does not resolve to an actor keeps drawPt and depth
            // unchanged.
            if (mountedOn != "")
            {
                Actor mount = ZoneManager.I.getActor(mountedOn);
                if (mount != null)
                {
                    drawPt.Y = drawPt.Y + (Data.actorTypes_array[mount.actorTypeIDnum].mountedAdjustYMod * scale);
                    float base_facingRot = mount.facingRot;
                    Vector2 newPosMod2 = Vector2.Zero;
                    Vector2 newPosMod3 = Vector2.Zero;
                    // The mount's animator writes its current body offset into newPosMod3,
                    // starting from the mount's facing.
                    mount.animator.getDrawData(ref newPosMod3, ref base_facingRot, ref newPosMod2);
                    BodyPart BP = mount.getBodyPart("mount");
                    if (BP != null)
                    {
                        // The static "mount" connection offset for this facing is added, then the
                        // mount body part's animated draw data refines newPosMod3 through its ref
                        // parameter.
                        newPosMod3 += Data.bodyStructures[Data.actorTypes_array[mount.actorTypeIDnum].bodyStructure].BodyPartConnections["mount"].getOffset(0, base_facingRot);
                        float adjust2 = 0f;
                        float adjust3 = 0.0f;
                        float newDep22 = 0.0f;
                        SpriteEffects newSprEff22 = SpriteEffects.None;
                        float xx3 = (scale);
                        int animFrom = mount.animator.getBodyPartDrawData("mount", ref newPosMod3, ref adjust2, ref adjust3, 
                            ref newDep22, ref newSprEff22, xx3);
                    }

                    // The accumulated offset is scaled once here, after all the contributions are
                    // summed.
                    drawPt = drawPt + (newPosMod3 * scale);
                    // Depth uses the mount facing snapped to the nearest 90. Facing 90, facing 0
                    // or 180, and all other facings each take their own type modifier, multiplied
                    // by -0.000001.
                    float base_facingRotBODY = Data.getNearestRot(mount.facingRot, 90f);

                    //set depth
                    if (base_facingRotBODY == 90) depth = depth + (Data.actorTypes_array[mount.actorTypeIDnum].mountedAdjustDepthMod_fRot90 * -0.000001f);
                    else if (base_facingRotBODY == 0 || base_facingRotBODY == 180) depth = depth + (Data.actorTypes_array[mount.actorTypeIDnum].mountedAdjustDepthMod_fRot_0_180 * -0.000001f);
                    else depth = depth + (Data.actorTypes_array[mount.actorTypeIDnum].mountedAdjustDepthMod * -0.000001f);
                    // A mount type can also name a body part whose current position is added on
                    // top.
                    if (Data.actorTypes_array[mount.actorTypeIDnum].mountedAdjustBodyPartPos != "")
                    {
                        drawPt = drawPt + mount.bodyParts[Data.actorTypes_array[mount.actorTypeIDnum].mountedAdjustBodyPartPos].position;
                    }
                }
            }
        }

        /// <summary>
        /// This is called with elapsed time and advances state shared by every actor; it is not
        /// tied to any one instance.
        /// </summary>
        public static void UpdateStatusEffectAnimations(float elapsedTime)
        {
            statusEffectDisplayTimer += elapsedTime * statusEffectDisplaySpeed;
            statusEffectAnimFrameTimer += elapsedTime * statusEffectAnimSpeed;
            statusEffectSlowAnimFrameTimer += elapsedTime * statusEffectSlowAnimSpeed;
            // Crossing 1 advances one frame and resets the timer to zero rather than carrying the
            // overshoot, so a call never skips more than one frame. The fast strip wraps after
            // frame 5.
            if (statusEffectAnimFrameTimer > 1f)
            {
                statusEffectAnimFrame = statusEffectAnimFrame + 1;
                statusEffectAnimFrameTimer = 0f;
                if (statusEffectAnimFrame >= 6) statusEffectAnimFrame = 0;
            }
            // The slow strip, used for the AI thinking icon, wraps after frame 3.
            if (statusEffectSlowAnimFrameTimer > 1f)
            {
                statusEffectSlowAnimFrame = statusEffectSlowAnimFrame + 1;
                statusEffectSlowAnimFrameTimer = 0f;
                if (statusEffectSlowAnimFrame >= 4) statusEffectSlowAnimFrame = 0;
            }

            // The display timer drives which bubble icon shows in DrawStatusEffects, and it
            // restarts at zero once it reaches the reset value.
            if (statusEffectDisplayTimer >= statusEffectDisplayTimerReset)
            {
                statusEffectDisplayTimer = 0f;
            }
        }
    }
}
